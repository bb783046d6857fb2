/*
 * Drives the battle scene of the two-map story quest through taps, stick drags, button clicks and
 * frame runs, then checks the battle state, the unit controllers, the scene's state name and the
 * message log. Every test starts from the same point: the constructor loads the quest and waits
 * for the first command menu, so each one opens on Carl's turn on map 1. TapCell and Place work in
 * grid cells and turn them into world positions with the scene's grid-center calculation. Checks
 * on order compare the positions of entries in the log, and amounts are compared with values the
 * battle computes or with fixed quest numbers.
 */
using System.Collections.Generic;
using SRPG;
using UnityEngine;
using Xunit;

namespace SRPG.Tests
{
	// The battle scene as the example runs it: the scene "Battle" for the two-map story quest,
	// driven by frames, taps, stick drags and button clicks. On map 1 Carl acts first, at (0, 2).
	[Collection("Engine")]
	public class SceneBattleTests : BattleTest
	{
		public SceneBattleTests()
		{
			this.Load("QE_ST_0001");
			// RunUntil is the override below, even here in the constructor, so the opening wait
			// also ends with its settling frames.
			this.RunUntil("State_MapCommand");
		}

		// Each wait here lets the scene settle for 20 frames more.
		protected override void RunUntil(string state)
		{
			base.RunUntil(state);
			this.Run(20);
		}

		private void TapCell(int x, int y)
		{
			// The tap lands on the world center of the cell, and the 40 frames give the scene time
			// to answer before the caller checks.
			this.Tap(this.mScene.CalcGridCenter(x, y));
			this.Run(40);
		}

		// Puts a unit on a cell, in the battle and on the map.
		private void Place(Unit unit, int x, int y)
		{
			// Move sets only the battle position, so the controller's transform is set separately
			// to keep the map showing the unit on the same cell.
			this.Battle.Move(unit, x, y, EUnitDirection.NegativeX);
			unit.IsMoved = false;
			this.Controller(unit).transform.position = this.mScene.CalcGridCenter(x, y);
		}

		[Fact]
		public void BattleStart_LoadsTheMapAndAControllerPerUnitAfterTheStartEvent()
		{
			Assert.NotNull(GameObject.Find("Map_Plain"));
			Assert.Equal(this.Battle.Units.Count, TacticsUnitController.Instances.Count);
			foreach (Unit unit in this.Battle.Units)
				Assert.Equal(this.mScene.CalcGridCenter(unit.x, unit.y), this.Controller(unit).transform.position);
			Assert.Equal("Carl", this.Battle.CurrentUnit.UnitName);
			Assert.Contains("view shown: CommandMenu", this.mLog);
			// 0.5 s of loading, then the map's start event holds the first unit for 1 s.
			Assert.True(this.mLog.IndexOf("unit start: Carl (Player)") > this.mLog.IndexOf("state: wait signal, then State_WaitForLog"));
			// 0.5 s of loading plus the 1 s hold gives the 1.5 s lower bound.
			Assert.True(Time.time > 1.5f);
		}

		[Fact]
		public void MoveInput_TapAndStickMoveTheUnitAndATapOnAGaugeAttacks()
		{
			Unit carl = this.Unit("Carl");
			// (7, 5) is out of Carl's reach, so he stays at (0, 2).
			this.TapCell(7, 5);
			Assert.Equal(new IntVector2(0, 2), this.Cell(carl));
			this.TapCell(1, 2);
			Assert.Equal(new IntVector2(1, 2), this.Cell(carl));
			// Cell follows the map position, while carl.x keeps the battle position, which stays 0
			// until the attack below commits the move.
			Assert.Equal(0, carl.x);
			// The stick pushed up the screen runs along the camera's flattened forward, +x +z.
			this.Drag(new Vector2(200f, 200f), new Vector2(200f, 350f), 20);
			this.Run(40);
			// From (1, 2) the +x +z push ends on (2, 3).
			Assert.Equal(new IntVector2(2, 3), this.Cell(carl));

			Unit goblin = this.Unit("Goblin");
			// The goblin is put next to Carl's new cell.
			this.Place(goblin, 3, 3);
			this.Click("Skill");
			// Opening the skill list and backing out returns to the command menu.
			this.Click("Back");
			this.Run(20);
			// The battle's own damage for this attack from (2, 3) onto (3, 3) is taken before the
			// hit, so it is the amount the hit must remove.
			int damage = this.Battle.GetCommandResult(carl, 2, 3, 3, 3, carl.GetAttackSkill()).targets[0].hp_damage;
			Vector2 gauge = this.Controller(goblin).HPGaugeTransform.anchoredPosition;
			// A drag of zero length on the goblin's HP gauge acts as a tap on it.
			this.Drag(gauge, gauge, 0);
			this.RunUntil("State_MapCommand");
			// 30 is the goblin's HP before the hit.
			Assert.Equal(30 - damage, (int)goblin.CurrentStatus.param.hp);
			Assert.Contains("popup: damage " + damage + " at " + this.mScene.CalcGridCenter(3, 3), this.mLog);
			// The attack has committed the move, so the battle now holds Carl at x = 2.
			Assert.Equal(2, carl.x);
			Assert.True(carl.IsActed);
		}

		// Bob on (0, 1) is ringed by Alice, Carl and Dina: he walks past them but may not stop on one.
		[Fact]
		public void MoveInput_AUnitWalksPastAlliesButIsPutBackFromOne()
		{
			Unit bob = this.Unit("Bob");
			// Ending Carl's turn makes Bob the current unit.
			this.EndTurn(EUnitDirection.PositiveX);
			this.RunUntil("State_MapCommand");
			this.TapCell(1, 2);
			Assert.Equal(new IntVector2(1, 2), this.Cell(bob));
			// The stick pushed down-right runs along -z, onto Dina's cell (1, 1).
			this.Drag(new Vector2(200f, 200f), new Vector2(300f, 100f), 20);
			this.Run(40);
			Assert.Equal(new IntVector2(1, 1), this.Cell(bob));
			// Only the latest marker entry counts, so an earlier one does not decide the check.
			Assert.Equal("blocked marker shown", this.mLog.FindLast(m => m.StartsWith("blocked marker")));
			this.EndTurn(EUnitDirection.PositiveX);
			// Ending the turn on an ally's cell puts Bob back on his starting cell.
			Assert.Equal(new IntVector2(0, 1), this.Cell(bob));
			Assert.Equal(1, bob.y);
		}

		[Fact]
		public void SkillChoice_ATapOutsideTheRangeOrBackCancelsAndOneOnATargetUsesTheSkill()
		{
			Unit carl = this.Unit("Carl");
			Unit goblin = this.Unit("Goblin");
			this.Place(goblin, 1, 2);
			this.Click("Skill");
			Assert.Equal("State_SelectSkillV2", this.mScene.StateName);
			this.Click("Slash");
			Assert.Equal("State_SelectTargetV2", this.mScene.StateName);
			// (4, 2) is outside Slash's range from (0, 2), so the tap goes back to the skill
			// choice.
			this.TapCell(4, 2);
			Assert.Equal("State_SelectSkillV2", this.mScene.StateName);
			this.Click("Slash");
			// Back from the target choice also returns to the skill choice.
			this.Click("Back");
			Assert.Equal("State_SelectSkillV2", this.mScene.StateName);
			this.Click("Slash");
			this.TapCell(1, 2);
			this.RunUntil("State_MapCommand");
			Assert.Contains("skill: Carl uses Slash on (1, 2)", this.mLog);
			Assert.True((int)goblin.CurrentStatus.param.hp < 30);
			// Using the skill does not end the turn: Carl is still the current unit.
			Assert.Same(carl, this.Battle.CurrentUnit);
		}

		[Fact]
		public void GridEvent_OnTheEventCellGivesItsJewels()
		{
			Unit carl = this.Unit("Carl");
			this.Click("GridEvent");
			// Carl's cell (0, 2) has no event, so the command menu stays.
			Assert.Contains("no grid event here", this.mLog);
			Assert.Equal("State_MapCommand", this.mScene.StateName);
			int gems = carl.Gems;
			// (2, 3) is the event cell.
			this.TapCell(2, 3);
			this.Click("GridEvent");
			Assert.Equal("State_SelectGridEventV2", this.mScene.StateName);
			this.Click("OK");
			this.RunUntil("State_MapCommand");
			Assert.Equal(gems + 5, carl.Gems);
			Assert.Equal(2, carl.x);
			// Taking the event commits the move to (2, 3).
			Assert.Equal(3, carl.y);
			// The event is used up and removed from the map.
			Assert.Empty(this.Battle.CurrentMap.Events);
		}

		[Fact]
		public void InputDirection_BackReturnsAndAnArrowEndsTheTurnWithThatFacing()
		{
			Unit carl = this.Unit("Carl");
			this.Click("EndTurn");
			Assert.Equal("State_InputDirection", this.mScene.StateName);
			Assert.NotNull(GameObject.Find("DirectionArrow_NegativeY"));
			this.Click("Back");
			Assert.Equal("State_MapCommand", this.mScene.StateName);
			// Back from the facing choice removes the arrows.
			Assert.Null(GameObject.Find("DirectionArrow_NegativeY"));
			this.EndTurn(EUnitDirection.NegativeY);
			this.RunUntil("State_MapCommand");
			Assert.Equal(EUnitDirection.NegativeY, carl.Direction);
			// The controller's rotation agrees with the unit's new facing.
			Assert.Equal(EUnitDirection.NegativeY, this.Controller(carl).CalcUnitDirectionFromRotation());
			Assert.Equal("Bob", this.Battle.CurrentUnit.UnitName);
		}

		[Fact]
		public void UnitEnd_PoisonShakesThenPopsItsDamageAndTheTurnEnds()
		{
			Unit carl = this.Unit("Carl");
			// Poison for 3 turns, ticking when Carl's turn ends.
			carl.SetCondAttachment(new CondAttachment { user = carl, Condition = EUnitCondition.Poison, CondType = ConditionEffectTypes.FailCondition, turn = 3 });
			this.EndTurn(EUnitDirection.PositiveX);
			this.RunUntil("State_MapCommand");
			// One tick of 5 damage, the amount the popup names, leaves 45.
			Assert.Equal(45, (int)carl.CurrentStatus.param.hp);
			int unitEnd = this.mLog.IndexOf("state: State_UnitEnd");
			int popup = this.mLog.FindIndex(m => m.StartsWith("popup: damage 5 at"));
			// The popup comes after the unit end and before the turn end.
			Assert.True(unitEnd >= 0 && popup > unitEnd && this.mLog.IndexOf("state: State_TurnEnd") > popup);
			Assert.Equal(45, this.Controller(carl).VisibleHPValue);
		}

		[Fact]
		public void AutoHeal_ShowsTheHealOnTheGauge()
		{
			Unit dina = this.Unit("Dina");
			// Dina is hurt before her turn comes round.
			dina.CurrentStatus.param.hp = 20;
			this.EndTurn(EUnitDirection.PositiveX);
			this.RunUntil("State_MapCommand");
			// Bob's jewels come back at his start.
			Assert.Contains("state: State_AutoHeal", this.mLog);
			// Two more turn ends bring the turn round to Dina.
			this.EndTurn(EUnitDirection.PositiveX);
			this.RunUntil("State_MapCommand");
			this.EndTurn(EUnitDirection.PositiveX);
			this.RunUntil("State_MapCommand");
			Assert.Same(dina, this.Battle.CurrentUnit);
			// A heal of 4 takes her from 20 to 24.
			Assert.Equal(24, (int)dina.CurrentStatus.param.hp);
			Assert.Contains("popup: heal 4 at " + this.mScene.CalcGridCenter(1, 1), this.mLog);
			Assert.Equal(24, this.Controller(dina).VisibleHPValue);
		}

		[Fact]
		public void Casting_AChantOpensTheChargeIconAndAJumpLeavesTheMap()
		{
			Unit carl = this.Unit("Carl");
			List<Unit> goblins = this.Battle.Enemys;
			// The first goblin is moved onto the Jump target cell.
			this.Place(goblins[0], 0, 5);
			this.Click("Skill");
			this.Click("Jump");
			this.TapCell(0, 5);
			this.RunUntil("State_MapCommand");
			Assert.Contains("state: State_JumpCastStart", this.mLog);
			Assert.Equal(ECastTypes.Jump, carl.CastSkill.CastType);
			// While the jump lasts, Carl's model is hidden.
			Assert.False(this.Controller(carl).transform.Find("Model").gameObject.activeSelf);
			Assert.True(GameObject.Find("GridLayer3").activeSelf);

			Unit bob = this.Unit("Bob");
			// After Carl's cast the turn passes to Bob.
			Assert.Same(bob, this.Battle.CurrentUnit);
			this.Place(goblins[1], 3, 1);
			this.Click("Skill");
			this.Click("Fire");
			this.TapCell(3, 1);
			this.RunUntil("State_MapCommand");
			Assert.Contains("state: State_PrepareCast", this.mLog);
			Assert.Equal(ECastTypes.Chant, bob.CastSkill.CastType);
			// A chant shows the charge icon over Bob.
			Assert.True(this.Controller(bob).ChargeIcon.gameObject.activeSelf);
		}

		[Fact]
		public void MapEnd_GoesToTheNextMapAndTheLastWinToTheResult()
		{
			// Killing every enemy ends map 1 when the turn ends.
			foreach (Unit enemy in this.Battle.Enemys)
				this.Battle.ForceDead(enemy);
			this.EndTurn(EUnitDirection.PositiveX);
			this.RunUntil("State_MapCommand");
			Assert.Equal("Map_Hill", this.Battle.CurrentMap.MapSceneName);
			Assert.Null(GameObject.Find("Map_Plain"));
			// Map 2 has a controller for each of its units.
			Assert.Equal(this.Battle.Units.Count, TacticsUnitController.Instances.Count);

			foreach (Unit enemy in this.Battle.Enemys)
				this.Battle.ForceDead(enemy);
			this.EndTurn(EUnitDirection.PositiveX);
			// Winning the last map leads to the result state.
			this.RunUntil("State_Result");
			Assert.Equal(BattleCore.QuestResult.Win, (BattleCore.QuestResult)GlobalVars.LastQuestResult);
			Assert.Contains("view shown: QuestWin", this.mLog);
			Assert.Contains("view shown: Result", this.mLog);
		}
	}
}
