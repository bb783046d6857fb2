using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	public partial class SceneBattle : Scene
	{
		/// <summary>
		/// A unit that another player owns: the inputs its owner sends are queued and replayed
		/// on the map while it is the current unit.
		/// </summary>
		private partial class MultiPlayerUnit
		{
			/// <summary>The room player who owns the unit.</summary>
			public class PlayerOwner
			{
				public int PlayerID;
				public int PlayerIndex;
				public bool Disconnected;
			}

			private Unit mUnit;
			private bool mBegin;
			private EGridSnap mGridSnap;
			private bool mIsRunning;
			private List<MultiPlayInput> mRecv = new List<MultiPlayInput>();
			private int mRecvTurnNum;
			private int mCurrentTurn;
			private float mTurnSec;
			private int mTurnCmdNum;
			private int mTurnCmdDoneNum;
			private Vector3 mTargetPos3D;
			private Quaternion mTargetRot;
			private float mStopTime;
			private int mGridX;
			private int mGridY;
			private EUnitDirection mDir;
			private GridMap<int> mMoveGrid;

			public MultiPlayerUnit(Unit unit, int unitID, PlayerOwner owner)
			{
				this.mUnit = unit;
				this.UnitID = unitID;
				this.Owner = owner;
			}

			/// <summary>The unit's index in BattleCore.AllUnits, as the owner's messages name it.</summary>
			public int UnitID { get; private set; }

			public PlayerOwner Owner { get; private set; }

			public Unit Unit
			{
				get { return this.mUnit; }
			}

			public bool IsBegin
			{
				get { return this.mBegin; }
			}
		}
	}
}
