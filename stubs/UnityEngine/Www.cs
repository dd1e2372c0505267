// Stand-in for Unity's WWW/WWWForm (real HTTP through HttpClient, finished on the main thread at the start of a frame)
// and AssetBundle (a plain bundle: a JSON object mapping asset names to text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		// The default HttpClient handler takes its proxy from the environment (HTTP_PROXY, HTTPS_PROXY, NO_PROXY).
		internal static readonly HttpClient s_client = new HttpClient();

		bool m_isDone;
		byte[] m_bytes = new byte[0];
		string m_error;
		AssetBundle m_assetBundle;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, (IDictionary)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, (IDictionary)headers) { }

		WWW(string url, byte[] postData, IDictionary headers)
		{
			this.url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			}
			catch (Exception e)
			{
				m_error = e.Message;
				m_isDone = true;
				return;
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
			}
			if (headers != null)
			{
				foreach (DictionaryEntry h in headers)
				{
					string key = h.Key.ToString(), value = h.Value == null ? "" : h.Value.ToString();
					if (!request.Headers.TryAddWithoutValidation(key, value) && request.Content != null)
					{
						request.Content.Headers.Remove(key);
						request.Content.Headers.TryAddWithoutValidation(key, value);
					}
				}
			}
			int generation = EngineLoop.Generation;
			EngineLoop.Track(Task.Run(async () =>
			{
				byte[] data = null;
				string error = null;
				Dictionary<string, string> found = new Dictionary<string, string>();
				try
				{
					using (HttpResponseMessage response = await s_client.SendAsync(request))
					{
						data = await response.Content.ReadAsByteArrayAsync();
						found["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (var h in response.Headers)
						{
							found[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						}
						foreach (var h in response.Content.Headers)
						{
							found[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						}
						if (!response.IsSuccessStatusCode)
						{
							error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				catch (Exception e)
				{
					error = e.InnerException != null && e is TaskCanceledException ? e.InnerException.Message : e.Message;
				}
				finally
				{
					request.Dispose();
				}
				EngineLoop.Post(generation, () => Finish(data, error, found));
			}));
		}

		void Finish(byte[] data, string error, Dictionary<string, string> headers)
		{
			m_bytes = data ?? new byte[0];
			m_error = error;
			m_headers = headers;
			m_isDone = true;
		}

		public string url { get; private set; }
		public bool isDone { get { return m_isDone; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 when the request finishes in this stub, while Unity
		/// reports fractional progress as bytes arrive.
		/// </summary>
		public float progress { get { return m_isDone ? 1f : 0f; } }
		public float uploadProgress { get { return m_isDone ? 1f : 0f; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return m_isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_headers; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (m_assetBundle == null && m_isDone && m_error == null)
				{
					m_assetBundle = AssetBundle.CreateFromMemoryImmediate(m_bytes);
				}
				return m_assetBundle;
			}
		}
		/// <summary>
		/// Dispose does nothing in this stub; in Unity it aborts a running request and frees its
		/// resources.
		/// </summary>
		public void Dispose() { }

		/// <summary>
		/// The version argument is ignored and nothing is cached in this stub, so every call
		/// downloads again, unlike Unity, which serves a cached bundle when that version is already
		/// stored.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}

	public class WWWForm
	{
		readonly string m_boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		readonly List<KeyValuePair<string, byte[]>> m_parts = new List<KeyValuePair<string, byte[]>>();

		public void AddField(string fieldName, string value)
		{
			AddPart("Content-Disposition: form-data; name=\"" + fieldName + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"", Encoding.UTF8.GetBytes(value ?? ""));
		}
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, fieldName + ".dat", "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			AddPart("Content-Disposition: form-data; name=\"" + fieldName + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + (mimeType ?? "application/octet-stream"), contents ?? new byte[0]);
		}
		void AddPart(string head, byte[] body) { m_parts.Add(new KeyValuePair<string, byte[]>(head, body)); }

		public Hashtable headers
		{
			get { return new Hashtable { { "Content-Type", "multipart/form-data; boundary=\"" + m_boundary + "\"" } }; }
		}

		public byte[] data
		{
			get
			{
				MemoryStream s = new MemoryStream();
				foreach (KeyValuePair<string, byte[]> p in m_parts)
				{
					Write(s, "--" + m_boundary + "\r\n" + p.Key + "\r\n\r\n");
					s.Write(p.Value, 0, p.Value.Length);
					Write(s, "\r\n");
				}
				Write(s, "--" + m_boundary + "--\r\n");
				return s.ToArray();
			}
		}
		static void Write(Stream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundle : Object
	{
		readonly List<Object> m_assets = new List<Object>();

		public Object mainAsset { get { return m_assets.Count > 0 ? m_assets[0] : null; } }

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			// The request is already done when it is returned and the bundle is built on the spot,
			// unlike Unity, where CreateFromMemory loads in the background and finishes on a later
			// frame.
			return new AssetBundleCreateRequest { assetBundle = CreateFromMemoryImmediate(binary), m_isDone = true };
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(binary))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						string text = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
						bundle.m_assets.Add(new TextAsset(text) { name = p.Name });
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("AssetBundle: not a bundle (" + e.Message + ")");
				return null;
			}
			return bundle;
		}

		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			foreach (Object o in m_assets)
			{
				if (string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(o))
				{
					return o;
				}
			}
			return null;
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in m_assets)
				{
					o.m_destroyed = true;
				}
			}
			m_assets.Clear();
		}
	}
}
