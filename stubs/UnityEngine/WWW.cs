// Stand-in for Unity's UnityEngine: WWW, real HTTP done at once (GET, or POST when data is given), plain and headless.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWW : IDisposable {
		/// <summary>
		/// Requests give up after five seconds; Unity's WWW has no timeout of its own.
		/// </summary>
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };

		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// Finished when the constructor returns; error holds the failure or a non-2xx status.
		public WWW(string url, byte[] postData, Hashtable headers) {
			try {
				using var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				request.Headers.ConnectionClose = true; // each WWW is a request of its own; no connection is kept for the next
				if (postData != null) {
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (DictionaryEntry h in headers) {
						string name = h.Key.ToString(), value = h.Value?.ToString();
						if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null) {
							request.Content.Headers.Remove("Content-Type");
							request.Content.Headers.TryAddWithoutValidation(name, value);
						} else if (!name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) request.Headers.TryAddWithoutValidation(name, value);
					}
				using var response = client.Send(request);
				using var body = new System.IO.MemoryStream();
				response.Content.ReadAsStream().CopyTo(body);
				bytes = body.ToArray();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e is TaskCanceledException ? "Request timed out" : e.Message;
			}
			isDone = true;
		}

		// the connection is closed when the constructor returns; this lets go of the body
		public void Dispose() { bytes = new byte[0]; }
	}
}
