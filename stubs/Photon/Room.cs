// Stand-in for the Photon relay (PUN): one in-process room with players (ids and properties),
// the local player, sending to the others and a queue of events received by the local player.
// The host (example, tests) joins and leaves remote players, sets properties, sends as a remote
// player (SendAs) and reads what the local player sent (Sent).
using System.Collections.Generic;

namespace Photon
{
	public static class Room
	{
		public class Player
		{
			public int ID;
			public Dictionary<string, object> Properties = new Dictionary<string, object>();
		}

		public class Event
		{
			public int SenderID;
			public byte[] Data;
		}

		public static readonly List<Player> Players = new List<Player>();
		public static readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
		public static readonly Queue<Event> Received = new Queue<Event>();
		public static readonly List<Event> Sent = new List<Event>();
		public static Player LocalPlayer;

		public static Player Join(int id, bool local)
		{
			Player player = new Player();
			player.ID = id;
			Players.Add(player);
			if (local)
				LocalPlayer = player;
			return player;
		}

		public static void Leave(int id)
		{
			Players.RemoveAll(p => p.ID == id);
			if (LocalPlayer != null && LocalPlayer.ID == id)
				LocalPlayer = null;
		}

		// The local player sends to the others.
		public static void Send(byte[] data)
		{
			Event ev = new Event();
			ev.SenderID = LocalPlayer.ID;
			ev.Data = data;
			Sent.Add(ev);
		}

		// A remote player sends to the local player.
		public static void SendAs(int senderID, byte[] data)
		{
			Event ev = new Event();
			ev.SenderID = senderID;
			ev.Data = data;
			Received.Enqueue(ev);
		}

		public static void Close()
		{
			Players.Clear();
			Properties.Clear();
			Received.Clear();
			Sent.Clear();
			LocalPlayer = null;
		}
	}
}
