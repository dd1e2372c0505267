using System;
using System.Collections.Generic;

[System.Serializable]
public class PlayerTrophyProgress
{
    private List<PlayerTrophy> m_trophies;

    public PlayerTrophyProgress()
    {
        Trophies = new List<PlayerTrophy>();
    }

    /// <summary>
    /// All trophies.
    /// </summary>
    public List<PlayerTrophy> Trophies
    {
        get { return m_trophies; }
        private set { m_trophies = value; }
    }

    /// <summary>
    /// Add a trophy
    /// </summary>
    public void AddTrophy(LootSetDefine.SetID setID, DuckLevelDefine.LevelID levelID)
    {
        PlayerTrophy newTrophy = null;
        // Every call adds a new entry, even when the same set and level already exist. Count stays
        // at 1.
        newTrophy = new PlayerTrophy(setID, levelID); 
		
        m_trophies.Add(newTrophy);
    }

    /// <summary>
    /// Get the trophy of the given set and color
    /// </summary>
    /// <param name="setID">set id</param>
    /// <param name="levelID">color</param>
    /// <returns>trophy if found; null otherwise</returns>
    public PlayerTrophy GetTrophyBySetAndColor(LootSetDefine.SetID setID, DuckLevelDefine.LevelID levelID)
    {
        // This returns the first match only.
        return m_trophies.Find(r => r.SetID.Equals(setID) && r.LevelID.Equals(levelID));
    }

    public int GetTrophyCountBySet(LootSetDefine.SetID setID)
    {
        int count = 0;
        // The null check covers a deserialized instance whose list was never set.
        if (m_trophies != null)
        {
            foreach (PlayerTrophy trophy in m_trophies)
            {
                if (trophy.SetID.Equals(setID))
                {
                    ++count;
                }
            }
        }
		return count;
    }
}

[System.Serializable]
public class PlayerTrophy
{
    private LootSetDefine.SetID m_setID;
    private DuckLevelDefine.LevelID m_levelID;
    private int m_count;
    private DateTime m_completionDate;

    /// <summary>
    /// Default constructor.  Is being used by serialiation
    /// </summary>
    public PlayerTrophy()
    {
        SetID = LootSetDefine.SetID.ENotInSet;
        LevelID = DuckLevelDefine.LevelID.ELevel0;
        Count = 1;
        CompletionDate = DateTime.Now;
    }

    /// <summary>
    /// Constructor for a trophy of the given set and color
    /// </summary>
    public PlayerTrophy(LootSetDefine.SetID setID, DuckLevelDefine.LevelID levelID)
    {
        SetID = setID;
        LevelID = levelID;
        Count = 1;
        CompletionDate = DateTime.Now;
    }

    /// <summary>
    /// Set id
    /// </summary>
    public LootSetDefine.SetID SetID
    {
        get { return m_setID; }
        set { m_setID = value; }
    }

    /// <summary>
    /// Color
    /// </summary>
    public DuckLevelDefine.LevelID LevelID
    {
        get { return m_levelID; }
        set { m_levelID = value; }
    }

    /// <summary>
    /// Count
    /// </summary>
    public int Count
    {
        get { return m_count; }
        set { m_count = value; }
    }

    /// <summary>
    /// Completion date
    /// </summary>
    public DateTime CompletionDate
    {
        get { return m_completionDate; }
        set { m_completionDate = value; }
    }
}
