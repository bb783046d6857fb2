namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		public bool DEBUG_DISPLAY_UNIT_PARAM;
		public bool DEBUG_UNIT_PARAM_ENABLE;
		public bool DEBUG_DISPLAY_ORDER_MENU;
		public bool DEBUG_ORDER_MENU_ENABLE;
		public bool DEBUG_UNIT_PARAM_DISPLAY_ENABLE;
		public bool DEBUG_ORDER_MENU_DISPLAY_ENABLE;

		private UnitParamMenu mUnitParamMenu = new UnitParamMenu();

		public bool DEBUG_IS_MULTI
		{
			get { return this.mBattle.IsMultiPlay; }
		}

		/// <summary>True while the player may command the current unit.</summary>
		public bool DEBUG_IS_TERMINABLE
		{
			get { return this.IsInState<State_MapCommand>(); }
		}

		public void DEBUG_WIN()
		{
			this.DEBUG_EndQuest(BattleCore.QuestResult.Win);
		}

		public void DEBUG_LOSE()
		{
			this.DEBUG_EndQuest(BattleCore.QuestResult.Lose);
		}

		// Ends the battle with this result through the quest result as a real end would.
		private void DEBUG_EndQuest(BattleCore.QuestResult result)
		{
			this.mBattle.SetQuestResult(result);
			this.GotoState_WaitSignal<State_PreQuestResult>();
		}

		private void OnGUI()
		{
			if (this.DEBUG_DISPLAY_UNIT_PARAM && this.DEBUG_UNIT_PARAM_ENABLE)
			{
				this.mUnitParamMenu.Update(this.mBattle);
			}
		}
	}
}
