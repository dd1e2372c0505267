// Stand-in for the Java classes the game calls through AndroidJavaObject: java.util.Locale (this machine's language),
// and the HTTP plugin's GetMACAddress (this machine's MAC) and AndroidHttpClient (a real POST answered by SendMessage).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal static class JavaClasses
	{
		internal static JavaStandIn Create(string className, object[] args)
		{
			switch (className)
			{
				case JavaLocale.k_name: return new JavaLocale(args.Length > 0 ? (string)args[0] : JavaLocale.MachineLanguage());
				case JavaMacAddress.k_name: return new JavaMacAddress();
				case JavaHttpClient.k_name: return new JavaHttpClient(args.Length > 0 ? (string)args[0] : "");
				case JavaParameterMap.k_name: return new JavaParameterMap();
			}
			throw new AndroidJavaException("no stand-in for Java class " + className + " on this machine");
		}

		internal static JavaStandIn ForClass(string className)
		{
			if (className == JavaLocale.k_name)
			{
				return new JavaLocale(JavaLocale.MachineLanguage());
			}
			return Create(className, new object[0]);
		}
	}

	internal class JavaLocale : JavaStandIn
	{
		internal const string k_name = "java.util.Locale";
		readonly string m_language;
		internal JavaLocale(string language) { m_language = language; }
		internal override string ClassName { get { return k_name; } }

		// LANG (e.g. "zh_CN.UTF-8") first, then the current culture; "en" when neither names a language.
		internal static string MachineLanguage()
		{
			string lang = Environment.GetEnvironmentVariable("LANG");
			if (!string.IsNullOrEmpty(lang) && lang != "C" && lang != "POSIX" && !lang.StartsWith("C."))
			{
				return lang.Split('_', '.', '-')[0].ToLowerInvariant();
			}
			string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return culture == "iv" || string.IsNullOrEmpty(culture) ? "en" : culture;
		}

		internal override object Call(string method, object[] args)
		{
			switch (method)
			{
				case "getLanguage": return m_language;
				// toString gives only the language here, while Java's Locale.toString joins
				// language and country, as "en_US" for a locale that has a country.
				case "toString": return m_language;
				// The name comes from .NET's EnglishName, so it is always in English, while Java's
				// getDisplayLanguage names the language in the default locale's own language.
				case "getDisplayLanguage": return CultureInfo.GetCultureInfo(m_language).EnglishName;
				// getCountry is always empty here, whereas Java gives the locale's country code,
				// such as "CN" for a zh_CN locale.
				case "getCountry": return "";
			}
			return base.Call(method, args);
		}

		internal override object CallStatic(string method, object[] args)
		{
			// getDefault builds a locale from LANG or the current UI culture, keeping only the
			// language, rather than asking the Java runtime for its default locale.
			return method == "getDefault" ? new JavaLocale(MachineLanguage()) : base.CallStatic(method, args);
		}
	}

	internal class JavaMacAddress : JavaStandIn
	{
		internal const string k_name = "com.turbomanage.httpclient.android.GetMACAddress";
		internal override string ClassName { get { return k_name; } }

		internal override object Call(string method, object[] args)
		{
			return method == "returneth0" ? MachineMac() : base.Call(method, args);
		}

		// The first network interface that is not loopback and has a 6-byte address, as "aa:bb:cc:dd:ee:ff".
		static string MachineMac()
		{
			try
			{
				foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
				{
					byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
					if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Length == 6)
					{
						return BitConverter.ToString(mac).Replace('-', ':').ToLowerInvariant();
					}
				}
			}
			catch (Exception)
			{
			}
			return "00:00:00:00:00:00";
		}
	}

	internal class JavaParameterMap : JavaStandIn
	{
		internal const string k_name = "com.turbomanage.httpclient.ParameterMap";
		internal readonly List<KeyValuePair<string, string>> m_values = new List<KeyValuePair<string, string>>();
		internal override string ClassName { get { return k_name; } }

		internal override object Call(string method, object[] args)
		{
			if (method == "add" || method == "put")
			{
				m_values.Add(new KeyValuePair<string, string>((string)args[0], args[1] == null ? "" : args[1].ToString()));
				return this;
			}
			return base.Call(method, args);
		}

		internal string Encode()
		{
			StringBuilder s = new StringBuilder();
			foreach (KeyValuePair<string, string> p in m_values)
			{
				s.Append(s.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(p.Key)).Append('=').Append(Uri.EscapeDataString(p.Value));
			}
			return s.ToString();
		}
	}

	internal class JavaHttpClient : JavaStandIn
	{
		internal const string k_name = "com.turbomanage.httpclient.android.AndroidHttpClient";
		readonly string m_baseUrl;
		int m_connectTimeoutMs = 2000, m_readTimeoutMs = 8000;
		internal JavaHttpClient(string baseUrl) { m_baseUrl = baseUrl ?? ""; }
		internal override string ClassName { get { return k_name; } }

		internal override object Call(string method, object[] args)
		{
			switch (method)
			{
				case "newParams": return new JavaParameterMap();
				case "setConnectionTimeout": m_connectTimeoutMs = System.Convert.ToInt32(args[0]); return null;
				case "setReadTimeout": m_readTimeoutMs = System.Convert.ToInt32(args[0]); return null;
				case "post":
					Post((string)args[0], args[1] as JavaParameterMap, (string)args[2], (string)args[3], (string)args[4]);
					return null;
			}
			return base.Call(method, args);
		}

		// The answer reaches the main thread in a later frame: GameObject.Find(objectName).SendMessage(method, text).
		void Post(string path, JavaParameterMap parameters, string objectName, string successMethod, string errorMethod)
		{
			string url = m_baseUrl.EndsWith("/") && path.StartsWith("/") ? m_baseUrl + path.Substring(1) : m_baseUrl + path;
			string body = parameters == null ? "" : parameters.Encode();
			int timeout = m_connectTimeoutMs + m_readTimeoutMs;
			int generation = EngineLoop.Generation;
			EngineLoop.Track(Task.Run(async () =>
			{
				string method = errorMethod, text;
				try
				{
					using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
					using (StringContent content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded"))
					using (HttpResponseMessage response = await WWW.s_client.PostAsync(url, content, cts.Token))
					{
						text = await response.Content.ReadAsStringAsync();
						if (response.IsSuccessStatusCode)
						{
							method = successMethod;
						}
						else
						{
							text = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				catch (Exception e)
				{
					text = e is OperationCanceledException ? "timeout after " + timeout + " ms" : e.Message;
				}
				EngineLoop.Post(generation, () =>
				{
					GameObject target = GameObject.Find(objectName);
					if (target == null)
					{
						Debug.LogWarning("AndroidHttpClient: no object " + objectName + " for " + method);
						return;
					}
					target.SendMessage(method, text);
				});
			}));
		}
	}
}
