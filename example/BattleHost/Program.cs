using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using Photon;
using SRPG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BattleHost
{
	// Plays the engine's part. Arguments: [QUEST_ID] [--online] [--players N] [COMMAND_FILE]. With a
	// quest id it loads the scene "Battle" for that quest (offline, or online against the game server
	// stand-in started here); with --players the local player 1 and remote players 2..N (player index
	// = id) are in the relay's room first. Commands, one a line (stdin, or the file given):
	//   frames N [DT]            run N frames of DT seconds (default 1/30)
	//   click NAME               click a button by its object name, or an IMGUI control by its text
	//   tap X Y                  press and release the pointer at screen pixel (X, Y)
	//   drag X0 Y0 X1 Y1 N       press at (X0, Y0), move to (X1, Y1) over N frames, release
	//   gui                      the controls of the last OnGUI pass
	//   state                    the scene's state, its units, arrows and buttons
	//   cell X Y                 the screen pixel of a map cell's centre
	//   play NAME                start the event script Resources/Events/NAME
	//   remote join ID INDEX [FUID]  a remote player joins (started, with its FUID) / remote leave ID: leaves the room
	//   remote send ID JSON      the remote player sends a room message
	//   remote move ID X Y       ... sends the current unit's move to (X, Y) / remote attack ID X Y:
	//                            its attack on (X, Y) / remote end ID DIR: its end facing DIR
	//   remote agree ID          ... sends the local player's last continue or revive choice back
	// What the local player sends to the room is printed as "sent: ...".
	// Logs (state changes, views shown, popups), sounds and scene loads are printed as they happen.
	internal class Program
	{
		private const float FrameTime = 1f / 30f;

		private static EventScript.Sequence mSequence;
		private static EventAction mShownAction;
		private static int mSoundsShown;
		private static string mSceneName;
		private static int mSentShown;

		private static int Main(string[] args)
		{
			TextReader input = Console.In;
			string quest = null;
			bool online = false;
			int players = 0;
			foreach (string arg in args)
			{
				if (arg == "--online")
					online = true;
				else if (players < 0)
					players = int.Parse(arg);
				else if (arg == "--players")
					players = -1;
				else if (File.Exists(arg))
					input = new StreamReader(arg);
				else
					quest = arg;
			}
			GameServer.ApiServer server = null;
			if (quest != null)
			{
				QuestParam param = GR.MonoSingleton<GameManager>.Instance.MasterParam.GetQuest(quest);
				if (param == null)
				{
					Console.WriteLine("no quest " + quest);
					return 1;
				}
				if (online)
				{
					int port = new Random().Next(20000, 40000);
					server = GameServer.ApiServer.Start(port);
					Network.SiteHost = "http://127.0.0.1:" + port;
					Network.Mode = Network.EConnectMode.Online;
				}
				GlobalVars.SelectedQuestID = quest;
				for (int id = 1; id <= players; id++)
					Join(id, id, id == 1);
				Room.Properties["versus"] = param.type == QuestTypes.VersusFree || param.type == QuestTypes.VersusRank;
				SceneManager.LoadScene("Battle");
				RunFrames(1, FrameTime);
			}
			string line;
			while ((line = input.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
					continue;
				Console.WriteLine("> " + line.Trim());
				switch (words[0])
				{
					case "frames":
						RunFrames(int.Parse(words[1]), words.Length > 2 ? ParseFloat(words[2]) : FrameTime);
						break;
					case "click":
						string name = line.Trim().Substring(6);
						if (!EngineHost.ClickButton(name))
						{
							EngineHost.QueueGUIClick(name);
						}
						RunFrames(1, FrameTime);
						break;
					case "tap":
						Drag(new Vector2(ParseFloat(words[1]), ParseFloat(words[2])), new Vector2(ParseFloat(words[1]), ParseFloat(words[2])), 0);
						break;
					case "drag":
						Drag(new Vector2(ParseFloat(words[1]), ParseFloat(words[2])), new Vector2(ParseFloat(words[3]), ParseFloat(words[4])), int.Parse(words[5]));
						break;
					case "gui":
						foreach (GUIControlRecord control in EngineHost.LastGUIControls)
							Console.WriteLine("  " + control);
						break;
					case "state":
						PrintState();
						break;
					case "cell":
						Console.WriteLine("  cell (" + words[1] + ", " + words[2] + ") screen " + Screen(SceneBattle.Instance.CalcGridCenter(int.Parse(words[1]), int.Parse(words[2]))));
						break;
					case "play":
						EventScript script = Resources.Load<EventScript>("Events/" + words[1]);
						mSequence = script != null ? script.OnStart(0) : null;
						Console.WriteLine(script != null ? "playing " + words[1] : "no event script " + words[1]);
						ShowSequence();
						break;
					case "remote":
						Remote(words);
						RunFrames(1, FrameTime);
						break;
					default:
						Console.WriteLine("unknown command " + words[0]);
						break;
				}
			}
			if (server != null)
				server.Stop();
			return 0;
		}

		private static float ParseFloat(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		private static void RunFrames(int n, float dt)
		{
			for (int i = 0; i < n; i++)
			{
				EngineHost.RunFrame(dt);
				// The game server answers on another thread; the frame that takes its answer waits for it.
				if (Network.Mode == Network.EConnectMode.Online)
					System.Threading.Thread.Sleep(1);
				ShowSequence();
				while (mSoundsShown < SoundDevice.Speaker.Played.Count)
					Console.WriteLine("sound: " + SoundDevice.Speaker.Played[mSoundsShown++]);
				while (mSentShown < Room.Sent.Count)
					Console.WriteLine("sent: " + Encoding.UTF8.GetString(Room.Sent[mSentShown++].Data));
				if (SceneManager.GetActiveScene().name != mSceneName)
				{
					mSceneName = SceneManager.GetActiveScene().name;
					Console.WriteLine("scene: " + mSceneName);
				}
			}
		}

		private static void Join(int id, int index, bool local)
		{
			Room.Player player = Room.Join(id, local);
			player.Properties["playerIndex"] = index;
			player.Properties["start"] = true;
		}

		private static void Remote(string[] words)
		{
			int id = int.Parse(words[2]);
			Unit unit = SceneBattle.Instance.Battle.CurrentUnit;
			switch (words[1])
			{
				case "join":
					Join(id, int.Parse(words[3]), false);
					Room.Players.FindLast(p => p.ID == id).Properties["FUID"] = words.Length > 4 ? words[4] : null;
					break;
				case "leave":
					Room.Leave(id);
					break;
				case "send":
					Room.SendAs(id, Encoding.UTF8.GetBytes(string.Join(" ", words, 3, words.Length - 3)));
					break;
				// Commands: 1 MOVE_START, 12 ROUTE_POINT, 3 GRID_XY, 4 MOVE_END, 6 ENTRY_BATTLE, 8 UNIT_END.
				case "move":
					RemoteInput(id, unit, new int[] { 1, 12, 3, 4 }, int.Parse(words[3]), int.Parse(words[4]), (int)unit.Direction, "");
					break;
				case "attack":
					RemoteInput(id, unit, new int[] { 6 }, int.Parse(words[3]), int.Parse(words[4]), (int)EBattleCommand.Attack, ",\"s\":[\"" + unit.GetAttackSkill().SkillParam.iname + "\"]");
					break;
				case "end":
					RemoteInput(id, unit, new int[] { 8 }, unit.x, unit.y, (int)Enum.Parse(typeof(EUnitDirection), words[3]), "");
					break;
				case "agree":
					Room.Event mine = Room.Sent.FindLast(e => JsonDocument.Parse(e.Data).RootElement.GetProperty("h").GetInt32() == 4);
					Room.SendAs(id, mine.Data);
					break;
			}
		}

		// An input message of the current unit: the commands, each on cell (x, y) with d.
		private static void RemoteInput(int id, Unit unit, int[] commands, int x, int y, int d, string more)
		{
			SceneBattle scene = SceneBattle.Instance;
			Vector3 p = scene.CalcGridCenter(x, y);
			StringBuilder json = new StringBuilder("{\"h\":1,\"b\":" + scene.UnitStartCountTotal + ",\"uid\":" + scene.Battle.AllUnits.IndexOf(unit) + ",\"c\":[" + string.Join(",", commands) + "]");
			object[] values = { x, y, d, p.x, p.z };
			string[] names = { "gx", "gy", "d", "x", "z" };
			for (int i = 0; i < names.Length; i++)
				json.Append(",\"" + names[i] + "\":[" + string.Join(",", Array.ConvertAll(commands, n => string.Format(CultureInfo.InvariantCulture, "{0}", values[i]))) + "]");
			Room.SendAs(id, Encoding.UTF8.GetBytes(json + more + "}"));
		}

		// Press at from, move to to over n frames, release there.
		private static void Drag(Vector2 from, Vector2 to, int n)
		{
			EngineHost.SetPointer(from, true);
			RunFrames(1, FrameTime);
			for (int i = 1; i <= n; i++)
			{
				EngineHost.SetPointer(Vector2.Lerp(from, to, (float)i / n), true);
				RunFrames(1, FrameTime);
			}
			EngineHost.SetPointer(to, false);
			RunFrames(1, FrameTime);
		}

		private static string Screen(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0})", p.x, p.y);
		}

		private static void PrintState()
		{
			SceneBattle scene = SceneBattle.Instance;
			if (scene == null || scene.Battle == null)
			{
				Console.WriteLine("  no battle");
				return;
			}
			BattleCore battle = scene.Battle;
			Console.WriteLine("  state " + scene.StateName + ", map " + battle.CurrentMap.MapSceneName + ", current " + (battle.CurrentUnit != null ? battle.CurrentUnit.UnitName : "-"));
			foreach (TacticsUnitController c in TacticsUnitController.Instances)
			{
				Unit u = c.Unit;
				List<string> conds = new List<string>();
				foreach (EUnitCondition cond in Enum.GetValues(typeof(EUnitCondition)))
					if (u.IsUnitCondition(cond))
						conds.Add(cond.ToString());
				IntVector2 cell = scene.CalcCoord(c.transform.position);
				RectTransform gauge = c.HPGaugeTransform;
				string shown = gauge != null && gauge.gameObject.activeInHierarchy ? string.Format(CultureInfo.InvariantCulture, " gauge ({0:0}, {1:0}) shows {2}", gauge.anchoredPosition.x, gauge.anchoredPosition.y, gauge.GetComponent<Text>().text) : "";
				Console.WriteLine(string.Format("  {0} {1}: cell ({2}, {3}) screen {4}{5} HP {6}/{7} jewels {8}{9}{10}", u.Side + (u.OwnerPlayerIndex > 0 ? " (player " + u.OwnerPlayerIndex + ")" : ""), u.UnitName, cell.x, cell.y, Screen(c.transform.position), shown,
					(int)u.CurrentStatus.param.hp, (int)u.MaximumStatus.param.hp, u.Gems, conds.Count > 0 ? " " + string.Join(",", conds) : "", u.IsDead ? " dead" : u.CastSkill != null ? " casting " + u.CastSkill.Name : "") + " facing " + c.CalcUnitDirectionFromRotation());
			}
			for (EUnitDirection dir = EUnitDirection.PositiveX; dir < EUnitDirection.Auto; dir++)
			{
				GameObject arrow = GameObject.Find("DirectionArrow_" + dir);
				if (arrow != null)
					Console.WriteLine("  arrow " + dir + " screen " + Screen(arrow.transform.position));
			}
			List<string> buttons = new List<string>();
			foreach (GameObject root in new GameObject[] { scene.gameObject, GameObject.Find("ConfirmBox") })
				if (root != null)
					foreach (Button b in root.GetComponentsInChildren<Button>())
						buttons.Add(b.name);
			Console.WriteLine("  buttons: " + string.Join(", ", buttons));
		}

		private static void ShowSequence()
		{
			if (mSequence == null)
				return;
			EventAction action = mSequence.Current;
			if (action == mShownAction)
				return;
			string when = string.Format(CultureInfo.InvariantCulture, "t={0:0.00}s: ", Time.time);
			Console.WriteLine(when + (action != null ? "action starts: " + action.GetType().Name : "script ends"));
			if (action == null)
				mSequence = null;
			mShownAction = action;
		}
	}
}
