/*
 * Plays quests to their end through the test engine and checks views, sounds, states, coins and
 * globals for each outcome. Tests run offline unless they call Server, which starts the in-process
 * API server, or Fake, which answers from an HttpListener. Both go through Url, which switches the
 * network to online and points the site host at a free loopback port. The constructor clears the
 * room, support, last result and played sounds so earlier tests leave no trace. Dispose restores
 * offline mode and stops whichever server was started.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Photon;
using SRPG;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SRPG.Tests
{
	// The quest's end as the example plays it: win, loss and continue, draw and retreat, the
	// arena skip, the exit and the restart. Offline unless a test starts a server.
	[Collection("Engine")]
	public class QuestEndTests : BattleTest
	{
		/// <summary>
		/// Set only by Server. Dispose stops it when it is not null.
		/// </summary>
		private GameServer.ApiServer mServer;
		/// <summary>
		/// Set only by Fake. Closing it in Dispose ends the fake's request loop.
		/// </summary>
		private HttpListener mFake;

		public QuestEndTests()
		{
			Room.Close();
			GlobalVars.SelectedSupport.Set(null);
			GlobalVars.LastQuestResult.Set(BattleCore.QuestResult.Pending);
			SoundDevice.Speaker.Played.Clear();
		}

		public override void Dispose()
		{
			base.Dispose();
			// Url switched the mode to online, so switching back keeps later tests offline.
			Network.Mode = Network.EConnectMode.Offline;
			Room.Close();
			if (this.mServer != null)
				this.mServer.Stop();
			if (this.mFake != null)
				this.mFake.Close();
		}

		private static string Url()
		{
			Network.Mode = Network.EConnectMode.Online;
			// Binding port 0 lets the operating system pick a free port. The listener is stopped
			// at once so the server or fake can bind that port.
			System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			// The URL is returned and also stored as the site host, so client requests go to the
			// local port.
			return Network.SiteHost = "http://127.0.0.1:" + port + "/";
		}

		// A server that answers the first continue with answer, later ones with a new battle 7,
		// and every result submission with success.
		private void Fake(string answer)
		{
			this.mFake = new HttpListener();
			this.mFake.Prefixes.Add(Url());
			this.mFake.Start();
			Task.Run(delegate
			{
				// Serves requests one at a time until the listener is closed; GetContext then
				// throws and the task returns.
				while (true)
				{
					HttpListenerContext c;
					try { c = this.mFake.GetContext(); } catch (Exception) { return; }
					// Paths ending in "end" get a success status, and any other request gets the
					// current answer.
					string text = c.Request.Url.AbsolutePath.EndsWith("end") ? "{\"stat\":0}" : answer;
					// The answer is replaced after every request, including "end" ones. So only
					// the first request can receive the given answer, and later ones get battle 7
					// with seed 5.
					answer = "{\"stat\":0,\"body\":{\"btlid\":7,\"btlinfo\":{\"seed\":5}}}";
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					c.Response.OutputStream.Write(bytes, 0, bytes.Length);
					c.Response.Close();
				}
			});
		}

		private void Server()
		{
			string url = Url();
			this.mServer = GameServer.ApiServer.Start(int.Parse(url.Split(':')[2].TrimEnd('/')));
		}

		// A room where the local player (index 1) and a followed partner (index 2) have started.
		private static void JoinRoom(bool versus)
		{
			// This room-level flag marks a versus match.
			Room.Properties["versus"] = versus;
			Room.Player me = Room.Join(1, true);
			me.Properties["playerIndex"] = 1;
			me.Properties["start"] = true;
			Room.Player other = Room.Join(2, false);
			other.Properties["playerIndex"] = 2;
			other.Properties["start"] = true;
			// The partner's friend id.
			other.Properties["FUID"] = "F0001";
		}

		private void Start(string quest)
		{
			this.mLog.Clear();
			this.Load(quest);
			// Prefixing the empty string keeps a null state name from throwing. Any state
			// beginning with State_MapCommand counts, including the multiplay one.
			this.RunUntil(() => ("" + this.mScene.StateName).StartsWith("State_MapCommand"));
		}

		private void Goto(string state)
		{
			// States are private nested types of SceneBattle, and GotoState is generic over them.
			// Reflection therefore builds GotoState<state> and calls it on the scene.
			Type type = typeof(SceneBattle).GetNestedType(state, System.Reflection.BindingFlags.NonPublic);
			typeof(SceneBattle).GetMethod("GotoState").MakeGenericMethod(type).Invoke(this.mScene, null);
		}

		// A goblin dies (its potion is recorded) and the player wins.
		private void WinWithRecord()
		{
			this.mLog.Clear();
			this.Battle.ForceDead(this.Battle.Enemys[0]);
			this.mScene.DEBUG_WIN();
			this.RunUntil(() => this.mLog.Contains("view shown: Result"));
		}

		[Fact]
		public void Win_JingleVoiceOfTheLastSkillUserSubmittedOnlineThenEndExitsWithTheClearEvent()
		{
			this.Server();
			this.Start("QE_ST_0001");
			Unit goblin = this.Battle.Enemys[0];
			// One HP, moved to (1,2), so a single Slash kills the goblin.
			goblin.CurrentStatus.param.hp = 1;
			this.Battle.Move(goblin, 1, 2, EUnitDirection.NegativeX);
			this.Click("Skill");
			this.Click("Slash");
			// Takes the screen point of cell (1,2) and presses there for one frame, then releases,
			// to pick the target.
			Vector2 p = Camera.main.WorldToScreenPoint(this.mScene.CalcGridCenter(1, 2));
			EngineHost.SetPointer(p, true);
			this.Run(1);
			EngineHost.SetPointer(p, false);
			this.RunUntil("State_MapCommand");
			Assert.True(goblin.IsDead);
			// The others end their turns until an enemy acts; the win comes on its turn.
			while (this.Battle.CurrentUnit.Side == EUnitSide.Player)
			{
				this.EndTurn(EUnitDirection.PositiveX);
				this.RunUntil(() => this.Battle.CurrentUnit.Side == EUnitSide.Enemy || this.Is("State_MapCommand"));
			}
			this.mScene.DEBUG_WIN();
			this.RunUntil("State_Result");
			Assert.Contains("view shown: QuestWin", this.mLog);
			Assert.Contains("JIN_0002", SoundDevice.Speaker.Played);
			// Carl used the last skill, so his voice line is the one expected.
			Assert.Contains("VO_UN_CARL_battle_0029", SoundDevice.Speaker.Played);
			// The result view waits for the server's answer to the submission.
			this.RunUntil(() => this.mLog.Contains("view shown: Result"));

			// Time is engine game time, so the difference measures how long the exit takes.
			float exit = Time.time;
			this.Click("End");
			this.RunUntil("Home");
			// The first win plays the clear event (a 1.5 s wait) behind a 1 s fade.
			Assert.True(Time.time - exit > 2.5f);
			// After the first clear, the selected chapter becomes CH_02.
			Assert.Equal("CH_02", (string)GlobalVars.SelectedChapter);

			// Cleared now: its own chapter, and no clear event.
			this.Start("QE_ST_0001");
			this.WinWithRecord();
			exit = Time.time;
			this.Click("End");
			this.RunUntil("Home");
			Assert.True(Time.time - exit < 1f);
			Assert.Equal("CH_01", (string)GlobalVars.SelectedChapter);
			Assert.Equal("SE_MAIN", (string)GlobalVars.SelectedSection);
		}

		[Theory]
		[InlineData("QE_TW_0001", null, "QuestWin", "Result_Tower")]
		[InlineData("QE_AR_0001", null, null, "Result_Arena")]
		[InlineData("QE_VS_0001", true, "VersusWin", "Result_Versus")]
		[InlineData("QE_MP_0001", false, "MultiQuestWin", "Result_MP")]
		public void Win_UIAndResultViewByQuestKindAndEndExits(string quest, object versus, string win, string result)
		{
			// A null versus means no room. True or false joins a room with that versus flag.
			if (versus != null)
				JoinRoom((bool)versus);
			this.Start(quest);
			// The tower's first win has a clear event script with nothing to play.
			System.IO.File.WriteAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Events", "ev_empty.json"), "{ \"Sequences\": [] }");
			if (quest == "QE_TW_0001")
				this.mScene.CurrentQuest.event_clear = "ev_empty";
			this.mScene.DEBUG_WIN();
			this.RunUntil(() => this.mLog.Contains("view shown: " + result));
			// The arena is silent: no banner and no jingle.
			Assert.Equal(win != null, SoundDevice.Speaker.Played.Contains("JIN_0002"));
			// No view whose name ends in Win is shown when win is null.
			Assert.Equal(win != null, this.mLog.Exists(m => m.StartsWith("view shown: ") && m.EndsWith("Win")));
			if (win != null)
				Assert.Contains("view shown: " + win, this.mLog);
			this.Click("End");
			this.RunUntil("Home");
		}

		[Theory]
		[InlineData("offline", 30, "State_MapCommand")]
		[InlineData("server", 30, "State_MapCommand")]
		[InlineData("{\"stat\":1}", 30, "State_MapCommand")]
		[InlineData("{\"stat\":2}", 30, "Home")]
		[InlineData("{\"stat\":3}", 30, "State_ContinueQuest")]
		[InlineData("unpaid", 0, "Home")]
		[InlineData("nobuy", 0, "Home")]
		[InlineData("paid", 0, "State_MapCommand")]
		[InlineData("cancel", 30, "Home")]
		[InlineData("disabled", 30, "Home")]
		public void Lose_ContinueSpendsCoinsOrBuysThemOrLeaves(string how, int coins, string end)
		{
			// how picks the setup: "server" starts the API server, a value starting with "{"
			// becomes the fake's first answer, and anything else runs offline.
			if (how == "server")
				this.Server();
			else if (how.StartsWith("{"))
				this.Fake(how);
			// "disabled" uses QE_ST_0002, for which no continue prompt is expected.
			this.Start(how == "disabled" ? "QE_ST_0002" : "QE_ST_0001");
			PlayerData player = GR.MonoSingleton<GameManager>.Instance.Player;
			player.Coin = coins;
			// Killing the whole party, then ending the turn, leads to the loss.
			foreach (Unit unit in this.Battle.Player)
				this.Battle.ForceDead(unit);
			this.EndTurn(EUnitDirection.PositiveX);
			// Waits until any WaitSignal state has passed, so the prompt is the last log entry.
			this.RunUntil(() => this.mLog.Contains("state: State_PreQuestResult") && !this.mScene.StateName.StartsWith("State_WaitSignal"));
			Assert.Contains("JIN_0003", SoundDevice.Speaker.Played);
			if (how != "disabled")
			{
				Assert.Equal("view shown: ConfirmBox: Continue the quest for 10 coins? (You have " + coins + " coins.)", this.mLog[this.mLog.Count - 1]);
				if (how == "paid")
					CoinStore.Store.SetPaid(20);
				this.Click(how == "cancel" ? "Cancel" : "OK");
				// With no coins, OK leads to the buy prompt, and "nobuy" declines it.
				if (coins == 0)
				{
					Assert.Equal("view shown: ConfirmBox: Not enough coins. Buy coins at the store?", this.mLog[this.mLog.Count - 1]);
					this.Click(how == "nobuy" ? "Cancel" : "OK");
				}
				if (how == "paid")
				{
					Assert.Contains("view shown: ConfirmBox: Continue the quest for 10 coins? (You have 20 coins.)", this.mLog);
					this.Click("OK");
				}
			}
			// With stat 3, the continue call fails with CantContinue before the end state is
			// reached.
			if (how == "{\"stat\":3}")
				this.RunUntil(() => this.mLog.Contains("API failed: CantContinue"));
			this.RunUntil(end);
			// Thirty more frames check that the end state holds.
			this.Run(30);
			Assert.True(this.Is(end), end);
			if (end == "State_MapCommand")
			{
				// Worked values: 30 coins − 10 leaves 20, and 0 coins plus 20 bought − 10 leaves
				// 10.
				Assert.Equal(coins == 0 ? 10 : 20, player.Coin);
				// Only the server's answer after the retry names another battle.
				Assert.Equal(how == "{\"stat\":1}", this.Battle.BtlID == 7);
				foreach (Unit unit in this.Battle.Player)
					Assert.Contains(TacticsUnitController.Instances, c => c.Unit == unit && !unit.IsDead);
				Assert.Null(GameObject.Find("QuestLose"));
			}
			// A real server run records the spend as an analytics event of 10 coins.
			if (how == "server")
				Assert.Contains(new KeyValuePair<string, int>("SpendCoin.ContinueQuest", 10), Analytics.Tracker.Events);
		}

		[Theory]
		[InlineData("QE_VS_0001", BattleCore.QuestResult.Draw)]
		[InlineData("QE_ST_0001", BattleCore.QuestResult.Retreat)]
		public void DrawShowsTheVersusResultAndRetreatFadesAndExits(string quest, BattleCore.QuestResult result)
		{
			// A draw is tried on the versus quest in a room, and a retreat on the story quest.
			bool versus = result == BattleCore.QuestResult.Draw;
			if (versus)
				JoinRoom(true);
			this.Start(quest);
			this.Battle.SetQuestResult(result);
			// Setting the result and forcing State_WaitForLog jumps straight to the end of the
			// battle.
			this.Goto("State_WaitForLog");
			this.RunUntil(() => this.mLog.Contains("state: State_PreQuestResult"));
			Assert.Equal(result, (BattleCore.QuestResult)GlobalVars.LastQuestResult);
			Assert.Equal(versus, this.mLog.Contains("view shown: VersusDraw"));
			// A retreat starts a screen fade and a draw does not.
			Assert.Equal(!versus, GameUtility.IsScreenFading);
			this.RunUntil(versus ? "State_Result" : "Home");
			if (versus)
				this.RunUntil(() => this.mLog.Contains("view shown: Result_Versus"));
		}

		[Theory]
		[InlineData(BattleCore.QuestResult.Win, "ArenaWin", "VO_UN_ALICE_battle_0029")]
		[InlineData(BattleCore.QuestResult.Lose, "ArenaLose", "VO_UN_ALICE_battle_0028")]
		public void ArenaSkip_TheBattleDecidesItselfUnseenThenTheResultWithTheLeadersVoiceAndNothingSaved(BattleCore.QuestResult result, string view, string voice)
		{
			this.Start("QE_AR_0001");
			// Silent is switched off so the skip shows the ArenaWin or ArenaLose view.
			this.mScene.CurrentQuest.Silent = false;
			if (result == BattleCore.QuestResult.Lose)
				this.Battle.Player.ForEach(u => u.CurrentStatus.param.hp = 1);
			this.mLog.Clear();
			this.Click("Skip");
			Assert.Equal(result, this.Battle.GetQuestResult());
			Assert.Contains("state: State_ArenaSkipWait", this.mLog);
			// No unit start is logged, so no turn was played on screen.
			Assert.DoesNotContain(this.mLog, m => m.StartsWith("unit start"));
			this.RunUntil(() => this.mLog.Contains("view shown: Result_Arena"));
			Assert.Contains("view shown: " + view, this.mLog);
			Assert.Equal(new string[] { voice }, SoundDevice.Speaker.Played.FindAll(s => s.StartsWith("VO_")));
			// Nothing is saved: there is no quest state key, and LastQuestResult keeps the Pending
			// value set in the constructor.
			Assert.False(PlayerPrefs.HasKey("QuestState.QE_AR_0001"));
			Assert.Equal(BattleCore.QuestResult.Pending, (BattleCore.QuestResult)GlobalVars.LastQuestResult);
			this.Click("End");
			this.RunUntil("Home");
		}

		[Fact]
		public void Restart_DecideTakesTheChosenSupportAndReloadsAndCancelExits()
		{
			this.Start("QE_ST_0001");
			this.WinWithRecord();
			this.Click("Restart");
			Assert.Equal("State_Restart_SelectSupport", this.mScene.StateName);
			this.Click("Friend");
			this.Click("Decide");
			// Decide stores the chosen friend's id before the quest reloads.
			Assert.Equal("F0001", GlobalVars.SelectedFriendID);
			SceneBattle old = this.mScene;
			// The reload builds a new SceneBattle instance. Waiting for it to replace the old one
			// avoids checking the old scene.
			this.RunUntil(() => SceneBattle.Instance != null && SceneBattle.Instance != old);
			// Repointed so the following waits and checks read the reloaded scene, whose party
			// includes Eve.
			this.mScene = SceneBattle.Instance;
			this.RunUntil("State_MapCommand");
			Assert.Contains(this.Battle.Player, u => u.UnitName == "Eve");

			this.WinWithRecord();
			this.Click("Restart");
			// Cancelling the support choice leaves the quest for Home.
			this.Click("Cancel");
			this.RunUntil("Home");
		}
	}
}
