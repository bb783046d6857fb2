namespace SRPG
{
	public static class FlowNode_SelectLatestChapter
	{
		// Selects the last chapter in master order (and its section).
		public static void SelectLatestChapter()
		{
			ChapterParam[] chapters = GR.MonoSingleton<GameManager>.Instance.Chapters;
			if (chapters.Length == 0)
				return;
			ChapterParam latest = chapters[chapters.Length - 1];
			GlobalVars.SelectedSection.Set(latest.section);
			GlobalVars.SelectedChapter.Set(latest.iname);
		}
	}
}
