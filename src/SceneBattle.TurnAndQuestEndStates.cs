/*
 * Holds the battle scene's states for the end of a unit's action, the end of a turn, the end of a
 * map and of the quest, the result screen, continue, restart and exit, plus states for automatic
 * healing and cast preparation. Each state is a State<SceneBattle> whose Begin, Update and End run
 * against the scene, and its private helpers reach the scene through the state's own self
 * reference. Most states read the head of Battle.Logs with Peek, call RemoveLog and return to
 * State_WaitForLog. The quest-end states share scene fields such as mQuestResultSent, ExitRequest
 * and mExecDisconnected, so results are submitted at most once and exit waits for submission.
 */
namespace SRPG
{
	using GR;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;

	public partial class SceneBattle : Scene
	{
        private partial class State_UnitEnd : State<SceneBattle>
        {
            /// <summary>
            /// Notifies every tutorial trigger of the unit's end, with the controller's turn count,
            /// and only when the unit has a controller. It then hides cursor, grid and stick,
            /// prepares the shake and consumes the log, caching the unit and controller for Update.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                self.ToggleRenkeiAura(false);
                if (self.mTutorialTriggers != null)
                {
                    TacticsUnitController controller = self.FindUnitController(self.mBattle.CurrentUnit);
                    if (controller != null)
                    {
                        for (int j = 0; j < self.mTutorialTriggers.Length; j++)
                        {
                            self.mTutorialTriggers[j].OnUnitEnd(self.mBattle.CurrentUnit, controller.TurnCount);
                        }
                    }
                }
                // The multiplay check is sent only for units whose owner index is above zero.
                if (self.Battle.CurrentUnit.OwnerPlayerIndex > 0)
                {
                    self.SendCheckMultiPlay();
                }
                // The head log must be a LogUnitEnd here, because the direct cast throws for any
                // other type; it is read before RemoveLog at the end of Begin drops it.
                self.HideUnitCursor(((LogUnitEnd) self.mBattle.Logs.Peek).self);
                // The grid is hidden only when the unit is auto-controlled.
                if (self.mBattle.IsUnitAuto(self.mBattle.CurrentUnit))
                {
                    self.HideGrid();
                }
                if (self.mTouchController != null)
                {
                    self.mTouchController.IgnoreCurrentTouch();
                }
                SRPG.VirtualStick2 virtualStick = self.mBattleUI.VirtualStick;
                if (virtualStick != null)
                {
                    virtualStick.Visible = false;
                }
                // Cached on the state because Update needs the same unit to compare IsDead before
                // and after Battle.UnitEnd.
                this.mCurrentUnit = self.Battle.CurrentUnit;
                this.mController = self.FindUnitController(this.mCurrentUnit);
                if (null != this.mController)
                {
                    // InitShake records the start position and the facing vector; the shake only
                    // runs once Update sets ShakeStart.
                    this.mController.InitShake(this.mController.transform.position, this.mCurrentUnit.Direction.ToVector());
                    if (self.Battle.IsMultiVersus)
                    {
                        this.mController.PlayVersusCursor(false);
                    }
                }
                self.RemoveLog();
            }

            /// <summary>
            /// Nothing runs while HP gauges animate. Then, with no controller the unit ends at
            /// once; with a controller not yet shaking, UnitEnd runs and may start a shake; while
            /// shaking, the shake advances until IsShakeEnd.
            /// </summary>
            public override void Update(SceneBattle self)
            {
                if (!self.IsHPGaugeChanging)
                {
                    // A unit without a controller skips every damage effect and goes straight to
                    // State_WaitForLog after UnitEnd.
                    if (null == this.mController)
                    {
                        if (self.Battle.IsMultiPlay)
                        {
                            self.EndMultiPlayer();
                        }
                        self.Battle.UnitEnd();
                        if (self.IsPlayingArenaQuest)
                        {
                            self.ArenaActionCountSet(self.Battle.ArenaActionCount);
                        }
                        self.GotoState<State_WaitForLog>();
                    }
                    else if (!this.mController.ShakeStart)
                    {
                        if (self.Battle.IsMultiPlay)
                        {
                            self.EndMultiPlayer();
                        }
                        // Captured before UnitEnd so the code can tell whether UnitEnd changed the
                        // unit's dead flag.
                        bool wasDead = this.mCurrentUnit.IsDead;
                        self.Battle.UnitEnd();
                        if (self.IsPlayingArenaQuest)
                        {
                            self.ArenaActionCountSet(self.Battle.ArenaActionCount);
                        }
                        // A LogDamage at the head after UnitEnd is damage that UnitEnd produced;
                        // it is only peeked here, never removed.
                        LogDamage logDamage = self.Battle.Logs.Peek as LogDamage;
                        // A unit with condition damage that is still alive gets the shake; the
                        // damage number waits for the shake branch on later frames.
                        if ((logDamage != null) && (this.mCurrentUnit.IsUnitConditionDamage() && !this.mCurrentUnit.IsDead))
                        {
                            this.mController.ShakeStart = true;
                        }
                        else
                        {
                            // When the damage changed the dead flag, the number is popped
                            // immediately with no shake; a living unit with no condition damage
                            // gets no number here.
                            if ((logDamage != null) && (wasDead != this.mCurrentUnit.IsDead))
                            {
                                self.PopupDamageNumber(this.mController.transform.position, logDamage.damage);
                            }
                            self.GotoState<State_WaitForLog>();
                        }
                    }
                    else
                    {
                        // Example: as GetShakeProgress climbs from 0 to 1, the number pops on the
                        // first frame it reaches 0.3, and mIsPopDamage keeps it from popping
                        // again. The head log is assumed to be the LogDamage that started the
                        // shake.
                        this.mController.AdvanceShake();
                        if ((0.3f <= this.mController.GetShakeProgress()) && !this.mIsPopDamage)
                        {
                            this.mIsPopDamage = true;
                            LogDamage log = self.Battle.Logs.Peek as LogDamage;
                            // Any display type other than NONE uses the designated popup on
                            // SceneBattle.Instance instead of the plain damage number.
                            if (self.mSkillDamageDispType != SkillDmgDispType.NONE)
                            {
                                SceneBattle.Instance.PopupDamageDsgNumber(this.mController.transform.position, log.damage, self.mSkillDamageDispType);
                            }
                            else
                            {
                                self.PopupDamageNumber(this.mController.transform.position, log.damage);
                            }
                        }
                        // Returns each frame until the shake ends, so the state change happens
                        // only after the full animation.
                        if (!this.mController.IsShakeEnd())
                        {
                            return;
                        }
                        self.GotoState<State_WaitForLog>();
                    }
                }
            }

            /// <summary>
            /// Clears the first-turn flag once the first unit end finishes and removes every HP
            /// gauge and gimmick icon shown during the action.
            /// </summary>
            public override void End(SceneBattle self)
            {
                self.HideAllHPGauges();
                if (self.mFirstTurn)
                {
                    self.mFirstTurn = false;
                }
                self.DeleteOnGimmickIcon();
            }
        }

        /// <summary>
        /// A one-frame state: Begin sends the multiplay check and consumes the turn-end log, and
        /// the first Update leaves for State_MultiPlayRevive in multiplayer or State_WaitForLog
        /// otherwise.
        /// </summary>
        private class State_TurnEnd : State<SceneBattle>
        {
            public override void Begin(SceneBattle self)
            {
                self.SendCheckMultiPlay();
                self.RemoveLog();
            }

            public override void Update(SceneBattle self)
            {
                if (self.Battle.IsMultiPlay)
                {
                    self.GotoState<State_MultiPlayRevive>();
                }
                else
                {
                    self.GotoState<State_WaitForLog>();
                }
            }

            public override void End(SceneBattle self)
            {
            }
        }

        /// <summary>
        /// Only a win with a following map stays in the quest: the controller list is cleared, the
        /// map index advanced and GotoMapStart called. Every other case calls TriggerWinEvent.
        /// </summary>
        private class State_MapEndV2 : State<SceneBattle>
        {
            public override void Begin(SceneBattle self)
            {
                self.SendCheckMultiPlay();
                self.RemoveLog();
                BattleCore.QuestResult result = self.Battle.GetQuestResult();
                switch (result)
                {
                    case BattleCore.QuestResult.Win:
                        if (self.Battle.CheckNextMap())
                        {
                            // mTacticsUnits is cleared before IncrementMap and GotoMapStart, so no
                            // controller from the finished map remains listed.
                            self.mTacticsUnits.Clear();
                            self.Battle.IncrementMap();
                            self.GotoMapStart();
                        }
                        else
                        {
                            self.TriggerWinEvent();
                        }
                        break;

                    // Lose, Draw and any other result also go through TriggerWinEvent;
                    // GetQuestResult is read again in State_PreQuestResult.
                    default:
                        self.TriggerWinEvent();
                        break;
                }
            }
        }

        /// <summary>
        /// Unlocks touch input, consumes the log and tells the battle UI that both quest and map
        /// ended, then moves to State_PreQuestResult through the signal wait.
        /// </summary>
        private class State_ArenaSkipWait : State<SceneBattle>
        {
            public override void Begin(SceneBattle self)
            {
                SRPG_TouchInputModule.UnlockInput(false);
                self.RemoveLog();
                if (self.mBattleUI != null)
                {
                    self.mBattleUI.OnQuestEnd();
                    self.mBattleUI.OnMapEnd();
                }
                self.GotoState_WaitSignal<State_PreQuestResult>();
            }
        }

        private class State_PreQuestResult : State<SceneBattle>
        {
            /// <summary>
            /// Reads the quest result once and routes by it: Win and Draw go to State_Result, Lose
            /// goes to continue, result or exit, and any other value exits.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                BattleCore.QuestResult result = self.Battle.GetQuestResult();
                // Arena quests skip SaveResult and never set LastQuestResult.
                if (!self.IsPlayingArenaQuest)
                {
                    self.SaveResult();
                    GlobalVars.LastQuestResult.Set(result);
                }
                switch (result)
                {
                    case BattleCore.QuestResult.Win:
                        // Win branch: ignores own disconnect, raises OnQuestEnd, counts a
                        // multiplay challenge, submits non-arena results, then plays win UI,
                        // jingle and voice unless the quest is Silent.
                        self.SendIgnoreMyDisconnect();
                        self.OnQuestEnd.Invoke();
                        if (self.Battle.IsMultiPlay)
                        {
                            GR.MonoSingleton<GameManager>.Instance.Player.IncrementChallengeMultiNum();
                        }
                        // Arena wins do not call SubmitResult here.
                        if (!self.IsPlayingArenaQuest)
                        {
                            self.SubmitResult();
                        }
                        if (!self.CurrentQuest.Silent)
                        {
                            if (self.IsPlayingArenaQuest)
                            {
                                self.mBattleUI.OnArenaWin();
                            }
                            else if (self.Battle.IsMultiVersus)
                            {
                                self.mBattleUI.OnVersusWin();
                            }
                            else
                            {
                                self.mBattleUI.OnQuestWin();
                            }
                            GR.MonoSingleton<MySound>.Instance.PlayJingle("JIN_0002", 0f, null);
                            // Picks the voice speaker. In a skipped arena battle it is the leader,
                            // if the leader is a player-side entry that is not a sub. Otherwise it
                            // is the current unit, replaced by mLastPlayerSideUseSkillUnit when
                            // the current unit is not player-side and that field is set.
                            Unit speaker = null;
                            if (self.IsPlayingArenaQuest && self.Battle.IsArenaSkip)
                            {
                                speaker = self.Battle.Units.Find((u) => {
                                    if (u == self.Battle.Leader && u.Side == EUnitSide.Player && u.IsEntry && !u.IsSub)
                                    {
                                        return true;
                                    }
                                    return false;
                                });
                            }
                            else
                            {
                                speaker = self.Battle.CurrentUnit;
                                // Example: if an enemy's action ended the quest and a player unit
                                // used a skill earlier, that player unit speaks instead of the
                                // enemy.
                                if (speaker != null && speaker.Side != EUnitSide.Player && self.mLastPlayerSideUseSkillUnit != null)
                                {
                                    speaker = self.mLastPlayerSideUseSkillUnit;
                                }
                            }
                            if (speaker != null)
                            {
                                speaker.PlayBattleVoice("battle_0029");
                            }
                        }
                        // Co-op games show the multiplay win UI, while versus games only set
                        // mExecDisconnected.
                        if (self.mBattleUI_MultiPlay != null)
                        {
                            if (!self.Battle.IsMultiVersus)
                            {
                                self.mBattleUI_MultiPlay.OnQuestWin();
                            }
                            else
                            {
                                self.mExecDisconnected = true;
                            }
                        }
                        // Both paths lead to State_Result; only arena quests first restore the
                        // default sleep setting.
                        if (self.IsPlayingArenaQuest)
                        {
                            GameUtility.SetDefaultSleepSetting();
                            self.GotoState_WaitSignal<State_Result>();
                        }
                        else
                        {
                            self.GotoState_WaitSignal<State_Result>();
                        }
                        break;

                    // Lose branch: raises OnQuestEnd, shows the lose UI for the mode, co-op
                    // multiplay lose UI, and the lose jingle, then chooses the next state.
                    case BattleCore.QuestResult.Lose:
                        self.OnQuestEnd.Invoke();
                        if (self.IsPlayingArenaQuest)
                        {
                            self.mBattleUI.OnArenaLose();
                        }
                        else if (self.Battle.IsMultiVersus)
                        {
                            self.mBattleUI.OnVersusLose();
                        }
                        else
                        {
                            self.mBattleUI.OnQuestLose();
                        }
                        if ((self.mBattleUI_MultiPlay != null) && !self.Battle.IsMultiVersus)
                        {
                            self.mBattleUI_MultiPlay.OnQuestLose();
                        }
                        GR.MonoSingleton<MySound>.Instance.PlayJingle("JIN_0003", 0f, null);
                        // Solo routing: arena goes to the result, with the leader's voice when
                        // skipped; other quests offer continue unless CheckDisableContinue is
                        // true, in which case they exit.
                        if (!self.Battle.IsMultiPlay)
                        {
                            if (self.IsPlayingArenaQuest)
                            {
                                if (self.Battle.IsArenaSkip)
                                {
                                    Unit leader = self.Battle.Units.Find(u => u == self.Battle.Leader && u.Side == EUnitSide.Player && u.IsEntry && !u.IsSub);
                                    if (leader != null)
                                    {
                                        leader.PlayBattleVoice("battle_0028");
                                    }
                                }
                                self.GotoState_WaitSignal<State_Result>();
                            }
                            else if (!self.CurrentQuest.CheckDisableContinue())
                            {
                                self.GotoState_WaitSignal<State_ConfirmContinue>();
                            }
                            else
                            {
                                self.GotoState_WaitSignal<State_ExitQuest>();
                            }
                        }
                        else if (!self.CurrentQuest.CheckDisableContinue() && !self.Battle.IsMultiVersus)
                        {
                            // Co-op games whose quest allows continue go to the multiplay continue
                            // state.
                            self.GotoState_WaitSignal<State_MultiPlayContinue>();
                        }
                        else
                        {
                            // No continue in multiplay: the disconnect flag is set and own
                            // disconnect ignored; co-op exits, while versus submits once and shows
                            // the result.
                            self.mExecDisconnected = true;
                            self.SendIgnoreMyDisconnect();
                            if (!self.Battle.IsMultiVersus)
                            {
                                self.GotoState_WaitSignal<State_ExitQuest>();
                            }
                            else
                            {
                                // mQuestResultSent stops a second SubmitResult when one was
                                // already sent.
                                if (!self.mQuestResultSent)
                                {
                                    self.SubmitResult();
                                }
                                self.GotoState_WaitSignal<State_Result>();
                            }
                        }
                        break;

                    // A draw is handled only in versus; in any other mode Begin returns with no
                    // GotoState call, so this method never moves the scene on.
                    case BattleCore.QuestResult.Draw:
                    {
                        if (!self.Battle.IsMultiVersus)
                        {
                            return;
                        }
                        self.OnQuestEnd.Invoke();
                        self.mBattleUI.OnVersusDraw();
                        self.mExecDisconnected = true;
                        self.SendIgnoreMyDisconnect();
                        if (!self.mQuestResultSent)
                        {
                            self.SubmitResult();
                        }
                        self.GotoState_WaitSignal<State_Result>();
                        break;
                    }
                    // Any result other than Win, Lose and Draw fades out over two seconds and goes
                    // straight to State_ExitQuest with no signal wait, which submits the result if
                    // it was not yet sent.
                    default:
                        if (self.mBattleUI_MultiPlay != null)
                        {
                            self.mBattleUI_MultiPlay.OnQuestRetreat();
                        }
                        GameUtility.FadeOut(2f);
                        self.GotoState<State_ExitQuest>();
                        break;
                }
            }
        }

        private class State_Result : State<SceneBattle>
        {
            /// <summary>
            /// Arena quests start the result screen immediately. Elsewhere Begin decides whether
            /// there is anything to show, setting ExitRequest to End when there is not; Update acts
            /// only after the result is sent.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                BattleCore.Record questRecord = self.mBattle.GetQuestRecord();
                if (self.IsPlayingArenaQuest)
                {
                    this.mOnResult = true;
                    GR.MonoSingleton<MySound>.Instance.PlayBGM("BGM_0006", null);
                    self.mBattleUI.OnResult_Arena();
                }
                else
                {
                    bool isParticipant = false;
                    bool isVersus = false;
                    if (self.Battle.IsMultiPlay)
                    {
                        // In multiplay, looks for another started player whose FUID appears in the
                        // player's MultiFuids with status "follower"; the first match sets
                        // isParticipant and stops the loop.
                        List<MultiFuid> followList = GR.MonoSingleton<GameManager>.Instance.Player.MultiFuids;
                        MyPhoton photon = PunMonoSingleton<MyPhoton>.Instance;
                        List<JSON_MyPhotonPlayerParam> startedPlayers = photon.GetMyPlayersStarted();
                        if ((startedPlayers != null) && (GR.MonoSingleton<GameManager>.Instance.Player != null))
                        {
                            for (int j = 0; j < startedPlayers.Count; j++)
                            {
                                // Entries are skipped when null, when they are the local player's
                                // index, or when they carry no FUID.
                                JSON_MyPhotonPlayerParam startedPlayer = startedPlayers[j];
                                if (startedPlayer == null)
                                {
                                    continue;
                                }
                                if (startedPlayer.playerIndex == photon.MyPlayerIndex)
                                {
                                    continue;
                                }
                                if (string.IsNullOrEmpty(startedPlayer.FUID))
                                {
                                    continue;
                                }
                                // Friend entries with a null fuid are ignored, and a null follow
                                // list means no match.
                                MultiFuid multiFuid = (followList == null) ? null : followList.Find(f => ((f.fuid != null) && f.fuid.Equals(startedPlayer.FUID)));
                                if ((multiFuid != null) && multiFuid.status.Equals("follower"))
                                {
                                    isParticipant = true;
                                    break;
                                }
                            }
                            // Stays false when startedPlayers or the player is null, so versus matches only
                            // escape the early exit when the started-player list is available.
                            isVersus = photon.IsMultiVersus;
                        }
                    }
                    // The screen is skipped only when all four hold. Example: a solo story quest
                    // whose record IsZero ends with End; the same record in a Tower quest, in
                    // versus, or with a follower present still shows the result.
                    if ((questRecord.IsZero && !isParticipant) && ((self.CurrentQuest.type != QuestTypes.Tower) && !isVersus))
                    {
                        self.ExitRequest = ExitRequests.End;
                    }
                }
            }

            /// <summary>
            /// Shows the result screen at most once, guarded by mOnResult, playing BGM_0006 first.
            /// Multiplay picks versus or MP, then Tower, then VersusFree or VersusRank, and
            /// anything else gets the plain result.
            /// </summary>
            private void StartResult()
            {
                if (!this.mOnResult)
                {
                    this.mOnResult = true;
                    GR.MonoSingleton<MySound>.Instance.PlayBGM("BGM_0006", null);
                    if (self.Battle.IsMultiPlay)
                    {
                        if (self.Battle.IsMultiVersus)
                        {
                            self.mBattleUI.OnResult_Versus();
                        }
                        else
                        {
                            self.mBattleUI.OnResult_MP();
                        }
                    }
                    else if (self.Battle.QuestType == QuestTypes.Tower)
                    {
                        self.mBattleUI.OnResult_Tower();
                    }
                    else if ((self.Battle.QuestType == QuestTypes.VersusFree) || (self.Battle.QuestType == QuestTypes.VersusRank))
                    {
                        self.mBattleUI.OnResult_Versus();
                    }
                    else
                    {
                        self.mBattleUI.OnResult();
                    }
                }
            }

            /// <summary>
            /// Nothing happens until mQuestResultSent is set. After that, End exits, Restart opens
            /// support selection, and any other request shows the result, which later frames repeat
            /// harmlessly because StartResult is one-shot.
            /// </summary>
            public override void Update(SceneBattle self)
            {
                if (self.mQuestResultSent)
                {
                    if (self.ExitRequest == ExitRequests.End)
                    {
                        // The first-contact popup appears only on a multiplayer win with
                        // mFirstContact above zero, and only when no result screen was shown.
                        if (((self.mBattle.GetQuestResult() == BattleCore.QuestResult.Win) && !this.mOnResult) && (self.IsPlayingMultiQuest && (self.mFirstContact > 0)))
                        {
                            self.mBattleUI.OnFirstContact();
                        }
                        self.GotoState_WaitSignal<State_ExitQuest>();
                    }
                    else if (self.ExitRequest == ExitRequests.Restart)
                    {
                        self.GotoState<State_Restart_SelectSupport>();
                    }
                    else
                    {
                        this.StartResult();
                    }
                }
            }

            /// <summary>
            /// Set once a result screen has started, by Begin for arena or StartResult otherwise.
            /// </summary>
            private bool mOnResult;
        }

        private class State_RestartQuest : State<SceneBattle>
        {
            /// <summary>
            /// Fades out over one second; Update waits for the fade to finish before requesting the
            /// Battle scene.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                GameUtility.FadeOut(1f);
            }

            public override void Update(SceneBattle self)
            {
                // mRequested makes the scene request happen once, even though Update keeps running
                // until the scene changes.
                if (!GameUtility.IsScreenFading && !this.mRequested)
                {
                    this.mRequested = true;
                    GameUtility.RequestScene("Battle");
                }
            }

            private bool mRequested;
        }

        private class State_ContinueQuest : State<SceneBattle>
        {
            /// <summary>
            /// The scene is cached in mScene so ResBtlComCont can reach it when called from the
            /// network response.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                this.mScene = self;
                GameUtility.FadeOut(1f);
            }

            /// <summary>
            /// Handles the continue reply. ContinueCostShort removes the API and exits,
            /// CantContinue reports failure, any other error retries. A success with a null body
            /// also retries; otherwise the API is removed, the coin spend tracked at
            /// ContinueCoinCost and the reply applied.
            /// </summary>
            private void OnSuccess(WWWResult www)
            {
                if (Network.IsError)
                {
                    switch (Network.ErrCode)
                    {
                        case Network.EErrCode.ContinueCostShort:
                            Network.RemoveAPI();
                            self.GotoState<State_ExitQuest>();
                            return;

                        case Network.EErrCode.CantContinue:
                            FlowNode_Network.Failed();
                            return;
                    }
                    FlowNode_Network.Retry();
                }
                else
                {
                    WebAPI.JSON_BodyResponse<BattleCore.Json_Battle> res = GR.JSONParser.parseJSONObject<WebAPI.JSON_BodyResponse<BattleCore.Json_Battle>>(www.text);
                    // Only an assertion: res is dereferenced on the next line whatever the assert
                    // reports.
                    DebugUtility.Assert(res != null, "res == null");
                    if (res.body == null)
                    {
                        FlowNode_Network.Retry();
                    }
                    else
                    {
                        Network.RemoveAPI();
                        AnalyticsManager.TrackSpendCoin("ContinueQuest", (int)GR.MonoSingleton<GameManager>.Instance.MasterParam.FixParam.ContinueCoinCost);
                        this.ResBtlComCont(res.body);
                    }
                }
            }

            /// <summary>
            /// Once the fade-out ends, online mode sends ReqBtlComCont with the battle id, quest
            /// record and multiplay flag. Offline mode builds a local reply with the same battle id
            /// and seed 0 and applies it at once. mRequested then blocks another attempt.
            /// </summary>
            public override void Update(SceneBattle self)
            {
                if (!GameUtility.IsScreenFading && !this.mRequested)
                {
                    BattleCore.Record rec = self.Battle.GetQuestRecord();

                    if (Network.Mode == Network.EConnectMode.Online)
                    {
                        ReqBtlComCont api = new ReqBtlComCont(self.Battle.BtlID, rec, new Network.ResponseCallback(this.OnSuccess), PunMonoSingleton<MyPhoton>.Instance.IsMultiPlay);
                        Network.RequestAPI(api, false);
                    }
                    else
                    {
                        BattleCore.Json_Battle res = new BattleCore.Json_Battle();
                        res.btlid = this.mScene.Battle.BtlID;
                        res.btlinfo = new BattleCore.Json_BtlInfo();
                        res.btlinfo.seed = 0;
                        this.ResBtlComCont(res);
                    }
                    this.mRequested = true;
                }
            }

            /// <summary>
            /// Applies a continue reply; a null reply does nothing and leaves the state in place.
            /// The battle UI closes, dead player units lose their controllers, the screen fades in
            /// and the battle restarts from the reply's id and seed. Player units are then
            /// refreshed or re-added before returning to State_WaitForLog.
            /// </summary>
            private void ResBtlComCont(BattleCore.Json_Battle response)
            {
                if (response != null)
                {
                    this.mScene.CloseBattleUI();
                    // The list fetched here is iterated again after ContinueStart.
                    List<Unit> playerUnits = this.mScene.Battle.Player;
                    int i = 0;
                    while (i < playerUnits.Count)
                    {
                        TacticsUnitController controller = this.mScene.FindUnitController(playerUnits[i]);
                        if (controller != null && controller.Unit.IsDead)
                        {
                            // A dead unit's controller is removed from mTacticsUnits as well as
                            // destroyed; the second loop adds a controller for any player unit
                            // that has none.
                            this.mScene.mTacticsUnits.Remove(controller);
                            GameUtility.DestroyGameObject(controller.gameObject);
                        }
                        i++;
                    }
                    GameUtility.FadeIn(1f);
                    // mUnitStartCount is reset to 0 before ContinueStart.
                    this.mScene.mUnitStartCount = 0;
                    this.mScene.Battle.ContinueStart(response.btlid, response.btlinfo.seed);
                    i = 0;
                    while (i < playerUnits.Count)
                    {
                        TacticsUnitController controller = this.mScene.FindUnitController(playerUnits[i]);
                        if (controller != null)
                        {
                            // Surviving controllers only refresh their bad-status display.
                            controller.UpdateBadStatus();
                        }
                        else
                        {
                            this.mScene.AddUnitController(playerUnits[i]);
                        }
                        i++;
                    }
                    UnitQueue.Instance.Refresh(0);
                    self.GotoState<State_WaitForLog>();
                }
            }

            private bool mRequested;
            private SceneBattle mScene;
        }

        private class State_ExitQuest : State<SceneBattle>
        {
            /// <summary>
            /// Submits the result if it was not yet sent, clears pending pauses and sets the game
            /// time scale back to 1 before the exit coroutine runs on the scene.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                if (!self.mQuestResultSent)
                {
                    self.SubmitResult();
                }
                self.mPauseReqCount = 0;
                TimeManager.SetTimeScale(TimeManager.TimeScaleGroups.Game, 1f);
                self.StartCoroutine(ExitAsync());
            }

            private System.Collections.IEnumerator ExitAsync()
            {
                // Polls each frame until the submitted result is confirmed, so no exit step runs
                // before mQuestResultSent.
                while (!self.mQuestResultSent)
                {
                    yield return null;
                }
                self.CleanUpMultiPlay();
                // Multiplayer exits right after cleanup, skipping the clear event and the chapter
                // selection below.
                if (self.Battle.IsMultiPlay)
                {
                    GameUtility.SetDefaultSleepSetting();
                    self.ExitScene();
                    yield break;
                }
                else
                {
                    // The clear event plays only for a win with a non-empty event_clear on the
                    // first clear. The script loads from "Events/" plus that name, with progress
                    // shown, before the fade-out.
                    if ((self.Battle.GetQuestResult() == BattleCore.QuestResult.Win) && (!string.IsNullOrEmpty(self.mCurrentQuest.event_clear) && self.mIsFirstWin))
                    {
                        LoadRequest req;
                        self.mUpdateCameraPosition = false;
                        req = GameUtility.LoadResourceAsyncChecked<EventScript>("Events/" + self.mCurrentQuest.event_clear);
                        do
                        {
                            yield return new WaitForEndOfFrame();
                            ProgressWindow.SetLoadProgress(req.progress);
                        }
                        while (!req.isDone);
                        GameUtility.FadeOut(1f);
                        do
                        {
                            yield return new WaitForEndOfFrame();
                        }
                        while (GameUtility.IsScreenFading);
                        // The tactics scene root and UI are torn down after the fade and before
                        // the event script starts.
                        if (self.mTacticsSceneRoot != null)
                        {
                            UnityEngine.Object.Destroy(self.mTacticsSceneRoot.gameObject);
                            self.mTacticsSceneRoot = null;
                        }
                        self.DestroyUI();
                        if (req.asset != null)
                        {
                            // mDownloadTutorialAssets stays true for as long as the event sequence
                            // is playing.
                            self.mDownloadTutorialAssets = true;
                            EventScript script = req.asset as EventScript;
                            EventScript.Sequence seq = script.OnStart(0);
                            while (seq != null && seq.IsPlaying)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            self.mDownloadTutorialAssets = false;
                            // After the sequence, exit also waits for AssetDownloader to report
                            // done before destroying the sequence object.
                            while (!AssetDownloader.isDone)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            if (seq != null)
                                UnityEngine.Object.Destroy(seq.gameObject);
                        }
                    }
                    // A story quest that was not Cleared when it started selects the latest
                    // chapter. Otherwise the quest's own chapter is looked up by ChapterID and its
                    // section and chapter are stored; when none matches, the latest chapter is
                    // selected instead.
                    bool selectLatestQuest = false;
                    if (self.mCurrentQuest.IsStory && (self.mStartQuestState != QuestStates.Cleared))
                    {
                        selectLatestQuest = true;
                    }
                    else
                    {
                        GameManager gm = GR.MonoSingleton<GameManager>.Instance;
                        selectLatestQuest = true;
                        for (int i = 0; i < gm.Chapters.Length; i++)
                        {
                            if (gm.Chapters[i].iname == self.mCurrentQuest.ChapterID)
                            {
                                GlobalVars.SelectedSection.Set(gm.Chapters[i].section);
                                GlobalVars.SelectedChapter.Set(gm.Chapters[i].iname);
                                selectLatestQuest = false;
                                break;
                            }
                        }
                    }
                    if (selectLatestQuest)
                    {
                        FlowNode_SelectLatestChapter.SelectLatestChapter();
                    }
                    self.ExitScene();
                }
                yield return null;
            }
        }

        private class State_Restart_SelectSupport : State<SceneBattle>
        {
            /// <summary>
            /// Registers OnStateChange as the scene's transition callback and opens support
            /// selection; End clears the callback so it only routes while this state is active.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                self.mOnRequestStateChange = new StateTransitionRequest(this.OnStateChange);
                self.mBattleUI.OnSupportSelectStart();
            }

            public override void End(SceneBattle self)
            {
                self.mOnRequestStateChange = null;
            }

            private void OnStateChange(StateTransitionTypes req)
            {
                // Decide stores the chosen support's FUID, or null when none is selected, and
                // restarts; any other transition request exits the quest.
                if (req == StateTransitionTypes.OnClick_DecideButton)
                {
                    SupportData supportData = (SupportData) GlobalVars.SelectedSupport;
                    GlobalVars.SelectedFriendID = (supportData != null) ? supportData.FUID : null;
                    self.GotoState<State_RestartQuest>();
                }
                else
                {
                    self.GotoState<State_ExitQuest>();
                }
            }
        }

        private class State_ConfirmContinue : State<SceneBattle>
        {
            /// <summary>
            /// Opens the continue dialog at once; the dialog's callbacks pick the next state.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                this.Confirm();
            }

            private void OnDecide(GameObject dialog)
            {
                // Uses >=, so exactly enough coins is accepted. Example: Coin 5 and cost 5
                // continue. The cost is deducted locally before moving to State_ContinueQuest.
                if (GR.MonoSingleton<GameManager>.Instance.Player.Coin >= (int) GR.MonoSingleton<GameManager>.Instance.MasterParam.FixParam.ContinueCoinCost)
                {
                    GR.MonoSingleton<GameManager>.Instance.Player.DEBUG_CONSUME_COIN((int) GR.MonoSingleton<GameManager>.Instance.MasterParam.FixParam.ContinueCoinCost);
                    self.GotoState<State_ContinueQuest>();
                }
                else
                {
                    // With too few coins the buy-coin flow opens; finishing it reopens the dialog,
                    // so the player loops until deciding with enough coins or cancelling.
                    GR.MonoSingleton<GameManager>.Instance.ConfirmBuyCoin(new GameManager.BuyCoinEvent(this.OnBuyCoinEnd), new GameManager.BuyCoinEvent(this.OnBuyCoinCancel));
                }
            }

            private void OnBuyCoinEnd()
            {
                this.Confirm();
            }

            private void OnBuyCoinCancel()
            {
                self.GotoState<State_ExitQuest>();
            }

            private void OnCancel(GameObject dialog)
            {
                self.GotoState<State_ExitQuest>();
            }

            private void Confirm()
            {
                // The localized text gets the player's current coin count first and the continue
                // cost second.
                string text = LocalizedText.Get("sys.CONFIRM_CONTINUE", new object[] { GR.MonoSingleton<GameManager>.Instance.Player.Coin, GR.MonoSingleton<GameManager>.Instance.MasterParam.FixParam.ContinueCoinCost });
                UIUtility.ConfirmBox(text, null, new UIUtility.DialogResultEvent(this.OnDecide), new UIUtility.DialogResultEvent(this.OnCancel), null, false, -1);
            }
        }

        /// <summary>
        /// Pairs a world position with a rotation: Apply sets both on a transform, optionally
        /// shifted by a delta, and AddPosition adds a component's world position to the stored one.
        /// </summary>
        private struct PosRot
        {
            public Vector3 Position;
            public Quaternion Rotation;

            public void Apply(Transform target)
            {
                target.position = this.Position;
                target.rotation = this.Rotation;
            }

            public void Apply(Transform target, Vector3 deltaPosition)
            {
                target.position = this.Position + deltaPosition;
                target.rotation = this.Rotation;
            }

            /// <summary>
            /// Example: a stored Position of (0,1,0) and a component at (2,0,3) give (2,1,3).
            /// </summary>
            public void AddPosition(Component component)
            {
                this.Position += component.transform.position;
            }
        }

        private class State_AutoHeal : State<SceneBattle>
        {
            /// <summary>
            /// The log's unit already holds healed values, so they are saved and HP is set back to
            /// beforeHp for the animation. Jewel heals reset the gauge while others show it, and
            /// the log is consumed.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                this.mLog = self.Battle.Logs.Peek as LogAutoHeal;
                this.mController = self.FindUnitController(this.mLog.self);
                this.mHealedHp = (int)this.mLog.self.CurrentStatus.param.hp;
                this.mHealedMp = (int)this.mLog.self.CurrentStatus.param.mp;

                // Example: beforeHp 40 healed to 70 shows 40 now; the gauge animates up by the
                // log's value and End writes 70 back.
                this.mLog.self.CurrentStatus.param.hp = (OInt)this.mLog.beforeHp;
                if (this.mLog.type == LogAutoHeal.HealType.Jewel)
                {
                    //宝石
                    mController.ResetHPGauge();
                }
                else
                {
                    this.mController.ShowHPGauge(false);
                }

                mState = State.Start;

                self.RemoveLog();
            }
            /// <summary>
            /// Writes the saved healed HP and MP back whatever stage the animation reached, then
            /// resets the gauge to match.
            /// </summary>
            public override void End(SceneBattle self)
            {
                this.mLog.self.CurrentStatus.param.hp = (OInt)this.mHealedHp;
                this.mLog.self.CurrentStatus.param.mp = (OShort)this.mHealedMp;
                this.mController.ResetHPGauge();
                base.End(self);
            }

            /// <summary>
            /// Start launches a 0.1-second wait coroutine, Wait idles until it sets EffectStart,
            /// and EffectStart spawns the effect. The state leaves once the effect instance reads
            /// as null and the gauge has stopped changing.
            /// </summary>
            public override void Update(SceneBattle self)
            {
                if (mState == State.Start)
                {
                    mState = State.Wait;
                    self.StartCoroutine(Wait(0.1f));
                    return;
                }
                else if (mState == State.Wait)
                {
                    return;
                }
                else if (mState == State.EffectStart)
                {
                    StartEffect();
                }

                if (this.mHealEffect == null && this.mController.IsHPGaugeChanging == false)
                {
                    // Jewel heals refresh that unit's entry in the unit queue before leaving.
                    if (mLog.type == LogAutoHeal.HealType.Jewel)
                    {
                        UnitQueue.Instance.Refresh(mLog.self);
                    }

                    self.GotoState<State_WaitForLog>();
                }
            }

            /// <summary>
            /// Runs on the scene's coroutine runner, so the state only changes after the delay.
            /// </summary>
            private System.Collections.IEnumerator Wait(float wait)
            {
                yield return new WaitForSeconds(wait);

                mState = State.EffectStart;
            }

            /// <summary>
            /// Spawns the gem or heal effect template at the controller, parented to it, and pops
            /// the heal number at the unit's centre. Only non-jewel heals animate the HP gauge, by
            /// the log's value over 0.5 seconds.
            /// </summary>
            private void StartEffect()
            {
                GameObject effect = null;
                if (this.mLog.type == LogAutoHeal.HealType.Jewel)
                    effect = this.self.mMapAddGemEffectTemplate;
                else
                    effect = this.self.mAutoHealEffectTemplate;

                // Without a template no effect is spawned, so mHealEffect stays null and only the
                // gauge holds the state open.
                if (effect != null)
                {
                    this.mHealEffect = UnityEngine.Object.Instantiate(effect, this.mController.transform.position, Quaternion.identity) as GameObject;
                    if (this.mHealEffect != null)
                    {
                        this.mHealEffect.transform.SetParent(this.mController.transform);
                        this.mHealEffect.RequireComponent<OneShotParticle>();
                    }
                }
                SceneBattle.Instance.PopupHpHealNumber(this.mController.CenterPosition, this.mLog.value);
                if (mLog.type != LogAutoHeal.HealType.Jewel)
                {
                    this.mController.UpdateHPRelative(this.mLog.value, 0.5f);
                }

                mState = State.Effect;
            }

            private GameObject mHealEffect;
            private TacticsUnitController mController;
            private LogAutoHeal mLog;
            private State mState;
            /// <summary>
            /// Post-heal HP and MP, saved in Begin and written back in End.
            /// </summary>
            private int mHealedHp;
            private int mHealedMp;

			private enum State
			{
				Start,
				Wait,
				End,
				EffectStart,
				Effect,
			}
        }

        private class State_PrepareCast : State<SceneBattle>
        {
            /// <summary>
            /// Chant and Charge both open the caster's charge icon, consume the log and return to
            /// State_WaitForLog. Jump leaves the log in place because State_JumpCastStart reads it
            /// with Peek, and any other type makes no transition.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                LogCast log = self.Battle.Logs.Peek as LogCast;

                switch (log.type)
                {
                    case ECastTypes.Chant:
                        EnterChant(log);
                        self.RemoveLog();
                        self.GotoState<State_WaitForLog>();
                        break;
                    case ECastTypes.Charge:
                        EnterChant(log);
                        self.RemoveLog();
                        self.GotoState<State_WaitForLog>();
                        break;
                    case ECastTypes.Jump:
                        self.GotoState<State_JumpCastStart>();
                        break;
                }
            }

            /// <summary>
            /// The icon opens only when the caster has a controller.
            /// </summary>
            private void EnterChant(LogCast Log)
            {
                TacticsUnitController casterController = self.FindUnitController(Log.self);
                if (casterController != null)
                {
                    casterController.ChargeIcon.Open();
                }
            }
        }

        private class State_JumpCastStart : State<SceneBattle>
        {

            /// <summary>
            /// Caches the caster from the cast log before consuming it, then turns on camera
            /// following with the skill camera offset, target and distance.
            /// </summary>
            public override void Begin(SceneBattle self)
            {
                LogCast Log = self.Battle.Logs.Peek as LogCast;

                mCasterController = self.FindUnitController(Log.self);

                self.RemoveLog();

                //カメラ
                self.mUpdateCameraPosition = true;
                self.SetCameraOffset(GameSettings.Instance.Quest.UnitCamera.transform);

                //スキル演出の対象ユニットをカメラに移動
                self.InterpCameraTarget(mCasterController);

                //スキル演出用カメラ距離
                self.InterpCameraDistance(GameSettings.Instance.GameCamera_SkillCameraDistance);
            }

            /// <summary>
            /// Counts frame time until WaitTime; on the frame the count reaches it, the caster
            /// jumps and its charge icon opens. From then on the state waits for
            /// IsCastJumpStartComplete. Example: at 60 frames per second the jump starts after
            /// about 60 frames.
            /// </summary>
            public override void Update(SceneBattle self)
            {
                if (WaitTime > CountTime)
                {
                    CountTime += Time.deltaTime;

                    if (WaitTime <= CountTime)
                    {
                        //フィールド移動
                        mCasterController.CastJump();
                        //チャージマークの表示
                        mCasterController.ChargeIcon.Open();
                    }

                    else
                    {
                        return;
                    }
                }

                if (mCasterController.IsCastJumpStartComplete() == true)
                {
                    self.GotoState<State_WaitForLog>();
                }

            }

            /// <summary>
            /// Rebuilds the jump spots after the caster has moved and stops camera following.
            /// </summary>
            public override void End(SceneBattle self)
            {
                self.RefreshJumpSpots();

                //カメラ
                self.mUpdateCameraPosition = false;
            }

            private TacticsUnitController mCasterController;
            /// <summary>
            /// CountTime accumulates seconds, and WaitTime is the one-second delay before the jump.
            /// </summary>
            private float CountTime = 0;
            private float WaitTime = 1;

        }

        private partial class State_PrepareSkill : State<SceneBattle>
        {
            private bool mLoadSplash;
            private float mWaitCount;
        }
    }
}
