/*
 * Sends every cue to Speaker.Play by name and ignores cue sheets. Music and voice always play at
 * once, while jingles and one-shot effects share Play.
 */
using System.Collections;
using SoundDevice;
using UnityEngine;

namespace SRPG
{
	// Plays cues on the sound device; a delay is counted in game time.
	public class MySound : GR.MonoSingleton<MySound>
	{
		public void PlayBGM(string cueName, string cueSheet)
		{
			Speaker.Play(cueName);
		}

		public void PlayJingle(string cueName, float delay, string cueSheet)
		{
			Play(cueName, delay);
		}

		public void PlaySEOneShot(string cueName, float delay)
		{
			Play(cueName, delay);
		}

		public void PlayVoice(string cueName)
		{
			Speaker.Play(cueName);
		}

		private void Play(string cueName, float delay)
		{
			// A zero or negative delay plays in this frame. Otherwise a coroutine on this object
			// waits, so destroying the object drops the pending cue.
			if (delay > 0f)
				StartCoroutine(PlayLater(cueName, delay));
			else
				Speaker.Play(cueName);
		}

		private IEnumerator PlayLater(string cueName, float delay)
		{
			yield return new WaitForSeconds(delay);
			Speaker.Play(cueName);
		}
	}
}
