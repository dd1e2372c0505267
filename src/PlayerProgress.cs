/*
 * Per-chapter and per-level progress records. A level lists its chapters, found by index or ID,
 * and each chapter keeps its lock state, loot and scores.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class PlayerChapterProgress
{
    private int m_lastScore = 0;
    public PlayerChapterProgress()
    {
        LastScore = 0;
        ScoreRecord = 0;
        // New chapters start locked; PlayerProfile.Reset unlocks the first chapter of each level.
        IsLocked = true;
        ChapterID = 0;
    }
    
    public int ChapterID
    {
        get;
        set;
    }

    public int ScoreRecord
    {
        get;
        set;
    }

    public bool IsLocked
    {
        get;
        set;
    }

    public List<LootDefine.LootID> Loots
    {
        get;
        set;
    }

    public int LastScore
    {
        get { return m_lastScore; }
        set
        {
            // Only a higher score raises the record: with a record of 500, setting 700 makes it
            // 700, while a later 300 leaves it at 700.
            if (value > ScoreRecord)
                ScoreRecord = value;

            m_lastScore = value;
        }
    }
}

[System.Serializable]
public class PlayerLevelProgress
{
    public PlayerLevelProgress()
    {
        ChapterProgress = new List<PlayerChapterProgress>();
    }

    public int LevelID
    {
        get;
        set;
    }

    public List<PlayerChapterProgress> ChapterProgress
    {
        get;
        set;
    }

    public void AddChapter(PlayerChapterProgress newChapter)
    {
        ChapterProgress.Add(newChapter);
    }

    public PlayerChapterProgress GetChapterProgressByIndex(int index)
    {
        return ChapterProgress[index];
    }

    public PlayerChapterProgress GetChapterProgressByID(int ID)
    {
        // Returns null when no chapter has this ID.
        return ChapterProgress.Find(r => r.ChapterID.Equals(ID));
    }

    public PlayerChapterProgress CurrentChapterProgress
    {
        get;
        set;
    }
}
