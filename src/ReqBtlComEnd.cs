/*
 * Builds the end request as a JSON body holding the battle id, the result's enum name and the
 * record.
 */
using System.Text.Json;

namespace SRPG
{
	// Submits a battle's result and record to the server.
	public class ReqBtlComEnd : WebAPI
	{
		/// <summary>
		/// Fields are included so that records built from public fields serialize; the continue
		/// request reuses these options.
		/// </summary>
		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

		public ReqBtlComEnd(long btlid, BattleCore.QuestResult result, BattleCore.Record record, Network.ResponseCallback response)
		{
			this.name = "btl/com/end";
			this.body = JsonSerializer.Serialize(new { btlid = btlid, result = result.ToString(), btlrec = record }, JsonOptions);
			this.callback = response;
		}
	}
}
