namespace SRPG
{
	[System.Flags]
	public enum CriticalSections
	{
		SceneChange = 1,
	}
}
