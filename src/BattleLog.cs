/*
 * Holds battle log entries first in, first out; Peek gives null on an empty log, but Dequeue then
 * throws, so check Count first.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class BattleLog
	{
		private Queue<BattleLogData> mLogs = new Queue<BattleLogData>();

		public BattleLogData Peek
		{
			get { return this.mLogs.Count > 0 ? this.mLogs.Peek() : null; }
		}

		public int Count
		{
			get { return this.mLogs.Count; }
		}

		public void Enqueue(BattleLogData log)
		{
			this.mLogs.Enqueue(log);
		}

		public BattleLogData Dequeue()
		{
			return this.mLogs.Dequeue();
		}

		public void Clear()
		{
			this.mLogs.Clear();
		}
	}
}
