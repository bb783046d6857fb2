/*
 * Creates every battle view once, in Awake, and keeps each one by name; the scene then switches
 * them through the public On... methods, which only show or hide views. OnQuestEnd hides the
 * BattleViews and Banners tables, and each result view hides every banner before it shows itself.
 * Show throws for any name not added in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// The battle's views, built as plain objects with buttons. A click closes the button's view
	/// and raises OnButton with the button's name, which the scene turns into its transitions.
	/// Skill and EndTurn in the command menu also open the skill window and the direction view.
	/// An arena quest has a Skip button.
	/// </summary>
	public class BattleUI : MonoBehaviour
	{
		/// <summary>
		/// The views OnQuestEnd hides; TargetSelect and SupportSelect are not among them.
		/// </summary>
		private static readonly string[] BattleViews = { "CommandMenu", "SkillWindow", "InputDirection", "GridEventSelect" };
		private static readonly string[] Banners = { "ArenaWin", "VersusWin", "QuestWin", "ArenaLose", "VersusLose", "QuestLose", "VersusDraw", "FirstContact" };
		/// <summary>
		/// Result views with only an End button; the plain Result view, made separately, also has
		/// Restart.
		/// </summary>
		private static readonly string[] Results = { "Result_Arena", "Result_Versus", "Result_MP", "Result_Tower" };

		/// <summary>
		/// Gets only the clicked button's name; several views share "Back", so a handler cannot
		/// tell from it which view closed.
		/// </summary>
		public System.Action<string> OnButton;
		/// <summary>
		/// Read once in Awake and given to the quest status view, which other code finds through
		/// GameObjectID.FindGameObject.
		/// </summary>
		public string QuestStatusID = "QuestStatus";
		public VirtualStick2 VirtualStick;
		public UnitAbilitySkillList SkillWindow;

		private Dictionary<string, GameObject> mViews = new Dictionary<string, GameObject>();

		private void Awake()
		{
			this.AddView("CommandMenu", "Attack", "Skill", "GridEvent", "EndTurn");
			this.SkillWindow = this.AddView("SkillWindow", "Back").AddComponent<UnitAbilitySkillList>();
			this.AddView("InputDirection", "Back");
			this.AddView("GridEventSelect", "OK", "Back");
			this.AddView("TargetSelect", "Back");
			GameObject supports = this.AddView("SupportSelect", "Decide", "Cancel");
			// A button per support (named after its player) chooses it.
			foreach (SupportData support in GR.MonoSingleton<GameManager>.Instance.Player.Supports)
			{
				// Each delegate keeps its own copy of the support it was made for.
				SupportData chosen = support;
				// A click only records the support; the view's Decide or Cancel button closes it
				// and reports to OnButton.
				UIUtility.CreateButton(supports.transform, chosen.PlayerName, delegate { GlobalVars.SelectedSupport.Set(chosen); });
			}
			this.AddView("Result", "End", "Restart");
			for (int i = 0; i < Results.Length; i++)
				this.AddView(Results[i], "End");
			for (int i = 0; i < Banners.Length; i++)
				this.AddView(Banners[i]);
			GameObject status = this.AddView("QuestStatus");
			// Switched on at once, without waiting for a Show call.
			status.SetActive(true);
			status.AddComponent<GameObjectID>().ID = this.QuestStatusID;
			status.AddComponent<GameParameter>();
			this.AddView("UnitQueue").SetActive(true);
			this.mViews["UnitQueue"].AddComponent<UnitQueue>();
			GameObject stick = new GameObject("VirtualStick");
			stick.transform.SetParent(this.transform);
			this.VirtualStick = stick.AddComponent<VirtualStick2>();
			// Stays hidden until OnCommandSelectStart shows it along with the command menu.
			this.VirtualStick.Visible = false;
			// This button belongs to no view, so a click closes nothing and never reaches
			// OnButton.
			UIUtility.CreateButton(this.transform, "Debug", delegate { new GameObject("BattleDebugMenu").AddComponent<BattleDebugMenu>(); });
			// SceneBattle.Instance must exist by Awake; Skip calls OnButton directly rather than
			// through OnClick, so OnButton must be set before it can be clicked.
			if (SceneBattle.Instance.IsPlayingArenaQuest)
				UIUtility.CreateButton(this.transform, "Skip", delegate { this.OnButton("Skip"); });
		}

		private GameObject AddView(string name, params string[] buttons)
		{
			GameObject view = UIUtility.CreateView(this.transform, name);
			for (int i = 0; i < buttons.Length; i++)
			{
				// Copied so that each delegate keeps this button's name, not the shared loop
				// index.
				string button = buttons[i];
				UIUtility.CreateButton(view.transform, button, delegate { this.OnClick(view, button); });
			}
			this.mViews[name] = view;
			return view;
		}

		private void OnClick(GameObject view, string button)
		{
			// Hidden before OnButton runs, so a handler that shows the same view again keeps it
			// open.
			UIUtility.ShowView(view, false);
			if (view.name == "CommandMenu")
			{
				// Every command-menu button, Attack and GridEvent included, also hides the stick.
				this.VirtualStick.Visible = false;
				if (button == "Skill")
				{
					this.SkillWindow.Setup(SceneBattle.Instance.Battle.CurrentUnit);
					this.Show("SkillWindow", true);
				}
				else if (button == "EndTurn")
				{
					this.Show("InputDirection", true);
				}
			}
			// Runs after the follow-up view opens, so a handler finds SkillWindow or
			// InputDirection already shown.
			if (this.OnButton != null)
				this.OnButton(button);
		}

		private void Show(string view, bool show)
		{
			UIUtility.ShowView(this.mViews[view], show);
		}

		private void ShowOnly(string view, string[] others)
		{
			for (int i = 0; i < others.Length; i++)
				this.Show(others[i], false);
			this.Show(view, true);
		}

		/// <summary>The player's unit may act: command menu and stick.</summary>
		public void OnCommandSelectStart()
		{
			this.Show("CommandMenu", true);
			this.VirtualStick.Visible = true;
		}

		public void OnCommandSelectEnd()
		{
			this.Show("CommandMenu", false);
			this.VirtualStick.Visible = false;
		}

		public void OnQuestEnd()
		{
			for (int i = 0; i < BattleViews.Length; i++)
				this.Show(BattleViews[i], false);
			// A continue goes on without the lose banner.
			for (int i = 0; i < Banners.Length; i++)
				this.Show(Banners[i], false);
			this.VirtualStick.Visible = false;
		}

		public void OnMapEnd()
		{
			this.OnQuestEnd();
		}

		public void OnArenaWin() { this.Show("ArenaWin", true); }
		public void OnVersusWin() { this.Show("VersusWin", true); }
		public void OnQuestWin() { this.Show("QuestWin", true); }
		public void OnArenaLose() { this.Show("ArenaLose", true); }
		public void OnVersusLose() { this.Show("VersusLose", true); }
		public void OnQuestLose() { this.Show("QuestLose", true); }
		public void OnVersusDraw() { this.Show("VersusDraw", true); }
		public void OnFirstContact() { this.Show("FirstContact", true); }

		public void OnResult_Arena() { this.ShowOnly("Result_Arena", Banners); }
		public void OnResult_Versus() { this.ShowOnly("Result_Versus", Banners); }
		public void OnResult_MP() { this.ShowOnly("Result_MP", Banners); }
		public void OnResult_Tower() { this.ShowOnly("Result_Tower", Banners); }
		public void OnResult() { this.ShowOnly("Result", Banners); }

		public void OnSupportSelectStart() { this.Show("SupportSelect", true); }
		public void OnInputDirectionEnd() { this.Show("InputDirection", false); }
		public void OnSkillSelectEnd() { this.Show("SkillWindow", false); }
		public void OnGridEventSelectStart() { this.Show("GridEventSelect", true); }
		public void OnGridEventSelectEnd() { this.Show("GridEventSelect", false); }
		public void OnTargetSelectStart() { this.Show("TargetSelect", true); }
		public void OnTargetSelectEnd() { this.Show("TargetSelect", false); }
	}
}
