/*
 * Shows an in-battle debug overlay: a dark translucent canvas behind an IMGUI window drawn each
 * OnGUI pass and scaled to fit a fixed virtual resolution. The "Whole" tab edits SceneBattle and
 * BattleCore debug flags, adjusts gems and can force a win or loss. The "unit" tab goes through
 * the nested UnitMenu, which lists the battle's units and lets the user swap abilities, toggle
 * conditions or force a death. All state is read from and written back to SceneBattle.Instance.
 * Closing, or forcing a result, re-enables the unit parameter display and destroys the menu's game
 * object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SRPG
{
	[RequireComponent(typeof(Canvas))]
	[RequireComponent(typeof(GraphicRaycaster))]
	class BattleDebugMenu : MonoBehaviour
	{
		/// <summary>
		/// Virtual layout size in GUI units; AutoResize scales it to the screen, and the window and
		/// close button are laid out inside it.
		/// </summary>
		public const int DEBUG_SCREEN_W = 760;
		public const int DEBUG_SCREEN_H = 460;

		/// <summary>
		/// Top toolbar tab. Its int value indexes the four toolbar labels, though only the first
		/// two map to MenuState members.
		/// </summary>
		MenuState mMenuState;
		/// <summary>
		/// Set by the force victory or defeat buttons so that OnGUI destroys the menu in the same
		/// pass.
		/// </summary>
		bool mDestroyMe;

		/// <summary>
		/// Kept across passes so the unit selection, tab and scroll positions persist while the
		/// menu stays open.
		/// </summary>
		UnitMenu mUnitMenu = new UnitMenu();

		public BattleDebugMenu()
		{
		}

		/// <summary>
		/// The canvas is an overlay with a high sorting order, so the backing image draws above
		/// canvases with lower orders. The RawImage is the white texture tinted black at 80% alpha,
		/// which dims the battle behind the GUI window.
		/// </summary>
		private void Awake()
		{
			var canvas = GetComponent<Canvas>();

			canvas.renderMode  = RenderMode.ScreenSpaceOverlay;
			canvas.sortingOrder = 32000;

			var img = base.gameObject.AddComponent<RawImage>();

			img.texture = Texture2D.whiteTexture;
			img.color = new Color(0f, 0f, 0f, 0.8f);
		}

		/// <summary>
		/// Both setters keep the unit parameter and order menu displays mutually exclusive. Turning
		/// one on clears the other's display and enable flags, and every write clears this one's
		/// own enable flag.
		/// </summary>
		bool mEnableUnitParam
		{
			get { return SceneBattle.Instance != null ? SceneBattle.Instance.DEBUG_DISPLAY_UNIT_PARAM : false;	}
			set
			{ 
				if (SceneBattle.Instance != null)
				{
					SceneBattle.Instance.DEBUG_DISPLAY_UNIT_PARAM = value;
					// 初期表示から変更した場合は、表示係数を無視して即座に反映させる
					SceneBattle.Instance.DEBUG_UNIT_PARAM_ENABLE   = false;
					if (value)
                    {
						// 排他処理
						SceneBattle.Instance.DEBUG_DISPLAY_ORDER_MENU = false;
						SceneBattle.Instance.DEBUG_ORDER_MENU_ENABLE  = false;
					}
				}
			}
		}

		bool mEnableOrderMenu
		{
			get { return SceneBattle.Instance != null ? SceneBattle.Instance.DEBUG_DISPLAY_ORDER_MENU : false; }
			set
			{
				if (SceneBattle.Instance != null)
				{
					SceneBattle.Instance.DEBUG_DISPLAY_ORDER_MENU = value;
					// 初期表示から変更した場合は、表示係数を無視して即座に反映させる
					SceneBattle.Instance.DEBUG_ORDER_MENU_ENABLE  = false;
					if (value)
                    {
						// 排他処理
						SceneBattle.Instance.DEBUG_DISPLAY_UNIT_PARAM = false;
						SceneBattle.Instance.DEBUG_UNIT_PARAM_ENABLE  = false;
					}
				}
			}
		}

		/// <summary>
		/// Draws the "Whole" tab. It runs on every OnGUI pass, so the setters assigned here also
		/// reset DEBUG_UNIT_PARAM_ENABLE and DEBUG_ORDER_MENU_ENABLE to false on every pass while
		/// this tab is open.
		/// </summary>
		private void GenericMenu()
		{
			var scene = SceneBattle.Instance;
			var battle = scene.Battle;

			// ユニット情報固定表示
            SceneBattle.Instance.DEBUG_UNIT_PARAM_DISPLAY_ENABLE = GUILayout.Toggle(SceneBattle.Instance.DEBUG_UNIT_PARAM_DISPLAY_ENABLE, "Always display unit information");
			mEnableUnitParam = SceneBattle.Instance.DEBUG_UNIT_PARAM_DISPLAY_ENABLE;
            // 行動順固定表示
            if (SceneBattle.Instance.DEBUG_UNIT_PARAM_DISPLAY_ENABLE) {
				// The unit toggle is drawn first, so the order toggle below is shown as off while
				// it is on. Checking the order toggle afterwards clears the unit flag, and the
				// next pass then shows the unit toggle as off.
				SceneBattle.Instance.DEBUG_ORDER_MENU_DISPLAY_ENABLE = false;
				mEnableOrderMenu = false;
            }
			SceneBattle.Instance.DEBUG_ORDER_MENU_DISPLAY_ENABLE = GUILayout.Toggle(SceneBattle.Instance.DEBUG_ORDER_MENU_DISPLAY_ENABLE, "行動順番を常に表示");
			mEnableOrderMenu = SceneBattle.Instance.DEBUG_ORDER_MENU_DISPLAY_ENABLE;
            if (SceneBattle.Instance.DEBUG_ORDER_MENU_DISPLAY_ENABLE) {
                SceneBattle.Instance.DEBUG_UNIT_PARAM_DISPLAY_ENABLE = false;
                mEnableUnitParam = false;
            }

            // Uses fixed coordinates relative to the layout area, not the layout flow, so it
            // overlaps the top of the toggles.
            GUI.Label(new Rect(0, 0, 100, 100), "CT: " + battle.TotalClockTime);
			BattleCore.DEBUG_IS_NPC_CONTROL = GUILayout.Toggle(BattleCore.DEBUG_IS_NPC_CONTROL, "NPC unit forced operation");
			BattleCore.DEBUG_IS_FORCE_ACTION = GUILayout.Toggle(BattleCore.DEBUG_IS_FORCE_ACTION, "Action skill force flag of");
			BattleCore.DEBUG_IS_FORCE_REACTION = GUILayout.Toggle(BattleCore.DEBUG_IS_FORCE_REACTION, "Force flag of notes skill");
			BattleCore.DEBUG_IS_FORCE_AVOID = GUILayout.Toggle(BattleCore.DEBUG_IS_FORCE_AVOID, "Force flag of avoidance");
			BattleCore.DEBUG_IS_FORCE_COMBINATION = GUILayout.Toggle(BattleCore.DEBUG_IS_FORCE_COMBINATION, "Force flag of cooperation");
			BattleCore.DEBUG_IS_CAST_SHORTCUT = GUILayout.Toggle(BattleCore.DEBUG_IS_CAST_SHORTCUT, "Force reducing flag of chant");
			BattleCore.DEBUG_IS_FORCE_AVOID_REACTION = GUILayout.Toggle(BattleCore.DEBUG_IS_FORCE_AVOID_REACTION, "It notes skill avoidance flag");
			BattleCore.DEBUG_MOVJMP_MAX = GUILayout.Toggle(BattleCore.DEBUG_MOVJMP_MAX, "The maximum moving force");

			// Gem buttons are greyed out in multiplayer battles. GUI.enabled is global, so it is
			// restored right after the group.
			GUI.enabled = !scene.DEBUG_IS_MULTI;
			{
				GUILayout.Label("Jewel operation of the operating unit", GUILayout.Width(200f));
				GUILayout.BeginHorizontal();
				{
					if (GUILayout.Button("-100", GUILayout.Width(64f), GUILayout.Height(64f))) {
                        battle.DEBUG_ADD_GEMS(-100);
                    }
					if (GUILayout.Button("-10", GUILayout.Width(64f), GUILayout.Height(64f))) {
						battle.DEBUG_ADD_GEMS(-10);
                    }
					if (GUILayout.Button("-1", GUILayout.Width(64f), GUILayout.Height(64f))) {
						battle.DEBUG_ADD_GEMS(-1);
                    }
					if (GUILayout.Button("+1", GUILayout.Width(64f), GUILayout.Height(64f))) {
						battle.DEBUG_ADD_GEMS(1);
                    }
					if (GUILayout.Button("+10", GUILayout.Width(64f), GUILayout.Height(64f))) {
						battle.DEBUG_ADD_GEMS(10);
                    }
					if (GUILayout.Button("+100", GUILayout.Width(64f), GUILayout.Height(64f))) {
						battle.DEBUG_ADD_GEMS(100);
                    }
				}
				GUILayout.EndHorizontal();
			}
			GUI.enabled = true;

			// Forcing a result is only possible when the scene reports it is terminable.
			GUI.enabled = scene.DEBUG_IS_TERMINABLE;
			{
				GUILayout.BeginHorizontal();
				{
					if (GUILayout.Button("Force Victory", GUILayout.Width(200f), GUILayout.Height(64f)))
					{
						scene.DEBUG_WIN();
						mDestroyMe = true;
					}
					if (GUILayout.Button("Force Defeat", GUILayout.Width(200f), GUILayout.Height(64f)))
					{
						scene.DEBUG_LOSE();
						mDestroyMe = true;
					}
				}
				GUILayout.EndHorizontal();
			}
			GUI.enabled = true;
		}

		/// <summary>
		/// Uses the smaller of the two axis scales so the whole virtual area stays on screen. For
		/// example, a 1920x1080 screen gives scaleH 2.53 and scaleV 2.35, so everything is scaled
		/// by 2.35 and fills the height.
		/// </summary>
		public static void AutoResize(int width = DEBUG_SCREEN_W, int height = DEBUG_SCREEN_H)
		{
			var scaleH = Screen.width / (float)width;
			var scaleV = Screen.height / (float)height;
			var scale = Mathf.Min(scaleH, scaleV);
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));
		}

		private void OnGUI()
		{
			AutoResize();

			// The area is inset 10 units on each side of the virtual screen.
			GUILayout.BeginArea(new Rect(10f, 10f, DEBUG_SCREEN_W - 20f, DEBUG_SCREEN_H - 20f), "Debug Menu", GUI.skin.window);
			{
				var scene = SceneBattle.Instance;
				if (scene != null)
				{
					var battle = scene.Battle;
					if (battle != null)
					{
						// Picking "Behavior order" or "Turn operation" (indices 2 and 3) falls
						// through to the default case and draws nothing.
						mMenuState = (MenuState)GUILayout.Toolbar((int)mMenuState, new string[] { "Whole", "unit", "Behavior order", "Turn operation" });
						GUILayout.Space(5f);
						switch (mMenuState)
						{
							case MenuState.Common:
								GenericMenu();
								break;
							case MenuState.Unit:
								mUnitMenu.Update(battle);
								break;
							default:
								break;
						}
					}
				}
			}
			GUILayout.EndArea();

			// The close button sits at (625, 395) in virtual units, outside the layout area. The
			// same check also handles mDestroyMe, so a forced win or loss closes the menu on the
			// same pass. Destroy takes effect at the end of the frame.
			if (GUI.Button(new Rect(DEBUG_SCREEN_W - 135f, DEBUG_SCREEN_H - 65f, 120f, 50f), "Close Up") || mDestroyMe)
			{
				if (SceneBattle.Instance != null)
					SceneBattle.Instance.DEBUG_UNIT_PARAM_ENABLE = true;
				UnityEngine.Object.Destroy(gameObject);
			}
		}

		enum MenuState
		{
			Common,
			Unit,
		}

		/// <summary>
		/// Draws the unit tab. Its own MenuState enum supplies the sub-tab labels.
		/// </summary>
		class UnitMenu
		{
			List<Unit> mUnits = new List<Unit>();

			Vector2 mUnitScrollPosition;
			MenuState mMenuState;
			int mSelectedIndex;
			Vector2 mConditionScrollPosition;

			public UnitMenu()
			{

			}

			public void Update(BattleCore battle)
			{
				// Rebuilt on every pass, with gimmick and destructible units excluded. With no
				// units left, nothing below is drawn.
				mUnits = battle.Units.Where(u => !u.IsGimmick).Where(u => !u.IsDestructable).ToList();
				if (mUnits.Count < 1)
					return;
				GUILayout.BeginVertical();
				{
					var buttonStyle = GUI.skin.box;
					// Fixed 240-unit height with the vertical scrollbar always shown.
					mUnitScrollPosition = GUILayout.BeginScrollView(mUnitScrollPosition, false, true, GUIStyle.none, GUI.skin.verticalScrollbar, buttonStyle, GUILayout.Height(240f));
					for (int i = 0; i < mUnits.Count; i++)
					{
						var unit = mUnits[i];
						// Both branches select the clicked unit. The selected unit is drawn in the
						// box style so it stands out.
						if (mSelectedIndex == i)
						{
							if (GUILayout.Button(unit.UnitName, buttonStyle))
								mSelectedIndex = i;
						}
						else if (GUILayout.Button(unit.UnitName))
						{
							mSelectedIndex = i;
						}
					}
					GUILayout.EndScrollView();
				}
				GUILayout.EndVertical();

				var selected = mUnits[mSelectedIndex];

				GUILayout.BeginHorizontal();
				// Tab labels are the enum member names, so reordering the enum reorders the tabs
				// and changes which index maps to which case. AI, Parameter and Invincible draw
				// nothing.
				var names = Enum.GetNames(typeof(MenuState)).ToArray();
				mMenuState = (MenuState)GUILayout.Toolbar((int)mMenuState, names);
				GUILayout.EndHorizontal();

				GUILayout.BeginVertical();
				switch (mMenuState)
				{
					case MenuState.AI:
						break;
					case MenuState.Parameter:
						break; 
					case MenuState.Ability:
						updateAbility(selected);
						break;
					case MenuState.Condition:
						updateCondition(battle, selected);
						break;
					case MenuState.Invincible:
						break;
					case MenuState.Die:
						updateDie(battle, selected);
						break;
					default:
						break;
				}
				GUILayout.EndVertical();
			}

			void updateAbility(Unit unit)
			{
				var learnedAbilities = unit.UnitData.LearnAbilitys;
				var battleAbilities = unit.BattleAbilitys;
				GUILayout.Box("Learning already");
				GUILayout.BeginVertical();
				for (int i = 0; i < learnedAbilities.Count; i++)
				{
					var ability = learnedAbilities[i];
					if (GUILayout.Button(ability.AbilityName) && battleAbilities.Count > 0)
					{
						// Swaps the clicked learned ability with the first battle ability in
						// place; with no battle ability the click does nothing.
						learnedAbilities[i] = battleAbilities[0];
						battleAbilities[0] = ability;
					}
				}
				GUILayout.EndVertical();

				GUILayout.Box("Available");
				GUILayout.BeginVertical();
				// These buttons only display names; clicking them does nothing.
				foreach (var ability in battleAbilities)
				{
					GUILayout.Button(ability.AbilityName);
				}
				GUILayout.EndVertical();
			}

			/// <summary>
			/// Forcing death is skipped if the unit is already dead, so repeated clicks have no
			/// further effect.
			/// </summary>
			void updateDie(BattleCore battle, Unit unit)
			{
				if (GUILayout.Button("Die"))
				{
					if (!unit.IsDead)
					{
						battle.ForceDead(unit);
					}
				}
			}

			void updateCondition(BattleCore battle, Unit unit)
			{
				// One toggle for every EUnitCondition value, each reflecting whether the unit
				// currently has that condition.
				var conditions = (EUnitCondition[])Enum.GetValues(typeof(EUnitCondition));

				var style = GUI.skin.box;
				mConditionScrollPosition = GUILayout.BeginScrollView(mConditionScrollPosition, false, true, GUIStyle.none, GUI.skin.verticalScrollbar, style);

				GUILayout.BeginVertical();
				var fixParam = GameManager.Instance.MasterParam.FixParam;
				foreach (var cond in conditions)
				{
					var prev = unit.IsUnitCondition(cond);
					var curr = GUILayout.Toggle(prev, cond.ToString());
					// Only acts when a toggle changes. Checking a box attaches the condition as a
					// FailCondition, and unchecking attaches a CureCondition to remove it.
					if (prev != curr)
					{
						var condAtt = new CondAttachment();
						condAtt.user = null;
						// The duration comes from the master data's default turns for this
						// condition.
						condAtt.turn = fixParam.DefaultCondTurns[cond];
						condAtt.skill = null;
						condAtt.CheckTarget = unit;
						condAtt.CheckTiming = EffectCheckTimings.ActionStart;
						condAtt.CondType = curr ? ConditionEffectTypes.FailCondition : ConditionEffectTypes.CureCondition;
						condAtt.Condition = cond;
						condAtt.UseCondition = ESkillCondition.None;

						if (cond == EUnitCondition.Rage && curr)
						{
							// A newly applied Rage gets a random enemy as its user. For example, a
							// random value of 7 with 3 enemies picks index 1.
							condAtt.user = battle.Enemys[battle.GetRandom() % battle.Enemys.Count];
						}

						unit.SetCondAttachment(condAtt);
					}
				}

				// Refreshes the bad-status display of the first controller bound to this unit. It
				// runs on every pass, whether or not a toggle changed.
				var controllers = TacticsUnitController.Instances;
				for (int i = 0; i < controllers.Count; i++)
				{
					if (controllers[i] != null && controllers[i].Unit == unit)
					{
						controllers[i].UpdateBadStatus();
						break;
					}
				}

				GUILayout.EndVertical();

				GUILayout.EndScrollView();
			}

			enum MenuState
			{
				AI,
				Parameter,
				Ability,
				Condition,
				Invincible,
				Die,
			}
		}

	}
}
