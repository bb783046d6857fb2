/*
 * Declares the battle scene's private callback delegates, the enums for exit requests, target
 * actions, disconnects, multiplayer commands and message headers, and two small structs for target
 * selection and treasure spawns, then loads everything the tactics map needs.
 * LoadAssetsForTacticsScene is a coroutine that waits for downloads, queues unit, BGM and optional
 * UI assets, and loads and activates the map scene. It then waits for mTacticsSceneRoot to become
 * non-null, builds a hidden TacticsUnitController for each entered unit, and waits for their
 * partial loads. After that it instantiates skill scene prefabs, restores treasure counts and cast
 * states when a suspended start is allowed, and loads the map's event script before setting
 * mMapReady. Load progress is written into mLoadProgress_Scene and mLoadProgress_Animation and
 * pushed to UpdateLoadProgress as each phase advances.
 */
using GR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
    [AddComponentMenu("Scripts/SRPG/Scene/Battle")]
    public partial class SceneBattle : Scene
    {
        private delegate void UnitFocusEvent(TacticsUnitController controller);
        private delegate void UnitClickEvent(TacticsUnitController controller);
        private delegate void FocusTargetEvent(Unit unit);
        private delegate void GridClickEvent(Grid grid);
        private delegate void ScreenClickEvent(Vector2 position);
        private delegate void CancelTargetSelectEvent();

        private delegate void SelectTargetEvent(Unit unit);

        private delegate void SelectTargetPositionWithSkill(int x, int y, SkillData skill, bool bUnitTarget);

        private delegate void SelectTargetPositionWithItem(int x, int y, ItemData item);

        private delegate void SelectTargetCallback();

        public delegate void StateTransitionRequest(StateTransitionTypes type);

        public enum ExitRequests
        {
            None,
            End,
            Restart
        }

        public enum TargetActionTypes
        {
            None,
            Attack,
            Skill,
            Heal
        }

        public enum ENotifyDisconnectedPlayerType
        {
            NORMAL,
            OWNER,
            OWNER_AND_I_AM_OWNER,
        }

        private enum EDisconnectType
        {
            DISCONNECTED,
            BAN,
            SEQUENCE_ERROR
        }

        private enum UnitMarkerTypes
        {
            Target,
            Enemy,
            Assist
        }

        public delegate void QuestEndEvent();
        
        private enum eCsImage
		{
			U2_MAIN,
			U2_SUB,
			UE_MAIN,
			UE_SUB,
			MAX,
		}
        private enum EMultiPlayCommand
        {
            NOP,
            MOVE_START,
            MOVE,
            GRID_XY,
            MOVE_END,
            MOVE_CANCEL,
            ENTRY_BATTLE,
            GRID_EVENT,
            UNIT_END,
            UNIT_TIME_LIMIT,
            UNIT_XYDIR,
            POS_ROT,
            ROUTE_POINT,
            NUM
        }

        private enum EMultiPlayRecvDataHeader
        {
            NOP,
            INPUT,
            CHECK,
            GOODJOB,
            CONTINUE,
            IGNORE_MY_DISCONNECT,
            FINISH_LOAD,
            REQUEST_RESUME,
            RESUME_INFO,
            RESUME_SUCCESS,
            SYNC,
            SYNC_RESUME,
            VS_RETIRE,
            VS_RETIRE_COMFIRM,
            CHEAT_MOVE,
            CHEAT_MP,
            CHEAT_RANGE,
            NUM
        }

        public enum StateTransitionTypes
        {
            Forward,
            Back,
            OnClick_DecideButton,
        }

        public enum CHEAT_TYPE
        {
            MOVE,
            MP,
            RANGE,
        }

        /// <summary>
        /// Bundles the inputs of one target selection: the item or skill being used, a cancel
        /// callback, an accept callback held as object, and the default, current and throw targets.
        /// </summary>
        private struct TargetSelectorParam
        {
            public ItemData Item;

            public SkillData Skill;

            public SelectTargetCallback OnCancel;

            public object OnAccept;

            public Unit DefaultTarget;

            public bool AllowTargetChange;

            public bool IsThrowTargetSelect;

            public Unit DefaultThrowTarget;

            public Unit ThrowTarget;
        }

        /// <summary>
        /// Pairs a world position with the drop of the unit it came from.
        /// </summary>
        private struct TreasureSpawnInfo
        {
            public Vector3 Position;

            public Unit.UnitDrop Drop;
        }
        /// <summary>
        /// Must be driven by StartCoroutine; each yield hands control back to Unity until the
        /// awaited condition or frame arrives.
        /// </summary>
        private IEnumerator LoadAssetsForTacticsScene()
		{
			DebugUtility.Log("////////////////////////////////////////////////////////");
			GC.Collect();
			yield return new WaitForSeconds(0.5f);
			// Lets any download already in progress finish before more assets are queued.
			while (!AssetDownloader.isDone)
			{
				yield return null;
			}
			DownloadUtility.PrepareInventoryAssets();
			// Every unit in mBattle.Units is queued, including units that are not entered and so
			// get no controller below.
			int unitIndex = 0;
			while (unitIndex < mBattle.Units.Count)
			{
				DownloadUtility.DownloadUnit(mBattle.Units[unitIndex], true);
				unitIndex++;
			}
			// The BGM needs two files sharing the map's BGMName as their base, one with .acb and
			// one with .awb.
			AssetManager.PrepareAssets("StreamingAssets/" + mBattle.CurrentMap.BGMName + ".acb");
			AssetManager.PrepareAssets("StreamingAssets/" + mBattle.CurrentMap.BGMName + ".awb");
			if (BackgroundDownloader.Instance.IsEnabled)
			{
				AssetManager.PrepareAssets("UI/QuestAssets");
				AssetManager.PrepareAssets("SkillSplash/splash_base");
				AssetManager.PrepareAssets("SGDevelopment/Tutorial/Tutorial_Guidance");
			}
			// For this quest ID, a nonzero "BattleTutorial" preference removes the battle tutorial
			// so a completed tutorial is not replayed.
			if (GlobalVars.SelectedQuestID == "QE_OP_0002")
			{
				if (PlayerPrefs.GetInt("BattleTutorial", 0) != 0)
				{
					MonoSingleton<GameManager>.Instance.RemoveBattleTutorial();
					DebugUtility.LogWarning("Completed battle tutorial, not doing it again");
				}
			}
			// Assets queued above are fetched only when the downloader has work left; the
			// coroutine then blocks until it reports done.
			if (!AssetDownloader.isDone)
			{
				AssetDownloader.StartDownload(false, true, System.Threading.ThreadPriority.Normal);
				while (!AssetDownloader.isDone)
				{
					yield return null;
				}
			}
			// mTacticsSceneRoot is cleared before OnLoadTacticsScene is registered, so the wait
			// loop further down only ends once a root has been assigned during this load.
			TacticsSceneSettings.AutoDeactivateScene = true;
			mTacticsSceneRoot = null;
			CriticalSection.Enter(CriticalSections.SceneChange);
			SceneAwakeObserver.AddListener(new SceneAwakeObserver.SceneEvent(OnLoadTacticsScene));
			SceneRequest tacScene = null;
			// A failure to start the load is logged with the quest iname and the map scene name.
			try
			{
				tacScene = AssetManager.LoadSceneAsync(mBattle.CurrentMap.MapSceneName, true);
			}
			catch (Exception)
			{
				DebugUtility.LogError("シーンのロードに失敗しました : QuestIname = " + Battle.GetQuest().iname + ",QuestScene = " + mBattle.CurrentMap.MapSceneName);
			}
			// Activation is requested once the request allows it; ActivateScene is called again
			// after isDone.
			while (!tacScene.canBeActivated)
			{
				yield return new WaitForEndOfFrame();
			}
			tacScene.ActivateScene();
			while (!tacScene.isDone)
			{
				yield return new WaitForEndOfFrame();
				// Scene progress is copied every frame so the loading display keeps moving while
				// the map streams in.
				mLoadProgress_Scene = tacScene.progress;
				UpdateLoadProgress();
			}
			tacScene.ActivateScene();
			while (mTacticsSceneRoot == null)
			{
				yield return new WaitForEndOfFrame();
			}
			// The grid mesh matches the map size, and the camera targets its middle; a 10 by 8 map
			// gives a target of (5, 4).
			mTacticsSceneRoot.GenerateGridMesh(mBattle.CurrentMap.Width, mBattle.CurrentMap.Height);
			TacticsSceneSettings.SetScenesActive(true);
			SetCameraTarget((float)mBattle.CurrentMap.Width / 2f, (float)mBattle.CurrentMap.Height / 2f);
			CalcGridHeights();
			using (List<Unit>.Enumerator enumerator = mBattle.Units.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Unit unit = enumerator.Current;
					// Sub units and units that are not entered get no controller; dead player
					// units are skipped too, but dead enemies still get one.
					if (!unit.IsEntry || unit.IsSub)
					{
						continue;
					}
					if (unit.Side == EUnitSide.Player && unit.IsDead)
					{
						continue;
					}
					GameObject objUnit = new GameObject(unit.UnitName);
					TacticsUnitController controller = objUnit.AddComponent<TacticsUnitController>();
					controller.SetupUnit(unit);
					// Keeps the model hidden until SetVisible is called in the final pass below.
					controller.KeepUnitHidden = true;
					controller.InitHPGauge(OverlayCanvas, GetGaugeTemplateFor(unit));
					unit.LoadBattleVoice();
					if (Battle.IsMultiPlay)
					{
						// The owner is matched by playerIndex among the started players; Find
						// yields null when no player matches.
						JSON_MyPhotonPlayerParam ownerPlayer = PunMonoSingleton<MyPhoton>.Instance.GetMyPlayersStarted().Find((JSON_MyPhotonPlayerParam p) => p.playerIndex == unit.OwnerPlayerIndex);
						controller.CreateOwnerIndexUI(OverlayCanvas, mUnitOwnerIndex, ownerPlayer);
						controller.ShowOwnerIndexUI(false);
						if (Battle.IsMultiVersus)
						{
							// Player units clone the player cursor and all others the enemy
							// cursor; both templates are deactivated so only the clones show.
							GameObject template = (unit.Side == EUnitSide.Player) ? mVersusPlayerTarget : mVersusEnemyTarget;
							mVersusPlayerTarget.gameObject.SetActive(false);
							mVersusEnemyTarget.gameObject.SetActive(false);
							controller.CreateVersusCursor(template);
							controller.ShowVersusCursor(true);
							controller.PlayVersusCursor(false);
						}
					}
					objUnit.transform.parent = mTacticsSceneRoot.transform;
					objUnit.transform.position = CalcGridCenter(mBattle.GetUnitGridPosition(unit));
					mTacticsUnits.Add(controller);
				}
			}
			// Averages LoadProgress over all controllers, for example 1, 0.5 and 0 give 0.5, and
			// repeats each frame until every controller reports IsLoadedPartially.
			while (true)
			{
				float progress = 0f;
				int controllerIndex = 0;
				while (controllerIndex < mTacticsUnits.Count)
				{
					progress += mTacticsUnits[controllerIndex].LoadProgress;
					controllerIndex++;
				}
				progress /= (float)mTacticsUnits.Count;
				mLoadProgress_Animation = progress;
				UpdateLoadProgress();
				bool allLoaded = true;
				for (int k = 0; k < mTacticsUnits.Count; k++)
				{
					if (!mTacticsUnits[k].IsLoadedPartially)
					{
						allLoaded = false;
						break;
					}
				}
				if (allLoaded)
				{
					break;
				}
				yield return new WaitForEndOfFrame();
			}
			// Collects each distinct skill scene name across all units' battle skills, so a scene
			// shared by several skills is loaded once.
			List<string> sceneNames = new List<string>();
			List<LoadRequest> sceneRequests = new List<LoadRequest>();
			for (int l = 0; l < mBattle.Units.Count; l++)
			{
				Unit battleUnit = mBattle.Units[l];
				for (int m = 0; m < battleUnit.BattleSkills.Count; m++)
				{
					SkillParam skillParam = battleUnit.BattleSkills[m].SkillParam;
					if (!string.IsNullOrEmpty(skillParam.SceneName) && !sceneNames.Contains(skillParam.SceneName))
					{
						sceneNames.Add(skillParam.SceneName);
					}
				}
			}
			for (int n = 0; n < sceneNames.Count; n++)
			{
				sceneRequests.Add(AssetManager.LoadAsync<GameObject>(AssetPath.SkillScene(sceneNames[n])));
			}
			// Requests are awaited in order; each loaded prefab is instantiated inactive and kept
			// only if it carries BattleSceneSettings, otherwise the instance is destroyed.
			for (int o = 0; o < sceneRequests.Count; o++)
			{
				while (!sceneRequests[o].isDone)
				{
					yield return sceneRequests[o];
				}
				if (sceneRequests[o].asset != null)
				{
					GameObject prefab = sceneRequests[o].asset as GameObject;
					GameObject sceneObject = UnityEngine.Object.Instantiate(prefab);
					sceneObject.SetActive(false);
					BattleSceneSettings settings = sceneObject.GetComponent<BattleSceneSettings>();
					if (settings != null)
					{
						// Renaming to the prefab's name drops the suffix Unity adds to
						// instantiated clones.
						settings.name = prefab.name;
						mBattleScenes.Add(settings);
						continue;
					}
					UnityEngine.Object.Destroy(sceneObject.gameObject);
				}
			}
			yield return new WaitForEndOfFrame();
			// When true, state from the resumed battle is restored: each dead non-gimmick enemy
			// whose drop has items adds one to the treasure count.
			bool isTreasureChange = Battle.CheckEnableSuspendStart();
			if (isTreasureChange)
			{
				for (int p = 0; p < mBattle.Units.Count; p++)
				{
					Unit enemyUnit = mBattle.Units[p];
					if (enemyUnit.IsGimmick || enemyUnit.Side != EUnitSide.Enemy)
					{
						continue;
					}
					if (enemyUnit.IsDead && enemyUnit.Drop.items.Count > 0)
					{
						AddTreasureCount(1);
					}
				}
			}
			for (int j = 0; j < mTacticsUnits.Count; j++)
			{
				TacticsUnitController controller = mTacticsUnits[j];
				bool visible = true;
				if (isTreasureChange)
				{
					// Disabled gimmicks are deactivated and each counts as one treasure.
					if (controller.Unit.IsGimmick && controller.Unit.IsDisableGimmick())
					{
						controller.gameObject.SetActive(false);
						AddTreasureCount(1);
					}
					// Player units get their bad status refreshed; a unit casting a Jump skill
					// stays hidden and enters its jump state, while any other pending cast shows
					// the charge icon.
					if (controller.Unit.Side == EUnitSide.Player)
					{
						controller.UpdateBadStatus();
						SkillData castSkill = controller.Unit.CastSkill;
						if (castSkill != null)
						{
							if (castSkill.CastType == ECastTypes.Jump)
							{
								visible = false;
								controller.SetCastJump();
							}
							else
							{
								controller.ChargeIcon.Open();
							}
						}
					}
				}
				// Every controller's HP gauge starts hidden, whatever its visibility.
				controller.SetVisible(visible);
				controller.ShowHPGauge(false);
			}
			RefreshJumpSpots();
			GameObject questStatus = GameObjectID.FindGameObject(mBattleUI.QuestStatusID);
			if (questStatus != null)
			{
				GameParameter.UpdateAll(questStatus);
			}
			// The event script is optional; when a map names one it is loaded from Events and its
			// triggers are reset before use.
			if (!string.IsNullOrEmpty(mBattle.CurrentMap.EventSceneName))
			{
				LoadRequest req = GameUtility.LoadResourceAsyncChecked<EventScript>("Events/" + mBattle.CurrentMap.EventSceneName);
				if (!req.isDone)
				{
					yield return req.StartCoroutine();
				}
				mEventScript = req.asset as EventScript;
				if (req.asset != null)
				{
					mEventScript.ResetTriggers();
				}
			}
			// Unused assets are unloaded before mMapReady is set.
			yield return AssetManager.UnloadUnusedAssets();
			mMapReady = true;
			// Background downloading starts only when bit 0 of the tutorial flags is clear and
			// asset bundles are in use.
			if ((MonoSingleton<GameManager>.Instance.Player.TutorialFlags & 0x1) == 0L && GameUtility.Config_UseAssetBundles.Value)
			{
				BackgroundDownloader.Instance.StartBackgroundDownload(GlobalVars.SelectedQuestID);
			}
		}
    }
}
