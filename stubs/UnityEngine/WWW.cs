// Stand-in for UnityEngine.WWW and WWWForm: HTTP GET/POST (and file: reads) run in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		long received, total = -1;
		byte[] data = new byte[0];
		string err;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.Content(), null) { }
		WWW(string url, HttpContent post, string cacheFile)
		{
			this.url = url;
			Task.Run(() => Run(post, cacheFile));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, null, Caching.FileFor(url, version));

		public string url { get; }
		public bool isDone => done;
		public float progress => done ? 1f : total > 0 ? (float)Interlocked.Read(ref received) / total : 0f;
		public string error => done ? err : null;
		public byte[] bytes => done ? data : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		/// <summary>
		/// Always null here, whereas Unity builds an asset bundle from the downloaded data.
		/// </summary>
		public AssetBundle assetBundle => null;
		/// <summary>
		/// Reads only the size, from a PNG header or a JPEG frame header, into a texture with no
		/// pixels, and gives 8 by 8 for anything else; Unity decodes the image itself.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P') return new Texture2D(BigEndian(b, 16, 4), BigEndian(b, 20, 4));
				for (int i = 2; b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length; i += 2 + BigEndian(b, i + 2, 2))
					if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xCF && b[i + 1] != 0xC4 && b[i + 1] != 0xC8 && b[i + 1] != 0xCC)
						return new Texture2D(BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
				return new Texture2D(8, 8);
			}
		}
		static int BigEndian(byte[] b, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = v << 8 | b[at + i];
			return v;
		}

		public void Dispose() => cancel.Cancel();

		async Task Run(HttpContent post, string cacheFile)
		{
			try
			{
				if (cacheFile != null && File.Exists(cacheFile)) data = await File.ReadAllBytesAsync(cacheFile, cancel.Token);
				else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) data = await File.ReadAllBytesAsync(new Uri(url).LocalPath, cancel.Token);
				else
				{
					using var request = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = post };
					using var response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
					total = response.Content.Headers.ContentLength ?? -1;
					using var body = await response.Content.ReadAsStreamAsync(cancel.Token);
					var buffer = new MemoryStream();
					var chunk = new byte[16384];
					int n;
					while ((n = await body.ReadAsync(chunk, cancel.Token)) > 0)
					{
						buffer.Write(chunk, 0, n);
						Interlocked.Add(ref received, n);
					}
					data = buffer.ToArray();
					if (!response.IsSuccessStatusCode) err = $"{(int)response.StatusCode} {response.ReasonPhrase}";
					else if (cacheFile != null)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
						await File.WriteAllBytesAsync(cacheFile, data);
					}
				}
			}
			catch (Exception e)
			{
				err = e.InnerException?.Message ?? e.Message;
			}
			done = true;
		}
	}

	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();
		public void AddField(string fieldName, string value, Encoding e)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(HttpUtility.UrlEncode(fieldName, e)).Append('=').Append(HttpUtility.UrlEncode(value, e));
		}
		internal HttpContent Content()
		{
			var content = new ByteArrayContent(Encoding.ASCII.GetBytes(body.ToString()));
			content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			return content;
		}
	}
}
