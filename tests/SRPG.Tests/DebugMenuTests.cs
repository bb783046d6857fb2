using System.Collections.Generic;
using SRPG;
using UnityEngine;
using Xunit;

namespace SRPG.Tests
{
	// The debug overlay (opened by the battle UI's Debug button) and the unit inspector, driven
	// through their IMGUI controls as a user clicks them.
	[Collection("Engine")]
	public class DebugMenuTests : BattleTest
	{
		private const float Dt = 1f / 30f;

		// At most 300 frames in all to the first command, then the debug overlay is opened.
		private SceneBattle Start(string quest)
		{
			EngineHost.Reset();
			this.Load(quest);
			this.RunUntil("State_MapCommand", 299);
			Assert.True(EngineHost.ClickButton("Debug"));
			this.Run(1);
			return this.mScene;
		}

		// Clicks an IMGUI control in one pass (not a button as the base Click); the next pass shows the result.
		private static new void Click(string text)
		{
			EngineHost.QueueGUIClick(text);
			EngineHost.RunFrames(2, Dt);
		}

		private static GUIControlRecord Control(string text)
		{
			return EngineHost.LastGUIControls.Find(c => c.Text == text);
		}

		private static string Dump()
		{
			return EngineHost.LastGUIControls.Find(c => c.Kind == "TextArea").Text;
		}

		[Fact]
		public void WholeTab_TogglesJewelsAndPinnedDisplays()
		{
			SceneBattle scene = this.Start("QE_ST_0001");
			string[] names = { "NPC unit forced operation", "Action skill force flag of", "Force flag of notes skill", "Force flag of avoidance", "Force flag of cooperation", "Force reducing flag of chant", "It notes skill avoidance flag", "The maximum moving force" };
			System.Func<bool>[] flags = {
				() => BattleCore.DEBUG_IS_NPC_CONTROL, () => BattleCore.DEBUG_IS_FORCE_ACTION, () => BattleCore.DEBUG_IS_FORCE_REACTION, () => BattleCore.DEBUG_IS_FORCE_AVOID,
				() => BattleCore.DEBUG_IS_FORCE_COMBINATION, () => BattleCore.DEBUG_IS_CAST_SHORTCUT, () => BattleCore.DEBUG_IS_FORCE_AVOID_REACTION, () => BattleCore.DEBUG_MOVJMP_MAX };
			for (int i = 0; i < names.Length; i++)
			{
				Click(names[i]);
				Assert.True(flags[i]());
				Click(names[i]);
				Assert.False(flags[i]());
			}

			// Jewels of the acting unit stay within 0 and its maximum (20).
			Unit unit = scene.Battle.CurrentUnit;
			string[] buttons = { "-100", "+1", "+10", "+100", "-1", "-10" };
			int[] gems = { 0, 1, 11, 20, 19, 9 };
			for (int i = 0; i < buttons.Length; i++)
			{
				Click(buttons[i]);
				Assert.Equal(gems[i], unit.Gems);
			}

			// The two pinned displays exclude each other: the last one ticked wins.
			Click("Always display unit information");
			Click("行動順番を常に表示");
			Assert.True(scene.DEBUG_ORDER_MENU_DISPLAY_ENABLE);
			Assert.False(scene.DEBUG_UNIT_PARAM_DISPLAY_ENABLE);
			Click("Always display unit information");
			Assert.True(scene.DEBUG_DISPLAY_UNIT_PARAM);
			Assert.False(scene.DEBUG_DISPLAY_ORDER_MENU);
			Assert.Equal("False", Control("行動順番を常に表示").Value);

			// The inspector stays hidden under the overlay; closing it re-arms the inspector.
			Assert.Null(Control("Status"));
			Click("Close Up");
			Assert.Null(Control("Close Up"));
			Assert.NotNull(Control("Alice[X:0 Y:0]"));

			// Opened with no battle scene, the overlay still closes.
			EngineHost.Reset();
			new GameObject("BattleDebugMenu").AddComponent(typeof(SceneBattle).Assembly.GetType("SRPG.BattleDebugMenu"));
			EngineHost.RunFrames(1, Dt);
			Click("Close Up");
			Assert.Null(GameObject.Find("BattleDebugMenu"));
		}

		[Fact]
		public void WholeTab_JewelsGreyedOutInMultiplayer()
		{
			SceneBattle scene = this.Start("QE_MP_0001");
			int gems = scene.Battle.CurrentUnit.Gems;
			Click("+1");
			Assert.Equal(gems, scene.Battle.CurrentUnit.Gems);
			Assert.False(Control("+1").Enabled);
			Assert.True(Control("Force Victory").Enabled);
		}

		[Fact]
		public void WholeTab_ForceVictoryAndDefeatReachTheirResult()
		{
			SceneBattle scene = this.Start("QE_ST_0001");
			Click("Force Victory");
			Assert.Null(Control("Close Up"));
			EngineHost.RunFrames(30, Dt);
			Assert.Equal(BattleCore.QuestResult.Win, scene.Battle.GetQuestResult());
			Assert.Equal("State_ExitQuest", scene.StateName);

			scene = this.Start("QE_ST_0001");
			Click("Force Defeat");
			Assert.Null(Control("Close Up"));
			EngineHost.RunFrames(30, Dt);
			Assert.Equal(BattleCore.QuestResult.Lose, scene.Battle.GetQuestResult());
			Assert.Equal("State_ConfirmContinue", scene.StateName);
			// Only while the player may act can the battle be ended.
			Assert.True(EngineHost.ClickButton("Debug"));
			EngineHost.RunFrame(Dt);
			Assert.False(Control("Force Victory").Enabled);
		}

		[Fact]
		public void UnitTab_AbilitySwapConditionsAndDie()
		{
			SceneBattle scene = this.Start("QE_ST_0001");
			List<Unit> units = scene.Battle.Units;
			units[4].UnitType = EUnitType.Treasure;
			units[5].IsDestructable = true;
			Click("unit");
			Assert.Null(Control("Goblin"));

			// A learned ability swaps places with the first equipped one.
			Unit dina = units[3];
			Click("Dina");
			Click("Ability");
			Click("Black Magic");
			Assert.Equal("Black Magic", dina.BattleAbilitys[0].AbilityName);
			Assert.Equal("White Magic", dina.UnitData.LearnAbilitys[1].AbilityName);
			Assert.Equal(new[] { "Slash", "Fire" }, dina.BattleSkills.ConvertAll(s => s.Name));

			Click("Condition");
			Click("Poison");
			Assert.True(dina.IsUnitCondition(EUnitCondition.Poison));
			int turns = GameManager.Instance.MasterParam.FixParam.DefaultCondTurns[EUnitCondition.Poison];
			Assert.Equal(turns, dina.CondAttachments.Find(a => a.Condition == EUnitCondition.Poison).turn);
			Click("Poison");
			Assert.False(dina.IsUnitCondition(EUnitCondition.Poison));
			Click("Rage");
			Assert.Equal(EUnitSide.Enemy, dina.CondAttachments.Find(a => a.Condition == EUnitCondition.Rage).user.Side);

			Click("Die");
			Click("Die");
			Assert.True(dina.IsDead);
		}

		[Fact]
		public void Inspector_StatusAbilitiesConditionsJewelsAndStepping()
		{
			SceneBattle scene = this.Start("QE_ST_0001");
			List<Unit> units = scene.Battle.Units;
			Unit alice = units[0];
			// A buff that stacks once per kill (up to 3): 2 kills show twice its value.
			BuffAttachment buff = new BuffAttachment { user = alice, status = new BaseStatus(), CheckTiming = EffectCheckTimings.ActionStart, turn = 2 };
			buff.Param = new BuffEffectParam { mAppType = EAppType.SelfKillCount, mAppMct = 3 };
			buff.status.bonus[ParamTypes.ChargeTimeRate] = 10;
			alice.BuffAttachments.Add(buff);
			alice.KillCount = 2;
			Click("Always display unit information");
			Click("Close Up");

			Click("Conditions");
			Click("Poison");
			Assert.True(alice.IsUnitCondition(EUnitCondition.Poison));
			Click("Status");
			string dump = Dump();
			// Her job's guard buff raises defence by 3; magic is unchanged.
			Assert.Contains("Monobo:10 > 13\n", dump);
			Assert.Contains("MaOsamu:5\n", dump);
			Assert.Contains("チャージ時間補正20Remaining2turn", dump);
			Assert.Contains("Abnormal conditions:poisonRemaining3turn", dump);

			// Equipped and job abilities are listed apart.
			alice.BattleAbilitys.Clear();
			Click("Abilities");
			Assert.NotNull(Control("No equipment Abilities"));
			Assert.Equal("Button", Control("Knight Arts").Kind);

			// Jewels stay within 0 and the unit's maximum (20).
			string[] buttons = { ">", "+", "<", "-", "<" };
			int[] gems = { 20, 20, 10, 9, 0 };
			for (int i = 0; i < buttons.Length; i++)
			{
				Click(buttons[i]);
				Assert.Equal(gems[i], alice.Gems);
			}

			// Stepping passes over gimmicks.
			units[1].UnitType = EUnitType.Treasure;
			Click("←");
			Assert.NotNull(Control("Carl[X:0 Y:2]"));
			Click("→");
			Assert.NotNull(Control("Alice[X:0 Y:0]"));
		}
	}
}
