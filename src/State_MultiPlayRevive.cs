namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// マルチプレイ生存ユニット復活選択状態
		/// </summary>
		private partial class State_MultiPlayRevive : State_MultiPlayContinueBase
		{
		}
	}
}
