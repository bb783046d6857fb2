/*
 * Checks that waits in an event script run in game seconds, and that a started trigger stays spent
 * until ResetTriggers.
 */
using SRPG;
using UnityEngine;
using Xunit;

namespace SRPG.Tests
{
	public class EventScriptTests
	{
		[Fact]
		public void WaitHoldsTheNextActionForItsSecondsOfGameTimeAndAZeroWaitEndsOnItsFirstFrame()
		{
			EngineHost.Reset();
			EventScript script = Resources.Load<EventScript>("Events/ev_0001_clear");
			EventScript.Sequence seq = script.OnStart(0);
			EventAction wait = seq.Current;
			EventAction zeroWait = script.Sequences[0].Actions[1];

			// After 1 s the first wait still holds. The frame that reaches 1.5 s moves on to the
			// zero wait, which ends on the next frame.
			EngineHost.RunFrames(2, 0.5f);
			Assert.Same(wait, seq.Current);
			EngineHost.RunFrame(0.5f);
			Assert.Same(zeroWait, seq.Current);
			EngineHost.RunFrame(0.5f);
			Assert.False(seq.IsPlaying);

			// A second OnStart returns null until the triggers are reset.
			Assert.Null(script.OnStart(0));
			script.ResetTriggers();
			Assert.NotNull(script.OnStart(0));
		}
	}
}
