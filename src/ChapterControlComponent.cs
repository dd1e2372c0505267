/*
 * Holds a chapter's loot setup and deals loot into its loot boxes. GatchaMachine draws one loot ID
 * per box from a weighted pool. It stores the result on the current chapter of the saved profile,
 * which is where ActualLoots lives. Boxes then claim indices in turn through AssignLootBoxIndex,
 * and read or replace their entry by that index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterControlComponent : MonoBehaviour 
{
	public int m_chapterID;
    public bool m_showLootSeederAtStart = true;
	public List<LootDefine.LootID> m_availableLoot;
    public List<UIDialogBase> m_postChapterPurchaseDialoags;

    public int m_tokenScoreTarget;
    public int m_maxTokenAward;

	/// <summary>
	/// -1 means the loot boxes have not been counted yet; see LootBoxCount.
	/// </summary>
	private int m_lootBoxCount = -1;
	private int m_nextLootBoxIndex = 0;

	public void Reset()
	{
		m_nextLootBoxIndex = 0;
	}

    public void ClearAndInitLoot()
    {
        ActualLoots = new List<LootDefine.LootID>();
        // Adds one EEmpty entry per loot box, replacing whatever list the profile held.
        for (int i = LootBoxCount; i > 0; i--)
        {
            ActualLoots.Add(LootDefine.LootID.EEmpty);
        }
    }

    public List<LootDefine.LootID> GatchaMachine()
    {
        List<LootDefine.LootID> lootPool = new List<LootDefine.LootID>();

        foreach (LootDefine.LootID lootID in m_availableLoot)
        {
            LootDefine loot = Singleton<EntityDefine>.Instance.GetLootByID(lootID);
            // Each available ID goes into the pool as many times as its weighting: weights 3 and 1
            // give a pool of four entries.
            for (int i = loot.m_gatchaWeighting; i > 0; i--)
            {
                lootPool.Add(lootID);
            }
        }

        if (lootPool.Count < LootBoxCount)
        {
            Debug.LogError("Loot Pool is smaller than Loot Box Count!.  Add more loot in chapter");
        }
        else
        {
            // Get N-th Lootbox items
            ActualLoots = new List<LootDefine.LootID>();
            for (int i = LootBoxCount; i > 0; i--)
            {
                // Entries are drawn without replacement, so an ID can fill at most as many boxes
                // as its weighting.
                int rand = RandomExt.Range(0, lootPool.Count);
                LootDefine.LootID lootID = lootPool[rand];
                ActualLoots.Add(lootID);
                lootPool.RemoveAt(rand);
            }
        }

        if (lootPool.Count > 0)
            OnscreenConsole.Log("ChapterController -- Succesfully Ran Gatcha Machine");

        // The save runs even when the pool was too small; in that case ActualLoots keeps its
        // previous contents.
        Singleton<SaveLoadManager>.Instance.Save();

        return ActualLoots;
    }

	public int AssignLootBoxIndex()
	{
		// Post-increment: successive calls return 0, 1, 2 and so on until Reset.
		return m_nextLootBoxIndex++;
	}

	public LootDefine.LootID GetLootForLootBoxWithIndex (int index)
	{
		LootDefine.LootID id = LootDefine.LootID.EEmpty;
		// An index past the end of the list yields EEmpty.
		if (index < ActualLoots.Count)
		{
			id = ActualLoots[index];
		}
		return id;
	}

    public void SetLootForLootBoxWithIndex(int index, LootDefine.LootID lootID)
    {
        ActualLoots[index] = lootID;
    }
	
	private int LootBoxCount
	{
		get 
		{ 
			if (m_lootBoxCount < 0)
			{
				// Counted once, including inactive children, and then cached; Reset does not
				// recount.
				Pinball.Looter[] lootBoxes = transform.gameObject.GetComponentsInChildren<Pinball.Looter>(true);
				m_lootBoxCount = lootBoxes.Length;
			}
			return m_lootBoxCount; 
		}
	}

    public List<LootDefine.LootID> ActualLoots
    {
        get { return Singleton<SaveLoadManager>.Instance.CurrentProfile.CurrentChapter.Loots; }
        private set { Singleton<SaveLoadManager>.Instance.CurrentProfile.CurrentChapter.Loots = value; }
    }
}
