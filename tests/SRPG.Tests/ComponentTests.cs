/*
 * Drives three engine components frame by frame through the EngineHost test engine: the touch
 * controller's click and drag events, the virtual stick's velocity, and the unit controller's HP
 * gauge and shake. The constructor resets the engine, and xUnit builds a new instance for each
 * test, so each test starts from a fresh engine. Pointer input goes through Pointer, which sets
 * the pointer and then runs one 0.1 s frame, so each pointer state reaches the components before
 * the next assertion. The Engine collection keeps these tests from running in parallel with other
 * tests in that collection.
 */
using SRPG;
using UnityEngine;
using Xunit;

namespace SRPG.Tests
{
	[Collection("Engine")]
	public class ComponentTests
	{
		public ComponentTests()
		{
			EngineHost.Reset();
		}

		private static void Pointer(float x, float y, bool pressed)
		{
			EngineHost.SetPointer(new Vector2(x, y), pressed);
			// Running a frame after each pointer change lets every press, move and release be
			// handled as its own update.
			EngineHost.RunFrame(0.1f);
		}

		[Fact]
		public void TouchController_TellsClickFromDrag()
		{
			TouchController touch = new GameObject("Touch").AddComponent<TouchController>();
			int clicks = 0, drags = 0, dragEnds = 0;
			Vector2 clicked = Vector2.zero;
			touch.OnClick += delegate (Vector2 p) { clicks++; clicked = p; };
			touch.OnDragDelegate += delegate { drags++; };
			touch.OnDragEndDelegate += delegate { dragEnds++; };

			// A small wobble is still a click, at the release point.
			Pointer(100f, 100f, true);
			// The pointer is (10, 5) from the press, about 11 px away, and the asserts show that
			// this still counts as a click.
			Pointer(110f, 105f, true);
			Pointer(110f, 105f, false);
			Assert.Equal(1, clicks);
			// The click reports the release position, (110, 105), not the press position.
			Assert.Equal(new Vector2(110f, 105f), clicked);
			Assert.Equal(0, drags + dragEnds);

			// Moving farther makes it a drag, which ends on release without a click.
			Pointer(100f, 100f, true);
			// This point is 60 px from the press, so it is a drag. This frame and the next each
			// raise a drag event, which makes 2 drags before the release ends the drag.
			Pointer(160f, 100f, true);
			Pointer(200f, 100f, true);
			Pointer(200f, 100f, false);
			Assert.Equal(1, clicks);
			Assert.Equal(2, drags);
			Assert.Equal(1, dragEnds);

			// A release far from the press is not a click either.
			Pointer(100f, 100f, true);
			// Nothing runs between the press and a release 200 px away, so only a drag end is
			// raised and the click count stays at 1.
			Pointer(300f, 100f, false);
			Assert.Equal(1, clicks);
			Assert.Equal(2, dragEnds);

			// An ignored touch raises nothing.
			Pointer(100f, 100f, true);
			// Ignoring the held touch suppresses the click that a release at the press point would
			// raise.
			touch.IgnoreCurrentTouch();
			Pointer(100f, 100f, false);
			Assert.Equal(1, clicks);
		}

		[Fact]
		public void VirtualStick_VelocityFollowsDragStartedOnIt()
		{
			VirtualStick2 stick = new GameObject("Stick").AddComponent<VirtualStick2>();
			// The stick only takes input while it is visible. The last block shows that hiding it
			// drops a drag already under way.
			stick.Visible = true;
			Vector2 center = stick.Position;
			float r = stick.Radius;

			Pointer(center.x, center.y, true);
			// Dragging half a radius right from the center gives velocity offset / radius = (0.5,
			// 0).
			Pointer(center.x + r / 2f, center.y, true);
			Assert.Equal(0.5f, stick.Velocity.x, 3);
			Assert.Equal(0f, stick.Velocity.y, 3);

			// Beyond the rim the velocity stays at length 1.
			Pointer(center.x, center.y - 3f * r, true);
			// An offset of (0, -3r) is clamped to length 1, which gives (0, -1).
			Assert.Equal(0f, stick.Velocity.x, 3);
			Assert.Equal(-1f, stick.Velocity.y, 3);

			Pointer(center.x, center.y - 3f * r, false);
			Assert.Equal(Vector2.zero, stick.Velocity);

			// A drag that starts off the stick does not move it.
			Pointer(center.x + 3f * r, center.y, true);
			// The press was 3r to the right, off the stick. Moving inside to r/2 leaves the
			// velocity at zero because the drag did not begin on the stick.
			Pointer(center.x + r / 2f, center.y, true);
			Assert.Equal(Vector2.zero, stick.Velocity);

			// Hiding the stick drops the drag.
			Pointer(center.x, center.y, false);
			// The release on the line before ends the old drag, so this press starts a new drag on
			// the stick.
			Pointer(center.x, center.y, true);
			Pointer(center.x + r, center.y, true);
			stick.Visible = false;
			Assert.Equal(Vector2.zero, stick.Velocity);
		}

		[Fact]
		public void UnitController_HPGaugeAndShakeRunOverTheirTime()
		{
			TacticsUnitController controller = new GameObject("Unit").AddComponent<TacticsUnitController>();

			// With the gauge starting from 0, raising it by 50 over 0.5 s shows 50 × 0.3 / 0.5 =
			// 30 after three 0.1 s frames.
			controller.UpdateHPRelative(50, 0.5f);
			Assert.True(controller.IsHPGaugeChanging);
			EngineHost.RunFrames(3, 0.1f);
			Assert.Equal(30, controller.VisibleHPValue);
			Assert.True(controller.IsHPGaugeChanging);
			// At 0.6 s the 0.5 s duration has passed, so the gauge stops at 50 and is no longer
			// changing.
			EngineHost.RunFrames(3, 0.1f);
			Assert.Equal(50, controller.VisibleHPValue);
			Assert.False(controller.IsHPGaugeChanging);
			// A zero duration applies at once: 50 − 20 = 30, with no animation.
			controller.UpdateHPRelative(-20, 0f);
			Assert.Equal(30, controller.VisibleHPValue);
			Assert.False(controller.IsHPGaugeChanging);

			Vector3 rest = new Vector3(2.5f, 1f, 3.5f);
			// The shake is set up around the rest position, facing +x, and has not started until
			// AdvanceShake runs.
			controller.InitShake(rest, EUnitDirection.PositiveX.ToVector());
			Assert.False(controller.ShakeStart);
			float last = 0f;
			bool moved = false;
			// The loop allows at most 20 steps of 0.05 s (1 s of game time) for the shake to end,
			// and progress must rise on every step.
			for (int i = 0; i < 20 && !controller.IsShakeEnd(); i++)
			{
				EngineHost.RunFrame(0.05f);
				controller.AdvanceShake();
				Assert.True(controller.GetShakeProgress() > last);
				last = controller.GetShakeProgress();
				// This records whether any step moved the unit off its rest position.
				moved |= controller.transform.position != rest;
				// The shake is sideways to the facing: x and y stay.
				Assert.Equal(rest.x, controller.transform.position.x, 4);
				Assert.Equal(rest.y, controller.transform.position.y, 4);
			}
			Assert.True(moved);
			Assert.True(controller.IsShakeEnd());
			Assert.Equal(1f, controller.GetShakeProgress());
			// At the end, progress is exactly 1 and the unit is back at rest.
			Assert.Equal(rest, controller.transform.position);
		}
	}
}
