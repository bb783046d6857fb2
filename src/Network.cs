using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace SRPG
{
	// Sends WebAPI requests one at a time as JSON POSTs to SiteHost. The head of the queue stays
	// current (and can be sent again) until RemoveAPI; its answer is handed to its callback from
	// an Update on the game's frame loop.
	public static class Network
	{
		public enum EConnectMode
		{
			Offline,
			Online,
		}

		// Values are the server's "stat"; Failed is a request that got no answer.
		public enum EErrCode
		{
			Success = 0,
			Failed = 1,
			ContinueCostShort = 2,
			CantContinue = 3,
		}

		public delegate void ResponseCallback(WWWResult www);

		private class Poller : MonoBehaviour
		{
			private void Update()
			{
				if (mTask == null || !mTask.IsCompleted)
					return;
				Task<string> task = mTask;
				mTask = null;
				string text = "";
				if (task.IsFaulted)
				{
					ErrCode = EErrCode.Failed;
				}
				else
				{
					text = task.Result;
					using (JsonDocument doc = JsonDocument.Parse(text))
					{
						JsonElement stat;
						ErrCode = doc.RootElement.TryGetProperty("stat", out stat) ? (EErrCode)stat.GetInt32() : EErrCode.Success;
					}
				}
				mQueue[0].callback(new WWWResult(text));
			}
		}

		public static EConnectMode Mode = EConnectMode.Offline;
		public static string SiteHost = System.Environment.GetEnvironmentVariable("SRPG_API_URL") ?? "http://127.0.0.1:5080";

		private static readonly HttpClient mClient = new HttpClient();
		private static readonly List<WebAPI> mQueue = new List<WebAPI>();
		private static Task<string> mTask;
		private static Poller mPoller;

		public static EErrCode ErrCode { get; private set; }

		public static bool IsError
		{
			get { return ErrCode != EErrCode.Success; }
		}

		// A high priority request goes before the waiting ones (never before the current one).
		public static void RequestAPI(WebAPI api, bool highPriority)
		{
			mQueue.Insert(highPriority && mQueue.Count > 0 ? 1 : mQueue.Count, api);
			if (mQueue.Count == 1)
				SendCurrentAPI();
		}

		public static void RemoveAPI()
		{
			mQueue.RemoveAt(0);
			ErrCode = EErrCode.Success;
			if (mQueue.Count > 0)
				SendCurrentAPI();
		}

		public static void SendCurrentAPI()
		{
			if (mPoller == null)
			{
				GameObject go = new GameObject("Network");
				Object.DontDestroyOnLoad(go);
				mPoller = go.AddComponent<Poller>();
			}
			mTask = Post(SiteHost.TrimEnd('/') + "/" + mQueue[0].name, mQueue[0].body);
		}

		private static async Task<string> Post(string url, string json)
		{
			HttpResponseMessage res = await mClient.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
			res.EnsureSuccessStatusCode();
			return await res.Content.ReadAsStringAsync();
		}
	}
}
