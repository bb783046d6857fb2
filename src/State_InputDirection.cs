using UnityEngine;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// Ending the unit's turn with a facing: an arrow lies on each side of the unit's cell, in
		/// EUnitDirection order; a tap near one chooses it, Back returns to the command.
		/// </summary>
		private partial class State_InputDirection : State<SceneBattle>
		{
			private DirectionArrow[] mArrows;
			private int mSelectedDirection;

			public override void Begin(SceneBattle self)
			{
				Unit unit = self.mBattle.CurrentUnit;
				self.StepToNear(unit);
				IntVector2 cell = self.CalcCoord(self.FindUnitController(unit).CenterPosition);
				Vector3 center = self.CalcGridCenter(cell.x, cell.y);
				this.mArrows = new DirectionArrow[4];
				for (int i = 0; i < this.mArrows.Length; i++)
				{
					Vector2 step = ((EUnitDirection)i).ToVector();
					GameObject arrow = new GameObject("DirectionArrow_" + (EUnitDirection)i);
					arrow.transform.position = center + new Vector3(step.x, 0f, step.y);
					this.mArrows[i] = arrow.AddComponent<DirectionArrow>();
				}
				self.InterpCameraTargetToCurrent();
				self.mTouchController.OnClick += this.OnScreenClick;
				self.mOnRequestStateChange = this.OnStateChange;
			}

			public override void End(SceneBattle self)
			{
				self.mTouchController.OnClick -= this.OnScreenClick;
				self.mOnRequestStateChange = null;
				// The model faces the unit's direction from now on (on Back the move input turns it again).
				self.FindUnitController(self.mBattle.CurrentUnit).AutoUpdateRotation = true;
				for (int i = 0; i < this.mArrows.Length; i++)
				{
					UnityEngine.Object.Destroy(this.mArrows[i].gameObject);
				}
			}
		}
	}
}
