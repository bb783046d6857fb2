/*
 * Describes a quest: its type, chapter, flags and maps. Each map holds its size, per-cell heights,
 * its scene and music names, its unit placements and its grid events. IsStory and
 * CheckDisableContinue only read type and disable_continue.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class QuestParam
	{
		public string iname;
		public QuestTypes type;
		public string ChapterID;
		public string event_clear;
		public bool Silent;
		public bool disable_continue;
		public List<MapParam> maps = new List<MapParam>();

		public bool IsStory
		{
			get { return this.type == QuestTypes.Story; }
		}

		public bool CheckDisableContinue()
		{
			return this.disable_continue;
		}

		public class MapParam
		{
			public int w;
			public int h;
			public int[] heights;
			public string BGMName;
			public string MapSceneName;
			public string EventSceneName;
			public List<UnitSet> units = new List<UnitSet>();
			public List<GridEvent> events = new List<GridEvent>();
		}

		// A set with no iname is a slot for the next party unit.
		public class UnitSet
		{
			public string iname;
			public EUnitSide side;
			public int x;
			public int y;
			public EUnitDirection dir;
		}

		/// <summary>
		/// An event at cell (x, y) with its trigger and a gem count.
		/// </summary>
		public class GridEvent
		{
			public int x;
			public int y;
			public EEventTrigger trigger;
			public int gems;
		}
	}
}
