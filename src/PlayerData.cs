/*
 * Holds the saved player state: level and chapter progress, each brace duck's loot and level,
 * trophies, entitlements, experience and tokens. Reset rebuilds it from the level table with only
 * the first chapter of each level unlocked. FetchDuckInfo copies live duck state into the brace
 * list in launcher, brace, playfield order. Brace.InitDucks later reads the entries back by
 * position, so that order decides which duck gets which entry.
 */
using System;
using System.Collections.Generic;

public class PlayerProfile
{
    public DateTime m_createTime;
    public DateTime m_updateTime;

    public int m_currentLevelIndex;
    public int m_currentChapterID;

    public List<PlayerLevelProgress> m_levelProgress;

    public BraceList m_braceList;

    public PlayerTrophyProgress m_trophyProgress;

    public PlayerEntitlements m_entitlements;
    public PlayerExperience m_playerExperience;

    public int m_tokenCount;

    public void FetchDuckInfo()
    {
        // For example, with one duck in the launcher and two in the brace, slot 0 is filled from
        // the launcher and slots 1 and 2 from the brace.
        List<Duck> allDucks = new List<Duck>();
        allDucks.AddRange(MonoSingleton<Pinball.GameController>.Instance.m_launcher.GetDucks());
        allDucks.AddRange(MonoSingleton<Pinball.GameController>.Instance.m_brace.GetDucks());
        allDucks.AddRange(MonoSingleton<Pinball.GameController>.Instance.m_playfield.GetDucks());

        // A count mismatch is only logged. The copy below still runs, for as many ducks as
        // Brace.m_duckList has slots (Reset sizes it to k_ducksInBraceCount).
        if (allDucks.Count != Globals.k_ducksInBraceCount)
            UnityEngine.Debug.LogError("duck number to save incorrect, please check: "  + allDucks.Count);

        for (int i = 0; i < allDucks.Count && i < Brace.m_duckList.Count; i++)
        {
            Brace.m_duckList[i] = allDucks[i].Inventory.GetDuckInfo();
        }
    }

    public void UnlockChapter(int chapterIndex)
    {
        // The chapter index is zero-based, and the chapter after it is looked up at index + 1; its
        // progress is then found by that chapter's ID. Unlocking chapter 0 opens the next chapter.
        m_currentChapterID = Singleton<EntityDefine>.Instance.GetChapterByIndex(chapterIndex + 1).ChapterID;
        PlayerChapterProgress pData = CurrentLevelProgress.GetChapterProgressByID(m_currentChapterID);

        if (pData != null)
        {
            pData.IsLocked = false;
        }
    }

    public PlayerLevelProgress GetLevelProgressByIndex(int index)
    {
        return m_levelProgress[index];
    }

    public PlayerLevelProgress GetLevelProgressByID(int ID)
    {
        // Find returns null when no level has this ID.
        return m_levelProgress.Find(r => r.LevelID.Equals(ID));
    }

    public PlayerLevelProgress CurrentLevelProgress
    {
        // Indexes m_levelProgress by m_currentLevelIndex, which Reset sets to 0.
        get { return m_levelProgress[m_currentLevelIndex]; }
    }

    public PlayerChapterProgress CurrentChapter
    {
        // The chapter is picked by using GameController.ChapterNumber as an index into the current
        // level, not by m_currentChapterID.
        get { return CurrentLevelProgress.GetChapterProgressByIndex(MonoSingleton<Pinball.GameController>.Instance.ChapterNumber); }
    }

    public PlayerEntitlements PlayerEntitlements
    {
		get 
        {
			// Created on first access when null, so this getter never returns null.
			if (m_entitlements == null)
                m_entitlements = new PlayerEntitlements();

            return m_entitlements; 
        }
    }

    public PlayerExperience PlayerExperience
    {
        get
        {
            if (m_playerExperience == null)
                m_playerExperience = new PlayerExperience();

            return m_playerExperience;
        }
    }

    public PlayerTrophyProgress PlayerTrophyProgress
    {
        get { return m_trophyProgress; }
    }

    public DateTime CreateTime
    {
        get { return m_createTime; }
    }

    public DateTime UpdateTime
    {
        get { return m_updateTime; }
        set
        {
            // The creation time is filled only while it is still MinValue, so the first real
            // update also becomes the creation time.
            if (m_createTime == DateTime.MinValue)
                m_createTime = value;

            m_updateTime = value;
        }
    }

    public void Reset()
    {
        m_createTime = DateTime.MinValue;
        // Going through the setter with MinValue leaves m_createTime at MinValue, so the next
        // UpdateTime assignment stamps both fields.
        UpdateTime = DateTime.MinValue;

        m_currentLevelIndex = 0;
        m_currentChapterID = 0;       
        // A fresh profile starts with one token.
        m_tokenCount = 1;

        m_levelProgress = new List<PlayerLevelProgress>();
        m_braceList = new BraceList();
        m_braceList.Reset();

        m_trophyProgress = new PlayerTrophyProgress();
        m_entitlements = new PlayerEntitlements();
        m_playerExperience = new PlayerExperience();

        for (int i = 0; i < Singleton<EntityDefine>.Instance.m_levelTable.Count; i++)
        {
            PlayerLevelProgress levelProgressData = new PlayerLevelProgress();
            levelProgressData.LevelID = Singleton<EntityDefine>.Instance.m_levelTable[i].LevelID;

            for (int j = 0; j < Singleton<EntityDefine>.Instance.m_levelTable[i].ChapterCount; ++j)
            {
                PlayerChapterProgress chapterData = new PlayerChapterProgress();
                chapterData.ChapterID = Singleton<EntityDefine>.Instance.m_levelTable[i].GetChapterByIndex(j).ChapterID;
                // Only the first chapter of each level starts unlocked.
                chapterData.IsLocked = (j > 0);

                levelProgressData.AddChapter(chapterData);
            }
            m_levelProgress.Add(levelProgressData);
        }
    }

    public BraceList Brace
    {
        get { return m_braceList; }
    }
}

[Serializable]
public class BraceList
{
    [Serializable]
    public class DuckInfo
    {
        public List<LootDefine.LootID> m_loots;
        public DuckLevelDefine.LevelID m_duckLevelID;

        public DuckInfo()
        {
            // A new entry has a null loot list and level ELevel0.
            Set(null, DuckLevelDefine.LevelID.ELevel0);
        }

        public void Set(List<LootDefine.LootID> loots, DuckLevelDefine.LevelID levelID)
        {
            m_loots = loots;
            m_duckLevelID = levelID;
        }
    }

    public List<DuckInfo> m_duckList;

    public BraceList()
    {
        m_duckList = new List<DuckInfo>();
    }

    public DuckInfo GetDuckInfoByIndex(int index)
    {
        return m_duckList[index];
    }

    public static DuckInfo GetFullyDressedDuck(LootSetDefine.SetID setID, DuckLevelDefine.LevelID levelID)
    {
        DuckInfo duckInfo = new DuckInfo();
        if (duckInfo != null)
        {
            // ENotInSet gives an empty loot list; any other set gives all SET_SIZE of its loot
            // IDs.
            duckInfo.Set(LootSetDefine.GetLootIDListFromSetID(setID), levelID);
        }
        return duckInfo;
    }

	public int DuckCount
	{
		get { return m_duckList.Count; }
	}

    public void Reset()
    {
        m_duckList = new List<DuckInfo>();
        // Creates Globals.k_ducksInBraceCount default entries, so the list starts at full size.
        for (int i = 0; i < Globals.k_ducksInBraceCount; ++i)
        {
            m_duckList.Add(new DuckInfo());
        }
    }
}
