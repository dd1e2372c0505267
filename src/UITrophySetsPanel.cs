/*
 * Shows one node per loot set in a single row, and each node is drawn with a trophy built from
 * that set and the player's count for it. Draw creates the nodes on first use and restarts from
 * the first set. Update then draws one set at a time, and it waits until the current node is no
 * longer busy before taking the next one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITrophySetsPanel : MonoBehaviour
{
    private const int k_rowsPerPage = 1;

	public UIDuckTrophyNode m_duckTrophyNodePrefab;
	public Vector3 m_iconOffset;
	public Vector3 m_iconScale = new Vector3(1.0f, 1.0f, 1.0f);
	
	private List<UIDuckTrophyNode> m_trophyNodes;
	private UIDuckTrophyNode m_busyTrophyNode;
	private int m_indexOnPage;
	
	public void Draw()
	{	
	   InstantiateNodes();	

	   m_busyTrophyNode = null;

       m_indexOnPage = 0;
	}

	public void Update()
	{
		//update our stuff
		if(m_busyTrophyNode == null)
		{
			if(m_trophyNodes != null && m_indexOnPage < EntityDefine.Instance.m_lootTable.m_lootSetDefines.Count)
			{
			    LootSetDefine lootSet = EntityDefine.Instance.m_lootTable.m_lootSetDefines[m_indexOnPage];
			    
			    // Sets with ID ENotInSet are skipped but still take up a slot, so node indices stay
			    // aligned with set indices.
			    if(lootSet.m_setID != LootSetDefine.SetID.ENotInSet)
			    {
					m_busyTrophyNode = m_trophyNodes[m_indexOnPage];

	              	// Every set trophy uses level 0; only the set ID and the profile's count for
	              	// that set change from one node to the next.
	              	PlayerTrophy trophy = new PlayerTrophy(lootSet.m_setID, DuckLevelDefine.LevelID.ELevel0);
	              	trophy.Count = SaveLoadManager.Instance.CurrentProfile.PlayerTrophyProgress.GetTrophyCountBySet(lootSet.m_setID);
	              	
  					m_busyTrophyNode.Draw(trophy);
		 			m_busyTrophyNode.gameObject.SetActive(true);
				}

				++m_indexOnPage;
	 		}
		}
		else if(!m_busyTrophyNode.IsBusy)
        {
            m_busyTrophyNode = null;
        }
	}

	private void InstantiateNodes()
	{
		// Nodes are created only once, and only when a prefab is assigned; without them Update
		// draws nothing.
		if(m_trophyNodes == null && m_duckTrophyNodePrefab != null)
		{
			m_trophyNodes = new List<UIDuckTrophyNode>();

			for(int i = 0; i < EntityDefine.Instance.m_lootTable.m_lootSetDefines.Count; ++i)
			{
				// Nodes are spaced by m_iconOffset.x times the set index; for example, set 3 sits
				// at 3 × offset.x.
				Vector3 position = new Vector3(m_iconOffset.x * i, 
				                               m_iconOffset.y, 
				                               m_iconOffset.z);

				GameObject nodeGO = ObjectCacheManager.Spawn<GameObject>(m_duckTrophyNodePrefab.gameObject, transform.position, Quaternion.identity);
				UIDuckTrophyNode node = nodeGO.GetComponent<UIDuckTrophyNode>();

				node.transform.parent = transform;
				node.transform.localPosition = position;
				node.transform.localScale = m_iconScale;
				
				m_trophyNodes.Add(node);
			}
		}
	}
}
