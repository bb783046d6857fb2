using System.Text.Json;

namespace SRPG
{
	// Asks the server to continue a lost battle; the answer's body is a BattleCore.Json_Battle.
	public class ReqBtlComCont : WebAPI
	{
		public ReqBtlComCont(long btlid, BattleCore.Record record, Network.ResponseCallback response, bool multi)
		{
			this.name = "btl/com/cont";
			this.body = JsonSerializer.Serialize(new { btlid = btlid, btlrec = record, multi = multi }, ReqBtlComEnd.JsonOptions);
			this.callback = response;
		}
	}
}
