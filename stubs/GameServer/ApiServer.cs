// Stand-in for the game's API server: answers the battle continue request (btl/com/cont) and the
// battle result submission (btl/com/end) over HTTP on 127.0.0.1, each answer computed from the
// request: a continue keeps the battle id and gets a seed made from the id and the number of
// continues so far; a battle whose result was submitted can no longer continue.
// Answers are {"stat":0,"body":{...}} or {"stat":<error>}; stat values match SRPG.Network.EErrCode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	public class ApiServer
	{
		private const int StatCantContinue = 3;

		private HttpListener mListener = new HttpListener();
		private Dictionary<long, int> mContinues = new Dictionary<long, int>();
		private HashSet<long> mEnded = new HashSet<long>();

		public static ApiServer Start(int port)
		{
			ApiServer server = new ApiServer();
			server.mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.mListener.Start();
			Task.Run(server.Serve);
			return server;
		}

		public void Stop()
		{
			mListener.Close();
		}

		private async Task Serve()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await mListener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				string answer = null;
				try
				{
					string text = new StreamReader(ctx.Request.InputStream).ReadToEnd();
					using (JsonDocument doc = JsonDocument.Parse(text))
						answer = Answer(ctx.Request.Url.AbsolutePath, doc.RootElement.GetProperty("btlid").GetInt64());
				}
				catch (Exception)
				{
				}
				ctx.Response.StatusCode = answer == null ? 400 : 200;
				byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "{}");
				ctx.Response.ContentType = "application/json";
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		}

		private string Answer(string path, long btlid)
		{
			if (path == "/btl/com/cont")
			{
				if (mEnded.Contains(btlid))
					return "{\"stat\":" + StatCantContinue + "}";
				int count;
				mContinues.TryGetValue(btlid, out count);
				mContinues[btlid] = ++count;
				int seed = (int)((btlid * 2654435761L + count * 40503L) & 0x7fffffff);
				return "{\"stat\":0,\"body\":{\"btlid\":" + btlid + ",\"btlinfo\":{\"seed\":" + seed + "}}}";
			}
			if (path == "/btl/com/end")
			{
				mEnded.Add(btlid);
				return "{\"stat\":0,\"body\":{\"btlid\":" + btlid + "}}";
			}
			return null;
		}

		public static void Main(string[] args)
		{
			ApiServer server = Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
			Console.WriteLine("Game API server on 127.0.0.1; press Enter to stop.");
			Console.ReadLine();
			server.Stop();
		}
	}
}
