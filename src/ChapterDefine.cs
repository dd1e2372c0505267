/*
 * Holds the data for one chapter: its ID, the ID of the level it belongs to, a localization key
 * for its name, the scene and transform names used for it, and the loot sets it offers. Every
 * field is set from outside, as EntityDefine does when it builds its chapter table.
 */
using System.Collections.Generic;

/**
 * ChapterDefine
 */
public class ChapterDefine
{
    private int m_ID;
    private int m_levelID;
    private string m_chapterNameKey;
    private List<LootSetDefine.SetID> m_lootSets;
    private string m_sceneName;
    private string m_transformName;
    

    public int ChapterID 
    {
        set { m_ID = value; }
        get { return m_ID; }
    }

    public int LevelID
    {
        set { m_levelID = value; }
        get { return m_levelID; }
    }

    public string ChapterNameKey
    {
        get { return m_chapterNameKey; }
        set { m_chapterNameKey = value; }
    }
    public string ChapterName
    {
        // Looked up through Localization on every read, so the result follows the current language
        // and nothing is cached here.
        get { return Localization.instance.Get(ChapterNameKey); }
    }

    public string SceneName
    {
        get { return m_sceneName; }
        set { m_sceneName = value; }
    }
    public string TransformName
    {
        get { return m_transformName; }
        set { m_transformName = value; }
    }


    public List<LootSetDefine.SetID> LootSets
    {
        get { return m_lootSets; }
        set { m_lootSets = value; }
    }
}
