/*
 * Describes one duck level, with its skin and base score multiplier, and steps a level upward,
 * stopping at ELevel4.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DuckLevelDefine
{
    public enum LevelID
    {
        ELevel0 = 0,
        ELevel1,
        ELevel2,
        ELevel3,
        ELevel4,
        ELevelCount
    };

    public LevelID m_levelID;
    public GameObject m_skin;
    public float m_baseScoreMultipler;

    public static LevelID GetNextLevel(LevelID levelID)
    {
        return levelID < LevelID.ELevel4 ? levelID + 1 : levelID;
    }
}
