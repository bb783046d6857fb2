using System.Collections.Generic;
using UnityEngine;

namespace SRPG
{
	/// <summary>
	/// Turn order view: one child per living unit in the entry, the current unit first and the
	/// others by speed, skipping the first offset entries.
	/// </summary>
	public class UnitQueue : MonoBehaviour
	{
		public static UnitQueue Instance { get; private set; }

		private List<GameObject> mItems = new List<GameObject>();

		private void Awake()
		{
			Instance = this;
		}

		public void Refresh(int offset)
		{
			for (int i = 0; i < this.mItems.Count; i++)
				Object.Destroy(this.mItems[i]);
			this.mItems.Clear();
			BattleCore battle = SceneBattle.Instance.Battle;
			List<Unit> units = battle.Units.FindAll(u => u.IsEntry && !u.IsSub && !u.IsDead && u != battle.CurrentUnit);
			units.Sort((a, b) => b.CurrentStatus.param.spd.CompareTo(a.CurrentStatus.param.spd));
			if (battle.CurrentUnit != null)
				units.Insert(0, battle.CurrentUnit);
			for (int i = offset; i < units.Count; i++)
			{
				GameObject item = new GameObject(units[i].UnitName);
				item.transform.SetParent(this.transform);
				this.mItems.Add(item);
			}
		}

		public void Refresh(Unit unit)
		{
			this.Refresh(0);
		}
	}
}
