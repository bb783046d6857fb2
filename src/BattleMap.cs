/*
 * Builds a grid of cells from quest map data and finds cells by coordinates, giving null outside
 * the map.
 */
namespace SRPG
{
	using System.Collections.Generic;

	public class BattleMap
	{
		private Grid[] mGrids;
		public int Width;
		public int Height;
		public string BGMName;
		public string MapSceneName;
		public string EventSceneName;
		public List<QuestParam.GridEvent> Events;

		public BattleMap(QuestParam.MapParam param)
		{
			this.Width = param.w;
			this.Height = param.h;
			this.BGMName = param.BGMName;
			this.MapSceneName = param.MapSceneName;
			this.EventSceneName = param.EventSceneName;
			this.Events = new List<QuestParam.GridEvent>(param.events);
			this.mGrids = new Grid[this.Width * this.Height];
			for (int i = 0; i < this.mGrids.Length; i++)
			{
				// Cells run row by row: on a 4-wide map, index 6 is (2, 1); heights needs at least
				// Width * Height entries.
				this.mGrids[i] = new Grid { x = i % this.Width, y = i / this.Width, height = param.heights[i] };
			}
		}

		public Grid this[int x, int y]
		{
			get { return (x >= 0 && y >= 0 && x < this.Width && y < this.Height) ? this.mGrids[x + y * this.Width] : null; }
		}
	}
}
