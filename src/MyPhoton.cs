using System;
using System.Collections.Generic;
using Photon;

namespace SRPG
{
	// The game's view of the multiplayer room on the Photon relay. Player properties used:
	// "playerIndex" (int), "FUID" (string), "start" (bool, the player has started the battle);
	// room property "versus" (bool).
	public class MyPhoton : PunMonoSingleton<MyPhoton>
	{
		public enum SEND_TYPE
		{
			Normal,
		}

		public class MyPlayer
		{
			public int playerID;
			public bool start;
		}

		public class MyEvent
		{
			public int playerID;
			public byte[] binary;
		}

		// Every player seen started, kept after they leave.
		private List<JSON_MyPhotonPlayerParam> mPlayersStarted = new List<JSON_MyPhotonPlayerParam>();

		public bool IsMultiPlay
		{
			get { return Room.LocalPlayer != null; }
		}

		public bool IsMultiVersus
		{
			get { return IsMultiPlay && Convert.ToBoolean(Get(Room.Properties, "versus")); }
		}

		public int MyPlayerIndex
		{
			get { return IsMultiPlay ? Convert.ToInt32(Get(Room.LocalPlayer.Properties, "playerIndex")) : 0; }
		}

		public MyPlayer GetMyPlayer()
		{
			return IsMultiPlay ? ToMyPlayer(Room.LocalPlayer) : null;
		}

		public List<MyPlayer> GetRoomPlayerList()
		{
			return IsMultiPlay ? Room.Players.ConvertAll(ToMyPlayer) : null;
		}

		public List<JSON_MyPhotonPlayerParam> GetMyPlayersStarted()
		{
			foreach (Room.Player p in Room.Players)
			{
				if (!Convert.ToBoolean(Get(p.Properties, "start")) || mPlayersStarted.Exists(s => s.playerID == p.ID))
					continue;
				JSON_MyPhotonPlayerParam param = new JSON_MyPhotonPlayerParam();
				param.playerID = p.ID;
				param.playerIndex = Convert.ToInt32(Get(p.Properties, "playerIndex"));
				param.FUID = (string)Get(p.Properties, "FUID");
				mPlayersStarted.Add(param);
			}
			return mPlayersStarted;
		}

		// The room's oldest player: relay ids grow in join order, so the lowest id still in the room.
		public int GetOldestPlayer()
		{
			int oldest = 0;
			foreach (Room.Player p in Room.Players)
			{
				if (oldest == 0 || p.ID < oldest)
					oldest = p.ID;
			}
			return oldest;
		}

		// The relay delivers at once, so immediate changes nothing here.
		public void SendRoomMessage(bool immediate, byte[] msg, SEND_TYPE type)
		{
			Room.Send(msg);
		}

		// The next message received from the other players, or null.
		public MyEvent PopEvent()
		{
			if (Room.Received.Count == 0)
				return null;
			Room.Event ev = Room.Received.Dequeue();
			MyEvent e = new MyEvent();
			e.playerID = ev.SenderID;
			e.binary = ev.Data;
			return e;
		}

		private static object Get(Dictionary<string, object> properties, string key)
		{
			object value;
			properties.TryGetValue(key, out value);
			return value;
		}

		private static MyPlayer ToMyPlayer(Room.Player p)
		{
			MyPlayer player = new MyPlayer();
			player.playerID = p.ID;
			player.start = Convert.ToBoolean(Get(p.Properties, "start"));
			return player;
		}
	}
}
