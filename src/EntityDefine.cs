/*
 * Central lookup for game definitions, reached as Singleton<EntityDefine>. Its constructor builds
 * the level and chapter tables in code, then loads a prefab from Resources and takes the loot, XP
 * and duck-catch definitions from components on it. The Get methods search these tables by index
 * or ID, and LevelDefine calls back into this class through the singleton to resolve its chapters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/**
 * EntityDefine
 */
public class EntityDefine : Singleton<EntityDefine>
{
    /// <summary>
    /// Prefix for tier name localization keys, joined with the tier number in
    /// GetTierNameFromNumber.
    /// </summary>
    private const string k_tierKeyPrefix = "tier_name_";
    
    public List<ChapterDefine> m_chapterTable;
    public List<LevelDefine> m_levelTable;
    public LootTable m_lootTable;
    public XPDefine m_xpDefine;
    public DuckCatchDefine m_duckCatchDefine;

    /// <summary>
    /// Resources path of the prefab whose components supply the loot, XP and duck-catch tables.
    /// </summary>
    private string m_dataPath = "data_define";

    // =============   constructor  ===============

    public EntityDefine()
    {
        InitLevelChapterTable();
        // Requires a GameObject at this Resources path; each GetComponent below yields null if
        // that component is absent, and the later lookups through it would then fail.
        GameObject tableObj = (GameObject)Resources.Load(m_dataPath, typeof(GameObject));
        m_lootTable = tableObj.GetComponent<LootTable>();
        m_xpDefine = tableObj.GetComponent<XPDefine>();
        m_duckCatchDefine = tableObj.GetComponent<DuckCatchDefine>();
    }

    /// <summary>
    /// Creates one level with ID 0 and four chapters with IDs 0 to 3, all tied to that level, each
    /// with its own scene, transform name and loot sets.
    /// </summary>
    private void InitLevelChapterTable()
    {   
        m_levelTable = new List<LevelDefine>();
        m_chapterTable = new List<ChapterDefine>();

        LevelDefine level = new LevelDefine();
        // The level is added before its fields are set; the list holds a reference, so the later
        // assignments still show in the table.
        m_levelTable.Add(level);
        level.LevelID = 0;
        level.LevelName = "level_1";

        ChapterDefine chapter = new ChapterDefine();
        m_chapterTable.Add(chapter);
        chapter.ChapterID = 0;
        chapter.LevelID = level.LevelID;
        chapter.ChapterNameKey = "chapter_name_1";
        chapter.LootSets = new List<LootSetDefine.SetID>() { LootSetDefine.SetID.EGentleman };
        chapter.SceneName = "level_1_1";
        chapter.TransformName = "chapter_1";

        // The same variable is reused for each chapter; each one is already in the table, so
        // reassigning it loses nothing.
        chapter = new ChapterDefine();
        m_chapterTable.Add(chapter);
        chapter.ChapterID = 1;
        chapter.LevelID = level.LevelID;
        chapter.ChapterNameKey = "chapter_name_2";
        chapter.LootSets = new List<LootSetDefine.SetID>() { LootSetDefine.SetID.EPirate };
        chapter.SceneName = "level_1_2";
        chapter.TransformName = "chapter_2";

        chapter = new ChapterDefine();
        m_chapterTable.Add(chapter);
        chapter.ChapterID = 2;
        chapter.LevelID = level.LevelID;
        chapter.ChapterNameKey = "chapter_name_3";
        chapter.LootSets = new List<LootSetDefine.SetID>() { LootSetDefine.SetID.EFlame };
        chapter.SceneName = "level_1_3";
        chapter.TransformName = "chapter_3";

        chapter = new ChapterDefine();
        m_chapterTable.Add(chapter);
        chapter.ChapterID = 3;
        chapter.LevelID = level.LevelID;
        chapter.ChapterNameKey = "chapter_name_4";
        chapter.LootSets = new List<LootSetDefine.SetID>() { LootSetDefine.SetID.EFemale,
                                                                        LootSetDefine.SetID.ERoyal };
        chapter.SceneName = "level_1_4";
        chapter.TransformName = "chapter_4";

        // Registers the chapter IDs on the level in order, so LevelDefine.GetChapterByIndex(2)
        // resolves to chapter ID 2.
        level.AddChapter(0);
        level.AddChapter(1);
        level.AddChapter(2);
        level.AddChapter(3);
    }

    // ================ public functions  ================

    public LevelDefine GetLevelByIndex(int index)
    {
        // Plain list indexing: an index outside the table throws rather than returning null.
        return m_levelTable[index];
    }

    public LevelDefine GetLevelByID(int ID)
    {
        // Find returns null when no level has this ID.
        return m_levelTable.Find(r => r.LevelID.Equals(ID));
    }

    public ChapterDefine GetChapterByIndex( int index )
    {
        return m_chapterTable[index];
    }

    public ChapterDefine GetChapterByID(int levelID, int chapterID)
    {
        // Chapter IDs are matched only within the given level, so the same chapter ID may exist
        // under another level.
        List<ChapterDefine> chapterList = GetChapterListByLevelID(levelID);

        return chapterList.Find(r => r.ChapterID.Equals(chapterID));
    }

    public List<ChapterDefine> GetChapterListByLevelID(int levelID)
    {
        return m_chapterTable.FindAll(r => r.LevelID.Equals(levelID));
    }

    public LootDefine GetLootByID(LootDefine.LootID ID)
    {
        return m_lootTable.m_lootDefines.Find(r => r.m_ID.Equals(ID));
    }

    public WearableDefine GetWearableBySlot(Wearable.ESlot slot)
    {
        return m_lootTable.m_wearableDefines.Find(r => r.m_slotID.Equals(slot));
    }

    public LootSetDefine GetLootSetByID(LootSetDefine.SetID setID)
    {
        return m_lootTable.m_lootSetDefines.Find(r => r.m_setID == setID);
    }

    public LootSetDefine GetLootSetByLootID(LootDefine.LootID ID)
    {
        LootDefine loot = GetLootByID(ID);
        // Throws if no loot has this ID, since the null result is dereferenced.
        return GetLootSetByID(loot.m_setID);
    }

    public GameObject GetLootSkinBySetId(LootSetDefine.SetID setID, DuckLevelDefine.LevelID duckLevelID)
    {
        var lootSet = m_lootTable.m_lootSetDefines.Find(r => r.m_setID == setID);
        // A set ID missing from the loot table makes the skin call throw for the same reason.
        return lootSet.GetSkinForLevel(duckLevelID);
    }

    public float GetScoreMultiplierFromDuckLevel(DuckLevelDefine.LevelID duckLevelID)
    {
        DuckLevelDefine levelDef = m_lootTable.m_duckLevelDefines.Find(r => r.m_levelID == duckLevelID);
        // Returns the multiplier stored for this duck level; a level missing from the table
        // throws.
        return levelDef.m_baseScoreMultipler;
    }
    
    public string GetTierNameFromNumber(int tierNumber)
    {
        // For tierNumber 3 the key is "tier_name_3".
        string key = string.Format("{0}{1}", k_tierKeyPrefix, tierNumber);
        return Localization.instance.Get(key);
    }
}
