// Stand-in for NGUI 2's Localization: loads the current language's "key = value" file from Resources and looks keys up in it.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	private static Localization s_instance;

	private string m_language = "";
	private Dictionary<string, string> m_dictionary = new Dictionary<string, string>();

	// The one Localization: the scene's, or else a new one on its own object that survives level loads.
	public static Localization instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(Localization)) as Localization;
				if (s_instance == null)
				{
					GameObject go = new GameObject();
					go.name = "_Localization";
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<Localization>();
				}
			}
			return s_instance;
		}
	}

	// Setting it reads the text asset of that name: "key = value" lines; "//" lines and blank lines are skipped.
	public string currentLanguage
	{
		get { return m_language; }
		set
		{
			m_language = value ?? "";
			m_dictionary.Clear();
			TextAsset asset = (m_language.Length > 0) ? Resources.Load(m_language) as TextAsset : null;
			if (asset == null)
			{
				Debug.LogWarning("Localization: no language file '" + m_language + "'");
				return;
			}
			foreach (string rawLine in asset.text.Split('\n'))
			{
				string line = rawLine.TrimStart('\uFEFF').Trim();
				int equals = line.IndexOf('=');
				if (line.StartsWith("//") || equals <= 0)
					continue;
				m_dictionary[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim().Replace("\\n", "\n");
			}
		}
	}

	// The text of the key in the current language, or the key itself when it has none.
	public string Get(string key)
	{
		string value;
		return (key != null && m_dictionary.TryGetValue(key, out value)) ? value : key;
	}
}
