/*
 * Holds two ordered lists of catch thresholds with scores, read from a component on a loaded
 * prefab, and picks the entry matching a catch count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * DuckCatchDefine
 */
public class DuckCatchDefine : MonoBase
{
    [Serializable]
    public class DuckCatchInfo
    {
        public int m_number;
        public int m_score;
    }


    public List<DuckCatchInfo> m_preReturnCatches;
    public List<DuckCatchInfo> m_returnCatches;


    /// <summary>
    /// Returns the first entry, in list order, whose m_number is at least catchNumber, so the lists
    /// must be sorted ascending: with numbers 3, 5 and 10, catchNumber 4 gives the entry for 5 and
    /// 11 gives null.
    /// </summary>
    public DuckCatchInfo GetDuckCatchInfo(bool isDuringReturn, int catchNumber)
    {
        List<DuckCatchInfo> catchList = isDuringReturn ? m_returnCatches : m_preReturnCatches;

        foreach (var c in catchList)
        {
            if (c.m_number >= catchNumber)
            {
                return c;
            }
        }

        return null;
    }
    
}
