// Stand-in for UnityEngine (Unity engine API): WWW over HttpClient (GET, POST) and file:// reads, finishing asynchronously.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable, IWaitable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		byte[] result = new byte[0];
		string err;
		Texture2D tex;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			task = Task.Run(() => Fetch(url, postData, headers));
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					result = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7)));
					return;
				}
				var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
					{
						if (h.Value == null) continue;
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						{
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				if (req.Content != null && req.Content.Headers.ContentType == null)
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				using (HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false))
				{
					result = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if ((int)res.StatusCode >= 400) err = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				err = e is AggregateException && e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public string url { get; private set; }
		// the host's frames run faster than real time: a request asked about finishes within that frame, so runs repeat
		public bool isDone { get { task.Wait(30000); return task.IsCompleted; } }
		bool IWaitable.keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? err : null; } }
		public byte[] bytes { get { return isDone ? result : new byte[0]; } }
		public string text { get { return isDone ? new TextAsset("", result).text : ""; } }
		public Texture2D texture
		{
			get
			{
				if (tex == null)
				{
					tex = new Texture2D(2, 2);
					if (isDone && !tex.LoadImage(result)) { tex = new Texture2D(8, 8); }
				}
				return tex;
			}
		}
		public AudioClip audioClip
		{
			get { return AudioClip.FromBytes(Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url), isDone ? result : new byte[0]); }
		}
		public AssetBundle assetBundle { get { return isDone && err == null ? AssetBundle.FromBytes(result) : null; } }

		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
