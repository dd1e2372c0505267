/*
 * Holds player profiles and two global settings in a SaveData object, written to and read from
 * profiles.xml under Application.persistentDataPath with XmlSerializer. Save and Load do nothing
 * until IsEnabled is set. Load swaps in the file's data when it deserializes with a version equal
 * to SAVE_DATA_VERSION, and otherwise starts from fresh data. The manager's members forward to
 * whichever SaveData is current, so values set before a Load are replaced by it. LoadCount lets
 * LoadOnce skip later loads.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class SaveLoadManager : Singleton<SaveLoadManager>
{
    /// <summary>
    /// XmlSerializer writes these public fields and needs the public parameterless constructor
    /// below. m_profiles stays null until Init or deserialization fills it.
    /// </summary>
    [XmlRoot("SaveData")]
    public class SaveData
    {
        public int m_saveDataVersionNumber;
        public List<PlayerProfile> m_profiles;
        public int m_currentPlayerIndex;

        public int m_purchaseAcceptanceCount;           // increments when the user clicks okay in the code successful dialog
        public bool m_okToTransmitTelemetry;            // true unless the user opts out of transmitting

        public SaveData() { }

        public void Init()
        {
            // Fresh data carries the current version and starts with MAX_PLAYERS reset profiles,
            // the first one selected, no purchase acceptances and telemetry allowed.
            m_saveDataVersionNumber = SAVE_DATA_VERSION;
            m_profiles = new List<PlayerProfile>();
            m_currentPlayerIndex = 0;

            for (int i = 0; i < MAX_PLAYERS; i++)
            {
                CreateNewProfile();
            }

            m_purchaseAcceptanceCount = 0;
            m_okToTransmitTelemetry = true;
        }

        public void Save(string path)
        {
            // Stamps the current profile's UpdateTime just before writing; FileMode.Create
            // overwrites any existing file.
            CurrentProfile.UpdateTime = DateTime.Now;

            var serializer = new XmlSerializer(typeof(SaveData));
            using (var stream = new FileStream(path, FileMode.Create))
            {
                serializer.Serialize(stream, this);
            }
        }

        public static SaveData Load(string path)
        {
            var serializer = new XmlSerializer(typeof(SaveData));
            var settings = new XmlReaderSettings();
            // With no resolver, the reader does not fetch external resources that the file refers
            // to.
            settings.XmlResolver = null;
            using (var stream = new FileStream(path, FileMode.Open))
            using (var reader = XmlReader.Create(stream, settings))
            {
                return serializer.Deserialize(reader) as SaveData;
            }
        }

        internal PlayerProfile CreateNewProfile()
        {
            // Returns null once MAX_PLAYERS profiles exist, so Init's loop ends with exactly
            // MAX_PLAYERS.
            if (m_profiles.Count >= MAX_PLAYERS)
            {
                return null;
            }

            PlayerProfile newProfile = new PlayerProfile();
            newProfile.Reset();
            m_profiles.Add(newProfile);

            return newProfile;
        }

        internal bool CheckVersionNumber(int versionNumber)
        {
            return (m_saveDataVersionNumber == versionNumber);
        }

        internal PlayerProfile GetProfileData(int ind)
        {
            if (ind >= m_profiles.Count)
            {
                return null;
            }

            return m_profiles[ind];
        }

        internal PlayerProfile CurrentProfile
        {
            get
            {
                // An out-of-range index logs an error and yields null instead of throwing.
                if (m_currentPlayerIndex < 0 || m_currentPlayerIndex >= m_profiles.Count)
                {
                    Debug.LogError("Player Index Not Set");
                    return null;
                }
                return m_profiles[m_currentPlayerIndex];
            }
        }

        internal bool SetCurrentPlayerIndex(int index)
        {
            // An invalid index leaves the selection unchanged and returns false.
            if (index >= 0 && index < m_profiles.Count)
            {
                m_currentPlayerIndex = index;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Load discards a saved file whose version differs from this value and uses fresh data
    /// instead.
    /// </summary>
    public static int SAVE_DATA_VERSION = 1003;

    public static int MAX_PLAYERS = 3;

    private bool m_saveLoadEnabled;
    private SaveData m_saveData;

    private string m_saveFile;
    /// <summary>
    /// Set for the duration of a write; a Save that begins while it is set returns without writing.
    /// </summary>
    private bool m_isSavingLock;

    public int LoadCount { get; private set; }

    public SaveLoadManager()
    {
        // Until InitSaveData or Load runs, this SaveData has no profile list.
        m_saveData = new SaveData();
        m_saveFile = Application.persistentDataPath + "/profiles.xml";
        m_isSavingLock = false;

        OnscreenConsole.Log("SaveLoad -- Initialized");
    }

    public PlayerProfile GetPlayerProfile(int playerIndex)
    {
        return m_saveData.GetProfileData(playerIndex);
    }

    public void ResetPlayerProfile(int playerIndex)
    {
        OnscreenConsole.Log(string.Format("SaveLoad -- Player Profile #{0} Reset", playerIndex));
        PlayerProfile profile = m_saveData.GetProfileData(playerIndex);
        profile.Reset();
    }

    public bool SetCurrentPlayerIndex(int index)
    {
        OnscreenConsole.Log(string.Format("SaveLoad -- Player #{0} Selected", index));
        return m_saveData.SetCurrentPlayerIndex(index);
    }

    /// <summary>
    /// program wide access to the current profile
    /// </summary>
    internal PlayerProfile CurrentProfile
    {
        get
        {
            return m_saveData.CurrentProfile;
        }
    }

    public int PurchaseAcceptanceCount
    {
        get { return m_saveData.m_purchaseAcceptanceCount; }
        set { m_saveData.m_purchaseAcceptanceCount = value; }
    }

    public bool OKToTransmitTelemetry
    {
        get { return m_saveData.m_okToTransmitTelemetry; }
        set { m_saveData.m_okToTransmitTelemetry = value; }
    }

    public bool IsEnabled
    {
        get { return m_saveLoadEnabled; }
        set
        {
            m_saveLoadEnabled = value;
            if (m_saveLoadEnabled)
            {
                OnscreenConsole.Log("SaveLoad -- Save Load Is Enabled");
            }
        }
    }

    public void InitSaveData()
    {
        m_saveData = new SaveData();
        m_saveData.Init();
        OnscreenConsole.Log("SaveLoad -- Init Save Data");
    }

    public void Save()
    {
        if (IsEnabled && !m_isSavingLock)
        {
            m_isSavingLock = true;

            // Failures are logged and not rethrown; the lock is released either way.
            try
            {
                m_saveData.Save(m_saveFile);
                OnscreenConsole.Log("SaveLoad -- Successfully wrote save data to " + m_saveFile);
            }
            catch (Exception ex)
            {
                OnscreenConsole.Log("SaveLoad Error -- Failed to write save data!");
                OnscreenConsole.Log("SaveLoad Error -- info: " + ex.Message);
            }
            m_isSavingLock = false;
        }
    }

    public void Load()
    {
        if (IsEnabled)
        {
            bool isSaveLoadSuccessfull = false;

            if (File.Exists(m_saveFile))
            {
                try
                {
                    // Every failure path below leaves isSaveLoadSuccessfull false, including an
                    // exception after m_saveData was cleared. InitSaveData then replaces the data,
                    // so an enabled Load never leaves m_saveData null.
                    m_saveData = null;
                    m_saveData = SaveData.Load(m_saveFile);
                    OnscreenConsole.Log("SaveLoad Success -- Read Save Data From " + m_saveFile);

                    // Data that deserialized but carries another version is dropped like a failed
                    // read.
                    isSaveLoadSuccessfull = m_saveData.CheckVersionNumber(SAVE_DATA_VERSION);

                    if (!isSaveLoadSuccessfull)
                    {
                        OnscreenConsole.Log("SaveLoad Error -- Failed to verify version number in saved data!");
                    }
                }
                catch (Exception ex)
                {
                    OnscreenConsole.Log("SaveLoad Error -- Can't deserialize the old saved data");
                    OnscreenConsole.Log("SaveLoad Error -- Info: " + ex.Message);
                }
            }
            else
            {
                OnscreenConsole.Log("SaveLoad Error -- Could not find save file: " + m_saveFile);
            }

            if (!isSaveLoadSuccessfull)
            {
                InitSaveData();
            }
            // Fresh data counts as loaded too, so LoadOnce does not throw away what the player
            // chose since.
            LoadCount++;
        }
    }

    public void LoadOnce()
    {
        if (LoadCount == 0)
        {
            Load();
        }
    }
};
