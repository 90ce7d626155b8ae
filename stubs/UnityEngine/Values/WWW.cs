// Stand-in for UnityEngine.WWW: starts the request when constructed (HTTP(S) through HttpClient,
// POST when a form or post data is given; file:// URLs and plain paths are read from disk) and
// finishes in the background. A coroutine that yields it waits until isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		/// <summary>
		/// A request that runs past 100 seconds ends with the error "Request timeout"; Unity's WWW
		/// sets no timeout of its own.
		/// </summary>
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

		readonly string mUrl;
		volatile bool mDone;
		byte[] mBytes;
		string mError;
		long mBytesDownloaded;
		long mTotalBytes = -1;
		string mText;
		AssetBundle mAssetBundle;

		public ThreadPriority threadPriority = ThreadPriority.Normal;

		public WWW(string url) : this(url, (byte[])null, null) { }

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }


		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			mUrl = url;
			Dictionary<string, string> h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
			if (postData != null && !ContainsKey(h, "Content-Type")) h["Content-Type"] = "application/x-www-form-urlencoded";
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				Task.Run(() => Fetch(url, postData, h));
			else
				Fetch(url, postData, h).Wait(); // a local file is read at once
		}

		public string url { get { return mUrl; } }

		public bool isDone { get { return mDone; } }

		public override bool keepWaiting { get { return !mDone; } }

		// 0..1 while downloading (0 when the size is not known yet), 1 when done.
		public float progress
		{
			get
			{
				if (mDone) return 1f;
				long total = Interlocked.Read(ref mTotalBytes);
				if (total <= 0) return 0f;
				return Mathf.Clamp01((float)Interlocked.Read(ref mBytesDownloaded) / total);
			}
		}

		public int bytesDownloaded { get { return (int)Interlocked.Read(ref mBytesDownloaded); } }

		// null while running or when the request succeeded.
		public string error { get { return mDone ? mError : null; } }

		public byte[] bytes { get { return mDone && mBytes != null ? mBytes : new byte[0]; } }

		// The body as UTF-8 text (a leading byte-order mark is dropped).
		public string text
		{
			get
			{
				if (!mDone) return string.Empty;
				if (mText == null)
				{
					byte[] b = bytes;
					int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
					mText = Encoding.UTF8.GetString(b, start, b.Length - start);
				}
				return mText;
			}
		}

		// The downloaded data as a bundle; null while running or after a failed download.
		public AssetBundle assetBundle
		{
			get
			{
				if (!mDone || mError != null) return null;
				if (mAssetBundle == null)
				{
					// Unlike Unity, which loads the bundle from the downloaded bytes, this builds
					// it from a name in the URL: the file= query value, or else the last path
					// segment, unescaped. For example, ...?file=ui%20main&v=2 gives "ui main", and
					// .../bundles/ui.unity3d gives "ui.unity3d".
					string path = mUrl;
					int q = path.IndexOf('?');
					string file = q >= 0 && path.IndexOf("file=", q, StringComparison.Ordinal) >= 0
						? path.Substring(path.IndexOf("file=", q, StringComparison.Ordinal) + 5).Split('&')[0]
						: Path.GetFileName(q >= 0 ? path.Substring(0, q) : path);
					mAssetBundle = new AssetBundle(UnEscapeURL(file));
				}
				return mAssetBundle;
			}
		}

		static bool ContainsKey(Dictionary<string, string> h, string key)
		{
			foreach (string k in h.Keys)
				if (string.Equals(k, key, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri;
				bool isUri = Uri.TryCreate(url, UriKind.Absolute, out uri);
				if (isUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
					await FetchHttp(uri, postData, headers);
				else
					ReadFile(isUri && uri.IsFile ? uri.LocalPath : url);
			}
			catch (TaskCanceledException)
			{
				mError = "Request timeout";
			}
			catch (HttpRequestException e)
			{
				mError = "Cannot connect to destination host: " + e.Message;
			}
			catch (Exception e)
			{
				mError = e.Message;
			}
			finally
			{
				mDone = true;
			}
		}

		void ReadFile(string path)
		{
			if (!File.Exists(path))
			{
				mError = "Couldn't open file " + path;
				return;
			}
			byte[] data = File.ReadAllBytes(path);
			Interlocked.Exchange(ref mTotalBytes, data.Length);
			mBytes = data;
			Interlocked.Exchange(ref mBytesDownloaded, data.Length);
		}

		async Task FetchHttp(Uri uri, byte[] postData, Dictionary<string, string> headers)
		{
			using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
			{
				if (postData != null) request.Content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> kv in headers)
				{
					if (request.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) continue;
					if (request.Content != null)
					{
						request.Content.Headers.Remove(kv.Key);
						request.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					}
				}
				using (HttpResponseMessage response = await sClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
				{
					long? length = response.Content.Headers.ContentLength;
					if (length.HasValue) Interlocked.Exchange(ref mTotalBytes, length.Value);

					MemoryStream ms = new MemoryStream();
					using (Stream s = await response.Content.ReadAsStreamAsync())
					{
						byte[] buffer = new byte[81920];
						int n;
						while ((n = await s.ReadAsync(buffer, 0, buffer.Length)) > 0)
						{
							ms.Write(buffer, 0, n);
							Interlocked.Add(ref mBytesDownloaded, n);
						}
					}
					mBytes = ms.ToArray();
					if (!response.IsSuccessStatusCode)
						mError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
		}

		// Escapes a string for use in a URL (space becomes '+', as Unity's WWW.EscapeURL does).
		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.Length == 0) return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s)
		{
			return UnEscapeURL(s, Encoding.UTF8);
		}

		// Reverses EscapeURL: '+' is a space and %XX a byte of the text in the given encoding.
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
			List<byte> bytes = new List<byte>();
			byte[] one = new byte[4];
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') bytes.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length && IsHex(s[i + 1]) && IsHex(s[i + 2]))
				{
					bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
				{
					int len = char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]) ? 2 : 1;
					int n = e.GetBytes(s, i, len, one, 0);
					i += len - 1;
					for (int k = 0; k < n; k++) bytes.Add(one[k]);
				}
			}
			return e.GetString(bytes.ToArray());
		}

		static bool IsHex(char c)
		{
			return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
		}
	}
}
