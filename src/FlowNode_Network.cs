namespace SRPG
{
	public static class FlowNode_Network
	{
		// Sends the current request again.
		public static void Retry()
		{
			Network.SendCurrentAPI();
		}

		// Gives the current request up.
		public static void Failed()
		{
			DebugUtility.LogError("API failed: " + Network.ErrCode);
			Network.RemoveAPI();
		}
	}
}
