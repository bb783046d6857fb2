/*
 * Runs the client's request queue against a local API server, and the room code against an
 * in-process room, pumping engine frames by hand so that answers and callbacks arrive. Each test
 * resets the engine first, and the room tests close the room before and after so that players do
 * not carry over between tests.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GameServer;
using Photon;
using UnityEngine;
using Xunit;

namespace SRPG.Tests
{
	public class ServiceTests
	{
		private static int FreePort()
		{
			// Port 0 lets the system choose a free port; the listener is stopped so the server can
			// bind it later.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		private static void RunUntil(Func<bool> done)
		{
			// A 10 s deadline; the final check fails if the condition never holds.
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
			{
				// Answers are handled inside these 0.02 s frames.
				EngineHost.RunFrame(0.02f);
				System.Threading.Thread.Sleep(5);
			}
			Assert.True(done());
		}

		[Fact]
		public void ARequestThatFailedIsSentAgainOnRetryAndAnEndedBattleCannotContinue()
		{
			EngineHost.Reset();
			int port = FreePort();
			// Nothing listens on this port yet, so the first request fails.
			Network.SiteHost = "http://127.0.0.1:" + port;
			Network.EErrCode lastErr = Network.EErrCode.Success;
			string answer = null;
			int calls = 0;
			Network.ResponseCallback onAnswer = www =>
			{
				calls++;
				lastErr = Network.ErrCode;
				answer = www.text;
			};
			Network.RequestAPI(new ReqBtlComCont(41, new BattleCore.Record(), onAnswer, false), false);
			Assert.Equal(0, calls);	// the answer only comes on the frame loop
			RunUntil(() => calls == 1);
			Assert.Equal(Network.EErrCode.Failed, lastErr);	// no server yet

			ApiServer server = ApiServer.Start(port);
			try
			{
				// Retry sends the failed request again, now to the running server.
				FlowNode_Network.Retry();
				RunUntil(() => calls == 2);
				Assert.False(Network.IsError);
				BattleCore.Json_Battle body = GR.JSONParser.parseJSONObject<WebAPI.JSON_BodyResponse<BattleCore.Json_Battle>>(answer).body;
				// The server echoes the battle id 41.
				Assert.Equal(41L, body.btlid);
				// The answered request is removed so that the next one can be sent.
				Network.RemoveAPI();

				Network.RequestAPI(new ReqBtlComEnd(41, BattleCore.QuestResult.Lose, new BattleCore.Record(), onAnswer), false);
				Network.RequestAPI(new ReqBtlComCont(41, new BattleCore.Record(), onAnswer, false), false);
				// Only the end request is answered at first; the continue waits behind it.
				RunUntil(() => calls == 3);
				Assert.False(Network.IsError);
				Network.RemoveAPI();	// sends the waiting continue
				RunUntil(() => calls == 4);
				// A continue after the battle has ended is refused.
				Assert.Equal(Network.EErrCode.CantContinue, lastErr);
				// Failed clears the error state.
				FlowNode_Network.Failed();
				Assert.False(Network.IsError);
			}
			finally
			{
				// The server is stopped even when a check fails.
				server.Stop();
			}
		}

		[Fact]
		public void TheRoomOwnerIsTheOldestPlayerLeftAndStartedPlayersAreKeptAfterLeaving()
		{
			EngineHost.Reset();
			Room.Close();
			// Player 1 joins first and is marked as started.
			Room.Join(1, false).Properties["start"] = true;
			Room.Player me = Room.Join(2, true);
			me.Properties["start"] = true;
			me.Properties["playerIndex"] = 2;
			Room.Join(3, false);
			MyPhoton photon = PunMonoSingleton<MyPhoton>.Instance;

			Assert.Equal(1, photon.GetOldestPlayer());
			Assert.Equal(2, photon.MyPlayerIndex);
			// Players 1 and 2 are the two that have started.
			Assert.Equal(2, photon.GetMyPlayersStarted().Count);
			Room.Leave(1);
			// Once player 1 leaves, player 2 is the oldest left.
			Assert.Equal(2, photon.GetOldestPlayer());
			Assert.Equal(2, photon.GetRoomPlayerList().Count);
			// Player 1 still counts as started after leaving.
			Assert.Equal(2, photon.GetMyPlayersStarted().Count);
			// Player 3 never set start.
			Assert.False(photon.GetRoomPlayerList().Find(p => p.playerID == 3).start);
			Room.Close();
		}

		[Fact]
		public void RoomMessagesGoToTheOthersAndComeBackWithTheirSender()
		{
			EngineHost.Reset();
			Room.Close();
			Room.Join(5, true);
			Room.Join(6, false);
			MyPhoton photon = PunMonoSingleton<MyPhoton>.Instance;
			byte[] msg = Encoding.UTF8.GetBytes("{\"h\":1}");

			photon.SendRoomMessage(true, msg, MyPhoton.SEND_TYPE.Normal);
			Assert.Equal(5, Room.Sent[0].SenderID);
			// Player 6 sends back the bytes player 5 sent.
			Room.SendAs(6, Room.Sent[0].Data);
			MyPhoton.MyEvent ev = photon.PopEvent();
			Assert.Equal(6, ev.playerID);
			Assert.Equal(msg, ev.binary);
			// Exactly one event was queued.
			Assert.Null(photon.PopEvent());
			Room.Close();
		}
	}
}
