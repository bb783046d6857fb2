/*
 * Runs BattleCore directly, with no scene. Each test resets the engine host and builds a battle
 * with Start, from a quest id and a seed, using the master data and player of the GameManager
 * singleton. It then drives turns with EndTurn and checks unit state and the battle's queued logs,
 * which LogsOf drains. The Engine collection groups these tests with the others that share the
 * static engine state, and xUnit runs the tests of one collection one at a time.
 */
using System.Collections.Generic;
using GR;
using SRPG;
using UnityEngine;
using Xunit;

namespace SRPG.Tests
{
	[Collection("Engine")]
	public class BattleCoreTests
	{
		public BattleCoreTests()
		{
			EngineHost.Reset();
			// These debug flags are static on BattleCore.
			// WalkRange_StopsAtCellTooHighAndAtOtherUnits sets DEBUG_MOVJMP_MAX to true, so each
			// test clears both flags here before it builds a battle.
			BattleCore.DEBUG_MOVJMP_MAX = false;
			BattleCore.DEBUG_IS_CAST_SHORTCUT = false;
		}

		/// <summary>
		/// MapStart must follow Load before any unit holds the turn. Two battles built with the
		/// same quest and seed are compared in Continue_RevivesPlayersAndTakesNewSeed.
		/// </summary>
		private static BattleCore Start(string quest, int seed)
		{
			GameManager gm = MonoSingleton<GameManager>.Instance;
			BattleCore battle = new BattleCore();
			battle.Load(quest, gm.MasterParam, gm.Player, null, 1, seed);
			battle.MapStart();
			return battle;
		}

		/// <summary>
		/// Gives the first unit in Units order with that name, dead or alive, or null if there is
		/// none.
		/// </summary>
		private static Unit Find(BattleCore battle, string name)
		{
			return battle.Units.Find(u => u.UnitName == name);
		}

		/// <summary>
		/// Waiting with facing Auto and then ending the unit passes the turn to the next unit. The
		/// tests count one call as one full turn.
		/// </summary>
		private static void EndTurn(BattleCore battle)
		{
			battle.CommandWait(EUnitDirection.Auto);
			battle.UnitEnd();
		}

		/// <summary>
		/// Empties the whole queue and keeps only the entries of type T, in order. A second call
		/// therefore sees none of the logs the first one read, and with T as BattleLogData it
		/// returns every entry.
		/// </summary>
		private static List<T> LogsOf<T>(BattleCore battle) where T : BattleLogData
		{
			List<T> found = new List<T>();
			while (battle.Logs.Count > 0)
			{
				T log = battle.Logs.Dequeue() as T;
				if (log != null)
				{
					found.Add(log);
				}
			}
			return found;
		}

		[Fact]
		public void TurnOrder_FollowsSpeed()
		{
			// Carl 11, Bob 10, Alice 9, then Dina 8 ahead of the goblins (8) that stand after her.
			BattleCore battle = Start("QE_ST_0001", 1);
			List<string> order = new List<string>();
			for (int i = 0; i < 4; i++)
			{
				order.Add(battle.CurrentUnit.UnitName);
				EndTurn(battle);
			}
			Assert.Equal(new List<string> { "Carl", "Bob", "Alice", "Dina" }, order);

			// Over 60 more turns the faster Carl (11) must act more often than Dina (8).
			int carl = 0, dina = 0;
			for (int i = 0; i < 60; i++)
			{
				carl += battle.CurrentUnit.UnitName == "Carl" ? 1 : 0;
				dina += battle.CurrentUnit.UnitName == "Dina" ? 1 : 0;
				EndTurn(battle);
			}
			Assert.True(carl > dina);
			// The last queued log must be a unit start, so EndTurn leaves the battle at the start
			// of the next unit's turn.
			Assert.IsType<LogUnitStart>(LogsOf<BattleLogData>(battle).FindLast(l => true));
		}

		[Fact]
		public void WalkRange_StopsAtCellTooHighAndAtOtherUnits()
		{
			// Alice (0,0) moves 4 and climbs 2; the wall at x=3 is 3 high, the last column 1 high.
			BattleCore battle = Start("QE_ST_0001", 1);
			Unit alice = Find(battle, "Alice");
			GridMap<int> map = battle.CreateMoveMap(alice);
			// The move map holds the cost from Alice's cell: 0 where she stands and 2 two cells
			// along x. It holds -1 where she can't go: the 3-high wall at x=3, and (0,1), which
			// Bob holds.
			Assert.Equal(0, map.get(0, 0));
			Assert.Equal(2, map.get(2, 0));
			Assert.Equal(-1, map.get(3, 0));
			Assert.Equal(-1, map.get(0, 1));
			Assert.False(battle.CheckMove(alice, battle.CurrentMap[3, 0]));
			Assert.True(battle.CheckMove(alice, battle.CurrentMap[2, 2]));

			// With this flag on, the height limit no longer blocks the wall cell.
			BattleCore.DEBUG_MOVJMP_MAX = true;
			Assert.True(battle.CheckMove(alice, battle.CurrentMap[3, 0]));
		}

		[Fact]
		public void CommandResult_PredictsWhatIsApplied()
		{
			BattleCore battle = Start("QE_ST_0001", 1);
			Unit alice = Find(battle, "Alice");
			Unit goblin = Find(battle, "Goblin");
			SkillData attack = alice.GetAttackSkill();
			// From (0,0) the goblin lies outside the attack's select area; from the cell just left
			// of it, it lies inside.
			Assert.False(battle.CreateSelectGridMap(alice, 0, 0, attack).get(goblin.x, goblin.y));
			Assert.True(battle.CreateSelectGridMap(alice, goblin.x - 1, goblin.y, attack).get(goblin.x, goblin.y));

			BattleCore.CommandResult result = battle.GetCommandResult(alice, goblin.x - 1, goblin.y, goblin.x, goblin.y, attack);
			Assert.Single(result.targets);
			Assert.Same(goblin, result.targets[0].unit);
			// The predicted hp damage, 18 - 4 = 14. The rest of the test checks that the real
			// attack takes the same amount off and logs it.
			Assert.Equal(18 - 4, result.targets[0].hp_damage);

			int before = goblin.CurrentStatus.param.hp;
			// With the queue cleared, this attack's damage is the first LogDamage that LogsOf
			// returns.
			battle.Logs.Clear();
			battle.Move(alice, goblin.x - 1, goblin.y, EUnitDirection.Auto);
			battle.EntryBattle(EBattleCommand.Attack, alice, null, null, goblin.x, goblin.y);
			Assert.Equal(before - result.targets[0].hp_damage, (int)goblin.CurrentStatus.param.hp);
			Assert.Equal(result.targets[0].hp_damage, LogsOf<LogDamage>(battle)[0].damage);
			// Attacking a cell at +x after moving with facing Auto leaves Alice turned toward
			// PositiveX.
			Assert.Equal(EUnitDirection.PositiveX, alice.Direction);
		}

		[Fact]
		public void QuestResult_WhenASideIsWiped()
		{
			BattleCore battle = Start("QE_ST_0001", 1);
			Assert.Equal(BattleCore.QuestResult.Pending, battle.GetQuestResult());
			foreach (Unit enemy in battle.Enemys)
			{
				battle.ForceDead(enemy);
			}
			// With both enemies forced dead the quest is won at once: one LogMapEnd is queued,
			// GetDeadCountEnemy gives 2 and the quest record is not zero.
			Assert.Equal(BattleCore.QuestResult.Win, battle.GetQuestResult());
			Assert.Single(LogsOf<LogMapEnd>(battle));
			Assert.Equal(2, battle.GetDeadCountEnemy());
			Assert.False(battle.GetQuestRecord().IsZero);

			// A new battle is started because the first one has already ended; a loss leaves the
			// record zero.
			battle = Start("QE_ST_0001", 1);
			foreach (Unit player in battle.Player)
			{
				battle.ForceDead(player);
			}
			Assert.Equal(BattleCore.QuestResult.Lose, battle.GetQuestResult());
			Assert.True(battle.GetQuestRecord().IsZero);
		}

		[Fact]
		public void KillCountBuff_CountsFromTheFirstKill()
		{
			// Carl's rally (atk +2, once per kill up to 3, with an ally near) counts none before a kill.
			BattleCore battle = Start("QE_ST_0001", 1);
			Unit carl = battle.CurrentUnit;
			Unit goblin = Find(battle, "Goblin");
			// Places the goblin next to Carl, who attacks it from (0,2).
			battle.Move(goblin, 1, 2, EUnitDirection.NegativeX);
			// No kill has happened yet, so the rally adds nothing and the damage is 16 - 4 = 12.
			Assert.Equal(16 - 4, battle.GetCommandResult(carl, 0, 2, 1, 2, carl.GetAttackSkill()).targets[0].hp_damage);
			// At 1 hp the goblin dies to a single attack. That is Carl's first kill, which raises
			// his atk by 2, from 16 to 18.
			goblin.CurrentStatus.param.hp = 1;
			battle.EntryBattle(EBattleCommand.Attack, carl, null, null, 1, 2);
			Assert.Equal(18, (int)carl.CurrentStatus.param.atk);
		}

		[Fact]
		public void Condition_SetDamagesThenIsCured()
		{
			BattleCore battle = Start("QE_ST_0001", 1);
			Unit carl = battle.CurrentUnit;
			// A FailCondition attachment for 3 turns puts Poison on Carl and no other condition.
			CondAttachment poison = new CondAttachment { turn = 3, CheckTarget = carl, CondType = ConditionEffectTypes.FailCondition, Condition = EUnitCondition.Poison };
			carl.SetCondAttachment(poison);
			Assert.True(carl.IsUnitCondition(EUnitCondition.Poison));
			Assert.False(carl.IsUnitCondition(EUnitCondition.Stun));

			battle.Logs.Clear();
			// Ending Carl's turn while poisoned deals 5 damage, logged with Carl as self, which
			// leaves him at 45 hp.
			EndTurn(battle);
			LogDamage damage = LogsOf<LogDamage>(battle)[0];
			Assert.Same(carl, damage.self);
			Assert.Equal(5, damage.damage);
			Assert.Equal(45, (int)carl.CurrentStatus.param.hp);

			// A CureCondition attachment for Poison removes the condition and leaves no attachment
			// at all, the cure included.
			carl.SetCondAttachment(new CondAttachment { CondType = ConditionEffectTypes.CureCondition, Condition = EUnitCondition.Poison });
			Assert.False(carl.IsUnitCondition(EUnitCondition.Poison));
			Assert.Empty(carl.CondAttachments);
		}

		[Fact]
		public void AutoHeal_IsAppliedAndLoggedAtUnitStart()
		{
			// Dina's job carries AutoHeal: a tenth of her hp back when her turn starts.
			BattleCore battle = Start("QE_ST_0001", 1);
			Unit dina = Find(battle, "Dina");
			dina.CurrentStatus.param.hp = 20;
			while (battle.CurrentUnit != dina)
			{
				EndTurn(battle);
			}
			LogAutoHeal heal = LogsOf<LogAutoHeal>(battle).Find(l => l.type == LogAutoHeal.HealType.Hp);
			// beforeHp records the 20 hp set above; the heal of 4 brings Dina to 24.
			Assert.Equal(20, heal.beforeHp);
			Assert.Equal(4, heal.value);
			Assert.Equal(24, (int)dina.CurrentStatus.param.hp);
		}

		[Fact]
		public void ChantSkill_IsCastThenFires()
		{
			BattleCore battle = Start("QE_ST_0001", 1);
			// After Carl's turn, Bob (speed 10) holds the turn.
			EndTurn(battle);
			Unit bob = battle.CurrentUnit;
			Unit goblin = Find(battle, "Goblin");
			SkillData fire = bob.GetSkillData("SK_FIRE");
			int gems = bob.Gems;
			battle.Logs.Clear();
			// SK_FIRE is a chant: entering it first queues a LogCast, stores the skill as Bob's
			// CastSkill and takes its 6 gems at once.
			battle.EntryBattle(EBattleCommand.Skill, bob, fire, null, goblin.x, goblin.y);
			LogCast cast = battle.Logs.Peek as LogCast;
			Assert.Equal(ECastTypes.Chant, cast.type);
			Assert.Same(bob, cast.self);
			Assert.Same(fire, bob.CastSkill);
			Assert.Equal(gems - 6, bob.Gems);

			int hp = goblin.CurrentStatus.param.hp;
			battle.UnitEnd();
			// The chant fires on a later turn, so turns are ended until CastSkill is cleared.
			while (bob.CastSkill != null)
			{
				EndTurn(battle);
			}
			// Expected damage: 20 * 160 / 100 - 2 = 32 - 2 = 30, taken off the goblin's hp and
			// floored at 0.
			Assert.Equal(System.Math.Max(0, hp - (20 * 160 / 100 - 2)), (int)goblin.CurrentStatus.param.hp);
		}

		[Fact]
		public void Continue_RevivesPlayersAndTakesNewSeed()
		{
			BattleCore battle = Start("QE_ST_0001", 1);
			foreach (Unit player in battle.Player)
			{
				battle.ForceDead(player);
			}
			Assert.Equal(BattleCore.QuestResult.Lose, battle.GetQuestResult());
			// A goblin stands where Bob fell: he comes back on the nearest cell free of his party.
			battle.Move(Find(battle, "Goblin"), 0, 1, EUnitDirection.Auto);

			// ContinueStart takes the new battle id (99) and seed (7). Bob comes back at (1,0),
			// every player is at full hp, a unit holds the turn and the result is Pending again.
			battle.ContinueStart(99, 7);
			Unit bob = Find(battle, "Bob");
			Assert.Equal(new int[] { 1, 0 }, new int[] { bob.x, bob.y });
			Assert.Equal(99L, battle.BtlID);
			Assert.Equal(7, battle.Seed);
			Assert.Equal(BattleCore.QuestResult.Pending, battle.GetQuestResult());
			Assert.All(battle.Player, u => Assert.Equal((int)u.MaximumStatus.param.hp, (int)u.CurrentStatus.param.hp));
			Assert.NotNull(battle.CurrentUnit);

			// A new battle seeded 7 must give the same non-negative random numbers, so a continue
			// reseeds the generator just as a fresh load does.
			BattleCore fresh = Start("QE_ST_0001", 7);
			for (int i = 0; i < 5; i++)
			{
				int r = battle.GetRandom();
				Assert.True(r >= 0);
				Assert.Equal(fresh.GetRandom(), r);
			}
		}

		[Fact]
		public void NextMap_PlacesThePartyOnTheSecondMap()
		{
			BattleCore battle = Start("QE_ST_0001", 1);
			Unit alice = Find(battle, "Alice");
			alice.CurrentStatus.param.hp = 33;
			// A second map follows in QE_ST_0001; QE_ST_0002, checked at the end, has none.
			Assert.True(battle.CheckNextMap());
			foreach (Unit enemy in battle.Enemys)
			{
				battle.ForceDead(enemy);
			}
			// The party moves to Map_Hill, which is 6 wide and holds an Orc. Alice stays the first
			// unit, keeps her 33 hp and is placed on cell (0,0).
			battle.IncrementMap();
			Assert.Equal("Map_Hill", battle.CurrentMap.MapSceneName);
			Assert.Equal(6, battle.CurrentMap.Width);
			Assert.False(battle.CheckNextMap());
			Assert.Equal(BattleCore.QuestResult.Pending, battle.GetQuestResult());
			Assert.NotNull(Find(battle, "Orc"));
			Assert.Same(alice, battle.Units[0]);
			Assert.Equal(33, (int)alice.CurrentStatus.param.hp);
			Assert.Same(battle.CurrentMap[0, 0], battle.GetUnitGridPosition(alice));
			// A suspend start is allowed only once MapStart has run on the new map.
			Assert.False(battle.CheckEnableSuspendStart());
			battle.MapStart();
			Assert.True(battle.CheckEnableSuspendStart());

			Assert.False(Start("QE_ST_0002", 1).CheckNextMap());
		}

		[Fact]
		public void Ai_WalksTowardPlayersAndAttacksInReach()
		{
			BattleCore battle = Start("QE_ST_0001", 1);
			Unit goblin = Find(battle, "Goblin");
			while (battle.CurrentUnit != goblin)
			{
				EndTurn(battle);
			}
			Assert.True(battle.IsUnitAuto(goblin));
			int x = goblin.x;
			battle.Logs.Clear();
			// The AI moves the goblin toward lower x and ends its turn; the first log queued after
			// the clear is its LogUnitEnd.
			battle.ExecuteAI();
			Assert.True(goblin.x < x);
			Assert.IsType<LogUnitEnd>(LogsOf<BattleLogData>(battle)[0]);

			Unit alice = Find(battle, "Alice");
			// With Alice placed right next to it, the goblin's next AI turn attacks her and lowers
			// her hp.
			battle.Move(alice, goblin.x - 1, goblin.y, EUnitDirection.Auto);
			int hp = alice.CurrentStatus.param.hp;
			while (battle.CurrentUnit != goblin)
			{
				EndTurn(battle);
			}
			battle.ExecuteAI();
			Assert.True(alice.CurrentStatus.param.hp < hp);
		}
	}
}
