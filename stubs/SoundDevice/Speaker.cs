// Stand-in for the sound device (audio middleware): records the cue names played, in order.
using System.Collections.Generic;

namespace SoundDevice
{
	public static class Speaker
	{
		public static readonly List<string> Played = new List<string>();

		public static void Play(string cueName)
		{
			Played.Add(cueName);
		}
	}
}
