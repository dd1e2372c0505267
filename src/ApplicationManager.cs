/*
 * Sets up application-wide state when the singleton is constructed: a fixed 1280x720 full-screen
 * mode, the on-screen console, a log of device details, and a localization language taken from the
 * Android default locale. DeferedInit is a second step that brings up saving, the HTTP client and
 * localized text. It must run after the BasicHTTPClientInterface component has registered itself.
 * Chapter navigation keeps the current chapter index and the scene that first started a level, and
 * loads scenes through the chapter table.
 */
using UnityEngine;
using System;

/// <summary>
/// This is a catch all class for application wide management (non-game specific)
/// </summary>
public sealed class ApplicationManager : Singleton<ApplicationManager>
{
    const string k_versionNumber = "1.2";

    static string k_defaultLocale = "zh";


    const int k_notGoogleTV = 0;
    const int k_isGoogleTVUnchecked = -1;

    string m_menuSceneName;
    string m_defaultLocale;

    /// <summary>
    /// Three-valued cache for IsGoogleTV. It holds k_isGoogleTVUnchecked until the first read, then
    /// k_notGoogleTV or 1.
    /// </summary>
    int m_googleTVCheck = k_isGoogleTVUnchecked;

    public ApplicationManager()
    {
        Screen.SetResolution(1280, 720, true);
        // Created before DumpSystemInfo and the DefaultLocale setter, which both write to
        // OnscreenConsole.
        Singleton<OnscreenConsole>.Create();

        DumpSystemInfo();

        m_menuSceneName = null;
        PreviousSceneName = null;
        ChapterID = -1;

        // Reads the language code of the Java default locale, such as zh or en, and disposes both
        // Java references afterwards. Assigning the code runs the DefaultLocale setter, which
        // picks the localization language.
        using (AndroidJavaClass javaLocaleClass = new AndroidJavaClass("java.util.Locale"))
        {
            using (AndroidJavaObject javaLocaleObj =  javaLocaleClass.CallStatic<AndroidJavaObject>("getDefault"))
            {
                DefaultLocale = javaLocaleObj.Call<string>("getLanguage");
            }
        }

        
    }

    public void DeferedInit()
    {
        Singleton<SaveLoadManager>.Create();
        // GetInstance returns whatever instance registered itself in
        // BasicHTTPClientInterface.Awake, so that component must already be awake here.
        BasicHTTPClientInterface.GetInstance().StartUp();
        Singleton<FileSystem>.Instance.LoadText();

        if (IsGoogleTV)
        {
            OnscreenConsole.Log("Optimization -- Identified Google TV");
        }

        if (Debug.isDebugBuild)
        {
            OnscreenConsole.Log("Optimization -- Development Build");
            OnscreenConsoleView.IsVisible = true;
        }

        OnscreenConsole.Log(string.Format("Localization -- Locale: {0} Language is set to {1}", m_defaultLocale, Localization.instance.currentLanguage));
    }

    public void StartLevelWithChapter(string levelName, int chapterID)
    {
        // Only the first call records a menu scene. The scene loaded when a level is first started
        // becomes the target of every later ReturnToMainMenu.
        if (m_menuSceneName == null)
        {
            m_menuSceneName = Application.loadedLevelName;
        }

        ChapterID = chapterID;
        string scene = Singleton<EntityDefine>.Instance.GetChapterByIndex(ChapterID).SceneName;
        Application.LoadLevel(scene);
    }

    public void StartNextChapter()
    {
        // After the last chapter (the end-of-level dialog) the game goes back to the menu.
        if (ChapterID + 1 >= Singleton<EntityDefine>.Instance.m_chapterTable.Count)
        {
            ReturnToMainMenu();
            return;
        }
        // Example: with four chapters in the table and ChapterID 3, the test 3 + 1 >= 4 sends the
        // player to the menu; with ChapterID 2 this loads the scene of chapter 3.
        ChapterID = ChapterID + 1;
        string scene = Singleton<EntityDefine>.Instance.GetChapterByIndex(ChapterID).SceneName;
        Application.LoadLevel(scene);
    }

    public bool ReturnToMainMenu()
    {
        // Returns false and loads nothing until StartLevelWithChapter has recorded a menu scene.
        bool returnToMenu = false;

        if (m_menuSceneName != null)
        {
            Application.LoadLevel(m_menuSceneName);
            returnToMenu = true;
        }

        return (returnToMenu);
    }

    public int ChapterID { get; set; }
    public string PreviousSceneName { get; set; }

    public string DefaultLocale {
        get { 
            // Codes shorter than two characters read back as k_defaultLocale.
            if (m_defaultLocale.Length < 2)
            {
                return k_defaultLocale;
            }
            return m_defaultLocale; 
        }
        private set 
        { 
            m_defaultLocale = value;

            // The comparison ignores case, so ZH and zh both select simplifiedchinese. Any other
            // code falls through to englishus and is logged.
            if (string.Equals(m_defaultLocale, "zh", StringComparison.OrdinalIgnoreCase))
            {
                Localization.instance.currentLanguage = "simplifiedchinese";
            }
            else if (string.Equals(m_defaultLocale, "en", StringComparison.OrdinalIgnoreCase))
            {
                Localization.instance.currentLanguage = "englishus";
            }
            else
            {
                Localization.instance.currentLanguage = "englishus";
                Debug.Log("Language " + m_defaultLocale + " not recognized");
            }

            OnscreenConsole.Log("Language -- Start language: " + Localization.instance.currentLanguage.ToString());
        }
    }

    void DumpSystemInfo()
    {
        OnscreenConsole.Log("SystemInfo -- Device Model: " + SystemInfo.deviceModel.ToString());
        OnscreenConsole.Log("SystemInfo -- Device Name: " + SystemInfo.deviceName.ToString());
        OnscreenConsole.Log("SystemInfo -- Device Type: " + SystemInfo.deviceType.ToString());
        OnscreenConsole.Log("SystemInfo -- Device ID: " + SystemInfo.deviceUniqueIdentifier.ToString());
        OnscreenConsole.Log("SystemInfo -- Device Graphics Device Vendor: " + SystemInfo.graphicsDeviceVendor.ToString());
        OnscreenConsole.Log("SystemInfo -- Device Graphics Device Version: " + SystemInfo.graphicsDeviceVersion.ToString());
        OnscreenConsole.Log("SystemInfo -- Ducks Version Number: " + VersionNum);
    }

    /*
     * true if this application is running on a GoogleTV
     */
    public bool IsGoogleTV
    {
        get
        {
            if(m_googleTVCheck == k_isGoogleTVUnchecked)
            {
                // A case-sensitive substring test on SystemInfo.deviceModel, run once; later reads
                // use the cached value.
                m_googleTVCheck = SystemInfo.deviceModel.Contains("google") ? 1 : k_notGoogleTV;
            }
            return (m_googleTVCheck > k_notGoogleTV);
        }
    }

    public string VersionNum
    {
        get
        {
            if (k_versionNumber.Length == 0)
            {
                return "1.0";
            }
            return k_versionNumber;
        }
    }
}
