/*
 * Runs a quest's battle. Load builds the party from the player's unit names plus any support unit,
 * and SetupMap places the party and the map's own units on the current map. After MapStart picks
 * the first actor by charge time, the caller drives each turn through Move, EntryBattle,
 * CommandWait or ExecuteAI, and UnitEnd applies end-of-turn damage, checks the result and starts
 * the next unit. Every change is queued in Logs for the caller to play back. The map ends once
 * GetQuestResult leaves Pending, which enqueues a single LogMapEnd. Randomness comes from a seeded
 * xorshift generator, so one seed always gives one sequence.
 */
namespace SRPG
{
	using System;
	using System.Collections.Generic;

	public class BattleCore
	{
		/// <summary>
		/// Of these switches this class reads only DEBUG_IS_NPC_CONTROL (in IsUnitAuto) and
		/// DEBUG_IS_CAST_SHORTCUT (in EntryBattle, where it fires cast-time skills at once).
		/// </summary>
		public static bool DEBUG_IS_NPC_CONTROL;
		public static bool DEBUG_IS_FORCE_ACTION;
		public static bool DEBUG_IS_FORCE_REACTION;
		public static bool DEBUG_IS_FORCE_AVOID;
		public static bool DEBUG_IS_FORCE_COMBINATION;
		public static bool DEBUG_IS_CAST_SHORTCUT;
		public static bool DEBUG_IS_FORCE_AVOID_REACTION;
		public static bool DEBUG_MOVJMP_MAX;

		/// <summary>
		/// Neighbour offsets in the order +x, +y, -x, -y; entry i of mDirX pairs with entry i of
		/// mDirY.
		/// </summary>
		private static readonly int[] mDirX = { 1, 0, -1, 0 };
		private static readonly int[] mDirY = { 0, 1, 0, -1 };

		private MasterParam mMaster;
		private QuestParam mQuest;
		/// <summary>
		/// The party in Load order, support unit last. It outlives each map and fills the maps'
		/// empty unit slots in this order.
		/// </summary>
		private List<Unit> mParty = new List<Unit>();
		private int mMapIndex;
		private bool mMapStarted;
		private bool mMapEnded;
		/// <summary>
		/// Set by SetQuestResult; while Pending, GetQuestResult judges from the units.
		/// </summary>
		private QuestResult mForcedResult;
		/// <summary>
		/// Never 0, because xorshift maps 0 to 0 forever.
		/// </summary>
		private uint mRandState;
		private Record mRecord = new Record();

		/// <summary>
		/// Every unit made in this battle, the party first. Units of earlier maps stay here, while
		/// Units holds only the current map's.
		/// </summary>
		public List<Unit> AllUnits = new List<Unit>();
		public List<Unit> Units = new List<Unit>();
		public Unit CurrentUnit;
		public BattleLog Logs = new BattleLog();
		public BattleMap CurrentMap;
		public bool IsMultiPlay;
		public bool IsMultiVersus;
		public bool IsArenaSkip;
		public bool EntryBattleMultiPlayTimeUp;
		public bool MultiPlayDisconnectAutoBattle;
		public long BtlID;
		public int Seed;
		public int TotalClockTime;
		public int ArenaActionCount;

		/// <summary>
		/// A new list on each read, filtered from Units, so it covers only the current map and
		/// includes dead units.
		/// </summary>
		public List<Unit> Player
		{
			get { return this.Units.FindAll(u => u.Side == EUnitSide.Player); }
		}

		public List<Unit> Enemys
		{
			get { return this.Units.FindAll(u => u.Side == EUnitSide.Enemy); }
		}

		public Unit Leader
		{
			get { return this.mParty.Count > 0 ? this.mParty[0] : null; }
		}

		public QuestTypes QuestType
		{
			get { return this.mQuest.type; }
		}

		// Builds the battle of a quest with the player's party (and a support unit) placed on its first map.
		public void Load(string questId, MasterParam master, PlayerData player, SupportData support, long btlid, int seed)
		{
			this.mMaster = master;
			this.mQuest = master.GetQuest(questId);
			this.BtlID = btlid;
			this.SetSeed(seed);
			this.IsMultiVersus = this.mQuest.type == QuestTypes.VersusFree || this.mQuest.type == QuestTypes.VersusRank;
			this.IsMultiPlay = this.IsMultiVersus || this.mQuest.type == QuestTypes.Multi;
			List<string> party = new List<string>(player.Party);
			// Appended after the party, so the support unit takes the last empty slot the party
			// reaches.
			if (support != null)
			{
				party.Add(support.unit);
			}
			foreach (string iname in party)
			{
				this.mParty.Add(new Unit(this, master, master.GetUnit(iname), EUnitSide.Player));
			}
			this.AllUnits.AddRange(this.mParty);
			this.SetupMap();
		}

		private void SetupMap()
		{
			QuestParam.MapParam param = this.mQuest.maps[this.mMapIndex];
			this.CurrentMap = new BattleMap(param);
			this.Units.Clear();
			int next = 0;
			foreach (QuestParam.UnitSet set in param.units)
			{
				Unit unit;
				// An empty iname marks a slot for the next party unit. Once the party runs out,
				// further slots stay empty.
				if (string.IsNullOrEmpty(set.iname))
				{
					if (next >= this.mParty.Count)
					{
						continue;
					}
					unit = this.mParty[next++];
				}
				else
				{
					unit = new Unit(this, this.mMaster, this.mMaster.GetUnit(set.iname), set.side);
					this.AllUnits.Add(unit);
				}
				// Position, start position, charge and cast are reset, so party units carried from
				// a previous map start afresh. Their HP and conditions carry over.
				unit.x = unit.startX = set.x;
				unit.y = unit.startY = set.y;
				unit.Direction = unit.startDir = set.dir;
				unit.ChargeTime = 0;
				unit.CastSkill = null;
				this.Units.Add(unit);
			}
			// Buffs are refreshed only after every unit is placed. Move, Damage and ContinueStart
			// likewise refresh all units whenever positions or deaths change.
			this.Units.ForEach(u => u.UpdateBuffStatus());
			this.mMapStarted = false;
			this.mMapEnded = false;
			this.mForcedResult = QuestResult.Pending;
			this.Logs.Clear();
		}

		/// <summary>
		/// Call after Load or IncrementMap; it chooses and starts the first actor.
		/// </summary>
		public void MapStart()
		{
			this.mMapStarted = true;
			this.StartNextUnit();
		}

		/// <summary>
		/// For example, with 3 maps at index 1, 2 &lt; 3 gives true. Call IncrementMap only when
		/// this holds, or the maps list is indexed past its end.
		/// </summary>
		public bool CheckNextMap()
		{
			return this.mMapIndex + 1 < this.mQuest.maps.Count;
		}

		public void IncrementMap()
		{
			this.mMapIndex++;
			this.SetupMap();
		}

		public bool CheckEnableSuspendStart()
		{
			return this.mMapStarted;
		}

		public QuestParam GetQuest()
		{
			return this.mQuest;
		}

		public Record GetQuestRecord()
		{
			return this.mRecord;
		}

		/// <summary>
		/// Gimmick units never count. Both sides alive gives Pending, neither side gives Draw, only
		/// enemies gives Lose, and only players gives Win. Retreat comes only from SetQuestResult.
		/// </summary>
		public QuestResult GetQuestResult()
		{
			if (this.mForcedResult != QuestResult.Pending)
			{
				return this.mForcedResult;
			}
			bool players = this.Units.Exists(u => u.Side == EUnitSide.Player && !u.IsDead && !u.IsGimmick);
			bool enemies = this.Units.Exists(u => u.Side == EUnitSide.Enemy && !u.IsDead && !u.IsGimmick);
			if (!players)
			{
				return enemies ? QuestResult.Lose : QuestResult.Draw;
			}
			return enemies ? QuestResult.Pending : QuestResult.Win;
		}

		// Ends the map with a given result (retreat, debug win or loss).
		public void SetQuestResult(QuestResult result)
		{
			this.mForcedResult = result;
			this.CheckMapEnd();
		}

		/// <summary>
		/// Only the first call that finds a result enqueues LogMapEnd. Later calls just return true
		/// until SetupMap or ContinueStart clears the flag.
		/// </summary>
		private bool CheckMapEnd()
		{
			if (!this.mMapEnded && this.GetQuestResult() != QuestResult.Pending)
			{
				this.mMapEnded = true;
				this.Logs.Enqueue(new LogMapEnd());
			}
			return this.mMapEnded;
		}

		private void SetSeed(int seed)
		{
			this.Seed = seed;
			// The seed is mixed with a fixed constant, and a state that comes out 0 is replaced by
			// 1.
			this.mRandState = (uint)seed ^ 0x2545F491u;
			if (this.mRandState == 0)
			{
				this.mRandState = 1;
			}
		}

		/// <summary>
		/// 32-bit xorshift with shifts 13, 17 and 5, wrapping in uint. The final &gt;&gt; 1 drops
		/// the top bit, so the result is never negative.
		/// </summary>
		public int GetRandom()
		{
			this.mRandState ^= this.mRandState << 13;
			this.mRandState ^= this.mRandState >> 17;
			this.mRandState ^= this.mRandState << 5;
			return (int)(this.mRandState >> 1);
		}

		/// <summary>
		/// Resumes the map under a new battle id and seed. Fallen player units come back at full
		/// HP, with non-passive conditions and casts cleared. The result and map-end flags are
		/// reset so the map can end again, and the next actor is chosen.
		/// </summary>
		public void ContinueStart(long btlid, int seed)
		{
			this.BtlID = btlid;
			this.SetSeed(seed);
			foreach (Unit unit in this.Player)
			{
				if (unit.IsDead)
				{
					// Back on the free cell nearest to where it fell (other fallen players keep theirs).
					Grid cell = null;
					for (int y = 0; y < this.CurrentMap.Height; y++)
					{
						for (int x = 0; x < this.CurrentMap.Width; x++)
						{
							// A cell counts as taken when another unit stands on it, unless that
							// unit is a dead non-player. Ties keep the first cell in row order.
							// For example, a unit fallen at (2,2) with a living unit there gets
							// (2,1): (1,2) and (3,2) are just as near but come later.
							if (!this.Units.Exists(u => u != unit && u.x == x && u.y == y && (!u.IsDead || u.Side == EUnitSide.Player)) && (cell == null || Distance(unit.x, unit.y, x, y) < Distance(unit.x, unit.y, cell.x, cell.y)))
							{
								cell = this.CurrentMap[x, y];
							}
						}
					}
					unit.x = cell.x;
					unit.y = cell.y;
					unit.CurrentStatus.param.hp = unit.MaximumStatus.param.hp;
					unit.CondAttachments.RemoveAll(a => !a.IsPassive);
					unit.CastSkill = null;
				}
			}
			this.Units.ForEach(u => u.UpdateBuffStatus());
			this.mForcedResult = QuestResult.Pending;
			this.mMapEnded = false;
			this.Logs.Clear();
			this.StartNextUnit();
		}

		/// <summary>
		/// Only living, non-gimmick units not away on a jump cast can block paths, be targeted or
		/// be found by FindUnitAt.
		/// </summary>
		private static bool IsOnField(Unit unit)
		{
			return !unit.IsDead && !unit.IsGimmick && (unit.CastSkill == null || unit.CastSkill.CastType != ECastTypes.Jump);
		}

		/// <summary>
		/// Manhattan distance; (1,2) to (4,0) is 3 + 2 = 5.
		/// </summary>
		private static int Distance(int ax, int ay, int bx, int by)
		{
			return Math.Abs(ax - bx) + Math.Abs(ay - by);
		}

		/// <summary>
		/// Faces along the larger axis of the offset, with x preferred on a tie. From (0,0), (2,-2)
		/// gives PositiveX and (1,-3) gives NegativeY; no offset keeps current.
		/// </summary>
		private static EUnitDirection CalcDirection(int fromX, int fromY, int toX, int toY, EUnitDirection current)
		{
			int dx = toX - fromX;
			int dy = toY - fromY;
			if (dx == 0 && dy == 0)
			{
				return current;
			}
			if (Math.Abs(dx) >= Math.Abs(dy))
			{
				return dx > 0 ? EUnitDirection.PositiveX : EUnitDirection.NegativeX;
			}
			return dy > 0 ? EUnitDirection.PositiveY : EUnitDirection.NegativeY;
		}

		// Clock ticks add speed to every unit's charge time; the first at 100 acts, a cast whose time ran out first.
		private Unit NextActor()
		{
			while (true)
			{
				Unit best = null;
				foreach (Unit unit in this.Units)
				{
					if (unit.IsDead || unit.IsGimmick)
					{
						continue;
					}
					// A cast whose time has run out returns at once, ahead of any unit with charge
					// 100.
					if (unit.CastSkill != null && unit.CastTime <= 0)
					{
						return unit;
					}
					// Among units at 100 or more, the highest charge wins. Ties go to the unit
					// earlier in Units.
					if (unit.ChargeTime >= 100 && (best == null || unit.ChargeTime > best.ChargeTime))
					{
						best = unit;
					}
				}
				if (best != null)
				{
					return best;
				}
				// No one is ready, so one clock tick passes. Each unit gains its speed, at least
				// 1. For example, speed 12 from 0 first passes 100 after 9 ticks, at 108.
				this.TotalClockTime++;
				foreach (Unit unit in this.Units)
				{
					if (!unit.IsDead && !unit.IsGimmick)
					{
						unit.ChargeTime += Math.Max(1, unit.CurrentStatus.param.spd);
						if (unit.CastSkill != null)
						{
							unit.CastTime--;
						}
					}
				}
			}
		}

		/// <summary>
		/// Starts the next actor's turn in this order: zero its charge and flags, record its start
		/// cell and facing, fire a finished cast, apply auto heal, auto jewel and condition
		/// countdowns, then enqueue LogUnitStart.
		/// </summary>
		private void StartNextUnit()
		{
			Unit unit = this.NextActor();
			this.CurrentUnit = unit;
			unit.ChargeTime = 0;
			unit.IsMoved = false;
			unit.IsActed = false;
			unit.startX = unit.x;
			unit.startY = unit.y;
			unit.startDir = unit.Direction;
			this.EntryBattleMultiPlayTimeUp = false;
			this.MultiPlayDisconnectAutoBattle = false;
			if (unit.CastSkill != null && unit.CastTime <= 0)
			{
				SkillData skill = unit.CastSkill;
				unit.CastSkill = null;
				this.ExecuteSkill(unit, unit.CastX, unit.CastY, skill);
				// If the cast ends the map, the turn stops here, so no LogUnitStart follows
				// LogMapEnd.
				if (this.CheckMapEnd())
				{
					return;
				}
			}
			int maxHp = unit.MaximumStatus.param.hp;
			int hp = unit.CurrentStatus.param.hp;
			// A tenth of max HP, at least 1, capped by the missing HP. For example, max 250 and hp
			// 240 give min(25, 10) = 10.
			int heal = Math.Min(Math.Max(1, maxHp / 10), maxHp - hp);
			if (unit.IsUnitCondition(EUnitCondition.AutoHeal) && !unit.IsUnitCondition(EUnitCondition.DisableHeal) && heal > 0)
			{
				unit.CurrentStatus.param.hp = hp + heal;
				this.Logs.Enqueue(new LogAutoHeal { self = unit, type = LogAutoHeal.HealType.Hp, beforeHp = hp, value = heal });
			}
			int maxMp = unit.MaximumStatus.param.mp;
			// AutoJewel plus, under the AutoJewel condition, a tenth of max MP (at least 1),
			// capped by the room left. For example, AutoJewel 2, max MP 40 and gems 35 give min(2
			// + 4, 5) = 5.
			int jewel = Math.Min(unit.AutoJewel + (unit.IsUnitCondition(EUnitCondition.AutoJewel) ? Math.Max(1, maxMp / 10) : 0), maxMp - unit.Gems);
			if (jewel > 0)
			{
				unit.Gems += jewel;
				this.Logs.Enqueue(new LogAutoHeal { self = unit, type = LogAutoHeal.HealType.Jewel, beforeHp = unit.CurrentStatus.param.hp, value = jewel });
			}
			foreach (CondAttachment cond in unit.CondAttachments)
			{
				if (!cond.IsPassive)
				{
					cond.turn--;
				}
			}
			// Non-passive conditions lose a turn at each of the unit's turn starts and go at 0.
			// Passive ones stay.
			unit.CondAttachments.RemoveAll(a => !a.IsPassive && a.turn <= 0);
			this.Logs.Enqueue(new LogUnitStart { self = unit });
		}

		/// <summary>
		/// Condition damage is a tenth of max HP, at least 1, and is followed by a result check. A
		/// finished map stops before LogTurnEnd and the next unit.
		/// </summary>
		public void UnitEnd()
		{
			Unit unit = this.CurrentUnit;
			// Counts every turn end, in any quest type.
			this.ArenaActionCount++;
			if (!unit.IsDead && unit.IsUnitConditionDamage())
			{
				int damage = Math.Max(1, unit.MaximumStatus.param.hp / 10);
				this.Logs.Enqueue(new LogDamage { self = unit, damage = damage });
				this.Damage(null, unit, damage);
			}
			if (this.CheckMapEnd())
			{
				return;
			}
			this.Logs.Enqueue(new LogTurnEnd { self = unit });
			this.StartNextUnit();
		}

		/// <summary>
		/// Charm, Berserk or a disconnect make any unit auto. Otherwise non-player units are auto,
		/// except in versus or under the NPC debug switch.
		/// </summary>
		public bool IsUnitAuto(Unit unit)
		{
			if (unit.IsUnitCondition(EUnitCondition.Charm) || unit.IsUnitCondition(EUnitCondition.Berserk) || this.MultiPlayDisconnectAutoBattle)
			{
				return true;
			}
			return unit.Side != EUnitSide.Player && !this.IsMultiVersus && !DEBUG_IS_NPC_CONTROL;
		}

		public Grid GetUnitGridPosition(Unit unit)
		{
			return this.CurrentMap[unit.x, unit.y];
		}

		public int GetDeadCountEnemy()
		{
			return this.Units.FindAll(u => u.Side == EUnitSide.Enemy && u.IsDead).Count;
		}

		private Unit FindUnitAt(int x, int y)
		{
			return this.Units.Find(u => u.x == x && u.y == y && IsOnField(u));
		}

		// Steps from the unit's cell: -1 where it cannot end its move (passing: cannot walk through).
		public GridMap<int> CreateMoveMap(Unit unit, bool passing = false)
		{
			GridMap<int> map = new GridMap<int>(this.CurrentMap.Width, this.CurrentMap.Height);
			map.fill(-1);
			int mov = unit.IsUnitCondition(EUnitCondition.DisableMove) ? 0 : unit.GetMoveCount();
			int jmp = unit.GetMoveHeight();
			Queue<Grid> open = new Queue<Grid>();
			map.set(unit.x, unit.y, 0);
			open.Enqueue(this.CurrentMap[unit.x, unit.y]);
			// Breadth-first search, so each cell holds its fewest steps. A step goes only where
			// the height change is within the jump height and no on-field unit of another side
			// stands, so foes block paths and allies can be passed.
			while (open.Count > 0)
			{
				Grid grid = open.Dequeue();
				int step = map.get(grid.x, grid.y);
				// step < mov stops the spread at the move count. Cells already given a step are
				// skipped, which keeps the start cell at 0.
				for (int i = 0; i < 4 && step < mov; i++)
				{
					Grid next = this.CurrentMap[grid.x + mDirX[i], grid.y + mDirY[i]];
					if (next == null || map.get(next.x, next.y) >= 0 || Math.Abs(next.height - grid.height) > jmp)
					{
						continue;
					}
					Unit other = this.FindUnitAt(next.x, next.y);
					if (other != null && other.Side != unit.Side)
					{
						continue;
					}
					map.set(next.x, next.y, step + 1);
					open.Enqueue(next);
				}
			}
			// Unless passing is set, cells held by other living non-gimmick units become -1, jump
			// casters included. The unit's own cell stays 0.
			foreach (Unit other in this.Units)
			{
				// A jump caster away from the field lands back on its cell, so no one may stop there.
				if (other != unit && !other.IsDead && !other.IsGimmick && !passing)
				{
					map.set(other.x, other.y, -1);
				}
			}
			return map;
		}

		/// <summary>
		/// Builds a whole move map for each query, without passing, so occupied cells fail.
		/// </summary>
		public bool CheckMove(Unit unit, Grid grid)
		{
			return this.CreateMoveMap(unit).get(grid.x, grid.y) >= 0;
		}

		/// <summary>
		/// Sets the cell without any reach check; Auto keeps the facing.
		/// </summary>
		public void Move(Unit unit, int x, int y, EUnitDirection dir)
		{
			unit.x = x;
			unit.y = y;
			if (dir != EUnitDirection.Auto)
			{
				unit.Direction = dir;
			}
			unit.IsMoved = true;
			this.Units.ForEach(u => u.UpdateBuffStatus());
		}

		public void MoveMultiPlayer(Unit unit, int x, int y, EUnitDirection dir)
		{
			this.Move(unit, x, y, dir);
		}

		public void MapCommandEnd(Unit unit)
		{
			unit.IsMoved = true;
			unit.IsActed = true;
		}

		/// <summary>
		/// LogUnitEnd ends the action only; the turn ends when UnitEnd is called.
		/// </summary>
		public void CommandWait(EUnitDirection dir)
		{
			if (dir != EUnitDirection.Auto)
			{
				this.CurrentUnit.Direction = dir;
			}
			this.Logs.Enqueue(new LogUnitEnd { self = this.CurrentUnit });
		}

		/// <summary>
		/// Deals the unit's current HP as damage, so hp becomes 0. If the map goes on and the unit
		/// is the actor, its action ends.
		/// </summary>
		public void ForceDead(Unit unit)
		{
			this.Damage(null, unit, unit.CurrentStatus.param.hp);
			if (!this.CheckMapEnd() && unit == this.CurrentUnit)
			{
				this.Logs.Enqueue(new LogUnitEnd { self = unit });
			}
		}

		public void DEBUG_ADD_GEMS(int value)
		{
			Unit unit = this.CurrentUnit;
			// Clamped to [0, max MP]; 30 of 40 plus 15 gives 40.
			unit.Gems = Math.Max(0, Math.Min(unit.Gems + value, (int)unit.MaximumStatus.param.mp));
		}

		/// <summary>
		/// Consumes the first event at the unit's cell with this trigger. The event is removed so
		/// it fires once, its gems are added up to max MP, and the unit counts as acted.
		/// </summary>
		public bool ExecuteEventTriggerOnGrid(Unit unit, EEventTrigger trigger, bool flag)
		{
			QuestParam.GridEvent ev = this.CurrentMap.Events.Find(e => e.x == unit.x && e.y == unit.y && e.trigger == trigger);
			if (ev == null)
			{
				return false;
			}
			this.CurrentMap.Events.Remove(ev);
			unit.Gems = Math.Min(unit.Gems + ev.gems, (int)unit.MaximumStatus.param.mp);
			unit.IsActed = true;
			return true;
		}

		public GridMap<bool> CreateSelectGridMap(Unit self, int x, int y, SkillData skill)
		{
			GridMap<bool> map = new GridMap<bool>(this.CurrentMap.Width, this.CurrentMap.Height);
			// The maximum range is raised by the EffectRange bonus. Range 1 to 2 with bonus 1 from
			// (5,5) marks distances 1 to 3, not (5,5) itself; heights are ignored.
			int max = skill.SkillParam.range_max + self.CurrentStatus[BattleBonus.EffectRange];
			for (int gy = 0; gy < map.h; gy++)
			{
				for (int gx = 0; gx < map.w; gx++)
				{
					int d = Distance(x, y, gx, gy);
					map.set(gx, gy, d >= skill.SkillParam.range_min && d <= max);
				}
			}
			return map;
		}

		/// <summary>
		/// Off-field units never qualify, and an unlisted target kind gives false.
		/// </summary>
		public bool CheckSkillTarget(Unit self, Unit target, SkillData skill)
		{
			if (!IsOnField(target))
			{
				return false;
			}
			switch (skill.SkillParam.target)
			{
				case ESkillTarget.Self:
					return target == self;
				case ESkillTarget.SelfSide:
					return target.Side == self.Side;
				case ESkillTarget.EnemySide:
					return target.Side != self.Side;
				case ESkillTarget.UnitAll:
					return true;
				case ESkillTarget.NotSelf:
					return target != self;
			}
			return false;
		}

		// Positive hp taken by target, negative for a heal.
		private int CalcDamage(Unit self, Unit target, SkillData skill)
		{
			SkillParam param = skill.SkillParam;
			if (param.effect_type == SkillEffectTypes.Heal)
			{
				// mag times power percent; mag 60 at power 150 heals 90. DisableHeal makes it 0.
				return target.IsUnitCondition(EUnitCondition.DisableHeal) ? 0 : -(self.CurrentStatus.param.mag * param.power / 100);
			}
			StatusParam user = self.CurrentStatus.param;
			StatusParam guard = target.CurrentStatus.param;
			// Attack (or mag for magic) times power percent, minus def (or mnd), at least 1. For
			// example, atk 80, power 125 and def 40 give 100 - 40 = 60.
			return Math.Max(1, (param.magic ? user.mag : user.atk) * param.power / 100 - (param.magic ? guard.mnd : guard.def));
		}

		// What the skill does when self stands at (x, y) and aims at (targetX, targetY).
		public CommandResult GetCommandResult(Unit self, int x, int y, int targetX, int targetY, SkillData skill)
		{
			CommandResult result = new CommandResult();
			foreach (Unit unit in this.Units)
			{
				// Self is judged as if standing at (x, y), so a result can be previewed before
				// moving.
				int ux = unit == self ? x : unit.x;
				int uy = unit == self ? y : unit.y;
				// Each eligible unit within scope steps of the aim cell is hit; scope 0 hits only
				// that cell.
				if (Distance(ux, uy, targetX, targetY) <= skill.SkillParam.scope && this.CheckSkillTarget(self, unit, skill))
				{
					result.targets.Add(new CommandResultTarget { unit = unit, hp_damage = this.CalcDamage(self, unit, skill) });
				}
			}
			return result;
		}

		/// <summary>
		/// Aims from self's current cell. Each hit is logged before it is applied, in Units order.
		/// </summary>
		private void ExecuteSkill(Unit self, int x, int y, SkillData skill)
		{
			foreach (CommandResultTarget target in this.GetCommandResult(self, self.x, self.y, x, y, skill).targets)
			{
				this.Logs.Enqueue(new LogDamage { self = target.unit, user = self, damage = target.hp_damage });
				this.Damage(self, target.unit, target.hp_damage);
			}
		}

		/// <summary>
		/// hp is clamped to [0, max], so a negative value heals up to max. Any positive damage
		/// breaks a Chant cast. A hit that makes a unit with hp above 0 dead clears its cast,
		/// credits a kill to a user of another side, adds an enemy's drops to the record and
		/// refreshes buffs.
		/// </summary>
		private void Damage(Unit user, Unit target, int value)
		{
			int hp = target.CurrentStatus.param.hp;
			target.CurrentStatus.param.hp = Math.Max(0, Math.Min((int)target.MaximumStatus.param.hp, hp - value));
			if (value > 0 && target.CastSkill != null && target.CastSkill.CastType == ECastTypes.Chant)
			{
				target.CastSkill = null;
			}
			if (hp > 0 && target.IsDead)
			{
				target.CastSkill = null;
				if (user != null && user.Side != target.Side)
				{
					user.KillCount++;
				}
				if (target.Side == EUnitSide.Enemy)
				{
					this.mRecord.items.AddRange(target.Drop.items);
				}
				this.Units.ForEach(u => u.UpdateBuffStatus());
			}
		}

		// Attack, skill or item of self aimed at (x, y). A skill with a cast time is started instead and ends the unit's action.
		public void EntryBattle(EBattleCommand command, Unit self, SkillData skill, ItemData item, int x, int y)
		{
			if (command == EBattleCommand.Item)
			{
				skill = new SkillData(this.mMaster.GetSkill(this.mMaster.GetItem(item.iname).skill));
			}
			else if (command == EBattleCommand.Attack && skill == null)
			{
				skill = self.GetAttackSkill();
			}
			self.IsActed = true;
			// The gem cost is paid on entry, also for cast-time skills.
			self.Gems -= skill.SkillParam.cost;
			self.Direction = CalcDirection(self.x, self.y, x, y, self.Direction);
			// The stored skill and aim cell fire in StartNextUnit once CastTime counts down to 0,
			// from the caster's cell at that time.
			if (skill.SkillParam.cast_time > 0 && !DEBUG_IS_CAST_SHORTCUT)
			{
				self.CastSkill = skill;
				self.CastTime = skill.SkillParam.cast_time;
				self.CastX = x;
				self.CastY = y;
				this.Logs.Enqueue(new LogCast { self = self, type = skill.CastType });
				this.Logs.Enqueue(new LogUnitEnd { self = self });
				return;
			}
			this.ExecuteSkill(self, x, y, skill);
			this.CheckMapEnd();
		}

		public void EntryBattleMultiPlay(EBattleCommand command, Unit self, Unit target, SkillData skill, ItemData item, int x, int y, bool flag)
		{
			this.EntryBattle(command, self, skill, item, x, y);
		}

		// The current auto unit moves toward the nearest foe, attacks when one is in range, then ends its action.
		public void ExecuteAI()
		{
			Unit self = this.CurrentUnit;
			SkillData skill = self.GetAttackSkill();
			GridMap<int> moveMap = this.CreateMoveMap(self);
			List<Unit> foes = this.Units.FindAll(u => u.Side != self.Side && IsOnField(u));
			Unit target = null;
			Unit near = null;
			int bestX = self.x;
			int bestY = self.y;
			int bestScore = int.MaxValue;
			// Scores every reachable cell against every foe. A cell with a foe in range scores its
			// steps alone; otherwise the score is 10000 plus 100 per Manhattan distance to the foe
			// plus steps. Any attack spot therefore beats any approach: in range after 2 steps
			// scores 2, while 3 cells away after 1 step scores 10301.
			for (int y = 0; y < moveMap.h; y++)
			{
				for (int x = 0; x < moveMap.w; x++)
				{
					int step = moveMap.get(x, y);
					if (step < 0)
					{
						continue;
					}
					GridMap<bool> range = this.CreateSelectGridMap(self, x, y, skill);
					foreach (Unit foe in foes)
					{
						// When IsEnableAttackCondition(false) is false, no cell can hit, so the
						// unit only closes in.
						bool hit = self.IsEnableAttackCondition(false) && range.get(foe.x, foe.y) && this.CheckSkillTarget(self, foe, skill);
						int score = (hit ? 0 : 10000 + 100 * Distance(x, y, foe.x, foe.y)) + step;
						if (score < bestScore)
						{
							bestScore = score;
							bestX = x;
							bestY = y;
							near = foe;
							target = hit ? foe : null;
						}
					}
				}
			}
			// With no foe, near stays null, so the unit keeps its cell and facing.
			this.Move(self, bestX, bestY, near == null ? EUnitDirection.Auto : CalcDirection(bestX, bestY, near.x, near.y, self.Direction));
			if (target != null)
			{
				this.EntryBattle(EBattleCommand.Attack, self, skill, null, target.x, target.y);
			}
			// If the attack ended the map, no LogUnitEnd is added.
			if (!this.mMapEnded)
			{
				this.CommandWait(EUnitDirection.Auto);
			}
		}

		// The arena skip: from the current unit on every unit acts on its own up to the map end, whose log alone is kept.
		public void ArenaSkip()
		{
			while (!this.mMapEnded)
			{
				// Cleared each turn, so only the last turn's logs survive. A current unit that has
				// already acted just ends its turn.
				this.Logs.Clear();
				if (!this.CurrentUnit.IsActed)
				{
					this.ExecuteAI();
				}
				if (!this.mMapEnded)
				{
					this.UnitEnd();
				}
			}
			// Drops the logs before LogMapEnd, which stays at the front.
			while (!(this.Logs.Peek is LogMapEnd))
			{
				this.Logs.Dequeue();
			}
		}

		public enum QuestResult
		{
			Pending,
			Win,
			Lose,
			Draw,
			Retreat,
		}

		/// <summary>
		/// Items dropped by defeated enemies. SetupMap never clears it, so it collects across maps;
		/// IsZero means none.
		/// </summary>
		public class Record
		{
			public List<string> items = new List<string>();

			public bool IsZero
			{
				get { return this.items.Count == 0; }
			}
		}

		public class Json_Battle
		{
			public long btlid;
			public Json_BtlInfo btlinfo;
		}

		public class Json_BtlInfo
		{
			public int seed;
		}

		public class CommandResult
		{
			public List<CommandResultTarget> targets = new List<CommandResultTarget>();
		}

		public class CommandResultTarget
		{
			public Unit unit;
			public int hp_damage;
		}
	}
}
