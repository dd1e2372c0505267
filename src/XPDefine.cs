/*
 * Lists experience levels with their full score and token award.
 */
using UnityEngine;
using System.Collections.Generic;

public class XPDefine : MonoBase
{
    [System.Serializable]
    public class XPLevel
    {
        public int m_number;
        public int m_fullScore;
        public int m_tokenAward;
    }

    public List<XPLevel> m_Levels;

    public XPLevel GetXPLevelWithLevelNumber(int levelNumber)
    {
        foreach (XPLevel xpLevel in m_Levels)
        {
            // Returns the first entry in list order whose number is at or above the request: with
            // numbers 1, 2 and 5, asking for 3 gives 5. Past the last entry, the result is null.
            if (xpLevel.m_number >= levelNumber)
            {
                return xpLevel;
            }
        }
        return null;
    }
}
