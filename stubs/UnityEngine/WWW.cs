// Stands in for the Unity engine (plain stand-in, no rendering): WWW, a real HTTP GET with a short
// timeout; WWW.hostMap may send a host name (e.g. itch.io) to a loopback host:port.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction {
		// "host=ip:port,host2=ip:port"; a mapped host also matches its subdomains and is fetched over http.
		public static string hostMap = Environment.GetEnvironmentVariable("WWW_HOST_MAP") ?? "";
		public static float timeout = 5f;
		static readonly HttpClient client = new HttpClient();

		readonly Task fetch;
		public bool isDone => fetch.IsCompleted;
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		// A yielded WWW waits for the response within the frame: the host steps frames faster than real time.
		public override bool keepWaiting { get { fetch.Wait(); return false; } }

		public WWW(string url) {
			fetch = Task.Run(() => Fetch(url));
		}

		async Task Fetch(string address) {
			try {
				using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
				using (var r = await client.GetAsync(Map(address), cts.Token)) {
					bytes = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			} catch (OperationCanceledException) {
				error = "Request timeout";
			} catch (Exception e) {
				error = e.Message;
			}
		}

		static string Map(string url) {
			var u = new UriBuilder(url);
			foreach (var pair in hostMap.Split(',', StringSplitOptions.RemoveEmptyEntries)) {
				var kv = pair.Split('=');
				var host = kv[0].Trim();
				if (u.Host != host && !u.Host.EndsWith("." + host)) continue;
				var hp = kv[1].Trim().Split(':');
				u.Scheme = "http";
				u.Host = hp[0];
				u.Port = hp.Length > 1 ? int.Parse(hp[1]) : 80;
				break;
			}
			return u.Uri.ToString();
		}
	}
}
