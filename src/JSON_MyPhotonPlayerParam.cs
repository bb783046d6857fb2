namespace SRPG
{
	// A room player's parameters, read from its properties ("playerIndex", "FUID").
	public class JSON_MyPhotonPlayerParam
	{
		public int playerID;
		public int playerIndex;
		public string FUID;
	}
}
