// Stand-in for BestHTTP's request: real HTTP through HttpClient (redirects are handed back, not
// followed). Send starts it once; the finished callback runs on the main thread, from
// HTTPUpdateDelegator's Update or, for a coroutine that yields the request, as soon as the response
// is in (the coroutine step waits for it, so runs do not hang on real time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP {
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public enum HTTPMethods {
		Get,
		Post
	}

	public class HTTPRequest : IEnumerator {
		static HttpClient client = new HttpClient(new HttpClientHandler() {AllowAutoRedirect = false}) {Timeout = TimeSpan.FromSeconds(10)};

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; private set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }

		OnRequestFinishedDelegate callback;
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		Task task;
		bool isDone;

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) {
			Uri = uri;
			MethodType = methodType;
			this.callback = callback;
		}

		public void AddField(string fieldName, string value) {
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public HTTPRequest Send() {
			if (task == null) {
				HTTPUpdateDelegator.CheckInstance();
				task = Task.Run(Run);
			}
			return this;
		}

		async Task Run() {
			try {
				HttpRequestMessage message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
				if (fields.Count > 0) {
					message.Content = new FormUrlEncodedContent(fields);
				}
				HttpResponseMessage response = await client.SendAsync(message);
				Response = new HTTPResponse((int)response.StatusCode, response.ReasonPhrase, await response.Content.ReadAsStringAsync());
			} catch (Exception e) {
				Exception = e;
			}
			HTTPUpdateDelegator.Enqueue(Finish);
		}

		void Finish() {
			if (!isDone) {
				isDone = true;
				callback(this, Response);
			}
		}

		public object Current {
			get { return null; }
		}

		public bool MoveNext() {
			if (task != null) {
				task.Wait();
				Finish();
			}
			return false;
		}

		public void Reset() {
		}
	}
}
