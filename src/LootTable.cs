/*
 * Serializable holder for the loot, loot set, duck level and wearable definition lists.
 */
using System.Collections.Generic;

[System.Serializable]
public class LootTable : MonoBase
{
    public List<LootDefine> m_lootDefines;
    public List<LootSetDefine> m_lootSetDefines;
    public List<DuckLevelDefine> m_duckLevelDefines;
    public List<WearableDefine> m_wearableDefines;
}
