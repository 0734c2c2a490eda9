// Stand-in for the Unity engine: WWW, a real HTTP GET (HttpClient) that a coroutine can wait for.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<(byte[] body, string error)> request;

		public WWW(string url)
		{
			this.url = url;
			request = Get(url);
		}

		static async Task<(byte[], string)> Get(string url)
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				return (new byte[0], e.InnerException?.Message ?? e.Message);
			}
		}

		public string url { get; }
		public bool isDone => request.IsCompleted;
		public override bool keepWaiting => !isDone;
		public float progress => isDone ? 1f : 0f;
		public byte[] bytes => isDone ? request.Result.body : new byte[0];
		public string text => isDone ? Encoding.UTF8.GetString(request.Result.body) : "";
		public string error => isDone ? request.Result.error : null;

		// The downloaded body is the bundle's one asset, named after the URL's file name ("gd.asset" holds "gd").
		public AssetBundle assetBundle => isDone && error == null ? AssetBundle.FromDownload(url, bytes) : null;

		public void Dispose() { }
	}
}
