using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// The map side of the scene: camera, grid coordinates (a cell is one world unit, cell (x, y)
	/// spans world x..x+1 and z..z+1 at its height), grid layers, markers, gauges and popups.
	/// </summary>
	public partial class SceneBattle : Scene
	{
		private const float CameraInterpTime = 0.5f;
		private const float DefaultCameraDistance = 12f;
		// Grid layers of the map root: 0 walkable, 1 attack range, 2 cast areas, 3 jump spots.
		private const int CastSkillLayer = 2;
		private const int JumpSpotLayer = 3;

		private static readonly Quaternion DefaultCameraRotation = Quaternion.Euler(45f, 45f, 0f);
		private static readonly Color WalkableColor = new Color(0f, 0.5f, 1f, 0.5f);

		private Camera mCamera;
		private Vector3 mCameraTarget;
		private Vector3 mCameraTargetFrom;
		private Vector3 mCameraTargetTo;
		private float mCameraTargetTime = CameraInterpTime;
		private float mCameraDistance = DefaultCameraDistance;
		private float mCameraDistanceFrom;
		private float mCameraDistanceTo;
		private float mCameraDistanceTime = CameraInterpTime;
		private Transform mCameraOffset;
		private bool mUpdateCameraPosition;
		private bool mAllowCameraTranslation;
		private bool mDisplayBlockedGridMarker;
		private GameObject mUnitCursor;
		private GameObject mBlockedGridMarker;
		private Unit mCursorUnit;

		private bool IsCameraMoving
		{
			get { return this.mCameraTargetTime < CameraInterpTime || this.mCameraDistanceTime < CameraInterpTime; }
		}

		private bool IsHPGaugeChanging
		{
			get { return this.mTacticsUnits.Exists(c => c.IsHPGaugeChanging); }
		}

		// ---- camera: looks at its target from its distance, along the unit camera while a skill plays ----

		private void SetCameraTarget(float x, float z)
		{
			this.SetCameraTarget(new Vector3(x, 0f, z));
		}

		private void SetCameraTarget(Vector3 position)
		{
			this.mCameraTarget = position;
			this.mCameraTargetTime = CameraInterpTime;
		}

		private void InterpCameraTarget(TacticsUnitController controller)
		{
			this.mCameraTargetFrom = this.mCameraTarget;
			this.mCameraTargetTo = controller.CenterPosition;
			this.mCameraTargetTime = 0f;
		}

		private void InterpCameraTargetToCurrent()
		{
			this.InterpCameraTarget(this.FindUnitController(this.mBattle.CurrentUnit));
		}

		private void InterpCameraDistance(float distance)
		{
			this.mCameraDistanceFrom = this.mCameraDistance;
			this.mCameraDistanceTo = distance;
			this.mCameraDistanceTime = 0f;
		}

		private void SetCameraOffset(Transform t)
		{
			this.mCameraOffset = t;
		}

		private void SetMoveCamera()
		{
			this.mCameraOffset = null;
			this.InterpCameraDistance(DefaultCameraDistance);
		}

		private void UpdateCamera()
		{
			float dt = Time.deltaTime;
			if (this.mCameraTargetTime < CameraInterpTime)
			{
				this.mCameraTargetTime = Mathf.Min(this.mCameraTargetTime + dt, CameraInterpTime);
				this.mCameraTarget = Vector3.Lerp(this.mCameraTargetFrom, this.mCameraTargetTo, this.mCameraTargetTime / CameraInterpTime);
			}
			if (this.mCameraDistanceTime < CameraInterpTime)
			{
				this.mCameraDistanceTime = Mathf.Min(this.mCameraDistanceTime + dt, CameraInterpTime);
				this.mCameraDistance = Mathf.Lerp(this.mCameraDistanceFrom, this.mCameraDistanceTo, this.mCameraDistanceTime / CameraInterpTime);
			}
			Quaternion rotation = (this.mUpdateCameraPosition && this.mCameraOffset != null) ? this.mCameraOffset.rotation : DefaultCameraRotation;
			this.mCamera.transform.rotation = rotation;
			this.mCamera.transform.position = this.mCameraTarget - rotation * Vector3.forward * this.mCameraDistance;
		}

		// ---- grid ----

		// The heights are read from the map's cells.
		private void CalcGridHeights()
		{
		}

		public Vector3 CalcGridCenter(Grid grid)
		{
			return this.CalcGridCenter(grid.x, grid.y);
		}

		public Vector3 CalcGridCenter(int x, int y)
		{
			Grid grid = this.mBattle.CurrentMap[x, y];
			return new Vector3(x + 0.5f, grid != null ? grid.height : 0f, y + 0.5f);
		}

		public IntVector2 CalcCoord(Vector3 position)
		{
			return new IntVector2(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.z));
		}

		/// <summary>The cell whose top the screen ray meets first, or (-1, -1).</summary>
		private IntVector2 CalcClickedGrid(Vector2 screenPosition)
		{
			Ray ray = this.mCamera.ScreenPointToRay(screenPosition);
			BattleMap map = this.mBattle.CurrentMap;
			IntVector2 hit = new IntVector2(-1, -1);
			float nearest = float.MaxValue;
			for (int y = 0; y < map.Height; y++)
			{
				for (int x = 0; x < map.Width; x++)
				{
					Vector3 center = this.CalcGridCenter(x, y);
					float enter;
					if (new Plane(Vector3.up, center).Raycast(ray, out enter) && enter < nearest && this.CalcCoord(ray.GetPoint(enter)) == new IntVector2(x, y))
					{
						nearest = enter;
						hit = new IntVector2(x, y);
					}
				}
			}
			return hit;
		}

		/// <summary>Where the current unit may walk (through allies), or with stop end its move; only its own cell once it has moved.</summary>
		private GridMap<int> CreateCurrentAccessMap(bool stop = false)
		{
			Unit unit = this.mBattle.CurrentUnit;
			if (!unit.IsMoved)
			{
				return this.mBattle.CreateMoveMap(unit, !stop);
			}
			GridMap<int> map = new GridMap<int>(this.mBattle.CurrentMap.Width, this.mBattle.CurrentMap.Height);
			map.fill(-1);
			map.set(unit.x, unit.y, 0);
			return map;
		}

		/// <summary>
		/// Shortest route of cell centres over walkable cells, stepping to the four neighbours
		/// whose height differs by less than maxHeight; null when there is none.
		/// </summary>
		private Vector3[] FindPath(int fromX, int fromY, int toX, int toY, int maxHeight, GridMap<int> walkable)
		{
			if (!walkable.isValid(toX, toY) || walkable.get(toX, toY) < 0 || !walkable.isValid(fromX, fromY))
			{
				return null;
			}
			BattleMap map = this.mBattle.CurrentMap;
			GridMap<int> prev = new GridMap<int>(walkable.w, walkable.h);
			prev.fill(-1);
			prev.set(fromX, fromY, fromX + fromY * walkable.w);
			Queue<Grid> open = new Queue<Grid>();
			open.Enqueue(map[fromX, fromY]);
			while (open.Count > 0)
			{
				Grid grid = open.Dequeue();
				if (grid.x == toX && grid.y == toY)
				{
					List<Vector3> path = new List<Vector3>();
					for (int i = toX + toY * walkable.w; ; i = prev.get(i % walkable.w, i / walkable.w))
					{
						path.Insert(0, this.CalcGridCenter(i % walkable.w, i / walkable.w));
						if (i == fromX + fromY * walkable.w)
						{
							return path.ToArray();
						}
					}
				}
				for (int d = 0; d < 4; d++)
				{
					Vector2 step = ((EUnitDirection)d).ToVector();
					Grid next = map[grid.x + (int)step.x, grid.y + (int)step.y];
					if (next == null || prev.get(next.x, next.y) >= 0 || walkable.get(next.x, next.y) < 0 || Mathf.Abs(next.height - grid.height) >= maxHeight)
					{
						continue;
					}
					prev.set(next.x, next.y, grid.x + grid.y * walkable.w);
					open.Enqueue(next);
				}
			}
			return null;
		}

		private void ShowWalkableGrids(GridMap<int> grids, int layer)
		{
			GridMap<bool> cells = new GridMap<bool>(grids.w, grids.h);
			for (int y = 0; y < grids.h; y++)
			{
				for (int x = 0; x < grids.w; x++)
				{
					cells.set(x, y, grids.get(x, y) >= 0);
				}
			}
			this.mTacticsSceneRoot.ShowGridLayer(layer, cells, WalkableColor, true);
		}

		private void HideGrid()
		{
			this.mTacticsSceneRoot.HideGridLayer(0);
			this.mTacticsSceneRoot.HideGridLayer(1);
		}

		/// <summary>The cells where pending jump casts will land.</summary>
		private void RefreshJumpSpots()
		{
			this.ShowCastLayer(JumpSpotLayer, true);
		}

		/// <summary>The cells that pending chants and charges will hit.</summary>
		private void ShowCastSkill()
		{
			this.ShowCastLayer(CastSkillLayer, false);
		}

		private void HideCastSkill(bool immediate)
		{
			this.mTacticsSceneRoot.HideGridLayer(CastSkillLayer);
		}

		private void ShowCastLayer(int layer, bool jump)
		{
			BattleMap map = this.mBattle.CurrentMap;
			GridMap<bool> cells = new GridMap<bool>(map.Width, map.Height);
			bool any = false;
			foreach (Unit unit in this.mBattle.Units)
			{
				if (unit.CastSkill == null || IsJumping(unit) != jump)
				{
					continue;
				}
				for (int y = 0; y < map.Height; y++)
				{
					for (int x = 0; x < map.Width; x++)
					{
						if (Mathf.Abs(x - unit.CastX) + Mathf.Abs(y - unit.CastY) <= unit.CastSkill.SkillParam.scope)
						{
							cells.set(x, y, true);
							any = true;
						}
					}
				}
			}
			if (any)
			{
				this.mTacticsSceneRoot.ShowGridLayer(layer, cells, GameSettings.Instance.Colors.AttackArea, false);
			}
			else
			{
				this.mTacticsSceneRoot.HideGridLayer(layer);
			}
		}

		// ---- units, markers, gauges and popups ----

		// A jump caster is off the map until its skill lands.
		private static bool IsJumping(Unit unit)
		{
			return unit.CastSkill != null && unit.CastSkill.CastType == ECastTypes.Jump;
		}

		private TacticsUnitController FindUnitController(Unit unit)
		{
			return this.mTacticsUnits.Find(c => c.Unit == unit);
		}

		/// <summary>Snaps the unit to the centre of the cell it stands in.</summary>
		private void StepToNear(Unit unit)
		{
			TacticsUnitController controller = this.FindUnitController(unit);
			IntVector2 cell = this.CalcCoord(controller.CenterPosition);
			controller.StepTo(this.CalcGridCenter(cell.x, cell.y));
		}

		private void ShowUnitCursorOnCurrent()
		{
			this.mCursorUnit = this.mBattle.CurrentUnit;
			this.mUnitCursor.SetActive(true);
		}

		private void HideUnitCursor(Unit unit)
		{
			if (this.mCursorUnit == unit)
			{
				this.mCursorUnit = null;
				this.mUnitCursor.SetActive(false);
			}
		}

		private void UpdateMarkers()
		{
			if (this.mBattle.CurrentUnit == null)
			{
				return;
			}
			TacticsUnitController controller = this.FindUnitController(this.mBattle.CurrentUnit);
			if (controller == null)
			{
				return;
			}
			this.mUnitCursor.transform.position = controller.transform.position;
			if (this.mBlockedGridMarker.activeSelf != this.mDisplayBlockedGridMarker)
			{
				this.mBlockedGridMarker.SetActive(this.mDisplayBlockedGridMarker);
				Debug.Log("blocked marker " + (this.mDisplayBlockedGridMarker ? "shown" : "hidden"));
			}
			this.mBlockedGridMarker.transform.position = controller.transform.position;
		}

		// Gauge art is missing: the controller makes a blank gauge.
		private GameObject GetGaugeTemplateFor(Unit unit)
		{
			return null;
		}

		private void HideAllHPGauges()
		{
			for (int i = 0; i < this.mTacticsUnits.Count; i++)
			{
				this.mTacticsUnits[i].ShowHPGauge(false);
			}
		}

		// Gimmick icons are art that does not exist here.
		private void DeleteOnGimmickIcon()
		{
		}

		/// <summary>
		/// Shows a damage the battle has applied: the gauge goes back to the HP before it and runs
		/// down; attacks pop their number (condition damage popped at the unit's end).
		/// </summary>
		private void ShowDamage(LogDamage log)
		{
			TacticsUnitController controller = this.FindUnitController(log.self);
			if (controller == null)
			{
				return;
			}
			if (log.user != null)
			{
				this.PopupDamageNumber(controller.transform.position, log.damage);
			}
			controller.ResetHPGauge();
			controller.UpdateHPRelative(log.damage, 0f);
			controller.UpdateHPRelative(-log.damage, 0.5f);
			controller.ShowHPGauge(true);
			if (log.self.IsDead)
			{
				controller.SetVisible(false);
				Debug.Log("dead: " + log.self.UnitName);
			}
		}

		private void PopupDamageNumber(Vector3 position, int damage)
		{
			if (damage < 0)
			{
				this.PopupHpHealNumber(position, -damage);
				return;
			}
			Debug.Log("popup: damage " + damage + " at " + position);
		}

		private void PopupDamageDsgNumber(Vector3 position, int damage, SkillDmgDispType type)
		{
			Debug.Log("popup: damage " + damage + " (" + type + ") at " + position);
		}

		private void PopupHpHealNumber(Vector3 position, int value)
		{
			Debug.Log("popup: heal " + value + " at " + position);
		}
	}
}
