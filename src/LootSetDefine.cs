/*
 * Defines wearable slots and loot sets, and maps between set IDs and loot IDs. Loot IDs are
 * numbered in blocks of 100: set s owns s*100+1 up to s*100+SET_SIZE. GetSetIDFromLootID and
 * GetFirstLootIDFromSetID convert in each direction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class WearableDefine
{
    public Wearable.ESlot m_slotID;
    public GameObject m_lootBoxModel;
    public string m_iconName;
    public Pinball.SoundDictionary.ClipType m_pickupSound;
}

[System.Serializable]
public class LootSetDefine
{
    public static int SET_SIZE = 4; // SHOULD MATCH: SetID below and LootID in LootDefine

    public enum SetID
    {
        ENotInSet = 0,
        EGentleman,
        ERoyal,
        EFemale,
        EFlame,
        EPirate
    };

    public SetID m_setID;
    public GameObject[] m_skins;
    public string m_nameKey;
    public Pinball.SoundDictionary.ClipType m_stingerClip;

    public static SetID GetSetIDFromLootList(List<LootDefine> lootDs)
    {
        // A list counts as a set only when it has exactly SET_SIZE entries that all map to the
        // same set.
        if (!IsFullLootSet(lootDs))
        {
            return SetID.ENotInSet;
        }

        SetID setID = GetSetIDFromLootID(lootDs[0].m_ID);
        foreach (LootDefine l in lootDs)
        {
            if (setID != GetSetIDFromLootID(l.m_ID))
            {
                return SetID.ENotInSet;
            }
        }
        return setID;
    }

    public static bool IsFullLootSet(List<LootDefine> lootDs)
    {
        return ((lootDs != null) && lootDs.Count == SET_SIZE);
    }

    public static List<LootDefine.LootID> GetLootIDListFromSetID(SetID setID)
    {
        List<LootDefine.LootID> lootIDList = new List<LootDefine.LootID>();
        if (setID != SetID.ENotInSet)
        {
            for (int i = 0; i < SET_SIZE; ++i)
            {
                // For ERoyal (2) this yields 201, 202, 203 and 204.
                LootDefine.LootID lootID = (LootDefine.LootID)(GetFirstLootIDFromSetID(setID) + i);
                lootIDList.Add(lootID);
            }
        }
        return lootIDList;
    }

    public static SetID GetSetIDFromLootID(LootDefine.LootID lootID)
    {
        // Integer division maps loot ID 203 to (203 - 1) / 100 = 2, which is ERoyal.
        return (SetID)(((int)lootID - 1) / 100);
    }

    public static LootDefine.LootID GetFirstLootIDFromSetID(SetID setID)
    {
        return (LootDefine.LootID)((int)setID * 100 + 1);
    }
    
    public GameObject GetSkinForLevel(DuckLevelDefine.LevelID levelID)
    {
        // m_skins is indexed by level value, so it needs an entry for each level that is used.
        return m_skins[(int)levelID];
    }

    public string Name
    {
        get { return Localization.instance.Get(m_nameKey); }
    }
}
