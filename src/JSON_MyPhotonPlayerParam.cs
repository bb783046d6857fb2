namespace SRPG
{
	// A room player's parameters, read from its properties ("playerIndex", "FUID", "start").
	public class JSON_MyPhotonPlayerParam
	{
		public int playerID;
		public int playerIndex;
		public string FUID;
		public bool start;
	}
}
