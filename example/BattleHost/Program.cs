using System;
using System.IO;
using SRPG;
using UnityEngine;

namespace BattleHost
{
	// Plays the engine's part: runs frames and takes commands one a line (stdin, or the file given).
	//   play NAME      start the event script Resources/Events/NAME
	//   frames N [DT]  run N frames of DT seconds (default 1/30)
	internal class Program
	{
		private static EventScript.Sequence mSequence;
		private static EventAction mShownAction;

		private static int Main(string[] args)
		{
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line.Trim());
				switch (words[0])
				{
					case "play":
						EventScript script = Resources.Load<EventScript>("Events/" + words[1]);
						if (script == null)
						{
							Console.WriteLine("no event script " + words[1]);
							break;
						}
						mSequence = script.OnStart(0);
						ShowSequence();
						break;
					case "frames":
						float dt = words.Length > 2 ? float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture) : 1f / 30f;
						for (int i = int.Parse(words[1]); i > 0; --i)
						{
							EngineHost.RunFrame(dt);
							ShowSequence();
						}
						break;
					default:
						Console.WriteLine("unknown command " + words[0]);
						break;
				}
			}
			return 0;
		}

		private static void ShowSequence()
		{
			if (mSequence == null)
			{
				return;
			}
			EventAction action = mSequence.Current;
			if (action == mShownAction)
			{
				return;
			}
			string when = string.Format(System.Globalization.CultureInfo.InvariantCulture, "t={0:0.00}s: ", Time.time);
			if (action != null)
			{
				Console.WriteLine(when + "action starts: " + action.GetType().Name);
			}
			else
			{
				Console.WriteLine(when + "script ends");
				mSequence = null;
			}
			mShownAction = action;
		}
	}
}
