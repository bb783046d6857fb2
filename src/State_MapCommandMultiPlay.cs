namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// The current unit belongs to another player: its MultiPlayerUnit replays what the owner
		/// sends. When the owner's time ran out (or the local player's, who comes here then), the
		/// unit ends where it stands.
		/// </summary>
		private class State_MapCommandMultiPlay : State<SceneBattle>
		{
			public override void Begin(SceneBattle self)
			{
				Unit unit = self.mBattle.CurrentUnit;
				if (self.mBattle.EntryBattleMultiPlayTimeUp)
				{
					TacticsUnitController controller = self.FindUnitController(unit);
					if (controller != null)
					{
						controller.CancelAction();
						controller.transform.position = self.CalcGridCenter(unit.x, unit.y);
					}
					self.mBattle.CommandWait(EUnitDirection.Auto);
					self.GotoState<State_WaitForLog>();
					return;
				}
				MultiPlayerUnit mpu = self.mMultiPlayerUnits.Find(m => m.Unit == unit);
				if (mpu != null)
				{
					mpu.Begin(self);
				}
			}
		}
	}
}
