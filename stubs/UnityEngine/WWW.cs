// Stands in for UnityEngine.WWW and WWWForm: real HTTP GET/POST through HttpClient (and file:// reads), finished asynchronously; coroutines poll isDone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		static int s_inFlight;

		/// Waits until no request is in flight or the time is up (the frame loop paces itself while the network works).
		internal static void WaitForRequests(float seconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (Volatile.Read(ref s_inFlight) > 0 && watch.Elapsed.TotalSeconds < seconds) Thread.Sleep(1);
		}

		readonly string m_url;
		volatile bool m_isDone;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
		Texture2D m_texture;

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				ReadFile(url);
				return;
			}
			Interlocked.Increment(ref s_inFlight);
			Task.Run(() => Send(url, postData, headers));
		}

		static Dictionary<string, string> ToDictionary(Hashtable headers)
		{
			if (headers == null) return null;
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach (DictionaryEntry e in headers) d[e.Key.ToString()] = e.Value != null ? e.Value.ToString() : "";
			return d;
		}

		void ReadFile(string url)
		{
			try
			{
				string path = Uri.UnescapeDataString(url.Substring("file://".Length));
				m_bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				m_error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message;
			}
			m_isDone = true;
		}

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
				{
					string contentType = "application/x-www-form-urlencoded";
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
							else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
					{
						Dictionary<string, string> rh = new Dictionary<string, string>();
						rh["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						m_responseHeaders = rh;
						if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			m_isDone = true;
			Interlocked.Decrement(ref s_inFlight);
		}

		public override bool keepWaiting { get { return !m_isDone; } }

		public string url { get { return m_url; } }
		public bool isDone { get { return m_isDone; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the request ends, while Unity reports the fraction done
		/// as it goes.
		/// </summary>
		public float progress { get { return m_isDone ? 1f : 0f; } }
		public float uploadProgress { get { return m_isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return m_isDone ? m_bytes.Length : 0; } }
		public string error { get { return m_isDone ? m_error : null; } }
		public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return m_isDone ? m_responseHeaders : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				if (!m_isDone) return "";
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				LoadImageIntoTexture(t);
				return t;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }

		/// Unity's question-mark texture stands for data that is not an image: an 8x8 red placeholder here.
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (m_isDone && tex.LoadImage(m_bytes)) return;
			tex.Resize(8, 8);
			Color32[] red = new Color32[64];
			for (int i = 0; i < red.Length; i++) red[i] = new Color32(255, 0, 0, 255);
			tex.SetPixels32(red);
		}

		public AudioClip audioClip { get { return GetAudioClip(false); } }
		/// <summary>
		/// Always a silent one-second mono clip named after the URL, ignoring the data and every
		/// argument; Unity decodes the downloaded audio.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD) { return AudioClip.Create(Path.GetFileNameWithoutExtension(m_url ?? ""), 44100, 1, 44100, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD); }
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return GetAudioClip(threeD); }

		/// <summary>
		/// Does nothing here, whereas Unity aborts an unfinished download and frees it.
		/// </summary>
		public void Dispose() { }

		/// Form-style escaping: spaces become '+'.
		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		/// <summary>
		/// The encoding argument is ignored here and UTF-8 is always used, unlike Unity.
		/// </summary>
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		/// <summary>
		/// The encoding argument is ignored here too.
		/// </summary>
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}

	//---------------------------------------------------------------------
	public class WWWForm
	{
		readonly List<string> m_names = new List<string>();
		readonly List<byte[]> m_values = new List<byte[]>();
		readonly List<string> m_fileNames = new List<string>();
		readonly List<string> m_types = new List<string>();
		readonly string m_boundary = "----form" + Guid.NewGuid().ToString("N");
		bool m_containsFiles;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e)
		{
			m_names.Add(fieldName);
			m_values.Add(e.GetBytes(value ?? ""));
			m_fileNames.Add(null);
			m_types.Add("text/plain; charset=\"utf-8\"");
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_containsFiles = true;
			m_names.Add(fieldName);
			m_values.Add(contents ?? new byte[0]);
			m_fileNames.Add(fileName ?? fieldName + ".dat");
			m_types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_containsFiles ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (m_containsFiles)
				{
					for (int i = 0; i < m_names.Count; i++)
					{
						StringBuilder head = new StringBuilder();
						head.Append("--").Append(m_boundary).Append("\r\n");
						head.Append("Content-Type: ").Append(m_types[i]).Append("\r\n");
						head.Append("Content-disposition: form-data; name=\"").Append(m_names[i]).Append('"');
						if (m_fileNames[i] != null) head.Append("; filename=\"").Append(m_fileNames[i]).Append('"');
						head.Append("\r\n\r\n");
						Write(ms, head.ToString());
						ms.Write(m_values[i], 0, m_values[i].Length);
						Write(ms, "\r\n");
					}
					Write(ms, "--" + m_boundary + "--\r\n");
				}
				else
				{
					for (int i = 0; i < m_names.Count; i++)
					{
						if (i > 0) Write(ms, "&");
						Write(ms, WWW.EscapeURL(m_names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_values[i])));
					}
				}
				return ms.ToArray();
			}
		}

		static void Write(MemoryStream ms, string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s);
			ms.Write(b, 0, b.Length);
		}
	}
}
