/*
 * Each controller adds itself to Instances while it exists, and its own Update advances the gauge,
 * route, height-jump and cast-jump animations in that order before placing its screen UI over the
 * unit. The scene starts motions with StartMove, TriggerFieldAction, CastJump and InitShake with
 * AdvanceShake. It then polls isMoving, isIdle, IsShakeEnd or IsCastJumpStartComplete to learn
 * when each motion ends. SetupUnit has to run before most other calls, because it creates the
 * model, cursor, bad-status and charge-icon children they use; the HP gauge needs InitHPGauge.
 * While idle with AutoUpdateRotation set and no shake, the unit snaps to its Unit's direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// A unit on the map: a blank placeholder model, its HP gauge and markers, and the motions the
	/// scene drives (route moves, jumps between cells of different height, shake, cast jump).
	/// </summary>
	public class TacticsUnitController : MonoBehaviour
	{
		public enum HPGaugeModes
		{
			Normal,
			Attack,
		}

		/// <summary>
		/// The shake lasts 0.5 s and swings up to 0.1 units with a sine phase of 40 radians per
		/// second, fading linearly to rest.
		/// </summary>
		private const float ShakeDuration = 0.5f;
		private const float ShakeAmplitude = 0.1f;
		private const float ShakeFrequency = 40f;
		private const float JumpDuration = 0.5f;
		/// <summary>
		/// A cast jump rises 10 units in a straight line over 0.5 s.
		/// </summary>
		private const float CastJumpDuration = 0.5f;
		private const float CastJumpHeight = 10f;
		/// <summary>
		/// Screen UI is anchored this far above the unit's position.
		/// </summary>
		private const float GaugeHeight = 2f;

		/// <summary>
		/// Every awake controller, added in Awake and removed in OnDestroy.
		/// </summary>
		public static List<TacticsUnitController> Instances = new List<TacticsUnitController>();

		public bool ShakeStart;
		/// <summary>While set, an idle unit faces its Unit.Direction; otherwise the scene turns it.</summary>
		public bool AutoUpdateRotation = true;
		/// <summary>
		/// When set, TriggerFieldAction refuses cells outside the grid or with a value below zero;
		/// when null, any cell may be entered.
		/// </summary>
		public GridMap<int> WalkableField;

		private GameObject mModel;
		private GameObject mBadStatusIcon;
		private GameObject mCursor;
		private GameObject mHPGauge;
		private GameObject mOwnerIndex;
		private GameObject mVersusCursor;
		/// <summary>
		/// Whether the unit was current on the previous frame, so that TurnCount rises once per
		/// turn rather than every frame.
		/// </summary>
		private bool mIsCurrent;

		/// <summary>
		/// Gauge tween: the shown HP goes from mHPFrom to mHPTo as mHPTime runs up to mHPDuration.
		/// </summary>
		private float mHPFrom;
		private float mHPTo;
		private float mHPDuration;
		private float mHPTime;
		private HPGaugeModes mHPGaugeMode;
		private int mHPChangeYosou;
		private UnityEngine.UI.Text mHPGaugeText;
		private int mVisibleHPValue;

		private Vector3 mShakeBase;
		private Vector3 mShakeSide;
		private float mShakeTime;

		/// <summary>
		/// The route being run, or null when not moving, which is what isMoving reports;
		/// mRouteIndex is the next point to reach.
		/// </summary>
		private Vector3[] mRoute;
		private int mRouteIndex;
		private float mSpeed;
		private bool mRunning;

		private Vector3 mJumpFrom;
		private Vector3 mJumpTo;
		private float mJumpTime;

		private bool mCastJumping;
		private float mCastJumpTime;
		private Vector3 mCastJumpFrom;

		public Unit Unit { get; private set; }
		public int TurnCount { get; private set; }
		public ChargeIcon ChargeIcon { get; private set; }
		/// <summary>
		/// Setting the value also refreshes the gauge text.
		/// </summary>
		public int VisibleHPValue
		{
			get { return this.mVisibleHPValue; }
			private set
			{
				this.mVisibleHPValue = value;
				this.ShowHPGaugeText();
			}
		}
		public bool IsPlayingFieldAction { get; private set; }
		public Vector2 FieldActionPoint { get; private set; }

		/// <summary>
		/// The model is a blank child made in SetupUnit, so loading counts as complete (1) as soon
		/// as it exists, and 0 before.
		/// </summary>
		public float LoadProgress
		{
			get { return this.mModel != null ? 1f : 0f; }
		}

		public bool IsLoadedPartially
		{
			get { return this.mModel != null; }
		}

		public bool KeepUnitHidden
		{
			// Only true has an effect, hiding the model; false leaves it as it is.
			set
			{
				if (value)
					this.mModel.SetActive(false);
			}
		}

		public RectTransform HPGaugeTransform
		{
			get { return this.mHPGauge != null ? this.mHPGauge.GetComponent<RectTransform>() : null; }
		}

		public bool IsHPGaugeChanging
		{
			// After ResetHPGauge both times are 0, so this is false until a tween starts.
			get { return this.mHPTime < this.mHPDuration; }
		}

		public Vector3 CenterPosition
		{
			get { return this.transform.position; }
		}

		public bool isMoving
		{
			get { return this.mRoute != null; }
		}

		public bool isIdle
		{
			get { return !this.isMoving && !this.IsPlayingFieldAction && !this.mRunning && !this.mCastJumping; }
		}

		private void Awake()
		{
			Instances.Add(this);
		}

		private void OnDestroy()
		{
			Instances.Remove(this);
			if (this.mHPGauge != null)
				UnityEngine.Object.Destroy(this.mHPGauge);
			if (this.mOwnerIndex != null)
				UnityEngine.Object.Destroy(this.mOwnerIndex);
		}

		private GameObject AddChild(string name, bool active)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(this.transform);
			child.SetActive(active);
			return child;
		}

		/// <summary>
		/// Creates the children that the other members use, with only the model active, and turns
		/// the unit to its stored direction.
		/// </summary>
		public void SetupUnit(Unit unit)
		{
			this.Unit = unit;
			this.mModel = this.AddChild("Model", true);
			this.mBadStatusIcon = this.AddChild("BadStatus", false);
			this.mCursor = this.AddChild("Cursor", false);
			this.ChargeIcon = this.AddChild("ChargeIcon", false).AddComponent<ChargeIcon>();
			this.transform.rotation = unit.Direction.ToRotation();
		}

		public void SetVisible(bool visible)
		{
			this.mModel.SetActive(visible);
		}

		private static GameObject CreateScreenObject(Canvas canvas, GameObject template, string name)
		{
			// Clones the template or makes an empty object, and makes sure there is a
			// RectTransform for PlaceOnScreen to move.
			GameObject screenObject = template != null ? UnityEngine.Object.Instantiate(template) : new GameObject(name);
			screenObject.name = name;
			if (screenObject.GetComponent<RectTransform>() == null)
				screenObject.AddComponent<RectTransform>();
			screenObject.transform.SetParent(canvas.transform);
			return screenObject;
		}

		// ---- HP gauge ----

		public void InitHPGauge(Canvas canvas, GameObject template)
		{
			this.mHPGauge = CreateScreenObject(canvas, template, this.Unit.UnitName + " HPGauge");
			this.mHPGauge.SetActive(false);
			this.mHPGaugeText = this.mHPGauge.AddComponent<UnityEngine.UI.Text>();
			this.ResetHPGauge();
		}

		public void ShowHPGauge(bool visible)
		{
			// A running tween is left alone; otherwise the gauge is first resynced to the current
			// HP.
			if (!this.IsHPGaugeChanging)
				this.ResetHPGauge();
			this.mHPGauge.SetActive(visible);
		}

		/// <summary>Shows the unit's current HP at once.</summary>
		public void ResetHPGauge()
		{
			// The preview starts at the current HP as well, so attack mode shows for example 120 >
			// 120 until SetHPChangeYosou is called.
			this.mHPChangeYosou = (int)this.Unit.CurrentStatus.param.hp;
			this.VisibleHPValue = this.mHPChangeYosou;
			this.mHPTime = this.mHPDuration = 0f;
		}

		/// <summary>Moves the shown HP by delta, evenly over duration seconds.</summary>
		public void UpdateHPRelative(int delta, float duration)
		{
			// The tween starts from the value shown, not from the unit's HP. For example, with 100
			// shown and delta -30 over 1 s, about 85 is shown after 0.5 s.
			this.mHPFrom = this.VisibleHPValue;
			this.mHPTo = this.VisibleHPValue + delta;
			this.mHPTime = 0f;
			this.mHPDuration = duration;
			// A zero or negative duration jumps at once, and IsHPGaugeChanging is then false
			// because 0 is not below the duration.
			if (duration <= 0f)
				this.VisibleHPValue = (int)this.mHPTo;
		}

		public void SetHPGaugeMode(HPGaugeModes mode, SkillData skill, Unit attacker)
		{
			this.mHPGaugeMode = mode;
			this.ShowHPGaugeText();
		}

		/// <summary>The HP the gauge previews (after a predicted attack).</summary>
		public void SetHPChangeYosou(int value)
		{
			this.mHPChangeYosou = value;
			this.ShowHPGaugeText();
		}

		// The gauge shows the HP, and in attack mode the HP the attack would leave.
		private void ShowHPGaugeText()
		{
			if (this.mHPGaugeText != null)
				this.mHPGaugeText.text = this.mHPGaugeMode == HPGaugeModes.Attack ? this.mVisibleHPValue + " > " + this.mHPChangeYosou : this.mVisibleHPValue.ToString();
		}

		private void UpdateHPGauge()
		{
			if (!this.IsHPGaugeChanging)
				return;
			this.mHPTime += Time.deltaTime;
			// Clamping makes the last step land exactly on mHPTo; Math.Round rounds halves to the
			// even number.
			float t = Mathf.Clamp01(this.mHPTime / this.mHPDuration);
			this.VisibleHPValue = (int)Math.Round(this.mHPFrom + (this.mHPTo - this.mHPFrom) * t);
		}

		// ---- shake ----

		/// <summary>Rests at position; the shake moves the unit sideways to direction (x, z).</summary>
		public void InitShake(Vector3 position, Vector2 direction)
		{
			this.mShakeBase = position;
			// The side vector is perpendicular to direction on the ground: (x, y) becomes (-y, 0,
			// x), so a direction of (1, 0) shakes along z.
			this.mShakeSide = new Vector3(-direction.y, 0f, direction.x);
			this.mShakeTime = 0f;
			// Update skips auto-rotation only while ShakeStart is true.
			this.ShakeStart = false;
		}

		public void AdvanceShake()
		{
			this.mShakeTime += Time.deltaTime;
			if (this.IsShakeEnd())
			{
				// When finished, the unit is put back exactly on its rest position.
				this.transform.position = this.mShakeBase;
				return;
			}
			// The amplitude fades with progress; at 0.25 s the envelope is 0.1 × 0.5 = 0.05.
			float wave = Mathf.Sin(this.mShakeTime * ShakeFrequency) * ShakeAmplitude * (1f - this.GetShakeProgress());
			this.transform.position = this.mShakeBase + this.mShakeSide * wave;
		}

		public float GetShakeProgress()
		{
			return Mathf.Clamp01(this.mShakeTime / ShakeDuration);
		}

		public bool IsShakeEnd()
		{
			return this.mShakeTime >= ShakeDuration;
		}

		// ---- moving ----

		/// <summary>Runs along route from its second point; speed below 0 is the map run speed.</summary>
		public void StartMove(Vector3[] route, float speed)
		{
			this.mRoute = route;
			// Index 1, because route[0] is taken as the start; a one-point route ends on the next
			// UpdateMove.
			this.mRouteIndex = 1;
			// A speed of zero also falls back to MapRunSpeedMax, since the test is greater than 0.
			this.mSpeed = speed > 0f ? speed : GameSettings.Instance.Quest.MapRunSpeedMax;
		}

		public void StepTo(Vector3 position)
		{
			// A speed of -1 selects the map run speed.
			this.StartMove(new Vector3[] { this.transform.position, position }, -1f);
		}

		public void StartRunning()
		{
			this.mRunning = true;
		}

		public void StopRunning()
		{
			this.mRunning = false;
		}

		public void CancelAction()
		{
			this.mRoute = null;
			this.mRunning = false;
			// A jump in progress is finished at its landing point instead of being left in
			// mid-air.
			if (this.IsPlayingFieldAction)
			{
				this.IsPlayingFieldAction = false;
				this.transform.position = this.mJumpTo;
			}
		}

		public EUnitDirection CalcUnitDirectionFromRotation()
		{
			Vector3 forward = this.transform.forward;
			// Ties between x and z go to the x directions; for example, forward (0.7, 0, 0.7)
			// gives PositiveX.
			if (Mathf.Abs(forward.x) >= Mathf.Abs(forward.z))
				return forward.x >= 0f ? EUnitDirection.PositiveX : EUnitDirection.NegativeX;
			return forward.z >= 0f ? EUnitDirection.PositiveY : EUnitDirection.NegativeY;
		}

		private void FaceTowards(Vector3 delta)
		{
			delta.y = 0f;
			// Near-zero horizontal vectors give no direction, so the rotation stays unchanged.
			if (delta.sqrMagnitude > 0.000001f)
				this.transform.rotation = Quaternion.LookRotation(delta);
		}

		private void UpdateMove()
		{
			if (this.mRoute == null)
				return;
			// The frame's distance budget is spent across as many route points as it reaches. For
			// example, speed 5 at 0.1 s gives 0.5: with the next point 0.2 away, the unit lands on
			// it and moves 0.3 toward the following point.
			float step = this.mSpeed * Time.deltaTime;
			while (this.mRouteIndex < this.mRoute.Length)
			{
				Vector3 delta = this.mRoute[this.mRouteIndex] - this.transform.position;
				this.FaceTowards(delta);
				if (delta.magnitude > step)
				{
					this.transform.position += delta.normalized * step;
					return;
				}
				step -= delta.magnitude;
				this.transform.position = this.mRoute[this.mRouteIndex++];
			}
			// Reached only when the last point is reached, which clears isMoving.
			this.mRoute = null;
		}

		// ---- field actions ----

		/// <summary>
		/// Starts a jump when a step along velocity enters a walkable cell of another height. The
		/// jump lands on that cell's centre, whose x and z are FieldActionPoint.
		/// </summary>
		public bool TriggerFieldAction(Vector3 velocity, bool force)
		{
			if (this.IsPlayingFieldAction || velocity.sqrMagnitude <= 0f)
				return false;
			SceneBattle scene = SceneBattle.Instance;
			Vector3 position = this.transform.position;
			velocity.y = 0f;
			IntVector2 from = scene.CalcCoord(position);
			// Probes 0.51 units ahead along the flat direction; if that point is in the same cell,
			// there is no jump.
			IntVector2 to = scene.CalcCoord(position + velocity.normalized * 0.51f);
			if (from == to)
				return false;
			if (this.WalkableField != null && (!this.WalkableField.isValid(to.x, to.y) || this.WalkableField.get(to.x, to.y) < 0))
				return false;
			Vector3 landing = scene.CalcGridCenter(to.x, to.y);
			// Cells whose centre heights differ by less than 0.01 are walked rather than jumped.
			if (Mathf.Abs(landing.y - scene.CalcGridCenter(from.x, from.y).y) < 0.01f)
				return false;
			// The jump takes over from running.
			this.mRoute = null;
			this.mRunning = false;
			this.mJumpFrom = position;
			this.mJumpTo = landing;
			this.mJumpTime = 0f;
			this.FieldActionPoint = new Vector2(landing.x, landing.z);
			this.IsPlayingFieldAction = true;
			this.FaceTowards(velocity);
			return true;
		}

		private void UpdateFieldAction()
		{
			if (!this.IsPlayingFieldAction)
				return;
			this.mJumpTime += Time.deltaTime;
			float t = Mathf.Clamp01(this.mJumpTime / JumpDuration);
			// The arc term 4·h·t·(1−t) peaks at h when t is 0.5, with h being the height
			// difference plus 0.5. For example, a jump from height 0 to 2 rises 2.5 above the
			// straight line at its middle.
			float height = Mathf.Abs(this.mJumpTo.y - this.mJumpFrom.y) + 0.5f;
			this.transform.position = this.mJumpFrom + (this.mJumpTo - this.mJumpFrom) * t + Vector3.up * (4f * height * t * (1f - t));
			if (t >= 1f)
				this.IsPlayingFieldAction = false;
		}

		// ---- cast jump: the caster leaps off the map and stays hidden until its skill lands ----

		public void CastJump()
		{
			this.mCastJumping = true;
			this.mCastJumpTime = 0f;
			this.mCastJumpFrom = this.transform.position;
		}

		public bool IsCastJumpStartComplete()
		{
			// True once the rise is over, and also before any CastJump has been started.
			return !this.mCastJumping;
		}

		/// <summary>
		/// Ends the rise and hides the model; it can also be called directly to skip the rise.
		/// </summary>
		public void SetCastJump()
		{
			this.mCastJumping = false;
			this.SetVisible(false);
		}

		private void UpdateCastJump()
		{
			if (!this.mCastJumping)
				return;
			this.mCastJumpTime += Time.deltaTime;
			float t = Mathf.Clamp01(this.mCastJumpTime / CastJumpDuration);
			this.transform.position = this.mCastJumpFrom + Vector3.up * (CastJumpHeight * t);
			if (t >= 1f)
			{
				// After rising 10 units, the unit is put back on its starting point, hidden.
				this.transform.position = this.mCastJumpFrom;
				this.SetCastJump();
			}
		}

		// ---- markers ----

		public void UpdateBadStatus()
		{
			// Ors together every EUnitCondition the unit has; the icon shows if any is set, and
			// its name lists them.
			EUnitCondition badStatus = (EUnitCondition)0;
			foreach (EUnitCondition condition in Enum.GetValues(typeof(EUnitCondition)))
			{
				if (this.Unit.IsUnitCondition(condition))
					badStatus |= condition;
			}
			this.mBadStatusIcon.name = "BadStatus " + badStatus;
			this.mBadStatusIcon.SetActive(badStatus != (EUnitCondition)0);
		}

		public void CreateOwnerIndexUI(Canvas canvas, GameObject template, JSON_MyPhotonPlayerParam owner)
		{
			// A null owner gets index 0 in the name.
			this.mOwnerIndex = CreateScreenObject(canvas, template, "OwnerIndex" + (owner != null ? owner.playerIndex : 0));
		}

		public void ShowOwnerIndexUI(bool show)
		{
			if (this.mOwnerIndex != null)
				this.mOwnerIndex.SetActive(show);
		}

		public void CreateVersusCursor(GameObject template)
		{
			this.mVersusCursor = template != null ? UnityEngine.Object.Instantiate(template) : new GameObject();
			this.mVersusCursor.name = "VersusCursor";
			this.mVersusCursor.transform.SetParent(this.transform);
			this.mVersusCursor.transform.position = this.transform.position;
		}

		public void ShowVersusCursor(bool show)
		{
			this.mVersusCursor.SetActive(show);
		}

		public void PlayVersusCursor(bool play)
		{
		}

		public void HideCursor(bool immediate)
		{
			this.mCursor.SetActive(false);
		}

		private void PlaceOnScreen(GameObject obj, Camera camera)
		{
			if (obj != null)
				obj.GetComponent<RectTransform>().anchoredPosition = camera.WorldToScreenPoint(this.transform.position + Vector3.up * GaugeHeight);
		}

		private void Update()
		{
			this.UpdateHPGauge();
			this.UpdateMove();
			this.UpdateFieldAction();
			this.UpdateCastJump();
			Camera camera = Camera.main;
			if (camera != null)
			{
				this.PlaceOnScreen(this.mHPGauge, camera);
				this.PlaceOnScreen(this.mOwnerIndex, camera);
			}
			// Screen UI follows even before SetupUnit, but everything below needs a Unit.
			if (this.Unit == null)
				return;
			if (this.AutoUpdateRotation && this.isIdle && !this.ShakeStart)
				this.transform.rotation = this.Unit.Direction.ToRotation();
			// The charge icon is closed on every frame that the unit has no cast skill.
			if (this.Unit.CastSkill == null)
				this.ChargeIcon.Close();
			bool isCurrent = SceneBattle.Instance.Battle.CurrentUnit == this.Unit;
			// TurnCount rises on the frame the unit becomes current, not on each frame it stays
			// current.
			if (isCurrent && !this.mIsCurrent)
				this.TurnCount++;
			this.mIsCurrent = isCurrent;
		}
	}
}
