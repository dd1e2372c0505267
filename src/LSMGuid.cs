using System;
using UnityEngine;


[Serializable]
public class LSMGuid
{
    [SerializeField] private string m_GuidString;

    [SerializeField] private Guid m_Guid;


    public LSMGuid()
    {
        // Each construction makes a new id and keeps its string form alongside it.
        m_Guid = Guid.NewGuid();
        m_GuidString = m_Guid.ToString();
    }

    // The engine saves only the string, so the id is read back from it.
    public Guid guid
    {
        get { return new Guid(m_GuidString); }
    }

    public string guidStr
    {
        get { return m_GuidString; }
    }
}
