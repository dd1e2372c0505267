/*
 * Describes a level and keeps the ordered list of chapter IDs added to it; its chapter lookups go
 * through the EntityDefine singleton's chapter table.
 */
using System.Collections.Generic;
using UnityEngine;


/**
 * LevelDefine
 */
public class LevelDefine
{
    public int m_ID;
    public string m_levelName;
    public string m_levelDescription;

    /// <summary>
    /// Chapter IDs in the order AddChapter was called; ChapterCount and GetChapterByIndex use this
    /// list, while GetChapterList filters the global table by level ID instead.
    /// </summary>
    private List<int> m_chapters;

    public LevelDefine()
    {
        m_chapters = new List<int>();
    }

    public int LevelID
    {
        set { m_ID = value; }
        get { return m_ID; }
    }

    public string LevelName
    {
        get { return m_levelName; }
        set { m_levelName = value; }
    }

    
    // =================  public functions  ============

    public ChapterDefine GetChapterByID(int chapterID)
    {
        return Singleton<EntityDefine>.Instance.GetChapterByID(m_ID, chapterID);
    }

    public ChapterDefine GetChapterByIndex(int index)
    {
        // Maps a position in this level's list to a chapter ID, then finds that chapter within
        // this level; an index past ChapterCount throws.
        return Singleton<EntityDefine>.Instance.GetChapterByID(m_ID, m_chapters[index]);
    }

    public List<ChapterDefine> GetChapterList()
    {
        return Singleton<EntityDefine>.Instance.GetChapterListByLevelID(m_ID);
    }

    public void AddChapter(int chapter_id)
    {
        m_chapters.Add(chapter_id);
    }

    public int ChapterCount
    {
        get { return m_chapters.Count; }
    }
}
