/*
 * Plays the multi quest in a simulated two-player Photon room. Remote players' messages are fed in
 * as UTF-8 JSON, and the messages the local client sent are read back. Start resets the engine and
 * room, joins both players with their index, start flag and optional friend id, marks the player
 * with localID as local, then loads the quest and runs until a given state. SendInput builds
 * player 1's input message for Carl, and Sent filters outgoing messages by their numeric h header.
 * Dispose closes the room after the base teardown so the room does not carry into the next test.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Photon;
using SRPG;
using UnityEngine;
using Xunit;

namespace SRPG.Tests
{
	// The multi quest in a room of two: player 1 (index 1) joined first and is the room owner.
	// The party goes round the players by index, so Carl, who acts first, belongs to player 1.
	[Collection("Engine")]
	public class MultiPlayTests : BattleTest
	{
		/// <summary>
		/// These are the message kinds written to the h field.
		/// </summary>
		private const int INPUT = 1, CONTINUE = 4, CHEAT_MOVE = 14;
		/// <summary>
		/// These are the command codes used in the c array of an input message.
		/// </summary>
		private const int MOVE_START = 1, GRID_XY = 3, MOVE_END = 4, ENTRY_BATTLE = 6, ROUTE_POINT = 12;

		public override void Dispose()
		{
			base.Dispose();
			Room.Close();
		}

		private void Start(int localID, string state, string fuid = null)
		{
			EngineHost.Reset();
			Room.Close();
			// Clears any support chosen by an earlier test.
			GlobalVars.SelectedSupport.Set(null);
			for (int id = 1; id <= 2; id++)
			{
				// Only the player whose id equals localID is local. The other player is driven
				// through SendAs.
				Room.Player player = Room.Join(id, id == localID);
				player.Properties["playerIndex"] = id;
				player.Properties["start"] = true;
				player.Properties["FUID"] = fuid;
			}
			this.Load("QE_MP_0001");
			this.RunUntil(state, 600);
		}

		// Player 1 sends an input message for Carl with these commands on these cells.
		private void SendInput(int[] c, int[] gx, int[] gy, string more)
		{
			// b carries the scene's total unit start count, and uid is Carl's index in AllUnits.
			// The c, gx and gy arrays are parallel, one entry per command, and more appends
			// further fields that must begin with a comma.
			this.SendAs(1, "{\"h\":" + INPUT + ",\"b\":" + this.mScene.UnitStartCountTotal + ",\"uid\":" + this.mScene.Battle.AllUnits.IndexOf(this.Unit("Carl"))
				+ ",\"c\":" + JsonSerializer.Serialize(c) + ",\"gx\":" + JsonSerializer.Serialize(gx) + ",\"gy\":" + JsonSerializer.Serialize(gy) + more + "}");
		}

		private void SendAs(int id, string json)
		{
			Room.SendAs(id, Encoding.UTF8.GetBytes(json));
		}

		private List<JsonElement> Sent(int header)
		{
			List<JsonElement> messages = new List<JsonElement>();
			foreach (Room.Event ev in Room.Sent)
			{
				JsonElement json = JsonDocument.Parse(ev.Data).RootElement;
				if (json.GetProperty("h").GetInt32() == header)
					messages.Add(json);
			}
			return messages;
		}

		[Fact]
		public void RemoteMoveAndAttack_AreReplayedOnTheUnit()
		{
			this.Start(2, "State_MapCommandMultiPlay");
			Unit carl = this.Unit("Carl");
			Unit orc = this.Unit("Orc");
			Vector3 to = this.mScene.CalcGridCenter(3, 2);
			string skill = carl.GetAttackSkill().SkillParam.iname;
			// Five commands: move start, a route point at the world position of cell (3,2), grid
			// cell (3,2), move end, and entering battle at (4,2) with Carl's attack skill. The d,
			// x, z and s arrays line up with the commands, with zeros or null where a command
			// takes no value.
			this.SendInput(new int[] { MOVE_START, ROUTE_POINT, GRID_XY, MOVE_END, ENTRY_BATTLE }, new int[] { 0, 0, 3, 3, 4 }, new int[] { 2, 2, 2, 2, 2 },
				",\"d\":[0,0,0,0," + (int)EBattleCommand.Attack + "],\"x\":[0," + JsonSerializer.Serialize(to.x) + ",0,0,0],\"z\":[0," + JsonSerializer.Serialize(to.z) + ",0,0,0],\"s\":[null,null,null,null,\"" + skill + "\"]");
			// Allows up to 300 frames for the replayed move and attack to finish.
			for (int i = 0; i < 300 && !carl.IsActed; i++)
				this.Run(1);

			Assert.Equal(3, carl.x);
			Assert.Equal(2, carl.y);
			Assert.True(carl.IsActed);
			Assert.True(orc.CurrentStatus.param.hp < orc.MaximumStatus.param.hp);
			Assert.Empty(this.Sent(CHEAT_MOVE));
			// The view's world position maps back to column 3, so the unit's controller followed
			// the replayed move.
			IntVector2 cell = this.mScene.CalcCoord(TacticsUnitController.Instances.Find(c => c.Unit == carl).transform.position);
			Assert.Equal(3, cell.x);
		}

		[Fact]
		public void RemoteMoveOutOfReach_IsReportedAsCheat()
		{
			this.Start(2, "State_MapCommandMultiPlay");
			// This is a single move to cell (4,4). The asserts show that Carl's y becomes 4 and
			// that exactly one CHEAT_MOVE message naming uid 1 is sent.
			this.SendInput(new int[] { GRID_XY, MOVE_END }, new int[] { 4, 4 }, new int[] { 4, 4 }, "");
			this.Run(30);

			Assert.Equal(4, this.Unit("Carl").y);
			JsonElement cheat = Assert.Single(this.Sent(CHEAT_MOVE));
			Assert.Equal(1, cheat.GetProperty("uid").GetInt32());
		}

		[Fact]
		public void OwnerLeavingTheRoom_TurnsTheUnitToAutoBattle()
		{
			this.Start(2, "State_MapCommandMultiPlay");
			// Player 1, Carl's owner, leaves the room. Within 5 frames the scene enters the AI
			// command state and Carl has moved.
			Room.Leave(1);
			this.Run(5);

			Assert.Contains("state: State_MapCommandAI", this.mLog);
			Assert.True(this.Unit("Carl").IsMoved);
		}

		[Fact]
		public void LosingTheRoom_TellsThePlayerWhoseOKRetreatsAndExits()
		{
			this.Start(2, "State_MapCommandMultiPlay");
			// Here the local player 2 leaves, and the scene treats this as a lost connection.
			Room.Leave(2);
			this.Run(2);

			Assert.Equal("State_Disconnected", this.mScene.StateName);
			Assert.Contains("view shown: ConfirmBox: The connection was lost. The quest ends.", this.mLog);
			Assert.True(EngineHost.ClickButton("OK"));
			this.RunUntil("Home");
			Assert.Equal(BattleCore.QuestResult.Retreat, this.Battle.GetQuestResult());
		}

		// The local room owner loses and chooses to continue; player 2 echoes its choice.
		private void LoseAndChooseContinue()
		{
			this.Start(1, "State_MapCommand");
			// Forces the loss. One frame after the continue state begins, the confirm box is up
			// for the OK click.
			this.mScene.DEBUG_LOSE();
			this.RunUntil("State_MultiPlayContinue", 600);
			this.Run(1);
			Assert.True(EngineHost.ClickButton("OK"));
			this.Run(1);
		}

		[Fact]
		public void AllPlayersAgreeing_Continues()
		{
			int coin = GR.MonoSingleton<GameManager>.Instance.Player.Coin;
			this.LoseAndChooseContinue();
			// The local choice goes out as exactly one continue message with uid 1. Echoing it
			// back from player 2 counts as agreement.
			JsonElement mine = Assert.Single(this.Sent(CONTINUE));
			Assert.Equal(1, mine.GetProperty("uid").GetInt32());
			this.SendAs(2, mine.GetRawText());
			this.Run(3);

			Assert.NotEqual("State_MultiPlayContinue", this.mScene.StateName);
			Assert.All(this.mScene.Battle.Player, u => Assert.False(u.IsDead));
			// Continuing costs 10 coins from the local player.
			Assert.Equal(coin - 10, GR.MonoSingleton<GameManager>.Instance.Player.Coin);
		}

		[Fact]
		public void Disagreement_AsksAgain()
		{
			this.LoseAndChooseContinue();
			// Player 2's echo with uid 0 instead of 1 disagrees, so the question is asked again.
			this.SendAs(2, Assert.Single(this.Sent(CONTINUE)).GetRawText().Replace("\"uid\":1", "\"uid\":0"));
			this.Run(3);

			Assert.Equal("State_MultiPlayContinue", this.mScene.StateName);
			Assert.Equal(GlobalVars.EMultiPlayContinue.PENDING, GlobalVars.SelectedMultiPlayContinue);
			Assert.NotNull(GameObject.Find("ConfirmBox"));
		}

		[Fact]
		public void OwnerLeaving_IsReplacedByTheNextOldestPlayer()
		{
			this.Start(2, "State_MapCommandMultiPlay");
			this.mScene.DEBUG_LOSE();
			this.RunUntil("State_MultiPlayContinue", 600);
			this.Run(3);
			// The local player 2 is not the owner, so no confirm box appears for it.
			Assert.Null(GameObject.Find("ConfirmBox"));

			// When the owner leaves, player 2 takes its place and gets the confirm box.
			Room.Leave(1);
			this.Run(3);
			Assert.True(EngineHost.ClickButton("OK"));
			this.Run(3);

			Assert.Single(this.Sent(CONTINUE));
			Assert.All(this.mScene.Battle.Player, u => Assert.False(u.IsDead));
		}

		// Player 2 is new (F0009) or already among the multi friends (F0002, not followed).
		[Theory]
		[InlineData("F0009", true)]
		[InlineData("F0002", false)]
		public void WinWithANewPartner_ShowsTheFirstContactPopup(string fuid, bool shown)
		{
			// Player 2's friend id decides whether the FirstContact view follows the win.
			this.Start(1, "State_MapCommand", fuid);
			this.mScene.DEBUG_WIN();
			this.RunUntil("Home");

			Assert.Equal(shown, this.mLog.Contains("view shown: FirstContact"));
		}
	}
}
