/*
 * Draws a debug panel for the running battle that steps through its units, edits the selected
 * unit's Gems, and shows or changes that unit's state. Update reads battle.Units and keeps three
 * menu fields between calls: mUnitSelectIndex for the chosen unit, mElemSelectIndex for the open
 * tab, and mScrollPos for the scroll offset. Each call opens a fixed area and a scroll view and
 * draws the unit selector and the Gems row. It then draws one tab: a text dump of parameters,
 * buffs and conditions; the unit's ability lists; or one checkbox per condition flag that applies
 * or cures it through SetCondAttachment. These are GUILayout calls, so Update has to run during
 * Unity's GUI pass, and each Begin it opens is closed by a matching End before it returns.
 */
namespace SRPG
{
    using GR;
    using System;
    using UnityEngine;

    public partial class SceneBattle : Scene
    {
        private partial class UnitParamMenu
        {
            /// <summary>
            /// Each call lays out the whole panel once. If battle is null, has no unit list or has
            /// an empty one, nothing is drawn and no Begin call is left open. Otherwise the method
            /// reads and writes mScrollPos, mUnitSelectIndex and mElemSelectIndex. It can also
            /// change the selected unit's Gems and attach or cure conditions on it, so calling it
            /// can alter battle state as well as display it.
            /// </summary>
            public void Update(BattleCore battle)
            {
                // The Count check is needed as well as the null checks. The arrow buttons below
                // divide by battle.Units.Count with the modulo operator, and the selection line
                // indexes into the list. With zero units either step would throw, so the whole
                // panel is skipped.
                if (battle != null && battle.Units != null && battle.Units.Count != 0)
                {
                    // Runs before the area is opened, so whatever sizing it sets up applies to
                    // every control drawn in this call.
                    BattleDebugMenu.AutoResize(BattleDebugMenu.DEBUG_SCREEN_W, BattleDebugMenu.DEBUG_SCREEN_H);
                    // The panel is a fixed rectangle 360 wide and 300 high, placed 20 across and
                    // 130 down. All content is laid out inside it, so making the panel wider means
                    // changing both this width and the scroll view's width option on the next
                    // line.
                    GUILayout.BeginArea(new Rect(20f, 130f, 360f, 300f));
                    // BeginScrollView returns the offset after this call's input. Storing it back
                    // in mScrollPos is what keeps the scroll position between calls; without the
                    // assignment the view would jump back to the top each time. The arguments keep
                    // the vertical scrollbar always visible, hide the horizontal one by giving it
                    // GUIStyle.none, and draw the background with the skin's box style.
                    this.mScrollPos = GUILayout.BeginScrollView(this.mScrollPos, false, true, GUIStyle.none, GUI.skin.verticalScrollbar, GUI.skin.box, new GUILayoutOption[] { GUILayout.Width(360f) });
                    // One vertical group wraps the whole panel. It is closed by the EndVertical
                    // just before EndScrollView at the bottom, and the two must stay paired.
                    GUILayout.BeginVertical(new GUILayoutOption[0]);
                    // The unit is fetched once, before the arrow buttons are handled. A click
                    // changes mUnitSelectIndex, but the rest of this call still shows and edits
                    // the previous unit; the new one appears on the next call. The stored index is
                    // used as it is, with no clamp against the current Count here.
                    Unit unit = battle.Units[this.mUnitSelectIndex];
                    // The header shows the unit's name and grid position. For example, a unit at x
                    // 3, y 7 shows its name followed by [X:3 Y:7].
                    GUILayout.Label(unit.UnitName + "[X:" + unit.x + " Y:" + unit.y + "]", new GUILayoutOption[0]);
                    GUILayout.BeginHorizontal(new GUILayoutOption[0]);
                    // The left arrow moves forward through the list and wraps past the end. The
                    // do-while runs at least once, so every click moves the index. It then keeps
                    // stepping past units whose IsGimmick is true and stops only on a unit where
                    // it is false.
                    if (GUILayout.Button("←", new GUILayoutOption[0]))
                    {
                        do
                        {
                            // Forward step with wraparound: with 5 units and the index at 4, (4 +
                            // 1 + 5) % 5 = 0, so the selection returns to the first unit. Adding
                            // Count here does not change the result. It only mirrors the backward
                            // step.
                            this.mUnitSelectIndex = (this.mUnitSelectIndex + 1 + battle.Units.Count) % battle.Units.Count;
                        }
                        while (battle.Units[this.mUnitSelectIndex].IsGimmick);
                    }
                    // The right arrow moves backward through the list. It uses the same do-while,
                    // so every click moves at least once and then skips past units whose IsGimmick
                    // is true.
                    if (GUILayout.Button("→", new GUILayoutOption[0]))
                    {
                        do
                        {
                            // Adding Count before the modulo keeps the index non-negative when
                            // stepping back from 0. With 5 units, (0 - 1 + 5) % 5 = 4. Without it,
                            // (0 - 1) % 5 would be -1 in C#, and the indexer in the while
                            // condition would throw.
                            this.mUnitSelectIndex = (this.mUnitSelectIndex - 1 + battle.Units.Count) % battle.Units.Count;
                        }
                        while (battle.Units[this.mUnitSelectIndex].IsGimmick);
                    }
                    // Closes the arrow row. The Gems row that follows needs its own horizontal
                    // group.
                    GUILayout.EndHorizontal();
                    // The Gems row holds a label and four buttons. The buttons change the unit's
                    // Gems in steps of 1 or 10, between 0 and the unit's maximum mp.
                    GUILayout.BeginHorizontal(new GUILayoutOption[0]);
                    // The label shows the value read before this row's buttons run, so a click
                    // shows up in the label on the next call. This is the same one-call lag as the
                    // unit selector.
                    GUILayout.Label(unit.Gems + "Jem", new GUILayoutOption[0]);
                    // Lowers Gems by 10 with a floor of 0. For example, Gems 7 gives Math.Max(-3,
                    // 0) = 0, and Gems 25 gives 15.
                    if (GUILayout.Button("<", new GUILayoutOption[0]))
                    {
                        unit.Gems = Math.Max(unit.Gems - 10, 0);
                    }
                    // Lowers Gems by 1 with the same floor of 0, so pressing it at 0 leaves the
                    // value at 0.
                    if (GUILayout.Button("-", new GUILayoutOption[0]))
                    {
                        unit.Gems = Math.Max(unit.Gems - 1, 0);
                    }
                    // Raises Gems by 1 up to MaximumStatus.param.mp cast to int. If Gems is
                    // already above that cap, Math.Min returns the cap, so this press lowers the
                    // value to the cap instead of raising it.
                    if (GUILayout.Button("+", new GUILayoutOption[0]))
                    {
                        unit.Gems = Math.Min(unit.Gems + 1, (int)unit.MaximumStatus.param.mp);
                    }
                    // Raises Gems by 10 up to the same cap. For example, Gems 95 with a cap of 100
                    // gives Math.Min(105, 100) = 100, and Gems 40 gives 50.
                    if (GUILayout.Button(">", new GUILayoutOption[0]))
                    {
                        unit.Gems = Math.Min(unit.Gems + 10, (int)unit.MaximumStatus.param.mp);
                    }
                    // Closes the Gems row before the tab buttons start a new horizontal group.
                    GUILayout.EndHorizontal();
                    // The tab row has one button per name in SelectElementNames. The index of the
                    // button pressed decides which body the switch below draws.
                    GUILayout.BeginHorizontal(new GUILayoutOption[0]);
                    // A button's position in SelectElementNames becomes the tab number. The switch
                    // below draws a body only for 0, 1 and 2, so choosing any later entry leaves
                    // the body area empty.
                    for (int i = 0; i < SelectElementNames.Length; i++)
                    {
                        if (GUILayout.Button(SelectElementNames[i], new GUILayoutOption[0]))
                        {
                            // The choice is stored in the field so the tab stays open across
                            // calls. Unlike the unit selector, the new value is used straight
                            // away, because the switch below reads the field after this line in
                            // the same call.
                            this.mElemSelectIndex = i;
                        }
                    }
                    GUILayout.EndHorizontal();
                    // A tab body is drawn only when unit is non-null.
                    if (unit != null)
                    {
                        // Tab 0 builds a text report, tab 1 lists abilities, and tab 2 toggles
                        // conditions. Any other value of mElemSelectIndex falls through with
                        // nothing drawn.
                        switch (this.mElemSelectIndex)
                        {
                            // The report is built up in one string and shown in a single TextArea
                            // at the end of this case. Sections are added in a fixed order:
                            // header, basic parameters, attribute parameters, tolerance
                            // parameters, combat bonus, buff effects and state effects.
                            case 0:
                            {
                                // status holds the unit's base values and currentStatus holds the
                                // values after modifiers. Throughout this dump, a value is shown
                                // as "base > current" only when the two differ, and as the current
                                // value alone otherwise.
                                BaseStatus status = unit.UnitData.Status;
                                // Both references are taken once and reused by every comparison
                                // row below, so all rows compare the same two objects.
                                BaseStatus currentStatus = unit.CurrentStatus;
                                // The header line is the unit name followed by "Lv" and the level
                                // with no space. For example, level 12 gives the name and then
                                // Lv12.
                                string text = unit.UnitName + "Lv" + unit.Lv + "\n";
                                // Charge time and cast time are printed as raw values from the
                                // unit, without a base-versus-current comparison, because they are
                                // not read from the two BaseStatus objects.
                                text = (text + "\n charge time:" + unit.ChargeTime) + "\n casting time:" + unit.CastTime;
                                // Basic parameters are printed even when they are zero, unlike the
                                // later sections, which drop zero values. For example, atk with
                                // base 120 and current 150 prints MonoOsamu:120 > 150, and with
                                // both at 150 it prints MonoOsamu:150.
                                text = (text + "\n \n [basic parameters]") + "\n MonoOsamu:" + ((status.param.atk != currentStatus.param.atk) ? (status.param.atk + " > ") : string.Empty) + currentStatus.param.atk;
                                // def and mag follow the same comparison form. Each ternary adds
                                // the base value and " > " only when it differs from the current
                                // value.
                                text = (text + "\n Monobo:" + ((status.param.def != currentStatus.param.def) ? (status.param.def + " > ") : string.Empty) + currentStatus.param.def) + "\n MaOsamu:" + ((status.param.mag != currentStatus.param.mag) ? (status.param.mag + " > ") : string.Empty) + currentStatus.param.mag;
                                // mnd and dex use the same pattern. The labels are fixed strings,
                                // so the row text changes only through these literals.
                                text = (text + "\n Mabo:" + ((status.param.mnd != currentStatus.param.mnd) ? (status.param.mnd + " > ") : string.Empty) + currentStatus.param.mnd) + "\n dexterity:" + ((status.param.dex != currentStatus.param.dex) ? (status.param.dex + " > ") : string.Empty) + currentStatus.param.dex;
                                // spd and cri continue the basic block, with the same base >
                                // current rule.
                                text = (text + "\n Motosoku of:" + ((status.param.spd != currentStatus.param.spd) ? (status.param.spd + " > ") : string.Empty) + currentStatus.param.spd) + "\n chestnut:" + ((status.param.cri != currentStatus.param.cri) ? (status.param.cri + " > ") : string.Empty) + currentStatus.param.cri;
                                // luk is printed here, and the mov value is printed under the
                                // label "Jump to:". The label text and the field it shows do not
                                // line up by name, so go by the field when reading the output.
                                text = (text + "\n good luck:" + ((status.param.luk != currentStatus.param.luk) ? (status.param.luk + " > ") : string.Empty) + currentStatus.param.luk) + "\n Jump to:" + ((status.param.mov != currentStatus.param.mov) ? (status.param.mov + " > ") : string.Empty) + currentStatus.param.mov;
                                // The jmp value appears under "move height difference:". Range is
                                // read through the BattleBonus indexer on BaseStatus, using
                                // EffectRange, rather than through param.
                                text = (text + "\n move height difference:" + ((status.param.jmp != currentStatus.param.jmp) ? (status.param.jmp + " > ") : string.Empty) + currentStatus.param.jmp) + "\n range:" + ((status[BattleBonus.EffectRange] != currentStatus[BattleBonus.EffectRange]) ? (status[BattleBonus.EffectRange] + " > ") : string.Empty) + currentStatus[BattleBonus.EffectRange];
                                // HitRate and AvoidRate are printed here every time, without a
                                // percent sign. They appear again in the combat bonus section,
                                // with ％ and only when nonzero.
                                text = (text + "\n hit factor correction:" + ((status[BattleBonus.HitRate] != currentStatus[BattleBonus.HitRate]) ? (status[BattleBonus.HitRate] + " > ") : string.Empty) + currentStatus[BattleBonus.HitRate]) + "\n avoidance factor correction:" + ((status[BattleBonus.AvoidRate] != currentStatus[BattleBonus.AvoidRate]) ? (status[BattleBonus.AvoidRate] + " > ") : string.Empty) + currentStatus[BattleBonus.AvoidRate];
                                // GetBaseAvoidRate comes from the unit, not from the two
                                // BaseStatus objects, so it has no base > current form. The
                                // attribute section header follows straight after it.
                                text = (text + "\n job avoidance factor correction:" + unit.GetBaseAvoidRate()) + "\n \n [attribute parameters]";
                                // From here on, each row appears only when the current value is
                                // nonzero, and the base value is ignored when deciding. For
                                // example, base fire 10 with current 0 prints nothing, while base
                                // 10 with current 25 prints fire:10％ > 25％, using a full-width
                                // percent sign.
                                if (currentStatus.element_assist.fire != 0)
                                {
                                    text = text + "\n fire:" + ((status.element_assist.fire != currentStatus.element_assist.fire) ? (status.element_assist.fire.ToString() + "％ > ") : string.Empty) + currentStatus.element_assist.fire.ToString() + "％";
                                }
                                // The water row follows the same nonzero filter and the same base
                                // > current form with the full-width ％ after each number.
                                if (currentStatus.element_assist.water != 0)
                                {
                                    text = text + "\n Water:" + ((status.element_assist.water != currentStatus.element_assist.water) ? (status.element_assist.water.ToString() + "％ > ") : string.Empty) + currentStatus.element_assist.water.ToString() + "％";
                                }
                                if (currentStatus.element_assist.wind != 0)
                                {
                                    // The wind field is printed under the label "style:". As
                                    // elsewhere, the label is a fixed literal, and the field named
                                    // in the comparison is what decides the value.
                                    text = text + "\n style:" + ((status.element_assist.wind != currentStatus.element_assist.wind) ? (status.element_assist.wind.ToString() + "％ > ") : string.Empty) + currentStatus.element_assist.wind.ToString() + "％";
                                }
                                if (currentStatus.element_assist.thunder != 0)
                                {
                                    text = text + "\n thunder:" + ((status.element_assist.thunder != currentStatus.element_assist.thunder) ? (status.element_assist.thunder.ToString() + "％ > ") : string.Empty) + currentStatus.element_assist.thunder.ToString() + "％";
                                }
                                // The shine field is printed under "light:". The element rows run
                                // fire, water, wind, thunder, shine and dark, in that fixed order.
                                if (currentStatus.element_assist.shine != 0)
                                {
                                    text = text + "\n light:" + ((status.element_assist.shine != currentStatus.element_assist.shine) ? (status.element_assist.shine.ToString() + "％ > ") : string.Empty) + currentStatus.element_assist.shine.ToString() + "％";
                                }
                                if (currentStatus.element_assist.dark != 0)
                                {
                                    text = text + "\n darkness:" + ((status.element_assist.dark != currentStatus.element_assist.dark) ? (status.element_assist.dark.ToString() + "％ > ") : string.Empty) + currentStatus.element_assist.dark.ToString() + "％";
                                }
                                // The enchant_assist rows continue in the same section, one per
                                // field from poison to rage. Each uses the same nonzero filter on
                                // the current value and the same base > current form.
                                if (currentStatus.enchant_assist.poison != 0)
                                {
                                    text = text + "\n poison:" + ((status.enchant_assist.poison != currentStatus.enchant_assist.poison) ? (status.enchant_assist.poison.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.poison.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.paralyse != 0)
                                {
                                    text = text + "\n paralysis:" + ((status.enchant_assist.paralyse != currentStatus.enchant_assist.paralyse) ? (status.enchant_assist.paralyse.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.paralyse.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.stun != 0)
                                {
                                    text = text + "\n Stan:" + ((status.enchant_assist.stun != currentStatus.enchant_assist.stun) ? (status.enchant_assist.stun.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.stun.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.sleep != 0)
                                {
                                    text = text + "\n sleep:" + ((status.enchant_assist.sleep != currentStatus.enchant_assist.sleep) ? (status.enchant_assist.sleep.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.sleep.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.charm != 0)
                                {
                                    text = text + "\n fascinated:" + ((status.enchant_assist.charm != currentStatus.enchant_assist.charm) ? (status.enchant_assist.charm.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.charm.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.stone != 0)
                                {
                                    text = text + "\n Petrochemical:" + ((status.enchant_assist.stone != currentStatus.enchant_assist.stone) ? (status.enchant_assist.stone.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.stone.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.blind != 0)
                                {
                                    // The blind field uses the label "darkness:", the same label
                                    // as the dark element row above. In the output the two rows
                                    // are told apart only by their position.
                                    text = text + "\n darkness:" + ((status.enchant_assist.blind != currentStatus.enchant_assist.blind) ? (status.enchant_assist.blind.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.blind.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.notskl != 0)
                                {
                                    text = text + "\n silence:" + ((status.enchant_assist.notskl != currentStatus.enchant_assist.notskl) ? (status.enchant_assist.notskl.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.notskl.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.notmov != 0)
                                {
                                    text = text + "\n movement ban:" + ((status.enchant_assist.notmov != currentStatus.enchant_assist.notmov) ? (status.enchant_assist.notmov.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.notmov.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.notatk != 0)
                                {
                                    text = text + "\n attack ban:" + ((status.enchant_assist.notatk != currentStatus.enchant_assist.notatk) ? (status.enchant_assist.notatk.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.notatk.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.zombie != 0)
                                {
                                    text = text + "\n zombie:" + ((status.enchant_assist.zombie != currentStatus.enchant_assist.zombie) ? (status.enchant_assist.zombie.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.zombie.ToString() + "％";
                                }
                                // The death row is gated on the current value like its neighbours.
                                // Its literal starts with text instead of a line break, so it does
                                // not begin a new line the way the others do.
                                if (currentStatus.enchant_assist.death != 0)
                                {
                                    text = text + "Sentence of \n death:" + ((status.enchant_assist.death != currentStatus.enchant_assist.death) ? (status.enchant_assist.death.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.death.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.berserk != 0)
                                {
                                    text = text + "\n Kyoka:" + ((status.enchant_assist.berserk != currentStatus.enchant_assist.berserk) ? (status.enchant_assist.berserk.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.berserk.ToString() + "％";
                                }
                                // resist_buff and resist_debuff are enchant_assist fields printed
                                // as percentages like the condition fields around them.
                                if (currentStatus.enchant_assist.resist_buff != 0)
                                {
                                    text = text + "\n buff invalid:" + ((status.enchant_assist.resist_buff != currentStatus.enchant_assist.resist_buff) ? (status.enchant_assist.resist_buff.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.resist_buff.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.resist_debuff != 0)
                                {
                                    text = text + "\n debuff invalid:" + ((status.enchant_assist.resist_debuff != currentStatus.enchant_assist.resist_debuff) ? (status.enchant_assist.resist_debuff.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.resist_debuff.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.stop != 0)
                                {
                                    text = text + "\n stop:" + ((status.enchant_assist.stop != currentStatus.enchant_assist.stop) ? (status.enchant_assist.stop.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.stop.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.fast != 0)
                                {
                                    text = text + "\n clock up:" + ((status.enchant_assist.fast != currentStatus.enchant_assist.fast) ? (status.enchant_assist.fast.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.fast.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.slow != 0)
                                {
                                    text = text + "\n clock down:" + ((status.enchant_assist.slow != currentStatus.enchant_assist.slow) ? (status.enchant_assist.slow.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.slow.ToString() + "％";
                                }
                                // auto_heal, donsoku and rage close the enchant_assist rows. All
                                // three use the same nonzero filter and ％ format.
                                if (currentStatus.enchant_assist.auto_heal != 0)
                                {
                                    text = text + "\n automatic recovery:" + ((status.enchant_assist.auto_heal != currentStatus.enchant_assist.auto_heal) ? (status.enchant_assist.auto_heal.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.auto_heal.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.donsoku != 0)
                                {
                                    text = text + "\n Don'ashi:" + ((status.enchant_assist.donsoku != currentStatus.enchant_assist.donsoku) ? (status.enchant_assist.donsoku.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.donsoku.ToString() + "％";
                                }
                                if (currentStatus.enchant_assist.rage != 0)
                                {
                                    text = text + "\n Rage:" + ((status.enchant_assist.rage != currentStatus.enchant_assist.rage) ? (status.enchant_assist.rage.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_assist.rage.ToString() + "％";
                                }
                                // The tolerance section uses the same rules as the attribute
                                // section, but reads element_resist and then enchant_resist from
                                // the two BaseStatus objects.
                                text = text + "\n \n [tolerance parameter]";
                                // The element_resist rows keep the element order and labels of the
                                // attribute section. Only the source field changes from
                                // element_assist to element_resist.
                                if (currentStatus.element_resist.fire != 0)
                                {
                                    text = text + "\n fire:" + ((status.element_resist.fire != currentStatus.element_resist.fire) ? (status.element_resist.fire.ToString() + "％ > ") : string.Empty) + currentStatus.element_resist.fire.ToString() + "％";
                                }
                                if (currentStatus.element_resist.water != 0)
                                {
                                    text = text + "\n Water:" + ((status.element_resist.water != currentStatus.element_resist.water) ? (status.element_resist.water.ToString() + "％ > ") : string.Empty) + currentStatus.element_resist.water.ToString() + "％";
                                }
                                if (currentStatus.element_resist.wind != 0)
                                {
                                    text = text + "\n style:" + ((status.element_resist.wind != currentStatus.element_resist.wind) ? (status.element_resist.wind.ToString() + "％ > ") : string.Empty) + currentStatus.element_resist.wind.ToString() + "％";
                                }
                                if (currentStatus.element_resist.thunder != 0)
                                {
                                    text = text + "\n thunder:" + ((status.element_resist.thunder != currentStatus.element_resist.thunder) ? (status.element_resist.thunder.ToString() + "％ > ") : string.Empty) + currentStatus.element_resist.thunder.ToString() + "％";
                                }
                                if (currentStatus.element_resist.shine != 0)
                                {
                                    text = text + "\n light:" + ((status.element_resist.shine != currentStatus.element_resist.shine) ? (status.element_resist.shine.ToString() + "％ > ") : string.Empty) + currentStatus.element_resist.shine.ToString() + "％";
                                }
                                if (currentStatus.element_resist.dark != 0)
                                {
                                    text = text + "\n darkness:" + ((status.element_resist.dark != currentStatus.element_resist.dark) ? (status.element_resist.dark.ToString() + "％ > ") : string.Empty) + currentStatus.element_resist.dark.ToString() + "％";
                                }
                                // The enchant_resist rows start here with poison and run in the
                                // same field order as the enchant_assist rows, each shown only
                                // when its current value is nonzero.
                                if (currentStatus.enchant_resist.poison != 0)
                                {
                                    text = text + "\n poison:" + ((status.enchant_resist.poison != currentStatus.enchant_resist.poison) ? (status.enchant_resist.poison.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.poison.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.paralyse != 0)
                                {
                                    text = text + "\n paralysis:" + ((status.enchant_resist.paralyse != currentStatus.enchant_resist.paralyse) ? (status.enchant_resist.paralyse.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.paralyse.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.stun != 0)
                                {
                                    text = text + "\n Stan:" + ((status.enchant_resist.stun != currentStatus.enchant_resist.stun) ? (status.enchant_resist.stun.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.stun.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.sleep != 0)
                                {
                                    text = text + "\n sleep:" + ((status.enchant_resist.sleep != currentStatus.enchant_resist.sleep) ? (status.enchant_resist.sleep.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.sleep.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.charm != 0)
                                {
                                    text = text + "\n fascinated:" + ((status.enchant_resist.charm != currentStatus.enchant_resist.charm) ? (status.enchant_resist.charm.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.charm.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.stone != 0)
                                {
                                    text = text + "\n Petrochemical:" + ((status.enchant_resist.stone != currentStatus.enchant_resist.stone) ? (status.enchant_resist.stone.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.stone.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.blind != 0)
                                {
                                    text = text + "\n darkness:" + ((status.enchant_resist.blind != currentStatus.enchant_resist.blind) ? (status.enchant_resist.blind.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.blind.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.notskl != 0)
                                {
                                    text = text + "\n silence:" + ((status.enchant_resist.notskl != currentStatus.enchant_resist.notskl) ? (status.enchant_resist.notskl.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.notskl.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.notmov != 0)
                                {
                                    text = text + "\n movement ban:" + ((status.enchant_resist.notmov != currentStatus.enchant_resist.notmov) ? (status.enchant_resist.notmov.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.notmov.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.notatk != 0)
                                {
                                    text = text + "\n attack ban:" + ((status.enchant_resist.notatk != currentStatus.enchant_resist.notatk) ? (status.enchant_resist.notatk.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.notatk.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.death != 0)
                                {
                                    // As in the attribute section, the death row's literal starts
                                    // with text rather than a line break.
                                    text = text + "Sentence of \n death:" + ((status.enchant_resist.death != currentStatus.enchant_resist.death) ? (status.enchant_resist.death.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.death.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.berserk != 0)
                                {
                                    text = text + "\n Kyoka:" + ((status.enchant_resist.berserk != currentStatus.enchant_resist.berserk) ? (status.enchant_resist.berserk.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.berserk.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.resist_buff != 0)
                                {
                                    text = text + "\n buff invalid:" + ((status.enchant_resist.resist_buff != currentStatus.enchant_resist.resist_buff) ? (status.enchant_resist.resist_buff.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.resist_buff.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.resist_debuff != 0)
                                {
                                    text = text + "\n debuff invalid:" + ((status.enchant_resist.resist_debuff != currentStatus.enchant_resist.resist_debuff) ? (status.enchant_resist.resist_debuff.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.resist_debuff.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.stop != 0)
                                {
                                    text = text + "\n stop:" + ((status.enchant_resist.stop != currentStatus.enchant_resist.stop) ? (status.enchant_resist.stop.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.stop.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.fast != 0)
                                {
                                    text = text + "\n clock up:" + ((status.enchant_resist.fast != currentStatus.enchant_resist.fast) ? (status.enchant_resist.fast.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.fast.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.slow != 0)
                                {
                                    text = text + "\n clock down:" + ((status.enchant_resist.slow != currentStatus.enchant_resist.slow) ? (status.enchant_resist.slow.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.slow.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.auto_heal != 0)
                                {
                                    text = text + "\n automatic recovery:" + ((status.enchant_resist.auto_heal != currentStatus.enchant_resist.auto_heal) ? (status.enchant_resist.auto_heal.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.auto_heal.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.donsoku != 0)
                                {
                                    text = text + "\n Don'ashi:" + ((status.enchant_resist.donsoku != currentStatus.enchant_resist.donsoku) ? (status.enchant_resist.donsoku.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.donsoku.ToString() + "％";
                                }
                                if (currentStatus.enchant_resist.rage != 0)
                                {
                                    text = text + "\n Rage:" + ((status.enchant_resist.rage != currentStatus.enchant_resist.rage) ? (status.enchant_resist.rage.ToString() + "％ > ") : string.Empty) + currentStatus.enchant_resist.rage.ToString() + "％";
                                }
                                // Every combat bonus row is read through the BattleBonus indexer
                                // and shown only when the current value is nonzero. Rate entries
                                // carry ％. GainJewel, ActionCount, BuffTurn, DebuffTurn,
                                // CombinationRange, SkillUseCount, PoisonTurn and the Resist_ and
                                // Avoid_ entries are printed without a unit.
                                text = text + "\n \n [combat bonus]";
                                if (currentStatus[BattleBonus.HitRate] != 0)
                                {
                                    // This is the second HitRate row in the report. Here it
                                    // carries ％ and is hidden when the current value is zero.
                                    text = text + "\n hit rate:" + ((status[BattleBonus.HitRate] != currentStatus[BattleBonus.HitRate]) ? (status[BattleBonus.HitRate] + "％ > ") : string.Empty) + currentStatus[BattleBonus.HitRate] + "％";
                                }
                                if (currentStatus[BattleBonus.AvoidRate] != 0)
                                {
                                    text = text + "\n evasion rate:" + ((status[BattleBonus.AvoidRate] != currentStatus[BattleBonus.AvoidRate]) ? (status[BattleBonus.AvoidRate] + "％ > ") : string.Empty) + currentStatus[BattleBonus.AvoidRate] + "％";
                                }
                                // CriticalRate is read only through the indexer here. The cri
                                // value in the basic block is a separate field and can differ.
                                if (currentStatus[BattleBonus.CriticalRate] != 0)
                                {
                                    text = text + "\n critical rate:" + ((status[BattleBonus.CriticalRate] != currentStatus[BattleBonus.CriticalRate]) ? (status[BattleBonus.CriticalRate] + "％ > ") : string.Empty) + currentStatus[BattleBonus.CriticalRate] + "％";
                                }
                                // The attack-type bonuses follow in the order Slash, Pierce, Blow,
                                // Shot, Magic, Reaction and Jump. Each is shown as a percentage
                                // when nonzero.
                                if (currentStatus[BattleBonus.SlashAttack] != 0)
                                {
                                    text = text + "\n slashing bonus:" + ((status[BattleBonus.SlashAttack] != currentStatus[BattleBonus.SlashAttack]) ? (status[BattleBonus.SlashAttack] + "％ > ") : string.Empty) + currentStatus[BattleBonus.SlashAttack] + "％";
                                }
                                if (currentStatus[BattleBonus.PierceAttack] != 0)
                                {
                                    text = text + "\n piercing bonus:" + ((status[BattleBonus.PierceAttack] != currentStatus[BattleBonus.PierceAttack]) ? (status[BattleBonus.PierceAttack] + "％ > ") : string.Empty) + currentStatus[BattleBonus.PierceAttack] + "％";
                                }
                                if (currentStatus[BattleBonus.BlowAttack] != 0)
                                {
                                    text = text + "\n blow bonus:" + ((status[BattleBonus.BlowAttack] != currentStatus[BattleBonus.BlowAttack]) ? (status[BattleBonus.BlowAttack] + "％ > ") : string.Empty) + currentStatus[BattleBonus.BlowAttack] + "％";
                                }
                                if (currentStatus[BattleBonus.ShotAttack] != 0)
                                {
                                    text = text + "\n shooting bonus:" + ((status[BattleBonus.ShotAttack] != currentStatus[BattleBonus.ShotAttack]) ? (status[BattleBonus.ShotAttack] + "％ > ") : string.Empty) + currentStatus[BattleBonus.ShotAttack] + "％";
                                }
                                if (currentStatus[BattleBonus.MagicAttack] != 0)
                                {
                                    text = text + "\n magic bonus:" + ((status[BattleBonus.MagicAttack] != currentStatus[BattleBonus.MagicAttack]) ? (status[BattleBonus.MagicAttack] + "％ > ") : string.Empty) + currentStatus[BattleBonus.MagicAttack] + "％";
                                }
                                if (currentStatus[BattleBonus.ReactionAttack] != 0)
                                {
                                    text = text + "\n counterattack bonus:" + ((status[BattleBonus.ReactionAttack] != currentStatus[BattleBonus.ReactionAttack]) ? (status[BattleBonus.ReactionAttack] + "％ > ") : string.Empty) + currentStatus[BattleBonus.ReactionAttack] + "％";
                                }
                                if (currentStatus[BattleBonus.JumpAttack] != 0)
                                {
                                    text = text + "\n leap Bonus:" + ((status[BattleBonus.JumpAttack] != currentStatus[BattleBonus.JumpAttack]) ? (status[BattleBonus.JumpAttack] + "％ > ") : string.Empty) + currentStatus[BattleBonus.JumpAttack] + "％";
                                }
                                // UsedJewelRate is shown as a percentage. The next row, GainJewel,
                                // prints a bare value.
                                if (currentStatus[BattleBonus.UsedJewelRate] != 0)
                                {
                                    text = text + "\n consumption Jewel:" + ((status[BattleBonus.UsedJewelRate] != currentStatus[BattleBonus.UsedJewelRate]) ? (status[BattleBonus.UsedJewelRate] + "％ > ") : string.Empty) + currentStatus[BattleBonus.UsedJewelRate] + "％";
                                }
                                if (currentStatus[BattleBonus.GainJewel] != 0)
                                {
                                    // GainJewel has no ％ on either side of the arrow. For example,
                                    // base 2 and current 5 prints 2 > 5.
                                    text = text + "\n acquisition Jewel:" + ((status[BattleBonus.GainJewel] != currentStatus[BattleBonus.GainJewel]) ? (status[BattleBonus.GainJewel] + " > ") : string.Empty) + currentStatus[BattleBonus.GainJewel];
                                }
                                if (currentStatus[BattleBonus.GutsRate] != 0)
                                {
                                    text = text + "\n probability of survival:" + ((status[BattleBonus.GutsRate] != currentStatus[BattleBonus.GutsRate]) ? (status[BattleBonus.GutsRate] + "％ > ") : string.Empty) + currentStatus[BattleBonus.GutsRate] + "％";
                                }
                                // The row is gated on currentStatus[AutoJewel] but prints
                                // unit.AutoJewel, with no base comparison. The number shown
                                // therefore comes from the unit, not from either BaseStatus, and
                                // the row is hidden whenever the indexed value is zero.
                                if (currentStatus[BattleBonus.AutoJewel] != 0)
                                {
                                    text = text + "\n MP Auto Recovery:" + unit.AutoJewel;
                                }
                                // ActionCount is printed as a plain number with the usual base >
                                // current form.
                                if (currentStatus[BattleBonus.ActionCount] != 0)
                                {
                                    text = text + "\n additional action number of times:" + ((status[BattleBonus.ActionCount] != currentStatus[BattleBonus.ActionCount]) ? (status[BattleBonus.ActionCount] + " > ") : string.Empty) + currentStatus[BattleBonus.ActionCount];
                                }
                                // ChargeTimeRate and CastTimeRate are rate corrections printed
                                // with ％. The raw ChargeTime and CastTime values appear in the
                                // header block instead.
                                if (currentStatus[BattleBonus.ChargeTimeRate] != 0)
                                {
                                    text = text + "\n charge time correction:" + ((status[BattleBonus.ChargeTimeRate] != currentStatus[BattleBonus.ChargeTimeRate]) ? (status[BattleBonus.ChargeTimeRate] + "％ > ") : string.Empty) + currentStatus[BattleBonus.ChargeTimeRate] + "％";
                                }
                                if (currentStatus[BattleBonus.CastTimeRate] != 0)
                                {
                                    text = text + "\n cast time correction:" + ((status[BattleBonus.CastTimeRate] != currentStatus[BattleBonus.CastTimeRate]) ? (status[BattleBonus.CastTimeRate] + "％ > ") : string.Empty) + currentStatus[BattleBonus.CastTimeRate] + "％";
                                }
                                // BuffTurn and DebuffTurn print bare numbers, as does
                                // CombinationRange after them.
                                if (currentStatus[BattleBonus.BuffTurn] != 0)
                                {
                                    text = text + "\n buff effect turn:" + ((status[BattleBonus.BuffTurn] != currentStatus[BattleBonus.BuffTurn]) ? (status[BattleBonus.BuffTurn] + " > ") : string.Empty) + currentStatus[BattleBonus.BuffTurn];
                                }
                                if (currentStatus[BattleBonus.DebuffTurn] != 0)
                                {
                                    text = text + "\n debuff effect turn:" + ((status[BattleBonus.DebuffTurn] != currentStatus[BattleBonus.DebuffTurn]) ? (status[BattleBonus.DebuffTurn] + " > ") : string.Empty) + currentStatus[BattleBonus.DebuffTurn];
                                }
                                if (currentStatus[BattleBonus.CombinationRange] != 0)
                                {
                                    text = text + "\n cooperation range:" + ((status[BattleBonus.CombinationRange] != currentStatus[BattleBonus.CombinationRange]) ? (status[BattleBonus.CombinationRange] + " > ") : string.Empty) + currentStatus[BattleBonus.CombinationRange];
                                }
                                // HpCostRate is printed with ％. SkillUseCount, printed after it,
                                // has no unit.
                                if (currentStatus[BattleBonus.HpCostRate] != 0)
                                {
                                    text = text + "\n HP consumption correction:" + ((status[BattleBonus.HpCostRate] != currentStatus[BattleBonus.HpCostRate]) ? (status[BattleBonus.HpCostRate] + "％ > ") : string.Empty) + currentStatus[BattleBonus.HpCostRate] + "％";
                                }
                                if (currentStatus[BattleBonus.SkillUseCount] != 0)
                                {
                                    text = text + "\n skill number of times of use:" + ((status[BattleBonus.SkillUseCount] != currentStatus[BattleBonus.SkillUseCount]) ? (status[BattleBonus.SkillUseCount] + " > ") : string.Empty) + currentStatus[BattleBonus.SkillUseCount];
                                }
                                // PoisonDamage carries ％ and PoisonTurn prints a bare number. Both
                                // are gated on their current values.
                                if (currentStatus[BattleBonus.PoisonDamage] != 0)
                                {
                                    text = text + "\n poison percentage Damage:" + ((status[BattleBonus.PoisonDamage] != currentStatus[BattleBonus.PoisonDamage]) ? (status[BattleBonus.PoisonDamage] + "％ > ") : string.Empty) + currentStatus[BattleBonus.PoisonDamage] + "％";
                                }
                                if (currentStatus[BattleBonus.PoisonTurn] != 0)
                                {
                                    text = text + "\n poison effect turn:" + ((status[BattleBonus.PoisonTurn] != currentStatus[BattleBonus.PoisonTurn]) ? (status[BattleBonus.PoisonTurn] + " > ") : string.Empty) + currentStatus[BattleBonus.PoisonTurn];
                                }
                                // The Resist_ rows use Japanese labels padded with full-width
                                // spaces and a full-width colon, with no ％. They cover Slash,
                                // Pierce, Blow, Shot, Magic, Reaction and Jump in that order.
                                if (currentStatus[BattleBonus.Resist_Slash] != 0)
                                {
                                    text = text + "\n 斬撃－補正率　　：" + ((status[BattleBonus.Resist_Slash] != currentStatus[BattleBonus.Resist_Slash]) ? (status[BattleBonus.Resist_Slash] + " > ") : string.Empty) + currentStatus[BattleBonus.Resist_Slash];
                                }
                                if (currentStatus[BattleBonus.Resist_Pierce] != 0)
                                {
                                    text = text + "\n 刺突－補正率　　：" + ((status[BattleBonus.Resist_Pierce] != currentStatus[BattleBonus.Resist_Pierce]) ? (status[BattleBonus.Resist_Pierce] + " > ") : string.Empty) + currentStatus[BattleBonus.Resist_Pierce];
                                }
                                if (currentStatus[BattleBonus.Resist_Blow] != 0)
                                {
                                    text = text + "\n 打撃－補正率　　：" + ((status[BattleBonus.Resist_Blow] != currentStatus[BattleBonus.Resist_Blow]) ? (status[BattleBonus.Resist_Blow] + " > ") : string.Empty) + currentStatus[BattleBonus.Resist_Blow];
                                }
                                if (currentStatus[BattleBonus.Resist_Shot] != 0)
                                {
                                    text = text + "\n 射撃－補正率　　：" + ((status[BattleBonus.Resist_Shot] != currentStatus[BattleBonus.Resist_Shot]) ? (status[BattleBonus.Resist_Shot] + " > ") : string.Empty) + currentStatus[BattleBonus.Resist_Shot];
                                }
                                if (currentStatus[BattleBonus.Resist_Magic] != 0)
                                {
                                    text = text + "\n 魔法－補正率　　：" + ((status[BattleBonus.Resist_Magic] != currentStatus[BattleBonus.Resist_Magic]) ? (status[BattleBonus.Resist_Magic] + " > ") : string.Empty) + currentStatus[BattleBonus.Resist_Magic];
                                }
                                if (currentStatus[BattleBonus.Resist_Reaction] != 0)
                                {
                                    text = text + "\n 反撃－補正率　　：" + ((status[BattleBonus.Resist_Reaction] != currentStatus[BattleBonus.Resist_Reaction]) ? (status[BattleBonus.Resist_Reaction] + " > ") : string.Empty) + currentStatus[BattleBonus.Resist_Reaction];
                                }
                                if (currentStatus[BattleBonus.Resist_Jump] != 0)
                                {
                                    text = text + "\n 跳躍－補正率　　：" + ((status[BattleBonus.Resist_Jump] != currentStatus[BattleBonus.Resist_Jump]) ? (status[BattleBonus.Resist_Jump] + " > ") : string.Empty) + currentStatus[BattleBonus.Resist_Jump];
                                }
                                // The Avoid_ rows use the same Japanese label style and no unit,
                                // in the same seven-type order as the Resist_ rows.
                                if (currentStatus[BattleBonus.Avoid_Slash] != 0)
                                {
                                    text = text + "\n 斬撃回避率　　　：" + ((status[BattleBonus.Avoid_Slash] != currentStatus[BattleBonus.Avoid_Slash]) ? (status[BattleBonus.Avoid_Slash] + " > ") : string.Empty) + currentStatus[BattleBonus.Avoid_Slash];
                                }
                                if (currentStatus[BattleBonus.Avoid_Pierce] != 0)
                                {
                                    text = text + "\n 刺突回避率　　　：" + ((status[BattleBonus.Avoid_Pierce] != currentStatus[BattleBonus.Avoid_Pierce]) ? (status[BattleBonus.Avoid_Pierce] + " > ") : string.Empty) + currentStatus[BattleBonus.Avoid_Pierce];
                                }
                                if (currentStatus[BattleBonus.Avoid_Blow] != 0)
                                {
                                    text = text + "\n 打撃回避率　　　：" + ((status[BattleBonus.Avoid_Blow] != currentStatus[BattleBonus.Avoid_Blow]) ? (status[BattleBonus.Avoid_Blow] + " > ") : string.Empty) + currentStatus[BattleBonus.Avoid_Blow];
                                }
                                if (currentStatus[BattleBonus.Avoid_Shot] != 0)
                                {
                                    text = text + "\n 射撃回避率　　　：" + ((status[BattleBonus.Avoid_Shot] != currentStatus[BattleBonus.Avoid_Shot]) ? (status[BattleBonus.Avoid_Shot] + " > ") : string.Empty) + currentStatus[BattleBonus.Avoid_Shot];
                                }
                                if (currentStatus[BattleBonus.Avoid_Magic] != 0)
                                {
                                    text = text + "\n 魔法回避率　　　：" + ((status[BattleBonus.Avoid_Magic] != currentStatus[BattleBonus.Avoid_Magic]) ? (status[BattleBonus.Avoid_Magic] + " > ") : string.Empty) + currentStatus[BattleBonus.Avoid_Magic];
                                }
                                if (currentStatus[BattleBonus.Avoid_Reaction] != 0)
                                {
                                    text = text + "\n 反撃回避率　　　：" + ((status[BattleBonus.Avoid_Reaction] != currentStatus[BattleBonus.Avoid_Reaction]) ? (status[BattleBonus.Avoid_Reaction] + " > ") : string.Empty) + currentStatus[BattleBonus.Avoid_Reaction];
                                }
                                if (currentStatus[BattleBonus.Avoid_Jump] != 0)
                                {
                                    text = text + "\n 跳躍回避率　　　：" + ((status[BattleBonus.Avoid_Jump] != currentStatus[BattleBonus.Avoid_Jump]) ? (status[BattleBonus.Avoid_Jump] + " > ") : string.Empty) + currentStatus[BattleBonus.Avoid_Jump];
                                }
                                // The buff section header ends with a line break, so the first
                                // buff's [1] starts on its own line.
                                text = text + "\n \n [buff effect] \n";
                                // Each BuffAttachment on the unit gets a numbered block. The j + 1
                                // makes the numbering start at 1, so the third attachment shows
                                // [3].
                                for (int j = 0; j < unit.BuffAttachments.Count; j++)
                                {
                                    BuffAttachment attachment = unit.BuffAttachments[j];
                                    text = text + "[" + (j + 1) + "] \n";
                                    // A null user prints "? ? ?" instead of a name, so attachments
                                    // with no source unit still get a user line.
                                    text = text + " User :" + ((attachment.user == null) ? "? ? ?" : attachment.user.UnitName);
                                    // The skill name, when there is one, goes on the same line as
                                    // the user with no separator. The line break is added once
                                    // after both.
                                    if (attachment.skill != null)
                                    {
                                        text = text + "Skills:" + attachment.skill.Name;
                                    }
                                    text = text + "\n";
                                    // The suffix is built once per attachment and added after
                                    // every effect row of that attachment. It holds the
                                    // calculation type, then the timing, then a line break.
                                    string suffix = string.Empty;
                                    // Scale adds "%" and Fixed adds "Fixing". Any other CalcType
                                    // adds nothing, so the value is followed directly by the
                                    // timing text.
                                    switch (attachment.CalcType)
                                    {
                                        case SkillParamCalcTypes.Scale:
                                            suffix = suffix + "%";
                                            break;

                                        case SkillParamCalcTypes.Fixed:
                                            suffix = suffix + "Fixing";
                                            break;
                                    }
                                    // IsPassive is checked first, so a passive attachment never
                                    // shows a turn count, whatever its CheckTiming. Only
                                    // non-passive attachments reach the timing branches.
                                    if (attachment.IsPassive)
                                    {
                                        suffix = suffix + "Passive effect";
                                    }
                                    else if (attachment.CheckTiming == EffectCheckTimings.Eternal)
                                    {
                                        // Eternal attachments show a fixed text with no count.
                                        suffix = suffix + "Lasting effect in the current map";
                                    }
                                    else if (attachment.CheckTiming == EffectCheckTimings.ClockCountUp)
                                    {
                                        // ClockCountUp shows the stored turn value between two
                                        // literals with no spaces. For example, turn 3 gives
                                        // "Remaining3The number of clocks".
                                        suffix = suffix + "Remaining" + attachment.turn + "The number of clocks";
                                    }
                                    else if (attachment.CheckTiming == EffectCheckTimings.Moment)
                                    {
                                        // Moment appends a Japanese label after an ideographic
                                        // space, U+3000, and no turn value.
                                        suffix = suffix + "\u3000隣接効果";
                                    }
                                    else
                                    {
                                        // Any other CheckTiming falls through to the
                                        // remaining-turn form. For example, turn 2 gives
                                        // "Remaining2turn".
                                        suffix = suffix + "Remaining" + attachment.turn + "turn";
                                    }
                                    // The closing line break in the suffix is what ends each
                                    // effect row, because the rows themselves add none.
                                    suffix = suffix + "\n";
                                    // The counter restarts at 1 for each attachment. The
                                    // effectNo++ in each row hands out 1, 2, 3 in the order the
                                    // rows below pass.
                                    int effectNo = 1;
                                    // stackedStatus starts from this attachment's status and
                                    // receives Add(attachment.status) once for each extra stack
                                    // worked out below. Only the rows from the notheal lines
                                    // onward read it.
                                    BaseStatus stackedStatus = new BaseStatus(attachment.status);
                                    // Stays 0 unless the battle can be reached below. With
                                    // AllKillCount, a count of 0 makes the attachment skip its
                                    // effect rows.
                                    int deadEnemyCount = 0;
                                    // The dead-enemy count is read through SceneBattle.Instance
                                    // rather than the battle argument. If the instance or its
                                    // Battle is null, the count stays 0.
                                    SceneBattle instance = SceneBattle.Instance;
                                    if ((instance != null) && (instance.Battle != null))
                                    {
                                        deadEnemyCount = instance.Battle.GetDeadCountEnemy();
                                    }
                                    // With no Param there is no stacking, and stackedStatus keeps
                                    // only the single status it started from.
                                    if (attachment.Param != null)
                                    {
                                        // stackCount counts extra copies beyond the first, which
                                        // is why each min result below has 1 taken off.
                                        int stackCount = 0;
                                        // When no enemy has died, continue skips the rest of this
                                        // attachment. Its number, user and skill lines have
                                        // already been added, so the buff shows only its header
                                        // and no effect rows.
                                        if (attachment.Param.mAppType == EAppType.AllKillCount)
                                        {
                                            if (deadEnemyCount == 0)
                                            {
                                                continue;
                                            }
                                            // The count is capped at mAppMct. For example, 5 dead
                                            // enemies with mAppMct 3 gives Math.Min(5, 3) - 1 = 2
                                            // extra copies, 1 dead enemy gives 0, and mAppMct 0
                                            // gives -1.
                                            stackCount = Math.Min(deadEnemyCount, attachment.Param.mAppMct) - 1;
                                        }
                                        else if (attachment.Param.mAppType == EAppType.SelfKillCount)
                                        {
                                            // Same skip rule based on the unit's own KillCount. A
                                            // unit with no kills shows this attachment's header
                                            // and no effect rows.
                                            if (unit.KillCount == 0)
                                            {
                                                continue;
                                            }
                                            // For example, KillCount 4 with mAppMct 2 gives
                                            // Math.Min(4, 2) - 1 = 1 extra copy.
                                            stackCount = Math.Min(unit.KillCount, attachment.Param.mAppMct) - 1;
                                        }
                                        // Ally-based stacking applies only to SelfNearAlly with a
                                        // positive mAppMct. It is added on top of any kill-based
                                        // value from the branches above.
                                        if ((attachment.Param.mEffRange == EEffRange.SelfNearAlly) && (attachment.Param.mAppMct > 0))
                                        {
                                            // The ally count comes from the unit, with the
                                            // attachment's user passed in. Zero allies skips this
                                            // attachment's effect rows in the same way as zero
                                            // kills.
                                            int allyCount = unit.GetAllyUnitNum(attachment.user);
                                            if (allyCount == 0)
                                            {
                                                continue;
                                            }
                                            // The kill-based and ally-based values add up. For
                                            // example, 5 dead enemies, 4 allies and mAppMct 3 give
                                            // 2 + (3 - 1) = 4 extra copies, so stackedStatus
                                            // receives four Adds.
                                            stackCount += Math.Min(allyCount, attachment.Param.mAppMct) - 1;
                                        }
                                        // A zero or negative stackCount, such as the -1 from
                                        // mAppMct 0, adds nothing, and stackedStatus keeps the
                                        // single status.
                                        if (stackCount > 0)
                                        {
                                            for (int k = 0; k < stackCount; k++)
                                            {
                                                // Each pass adds the attachment's own status again,
                                                // not the growing stackedStatus, so the number of
                                                // Adds equals stackCount.
                                                stackedStatus.Add(attachment.status);
                                            }
                                        }
                                    }
                                    // The row for the skill's tokkou tag is printed only when the
                                    // attachment has a skill and that skill's tokkou string is not
                                    // null or empty.
                                    if ((attachment.skill != null) && !string.IsNullOrEmpty(attachment.skill.SkillParam.tokkou))
                                    {
                                        // The default rate comes from the master FixParam, reached
                                        // through GameManager.GetInstanceDirect.
                                        int tokkouDamageRate = GameManager.GetInstanceDirect().MasterParam.FixParam.TokkouDamageRate;
                                        // A nonzero tk_rate on the skill replaces the default. For
                                        // example, a default of 150 with tk_rate 0 prints 150, and
                                        // with tk_rate 200 it prints 200.
                                        if (attachment.skill.SkillParam.tk_rate != 0)
                                        {
                                            tokkouDamageRate = attachment.skill.SkillParam.tk_rate;
                                        }
                                        // Adds an ideographic space, a Japanese tag label, the
                                        // tokkou string in brackets, and the rate with ％. No line
                                        // break is added here, so the first effect row follows on
                                        // the same line.
                                        text = text + "\u3000特攻 タグ[" + attachment.skill.SkillParam.tokkou + "]：" + tokkouDamageRate + "％";
                                    }
                                    // Each nonzero field adds "Effect", the counter, a label, the
                                    // value and the suffix. For example, hp 50 and atk 10 with
                                    // Scale and 2 turns remaining give Effect1:
                                    // HP50%Remaining2turn and then Effect2:
                                    // MonoOsamu10%Remaining2turn. These rows read
                                    // attachment.status, so stacking does not change them.
                                    if (attachment.status.param.hp != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": HP" + attachment.status.param.hp + suffix;
                                    }
                                    if (attachment.status.param.mp != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": MP" + attachment.status.param.mp + suffix;
                                    }
                                    // The stat rows use the same labels as the basic block above,
                                    // so atk again appears as MonoOsamu and def as Monobo.
                                    if (attachment.status.param.atk != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": MonoOsamu" + attachment.status.param.atk + suffix;
                                    }
                                    if (attachment.status.param.def != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Monobo" + attachment.status.param.def + suffix;
                                    }
                                    if (attachment.status.param.mag != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": MaOsamu" + attachment.status.param.mag + suffix;
                                    }
                                    if (attachment.status.param.mnd != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Mabo" + attachment.status.param.mnd + suffix;
                                    }
                                    if (attachment.status.param.dex != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Dexterity" + attachment.status.param.dex + suffix;
                                    }
                                    if (attachment.status.param.spd != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Speed" + attachment.status.param.spd + suffix;
                                    }
                                    if (attachment.status.param.cri != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Critical" + attachment.status.param.cri + suffix;
                                    }
                                    if (attachment.status.param.luk != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Good luck" + attachment.status.param.luk + suffix;
                                    }
                                    // mov is labelled "Moving force" here, unlike the basic block,
                                    // where the same field appears under "Jump to:".
                                    if (attachment.status.param.mov != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Moving force" + attachment.status.param.mov + suffix;
                                    }
                                    if (attachment.status.param.jmp != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Move height difference" + attachment.status.param.jmp + suffix;
                                    }
                                    // Range is read through the BattleBonus indexer, as in the
                                    // basic block, and gets its own effect number only when
                                    // nonzero.
                                    if (attachment.status[BattleBonus.EffectRange] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Range" + attachment.status[BattleBonus.EffectRange] + suffix;
                                    }
                                    // The element_assist rows come next in the order fire, water,
                                    // wind, thunder, shine and dark. Each value is followed by the
                                    // suffix, so a Scale attachment shows something like Effect3:
                                    // Fire attribute20%Remaining2turn.
                                    if (attachment.status.element_assist.fire != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Fire attribute" + attachment.status.element_assist.fire + suffix;
                                    }
                                    if (attachment.status.element_assist.water != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Water attribute" + attachment.status.element_assist.water + suffix;
                                    }
                                    if (attachment.status.element_assist.wind != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Wind attribute" + attachment.status.element_assist.wind + suffix;
                                    }
                                    if (attachment.status.element_assist.thunder != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Lightning" + attachment.status.element_assist.thunder + suffix;
                                    }
                                    if (attachment.status.element_assist.shine != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Light attribute" + attachment.status.element_assist.shine + suffix;
                                    }
                                    if (attachment.status.element_assist.dark != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": DARK" + attachment.status.element_assist.dark + suffix;
                                    }
                                    // The enchant_assist rows follow, one per field from poison to
                                    // rage, each numbered by the same effectNo counter.
                                    if (attachment.status.enchant_assist.poison != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Poison attribute" + attachment.status.enchant_assist.poison + suffix;
                                    }
                                    if (attachment.status.enchant_assist.paralyse != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Paralysis attribute" + attachment.status.enchant_assist.paralyse + suffix;
                                    }
                                    if (attachment.status.enchant_assist.stun != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Stan attribute" + attachment.status.enchant_assist.stun + suffix;
                                    }
                                    if (attachment.status.enchant_assist.sleep != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Sleep attribute" + attachment.status.enchant_assist.sleep + suffix;
                                    }
                                    if (attachment.status.enchant_assist.charm != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Fascinated attribute" + attachment.status.enchant_assist.charm + suffix;
                                    }
                                    if (attachment.status.enchant_assist.stone != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Petrochemical attribute" + attachment.status.enchant_assist.stone + suffix;
                                    }
                                    if (attachment.status.enchant_assist.blind != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Dark attribute" + attachment.status.enchant_assist.blind + suffix;
                                    }
                                    if (attachment.status.enchant_assist.notskl != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Silence attribute" + attachment.status.enchant_assist.notskl + suffix;
                                    }
                                    if (attachment.status.enchant_assist.notmov != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Move prohibited attribute" + attachment.status.enchant_assist.notmov + suffix;
                                    }
                                    if (attachment.status.enchant_assist.notatk != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Attack ban attribute" + attachment.status.enchant_assist.notatk + suffix;
                                    }
                                    if (attachment.status.enchant_assist.zombie != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Zombie attribute" + attachment.status.enchant_assist.zombie + suffix;
                                    }
                                    if (attachment.status.enchant_assist.death != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Death of sentenced attribute" + attachment.status.enchant_assist.death + suffix;
                                    }
                                    if (attachment.status.enchant_assist.berserk != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Kyoka attribute" + attachment.status.enchant_assist.berserk + suffix;
                                    }
                                    if (attachment.status.enchant_assist.resist_buff != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Buff invalid attribute" + attachment.status.enchant_assist.resist_buff + suffix;
                                    }
                                    if (attachment.status.enchant_assist.resist_debuff != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Debuff invalid attribute" + attachment.status.enchant_assist.resist_debuff + suffix;
                                    }
                                    if (attachment.status.enchant_assist.stop != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Stop Attributes" + attachment.status.enchant_assist.stop + suffix;
                                    }
                                    if (attachment.status.enchant_assist.fast != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Clock up attribute" + attachment.status.enchant_assist.fast + suffix;
                                    }
                                    if (attachment.status.enchant_assist.slow != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Clock down attribute" + attachment.status.enchant_assist.slow + suffix;
                                    }
                                    if (attachment.status.enchant_assist.auto_heal != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Automatic recovery attribute" + attachment.status.enchant_assist.auto_heal + suffix;
                                    }
                                    if (attachment.status.enchant_assist.donsoku != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Don'ashi attribute" + attachment.status.enchant_assist.donsoku + suffix;
                                    }
                                    if (attachment.status.enchant_assist.rage != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Rage attribute" + attachment.status.enchant_assist.rage + suffix;
                                    }
                                    // The notheal row reads stackedStatus, not attachment.status,
                                    // so its value reflects any extra copies added above. It uses
                                    // a Japanese label and starts with an ideographic space
                                    // instead of "Effect".
                                    if (stackedStatus.enchant_assist.notheal != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 回復無効属性" + stackedStatus.enchant_assist.notheal + suffix;
                                    }
                                    // The element_resist rows read attachment.status and use
                                    // resistance labels, continuing the same effect numbering.
                                    if (attachment.status.element_resist.fire != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Fire-resistant" + attachment.status.element_resist.fire + suffix;
                                    }
                                    if (attachment.status.element_resist.water != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Water-resistant" + attachment.status.element_resist.water + suffix;
                                    }
                                    if (attachment.status.element_resist.wind != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Wind-resistant" + attachment.status.element_resist.wind + suffix;
                                    }
                                    if (attachment.status.element_resist.thunder != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Lightning-resistant" + attachment.status.element_resist.thunder + suffix;
                                    }
                                    if (attachment.status.element_resist.shine != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Light-resistant" + attachment.status.element_resist.shine + suffix;
                                    }
                                    if (attachment.status.element_resist.dark != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Darkness tolerance" + attachment.status.element_resist.dark + suffix;
                                    }
                                    // The enchant_resist rows follow, still taken from the
                                    // unstacked attachment status.
                                    if (attachment.status.enchant_resist.poison != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Poison-resistant" + attachment.status.enchant_resist.poison + suffix;
                                    }
                                    if (attachment.status.enchant_resist.paralyse != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Paralysis resistance" + attachment.status.enchant_resist.paralyse + suffix;
                                    }
                                    if (attachment.status.enchant_resist.stun != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Stan tolerance" + attachment.status.enchant_resist.stun + suffix;
                                    }
                                    if (attachment.status.enchant_resist.sleep != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Sleep-resistant" + attachment.status.enchant_resist.sleep + suffix;
                                    }
                                    if (attachment.status.enchant_resist.charm != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Fascinated tolerance" + attachment.status.enchant_resist.charm + suffix;
                                    }
                                    if (attachment.status.enchant_resist.stone != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Petrochemical tolerance" + attachment.status.enchant_resist.stone + suffix;
                                    }
                                    if (attachment.status.enchant_resist.blind != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Darkness tolerance" + attachment.status.enchant_resist.blind + suffix;
                                    }
                                    if (attachment.status.enchant_resist.notskl != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Silence tolerance" + attachment.status.enchant_resist.notskl + suffix;
                                    }
                                    if (attachment.status.enchant_resist.notmov != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Move ban tolerance" + attachment.status.enchant_resist.notmov + suffix;
                                    }
                                    if (attachment.status.enchant_resist.notatk != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Attack ban tolerance" + attachment.status.enchant_resist.notatk + suffix;
                                    }
                                    if (attachment.status.enchant_resist.zombie != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Zombie-resistant" + attachment.status.enchant_resist.zombie + suffix;
                                    }
                                    if (attachment.status.enchant_resist.death != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Sentenced tolerance of death" + attachment.status.enchant_resist.death + suffix;
                                    }
                                    if (attachment.status.enchant_resist.berserk != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Kyoka tolerance" + attachment.status.enchant_resist.berserk + suffix;
                                    }
                                    // The knockback resistance field appears only in this buff
                                    // list. The unit's tolerance section above has no knockback
                                    // row.
                                    if (attachment.status.enchant_resist.knockback != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Knock back resistance" + attachment.status.enchant_resist.knockback + suffix;
                                    }
                                    if (attachment.status.enchant_resist.resist_buff != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Buff invalid tolerance" + attachment.status.enchant_resist.resist_buff + suffix;
                                    }
                                    if (attachment.status.enchant_resist.resist_debuff != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Debuff invalid tolerance" + attachment.status.enchant_resist.resist_debuff + suffix;
                                    }
                                    if (attachment.status.enchant_resist.stop != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Stop-resistant" + attachment.status.enchant_resist.stop + suffix;
                                    }
                                    if (attachment.status.enchant_resist.fast != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Clock up immunity" + attachment.status.enchant_resist.fast + suffix;
                                    }
                                    if (attachment.status.enchant_resist.slow != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Clock down resistance" + attachment.status.enchant_resist.slow + suffix;
                                    }
                                    if (attachment.status.enchant_resist.auto_heal != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Automatic recovery tolerance" + attachment.status.enchant_resist.auto_heal + suffix;
                                    }
                                    if (attachment.status.enchant_resist.donsoku != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Don'ashi tolerance" + attachment.status.enchant_resist.donsoku + suffix;
                                    }
                                    if (attachment.status.enchant_resist.rage != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Rage tolerance" + attachment.status.enchant_resist.rage + suffix;
                                    }
                                    // Like the notheal assist row, the notheal resistance row
                                    // reads stackedStatus and uses the Japanese label style.
                                    if (stackedStatus.enchant_resist.notheal != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 回復無効耐性" + stackedStatus.enchant_resist.notheal + suffix;
                                    }
                                    // These BattleBonus rows read attachment.status, so they show
                                    // one copy's value even when the attachment is stacked.
                                    if (attachment.status[BattleBonus.HitRate] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Accuracy" + attachment.status[BattleBonus.HitRate] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.AvoidRate] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Evasion" + attachment.status[BattleBonus.AvoidRate] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.CriticalRate] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": critical ratio" + attachment.status[BattleBonus.CriticalRate] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.SlashAttack] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Slashing attack bonus" + attachment.status[BattleBonus.SlashAttack] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.PierceAttack] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Piercing attack bonus" + attachment.status[BattleBonus.PierceAttack] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.BlowAttack] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Blow attack bonus" + attachment.status[BattleBonus.BlowAttack] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.ShotAttack] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Shooting attack bonus" + attachment.status[BattleBonus.ShotAttack] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.MagicAttack] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Magic attack bonus" + attachment.status[BattleBonus.MagicAttack] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.ReactionAttack] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Counterattack attack bonus" + attachment.status[BattleBonus.ReactionAttack] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.JumpAttack] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Jump attack bonus" + attachment.status[BattleBonus.JumpAttack] + suffix;
                                    }
                                    // A nonzero GutsRate is listed twice for each attachment: once
                                    // here from the unstacked status, and once further down from
                                    // stackedStatus.
                                    if (attachment.status[BattleBonus.GutsRate] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Guts" + attachment.status[BattleBonus.GutsRate] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.GainJewel] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Acquisition Gem" + attachment.status[BattleBonus.GainJewel] + suffix;
                                    }
                                    if (attachment.status[BattleBonus.UsedJewelRate] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Consumption Gem" + attachment.status[BattleBonus.UsedJewelRate] + suffix;
                                    }
                                    // ActionCount is the last unstacked row. Every row after it
                                    // reads stackedStatus.
                                    if (attachment.status[BattleBonus.ActionCount] != 0)
                                    {
                                        text = text + "Effect" + effectNo++ + ": Action number" + attachment.status[BattleBonus.ActionCount] + suffix;
                                    }
                                    // From here on every row reads stackedStatus, so the value
                                    // shown is the status after the Adds above. With stackCount 0
                                    // it matches attachment.status.
                                    if (stackedStatus[BattleBonus.GutsRate] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 生存確率" + stackedStatus[BattleBonus.GutsRate] + suffix;
                                    }
                                    // The AutoJewel value here comes from the stacked status. The
                                    // combat bonus section above printed unit.AutoJewel instead.
                                    if (stackedStatus[BattleBonus.AutoJewel] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : ジュエル自動回復" + stackedStatus[BattleBonus.AutoJewel] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.ChargeTimeRate] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : チャージ時間補正" + stackedStatus[BattleBonus.ChargeTimeRate] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.CastTimeRate] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : キャスト時間補正" + stackedStatus[BattleBonus.CastTimeRate] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.BuffTurn] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : バフ効果ターン" + stackedStatus[BattleBonus.BuffTurn] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.DebuffTurn] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : デバフ効果ターン" + stackedStatus[BattleBonus.DebuffTurn] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.CombinationRange] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 連携範囲" + stackedStatus[BattleBonus.CombinationRange] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.HpCostRate] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : HP消費量補正" + stackedStatus[BattleBonus.HpCostRate] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.SkillUseCount] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : スキル使用回数" + stackedStatus[BattleBonus.SkillUseCount] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.PoisonDamage] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 毒割合ダメージ" + stackedStatus[BattleBonus.PoisonDamage] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.PoisonTurn] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 毒追加効果ターン" + stackedStatus[BattleBonus.PoisonTurn] + suffix;
                                    }
                                    // The stacked Resist_ rows use Japanese labels without the
                                    // padding used in the unit's combat bonus section. The order
                                    // is Slash, Pierce, Blow, Shot, Magic, Reaction and Jump.
                                    if (stackedStatus[BattleBonus.Resist_Slash] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 斬撃－補正率" + stackedStatus[BattleBonus.Resist_Slash] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Resist_Pierce] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 刺突－補正率" + stackedStatus[BattleBonus.Resist_Pierce] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Resist_Blow] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 打撃－補正率" + stackedStatus[BattleBonus.Resist_Blow] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Resist_Shot] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 射撃－補正率" + stackedStatus[BattleBonus.Resist_Shot] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Resist_Magic] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 魔法－補正率" + stackedStatus[BattleBonus.Resist_Magic] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Resist_Reaction] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 反撃－補正率" + stackedStatus[BattleBonus.Resist_Reaction] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Resist_Jump] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 跳躍－補正率" + stackedStatus[BattleBonus.Resist_Jump] + suffix;
                                    }
                                    // The stacked Avoid_ rows use the same seven-type order. This
                                    // is the last effect row of each buff block.
                                    if (stackedStatus[BattleBonus.Avoid_Slash] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 斬撃回避率" + stackedStatus[BattleBonus.Avoid_Slash] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Avoid_Pierce] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 刺突回避率" + stackedStatus[BattleBonus.Avoid_Pierce] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Avoid_Blow] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 打撃回避率" + stackedStatus[BattleBonus.Avoid_Blow] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Avoid_Shot] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 射撃回避率" + stackedStatus[BattleBonus.Avoid_Shot] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Avoid_Magic] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 魔法回避率" + stackedStatus[BattleBonus.Avoid_Magic] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Avoid_Reaction] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 反撃回避率" + stackedStatus[BattleBonus.Avoid_Reaction] + suffix;
                                    }
                                    if (stackedStatus[BattleBonus.Avoid_Jump] != 0)
                                    {
                                        text = text + "　効果" + effectNo++ + " : 跳躍回避率" + stackedStatus[BattleBonus.Avoid_Jump] + suffix;
                                    }
                                }
                                // The state effect section lists the unit's condition attachments
                                // after all buff blocks.
                                text = text + "\n \n [state effect] \n";
                                // Each CondAttachment gets a numbered block starting at [1]. This
                                // j is separate from the buff loop's j because each loop declares
                                // its own.
                                for (int j = 0; j < unit.CondAttachments.Count; j++)
                                {
                                    CondAttachment condAttachment = unit.CondAttachments[j];
                                    text = text + "[" + (j + 1) + "] \n";
                                    // The source line prints "? ? ?" for a null user and ends with
                                    // its own line break.
                                    text = text + "Source of infection:" + ((condAttachment.user == null) ? "? ? ?" : condAttachment.user.UnitName) + "\n";
                                    // Unlike the buff blocks, the skill name gets its own line
                                    // here.
                                    if (condAttachment.skill != null)
                                    {
                                        text = text + "Skills:" + condAttachment.skill.Name + "\n";
                                    }
                                    // The type label is added before the condition name. The five
                                    // listed CondType values each add a prefix, and any other
                                    // value adds none.
                                    switch (condAttachment.CondType)
                                    {
                                        case ConditionEffectTypes.FailCondition:
                                            text = text + "Abnormal conditions:";
                                            break;

                                        case ConditionEffectTypes.ForcedFailCondition:
                                            text = text + "State abnormal (force):";
                                            break;

                                        case ConditionEffectTypes.RandomFailCondition:
                                            text = text + "State error (random):";
                                            break;

                                        case ConditionEffectTypes.DisableCondition:
                                            text = text + "State invalid:";
                                            break;

                                        case ConditionEffectTypes.CureCondition:
                                            text = text + "State recovery:";
                                            break;
                                    }
                                    // Each listed EUnitCondition adds a name straight after the
                                    // type label. A condition not listed here adds nothing, so
                                    // only the type prefix shows.
                                    switch (condAttachment.Condition)
                                    {
                                        case EUnitCondition.Poison:
                                            text = text + "poison";
                                            break;

                                        case EUnitCondition.Paralysed:
                                            text = text + "Paralysis";
                                            break;

                                        case EUnitCondition.Stun:
                                            text = text + "Stan";
                                            break;

                                        case EUnitCondition.Sleep:
                                            text = text + "sleep";
                                            break;

                                        case EUnitCondition.Charm:
                                            text = text + "Fascination";
                                            break;

                                        case EUnitCondition.Stone:
                                            text = text + "Mineralization";
                                            break;

                                        case EUnitCondition.Blindness:
                                            text = text + "darkness";
                                            break;

                                        case EUnitCondition.DisableSkill:
                                            text = text + "silence";
                                            break;

                                        case EUnitCondition.DisableMove:
                                            text = text + "Movement Prohibition";
                                            break;

                                        case EUnitCondition.DisableAttack:
                                            text = text + "Attack ban";
                                            break;

                                        case EUnitCondition.Zombie:
                                            text = text + "zombie";
                                            break;

                                        case EUnitCondition.DeathSentence:
                                            text = text + "Sentence of death";
                                            break;

                                        case EUnitCondition.Berserk:
                                            text = text + "Kyoka";
                                            break;

                                        case EUnitCondition.DisableKnockback:
                                            text = text + "Knock back disabled";
                                            break;

                                        case EUnitCondition.DisableBuff:
                                            text = text + "Buff invalid";
                                            break;

                                        case EUnitCondition.DisableDebuff:
                                            text = text + "Debuff invalid";
                                            break;

                                        case EUnitCondition.Stop:
                                            text = text + "stop";
                                            break;

                                        case EUnitCondition.Fast:
                                            text = text + "Clock up";
                                            break;

                                        case EUnitCondition.Slow:
                                            text = text + "Clock down";
                                            break;

                                        case EUnitCondition.AutoHeal:
                                            text = text + "Auto Recovery";
                                            break;

                                        case EUnitCondition.Donsoku:
                                            text = text + "Don'ashi";
                                            break;

                                        case EUnitCondition.Rage:
                                            text = text + "Rage";
                                            break;

                                        case EUnitCondition.GoodSleep:
                                            text = text + "Pleasant sleep";
                                            break;

                                        // AutoJewel and DisableHeal are named with Japanese
                                        // labels. The other conditions use English text.
                                        case EUnitCondition.AutoJewel:
                                            text = text + "ジュエル自動回復";
                                            break;

                                        case EUnitCondition.DisableHeal:
                                            text = text + "回復無効";
                                            break;
                                    }
                                    // A Dying use condition adds a marker after the condition name
                                    // on the same line.
                                    if (condAttachment.UseCondition == ESkillCondition.Dying)
                                    {
                                        text = text + "(Dying when triggered)";
                                    }
                                    // Same timing order as the buff blocks, with passive checked
                                    // first. There is no Moment branch here, so a Moment condition
                                    // uses the remaining-turn form.
                                    if (condAttachment.IsPassive)
                                    {
                                        text = text + "Passive effect";
                                    }
                                    else if (condAttachment.CheckTiming == EffectCheckTimings.Eternal)
                                    {
                                        text = text + "Lasting effect in the current map";
                                    }
                                    else if (condAttachment.CheckTiming == EffectCheckTimings.ClockCountUp)
                                    {
                                        text = text + "Remaining" + condAttachment.turn + "The number of clocks";
                                    }
                                    else
                                    {
                                        text = text + "Remaining" + condAttachment.turn + "turn";
                                    }
                                    text = text + "\n";
                                }
                                // TextArea returns the edited string, but the result is discarded
                                // here. Any typing is lost, and the report is rebuilt from the
                                // unit on every call.
                                GUILayout.TextArea(text, new GUILayoutOption[0]);
                                break;
                            }
                            // Tab 1 shows two side-by-side columns of ability names, taken from
                            // the unit and from its Job.
                            case 1:
                                // Without a Job there is no learn list to read, so only the "Job
                                // unset" label is drawn.
                                if (unit.Job != null)
                                {
                                    GUILayout.BeginHorizontal(new GUILayoutOption[0]);
                                    GUILayout.BeginVertical(new GUILayoutOption[0]);
                                    GUILayout.Label("Equipped Abilities", new GUILayoutOption[0]);
                                    // The first column lists the unit's BattleAbilitys. An empty
                                    // list shows a single label instead.
                                    if (unit.BattleAbilitys.Count > 0)
                                    {
                                        for (int i = 0; i < unit.BattleAbilitys.Count; i++)
                                        {
                                            // Each ability is drawn as a button labelled with its
                                            // AbilityName. The click block is empty, so pressing
                                            // it leaves the unit as it was.
                                            if (GUILayout.Button(unit.BattleAbilitys[i].AbilityName, new GUILayoutOption[0]))
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        GUILayout.Label("No equipment Abilities", new GUILayoutOption[0]);
                                    }
                                    GUILayout.EndVertical();
                                    GUILayout.BeginVertical(new GUILayoutOption[0]);
                                    // The second column lists the Job's LearnAbilitys in the same
                                    // button form.
                                    GUILayout.Label("Learn abilities", new GUILayoutOption[0]);
                                    if (unit.Job.LearnAbilitys.Count > 0)
                                    {
                                        for (int i = 0; i < unit.Job.LearnAbilitys.Count; i++)
                                        {
                                            if (GUILayout.Button(unit.Job.LearnAbilitys[i].AbilityName, new GUILayoutOption[0]))
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An empty learn list shows the same label text as an
                                        // empty equipped list.
                                        GUILayout.Label("No equipment Abilities", new GUILayoutOption[0]);
                                    }
                                    GUILayout.EndVertical();
                                    GUILayout.EndHorizontal();
                                }
                                else
                                {
                                    GUILayout.Label("Job unset", new GUILayoutOption[0]);
                                }
                                break;

                            // Tab 2 draws one checkbox per condition flag. Changing a box applies
                            // or cures that condition on the selected unit through a new
                            // CondAttachment.
                            case 2:
                            {
                                // The number of checkboxes equals the number of names declared in
                                // EUnitCondition.
                                int conditionCount = Enum.GetNames(typeof(EUnitCondition)).Length;
                                // FixParam supplies the default turn count for each condition when
                                // an attachment is built below.
                                FixParam fixParam = MonoSingleton<GameManager>.Instance.MasterParam.FixParam;
                                GUILayout.BeginVertical(new GUILayoutOption[0]);
                                for (int i = 0; i < conditionCount; i++)
                                {
                                    // EUnitCondition is treated as a flag enum whose i-th flag is
                                    // 1 << i. For example, i 0 gives 1, i 3 gives 8, and with n
                                    // names the flags run from 1 to 2 to the power n - 1.
                                    EUnitCondition unitCondition = (EUnitCondition)(1 << i);
                                    // The state is read from the unit on every call. The checkbox
                                    // therefore shows what IsUnitCondition reports, not a value
                                    // stored by the menu.
                                    bool wasSet = unit.IsUnitCondition(unitCondition);
                                    // The toggle is labelled with the flag's enum name and returns
                                    // the state after this call's click.
                                    bool isSet = GUILayout.Toggle(wasSet, unitCondition.ToString(), new GUILayoutOption[0]);
                                    // An attachment is built only when the click changed the
                                    // state. If the unit still does not report the new state
                                    // afterwards, the box shows the old state again on the next
                                    // call.
                                    if (isSet != wasSet)
                                    {
                                        // The attachment has no user or skill, takes its turn
                                        // count from DefaultCondTurns for this flag, and is
                                        // checked at ActionStart. It is a FailCondition when the
                                        // box was switched on and a CureCondition when it was
                                        // switched off.
                                        CondAttachment effect = new CondAttachment {
                                            user = null,
                                            turn = fixParam.DefaultCondTurns[unitCondition],
                                            skill = null,
                                            CheckTarget = unit,
                                            CheckTiming = EffectCheckTimings.ActionStart,
                                            CondType = isSet ? ConditionEffectTypes.FailCondition : ConditionEffectTypes.CureCondition,
                                            Condition = unitCondition,
                                            UseCondition = ESkillCondition.None
                                        };
                                        // Switching Rage on also needs a user, so a random enemy
                                        // is chosen. For example, GetRandom returning 17 with 3
                                        // enemies selects index 17 % 3 = 2. This path expects
                                        // battle.Enemys to hold at least one unit.
                                        if ((unitCondition == EUnitCondition.Rage) && !wasSet)
                                        {
                                            effect.user = battle.Enemys[battle.GetRandom() % battle.Enemys.Count];
                                        }
                                        // The new attachment is handed to the unit. Whether the
                                        // condition then shows as set is read back through
                                        // IsUnitCondition on the next call.
                                        unit.SetCondAttachment(effect);
                                    }
                                }
                                // Closes the vertical group opened for the checkbox list.
                                GUILayout.EndVertical();
                                break;
                            }
                        }
                    }
                    // Closes the panel's vertical group. It must come before EndScrollView because
                    // the group was opened inside the scroll view.
                    GUILayout.EndVertical();
                    // Closes the scroll view opened with the stored mScrollPos.
                    GUILayout.EndScrollView();
                    // Closes the fixed area last, matching the first Begin call, so every Begin in
                    // this method has its End in reverse order.
                    GUILayout.EndArea();
                }
            }
        }
    }
}
