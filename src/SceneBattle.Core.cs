using GR;
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// The scene's lifecycle, its state machine, the wiring of the battle UI and the quest's flow
	/// between the states.
	/// </summary>
	public partial class SceneBattle : Scene
	{
		// Triggers of the map's event script.
		private const int EventTriggerMapStart = 0;
		private const int EventTriggerWin = 1;

		public static SceneBattle Instance;

		public ExitRequests ExitRequest;
		public QuestEndEvent OnQuestEnd = delegate { };

		private BattleCore mBattle;
		private QuestParam mCurrentQuest;
		private State<SceneBattle> mState;
		private StateTransitionRequest mOnRequestStateChange;
		private BattleUI mBattleUI;
		private BattleUI_MultiPlay mBattleUI_MultiPlay;
		private TouchController mTouchController;
		private TacticsSceneSettings mTacticsSceneRoot;
		private List<TacticsUnitController> mTacticsUnits = new List<TacticsUnitController>();
		private List<BattleSceneSettings> mBattleScenes = new List<BattleSceneSettings>();
		private EventScript mEventScript;
		private EventScript.Sequence mEventSequence;
		private TutorialTrigger[] mTutorialTriggers;
		private GameObject mVersusPlayerTarget;
		private GameObject mVersusEnemyTarget;
		private GameObject mAutoHealEffectTemplate;
		private GameObject mMapAddGemEffectTemplate;
		private GameObject mUnitOwnerIndex;
		private TargetSelectorParam mTargetSelectorParam;
		private SkillData mSkill;
		private IntVector2 mSkillTarget;
		private bool mFirstTurn = true;
		private bool mMapReady;
		private bool mExecDisconnected;
		private bool mQuestResultSent;
		private bool mIsFirstWin;
		private bool mDownloadTutorialAssets;
		private int mFirstContact;
		private int mUnitStartCount;
		private int mUnitStartCountTotal;
		private int mPauseReqCount;
		private int mNumHotTargets;
		private int mTreasureCount;
		private float mLoadProgress_Scene;
		private float mLoadProgress_Animation;
		private SkillDmgDispType mSkillDamageDispType;
		private QuestStates mStartQuestState;
		private Unit mLastPlayerSideUseSkillUnit;

		public BattleCore Battle
		{
			get { return this.mBattle; }
		}

		public QuestParam CurrentQuest
		{
			get { return this.mCurrentQuest; }
		}

		public Canvas OverlayCanvas { get; private set; }

		public int UnitStartCountTotal
		{
			get { return this.mUnitStartCountTotal; }
		}

		public bool IsPlayingArenaQuest
		{
			get { return this.mCurrentQuest.type == QuestTypes.Arena; }
		}

		public bool IsPlayingMultiQuest
		{
			get { return this.mCurrentQuest.type == QuestTypes.Multi; }
		}

		/// <summary>The name of the state the scene is in.</summary>
		public string StateName
		{
			get { return this.mState != null ? this.mState.GetType().Name : null; }
		}

		private string QuestStateKey
		{
			get { return "QuestState." + this.mCurrentQuest.iname; }
		}

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			GameManager gm = MonoSingleton<GameManager>.Instance;
			this.mBattle = new BattleCore();
			// No battle start request exists: the battle's id is made here, for the server to tell battles apart.
			this.mBattle.Load(GlobalVars.SelectedQuestID, gm.MasterParam, gm.Player, GlobalVars.SelectedSupport, System.DateTime.UtcNow.Ticks, 0);
			this.mCurrentQuest = this.mBattle.GetQuest();
			// The arena's result is the server's own: nothing is submitted, so the result view never waits for it.
			this.mQuestResultSent = this.IsPlayingArenaQuest;
			this.InitMultiPlay();
			this.mStartQuestState = (QuestStates)PlayerPrefs.GetInt(this.QuestStateKey, (int)QuestStates.New);
			this.CreateUI();
			this.GotoMapStart();
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private void Update()
		{
			if (this.mEventSequence != null && !this.mEventSequence.IsPlaying)
			{
				UnityEngine.Object.Destroy(this.mEventSequence.gameObject);
				this.mEventSequence = null;
			}
			this.UpdateMultiPlay();
			if (this.mState != null)
			{
				this.mState.Update(this);
			}
		}

		private void LateUpdate()
		{
			this.UpdateCamera();
			this.UpdateMarkers();
		}

		private void CreateUI()
		{
			this.OverlayCanvas = this.AddChild("OverlayCanvas").AddComponent<Canvas>();
			this.mBattleUI = this.AddChild("BattleUI").AddComponent<BattleUI>();
			this.mBattleUI.OnButton = this.OnUIButton;
			if (this.mBattle.IsMultiPlay)
			{
				this.mBattleUI_MultiPlay = this.AddChild("BattleUI_MultiPlay").AddComponent<BattleUI_MultiPlay>();
			}
			this.mTouchController = this.AddChild("TouchController").AddComponent<TouchController>();
			this.mCamera = this.AddChild("BattleCamera").AddComponent<Camera>();
			this.mUnitCursor = this.AddChild("UnitCursor");
			this.mBlockedGridMarker = this.AddChild("BlockedGridMarker");
			this.mVersusPlayerTarget = this.AddChild("VersusPlayerTarget");
			this.mVersusEnemyTarget = this.AddChild("VersusEnemyTarget");
			this.mUnitCursor.SetActive(false);
			this.mBlockedGridMarker.SetActive(false);
		}

		private GameObject AddChild(string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(this.transform, false);
			return child;
		}

		private void DestroyUI()
		{
			UnityEngine.Object.Destroy(this.mBattleUI.gameObject);
			if (this.mBattleUI_MultiPlay != null)
			{
				UnityEngine.Object.Destroy(this.mBattleUI_MultiPlay.gameObject);
			}
			UnityEngine.Object.Destroy(this.OverlayCanvas.gameObject);
		}

		private void CloseBattleUI()
		{
			this.mBattleUI.OnQuestEnd();
		}

		// A player unit that a continue revives is back on the map; its controller went with its death.
		private void AddUnitController(Unit unit)
		{
			TacticsUnitController controller = new GameObject(unit.UnitName).AddComponent<TacticsUnitController>();
			controller.SetupUnit(unit);
			controller.InitHPGauge(this.OverlayCanvas, this.GetGaugeTemplateFor(unit));
			controller.transform.parent = this.mTacticsSceneRoot.transform;
			controller.transform.position = this.CalcGridCenter(unit.x, unit.y);
			this.mTacticsUnits.Add(controller);
		}

		// ---- state machine ----

		public void GotoState<T>() where T : State<SceneBattle>, new()
		{
			if (this.mState != null)
			{
				this.mState.End(this);
			}
			this.mState = new T();
			this.mState.self = this;
			System.Type type = typeof(T);
			Debug.Log("state: " + (type.IsGenericType ? "wait signal, then " + type.GetGenericArguments()[0].Name : type.Name));
			this.mState.Begin(this);
		}

		public void GotoState_WaitSignal<T>() where T : State<SceneBattle>, new()
		{
			this.GotoState<State_WaitSignal<T>>();
		}

		public bool IsInState<T>() where T : State<SceneBattle>
		{
			return this.mState is T;
		}

		private class State_WaitSignal<T> : State<SceneBattle> where T : State<SceneBattle>, new()
		{
			// The signal: an event script or a gauge still playing.
			public override void Update(SceneBattle self)
			{
				if ((self.mEventSequence == null || !self.mEventSequence.IsPlaying) && !self.IsHPGaugeChanging)
				{
					self.GotoState<T>();
				}
			}
		}

		// The battle UI's buttons: OK and Back (Cancel) go forward and back, Decide decides, End
		// and Restart answer the result view, Skip asks for the arena's skip (taken at the next
		// command, at once in the player's); the rest are map commands.
		private void OnUIButton(string button)
		{
			switch (button)
			{
				case "OK":
					this.RequestStateChange(StateTransitionTypes.Forward);
					break;
				case "Back":
				case "Cancel":
					this.RequestStateChange(StateTransitionTypes.Back);
					break;
				case "Decide":
					this.RequestStateChange(StateTransitionTypes.OnClick_DecideButton);
					break;
				case "End":
					this.ExitRequest = ExitRequests.End;
					break;
				case "Restart":
					this.ExitRequest = ExitRequests.Restart;
					break;
				case "Skip":
					this.mBattle.IsArenaSkip = true;
					if (this.IsInState<State_MapCommand>())
					{
						this.GotoMapCommand();
					}
					break;
				default:
					State_MapCommand command = this.mState as State_MapCommand;
					if (command != null)
					{
						command.OnCommand(button);
					}
					break;
			}
		}

		private void RequestStateChange(StateTransitionTypes type)
		{
			if (this.mOnRequestStateChange != null)
			{
				this.mOnRequestStateChange(type);
			}
		}

		// ---- flow ----

		private void GotoMapStart()
		{
			this.GotoState<State_MapStart>();
		}

		/// <summary>
		/// The current unit's command: the player's menu, another player's replay in multiplayer,
		/// or the auto unit's action; after the arena's skip the battle decides itself.
		/// </summary>
		private void GotoMapCommand()
		{
			Unit unit = this.mBattle.CurrentUnit;
			if (this.mBattle.IsArenaSkip)
			{
				this.mBattle.ArenaSkip();
				this.GotoState<State_WaitForLog>();
			}
			else if (this.mBattle.IsUnitAuto(unit))
			{
				this.GotoState<State_MapCommandAI>();
			}
			else if (this.mBattle.IsMultiPlay && unit.OwnerPlayerIndex != PunMonoSingleton<MyPhoton>.Instance.MyPlayerIndex)
			{
				if (this.mBattle.IsMultiVersus)
				{
					this.GotoState<State_MapCommandVersus>();
				}
				else
				{
					this.GotoState<State_MapCommandMultiPlay>();
				}
			}
			else
			{
				this.GotoState<State_MapCommand>();
			}
		}

		private void TriggerWinEvent()
		{
			if (this.mEventScript != null && this.mBattle.GetQuestResult() == BattleCore.QuestResult.Win)
			{
				this.mEventSequence = this.mEventScript.OnStart(EventTriggerWin);
			}
			this.GotoState_WaitSignal<State_PreQuestResult>();
		}

		private void RemoveLog()
		{
			this.mBattle.Logs.Dequeue();
		}

		/// <summary>
		/// Moves the current unit in the battle to the cell its controller stands on. Where the
		/// unit may not stop, the controller goes back to the unit's cell and false is returned.
		/// With check set, only tells whether it could move there.
		/// </summary>
		private bool ApplyUnitMovement(bool check)
		{
			Unit unit = this.mBattle.CurrentUnit;
			TacticsUnitController controller = this.FindUnitController(unit);
			IntVector2 cell = this.CalcCoord(controller.CenterPosition);
			GridMap<int> access = this.CreateCurrentAccessMap(true);
			bool ok = access.isValid(cell.x, cell.y) && access.get(cell.x, cell.y) >= 0;
			if (check)
			{
				return ok;
			}
			if (!ok)
			{
				cell = new IntVector2(unit.x, unit.y);
			}
			controller.CancelAction();
			controller.transform.position = this.CalcGridCenter(cell.x, cell.y);
			if (cell.x != unit.x || cell.y != unit.y)
			{
				this.mBattle.Move(unit, cell.x, cell.y, controller.CalcUnitDirectionFromRotation());
				this.SendInputMoveEnd(unit, false);
			}
			return ok;
		}

		private void GotoSelectTarget(SkillData skill, SelectTargetCallback cancel, SelectTargetPositionWithSkill accept, Unit defaultTarget, bool allowTargetChange)
		{
			this.mTargetSelectorParam = new TargetSelectorParam();
			this.mTargetSelectorParam.Skill = skill;
			this.mTargetSelectorParam.OnCancel = cancel;
			this.mTargetSelectorParam.OnAccept = accept;
			this.GotoState<State_SelectTargetV2>();
		}

		private void GotoSkillSelect()
		{
			this.mBattleUI.SkillWindow.Setup(this.mBattle.CurrentUnit);
			UIUtility.ShowView(this.mBattleUI.SkillWindow.gameObject, true);
			this.GotoState<State_SelectSkillV2>();
		}

		/// <summary>
		/// The current unit uses skill on cell (x, y) from the cell it stands on. A unit that has
		/// acted, cannot pay for the skill or cannot stop where it stands goes back to its command.
		/// </summary>
		private void OnSelectSkillTarget(int x, int y, SkillData skill, bool bUnitTarget)
		{
			Unit unit = this.mBattle.CurrentUnit;
			if (unit.IsActed || !unit.CheckEnableUseSkill(skill, false) || !this.ApplyUnitMovement(false))
			{
				this.GotoMapCommand();
				return;
			}
			this.mSkill = skill;
			this.mSkillTarget = new IntVector2(x, y);
			this.GotoState<State_PrepareSkill>();
		}

		private void OnUnitStart(Unit unit)
		{
			this.mUnitStartCount++;
			this.mUnitStartCountTotal++;
			this.mUnitTime = 0f;
			TacticsUnitController controller = this.FindUnitController(unit);
			if (controller != null)
			{
				// A jump caster stays off the map until its skill lands.
				controller.SetVisible(!IsJumping(unit));
				this.InterpCameraTarget(controller);
			}
			this.SetMoveCamera();
			this.RefreshJumpSpots();
			UnitQueue.Instance.Refresh(0);
			Debug.Log("unit start: " + unit.UnitName + " (" + unit.Side + ")");
		}

		private void OnLoadTacticsScene(GameObject sceneRoot)
		{
			this.mTacticsSceneRoot = sceneRoot.GetComponent<TacticsSceneSettings>();
			this.mTutorialTriggers = sceneRoot.GetComponentsInChildren<TutorialTrigger>(true);
			CriticalSection.Leave(CriticalSections.SceneChange);
		}

		private void UpdateLoadProgress()
		{
			ProgressWindow.SetLoadProgress((this.mLoadProgress_Scene + this.mLoadProgress_Animation) * 0.5f);
		}

		private void AddTreasureCount(int count)
		{
			this.mTreasureCount += count;
			Debug.Log("treasure: " + this.mTreasureCount);
		}

		private void ArenaActionCountSet(int count)
		{
			Debug.Log("arena actions: " + count);
		}

		// Combination auras are art that does not exist here.
		private void ToggleRenkeiAura(bool enable)
		{
		}

		// ---- result ----

		// The quest's state is kept on this machine: cleared on a win, challenged otherwise.
		private void SaveResult()
		{
			bool win = this.mBattle.GetQuestResult() == BattleCore.QuestResult.Win;
			this.mIsFirstWin = win && this.mStartQuestState != QuestStates.Cleared;
			QuestStates state = win ? QuestStates.Cleared : (this.mStartQuestState == QuestStates.New ? QuestStates.Challenged : this.mStartQuestState);
			PlayerPrefs.SetInt(this.QuestStateKey, (int)state);
		}

		/// <summary>
		/// Online the result goes to the game server; offline nothing is sent. In a room, the other
		/// started players with a FUID who are not among the player's multi friends are first contacts.
		/// </summary>
		private void SubmitResult()
		{
			if (this.IsInRoom)
			{
				MyPhoton photon = PunMonoSingleton<MyPhoton>.Instance;
				List<MultiFuid> friends = MonoSingleton<GameManager>.Instance.Player.MultiFuids;
				this.mFirstContact = photon.GetMyPlayersStarted().FindAll(p => p.playerIndex != photon.MyPlayerIndex && !string.IsNullOrEmpty(p.FUID) && !friends.Exists(f => f.fuid == p.FUID)).Count;
			}
			if (Network.Mode != Network.EConnectMode.Online)
			{
				this.mQuestResultSent = true;
				return;
			}
			Network.RequestAPI(new ReqBtlComEnd(this.mBattle.BtlID, this.mBattle.GetQuestResult(), this.mBattle.GetQuestRecord(), this.OnSubmitResult), false);
		}

		private void OnSubmitResult(WWWResult www)
		{
			if (Network.IsError)
			{
				FlowNode_Network.Retry();
				return;
			}
			Network.RemoveAPI();
			this.mQuestResultSent = true;
		}

		private void ExitScene()
		{
			GameUtility.RequestScene("Home");
		}

		// ---- states ----

		/// <summary>Loads the current map, then starts it once its start event has played.</summary>
		private class State_MapStart : State<SceneBattle>
		{
			public override void Begin(SceneBattle self)
			{
				if (self.mTacticsSceneRoot != null)
				{
					UnityEngine.Object.Destroy(self.mTacticsSceneRoot.gameObject);
					self.mTacticsSceneRoot = null;
				}
				for (int i = 0; i < self.mBattleScenes.Count; i++)
				{
					UnityEngine.Object.Destroy(self.mBattleScenes[i].gameObject);
				}
				self.mBattleScenes.Clear();
				self.mEventScript = null;
				self.mMapReady = false;
				self.StartCoroutine(self.LoadAssetsForTacticsScene());
			}

			public override void Update(SceneBattle self)
			{
				if (!self.mMapReady)
				{
					return;
				}
				if (self.mEventScript != null)
				{
					self.mEventSequence = self.mEventScript.OnStart(EventTriggerMapStart);
				}
				self.mBattle.MapStart();
				self.GotoState_WaitSignal<State_WaitForLog>();
			}
		}

		/// <summary>Hands the head log to its state; with none left, the current unit's command.</summary>
		private class State_WaitForLog : State<SceneBattle>
		{
			public override void Update(SceneBattle self)
			{
				if (self.IsHPGaugeChanging)
				{
					return;
				}
				BattleLogData log = self.mBattle.Logs.Peek;
				if (!(log is LogDamage))
				{
					self.HideAllHPGauges();
				}
				if (log == null)
				{
					self.GotoMapCommand();
				}
				else if (log is LogUnitEnd)
				{
					self.GotoState<State_UnitEnd>();
				}
				else if (log is LogAutoHeal)
				{
					self.GotoState<State_AutoHeal>();
				}
				else if (log is LogCast)
				{
					self.GotoState<State_PrepareCast>();
				}
				else if (log is LogMapEnd && self.mBattle.IsArenaSkip)
				{
					self.GotoState<State_ArenaSkipWait>();
				}
				else if (log is LogMapEnd)
				{
					self.GotoState<State_MapEndV2>();
				}
				else if (log is LogTurnEnd)
				{
					self.GotoState<State_TurnEnd>();
				}
				else
				{
					self.RemoveLog();
					if (log is LogUnitStart)
					{
						self.OnUnitStart(((LogUnitStart)log).self);
					}
					else if (log is LogDamage)
					{
						self.ShowDamage((LogDamage)log);
					}
				}
			}
		}
	}
}
