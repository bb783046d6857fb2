using System.Collections.Generic;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// At a multiplayer turn end the room agrees whether to revive; with no fallen unit to
		/// choose, the owner's choice is made at once and the turn goes on either way.
		/// </summary>
		private partial class State_MultiPlayRevive : State_MultiPlayContinueBase
		{
			protected override void OpenUI(bool roomOwner)
			{
				if (roomOwner)
				{
					GlobalVars.SelectedMultiPlayContinue = GlobalVars.EMultiPlayContinue.CONTINUE;
				}
			}

			protected override void ExecContinue(List<int> units)
			{
				this.self.GotoState<State_WaitForLog>();
			}

			protected override void Cancel()
			{
				this.self.GotoState<State_WaitForLog>();
			}
		}
	}
}
