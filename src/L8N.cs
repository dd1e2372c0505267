/*
 * Loads a localization table, either from a cached JSON file opened through FileSystem or by
 * downloading it from the online base URL, and serves text by key for the current language. Init
 * tries the cache first and falls back to Download, which decodes the response, installs it
 * through JSONDoc and writes it back to the cache path. Assigning JSONDoc rebuilds the
 * key-to-position map from the "lang" row and selects English. Lookups that find no text return
 * the key itself.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

// Loads the localized text file and provides text from a table.
// Example usage: L8N.Get("Game_Title");
public class L8N : Singleton<L8N>
{
    const string COL_KEYS = "lang";
    const string INVALID_KEY = "SKIP";
    const string FILENAME_CACHE = "_json/l8n.txt";
    const string DEFAULT_LANG = "en";

    const string FL_DEFAULT = "?force_level=0";
    const string FL_COND_GET = "?force_level=1";
    const string FL_GET = "?force_level=2";

    JSONDocument<string, L8NSubDocument> m_doc = null;
    bool m_isReady = false;

    /// <summary>
    /// Maps each text key to its position in every language's list, built by initDoc from the
    /// "lang" row.
    /// </summary>
    protected Dictionary<string, int> m_textKeyCache = new Dictionary<string, int>();
    string m_language = string.Empty;
    List<string> m_currentLang = new List<string>();

    public static string Get(string key)
    {
        return Instance[key];
    }

    public static string Format(string key, params object[] args)
    {
        return string.Format(Get(key), args);
    }

    public string Language
    {
        get { return m_language; }
        set
        {
            if (m_language != value)
            {
                m_language = value.ToLower();
                L8NSubDocument outSet;
                // An unknown language still updates m_language but leaves m_currentLang on the
                // previously selected list.
                if (m_doc.m_data.TryGetValue(m_language, out outSet))
                {
                    m_currentLang = outSet.m_data;
                }
                else
                {
                    DebugExt.Error("Invalid language: " + m_language);
                }
            }
        }
    }

    public string this[string key]
    {
        get
        {
            string val = string.Empty;
            int index;

            // The bounds check covers language lists shorter than the "lang" row.
            if (m_textKeyCache.TryGetValue(key, out index) && index < m_currentLang.Count)
            {
                val = m_currentLang[index];
            }

            // Empty entries count as missing, so for example Get("Game_Title") yields "Game_Title"
            // plus a warning.
            if (val == string.Empty)
            {
                DebugExt.Warning("Failed to find localized text [" + m_language + "]: " + key);
                return key;
            }
            else
            {
                return val;
            }
        }
    }

    protected JSONDocument<string, L8NSubDocument> JSONDoc
    {
        get { return m_doc; }
        set
        {
            m_doc = value;
            initDoc();
        }
    }

    public bool IsReady { get { return m_isReady; } }

    void initDoc()
    {
        m_textKeyCache.Clear();
        // Clearing the language makes the setter below see a change, so m_currentLang is reloaded
        // from the new document.
        m_language = string.Empty;

        L8NSubDocument langs;
        if (m_doc.m_data.TryGetValue(COL_KEYS, out langs))
        {
            // Positions start at 2 and "SKIP" entries don't advance them; for example
            // ["SKIP","SKIP","A","B"] maps A to 2 and B to 3.
            int i = 2;

            foreach (string key in langs.m_data)
            {
                if (key == INVALID_KEY)
                    continue;

                try
                {
                    // i++ is evaluated before Add throws, so a duplicate key still uses up a
                    // position and later keys keep theirs.
                    m_textKeyCache.Add(key, i++);
                }
                catch (System.ArgumentException e)
                {
                    // hmm. Let's let those free spaces be free.
                    DebugExt.Warning("Trouble adding " + key + "\n" + e.ToString());
                }
            }
        }
        else
        {
            Debug.LogError("Unable to load localized text index");
        }

        Language = DEFAULT_LANG;

        m_isReady = true;
    }

    protected void Download(string httpArgs = "")
    {
        // IsReady stays false if the request fails, because the error path returns before JSONDoc
        // is assigned.
        m_isReady = false;

        AsyncWWW http = new AsyncWWW(Rest.Get(Globals.Instance.m_systemSettings.m_onlineSettings.m_urlBase + "/text" + httpArgs));

        http.m_onFinishListeners += delegate(AsyncWork x)
        {
            AsyncWWW curHttp = x as AsyncWWW;

            if (curHttp.m_www.error != null)
            {
                DebugExt.Warning("Unable to update localized data: " + curHttp.m_www.error);
                return;
            }

            Hashtable decodedLocalizedText = MiniJSON.jsonDecode(curHttp.m_www.text) as Hashtable;

            JSONDocument<string, L8NSubDocument> doc = new JSONDocument<string, L8NSubDocument>();
            doc.Extract(decodedLocalizedText);

            // The document is installed before the cache write, so lookups work even if writing
            // the file throws.
            JSONDoc = doc;

            string outFilename = Path.Combine(Application.persistentDataPath, FILENAME_CACHE);
            // Creates the "_json" folder under the persistent path so the first write has
            // somewhere to go.
            Directory.CreateDirectory(Path.GetDirectoryName(outFilename));
            doc.Write(outFilename);

            Debug.Log("Download Complete.");
        };
    }

    public void Init()
    {
        // Check the bundle separately so we don't break this game instance
        DLCBundle<JSONData> bundle = FileSystem.Instance.OpenJSON(FILENAME_CACHE);

        // A null bundle means the cache could not be opened at all; a bundle that fails later also
        // falls back to Download.
        if (bundle == null)
        {
            Download();
        }
        else {
            bundle.m_onFinishListeners += delegate(AsyncWork awork)
            {
                if (awork.isFailed)
                {
                    Download();
                }
                else
                {
                    JSONData local = (awork as DLCBundle<JSONData>).m_object;
                    JSONDoc = local.Extract<JSONDocument<string, L8NSubDocument>>();
                }
            };
        }
    }
}
