/*
 * Shows the player's trophies in pages of 14 nodes, 2 rows by 7 columns, moving by whole pages.
 * Update fills the current page one slot at a time: it draws that slot's trophy and then waits
 * until the node is no longer busy before moving on. Nothing is drawn until ChangePage has created
 * the nodes. ChangePage moves the page base by 14 in the given direction and restarts filling from
 * slot 0, but it does nothing while a node is still busy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITrophyPanel : MonoBehaviour
{
    private const int k_rowsPerPage = 2;
    private const int k_columnsPerPage = 7;

	public UIDuckTrophyNode m_duckTrophyNodePrefab;
	public Vector3 m_iconOffset;
	public Vector3 m_iconScale = new Vector3(1.0f, 1.0f, 1.0f);

	public UISprite m_forwardNavigationButton;
	public UISprite m_backwardNavigationButton;
	
	public UILabel m_completedDucksLabel;

	private List<UIDuckTrophyNode> m_trophyNodes;
	private UIDuckTrophyNode m_busyTrophyNode;
	private int m_indexOnPage;
	private int m_baseIndexInPage;

	public void ChangePage(int direction)
	{
		if(CanChangePage(direction))
		{
			if(m_busyTrophyNode == null)
			{
				//  Incase we went to the next page without ever trying to fetch all
				//	stats for the current one.  This will take care of instantiating
				//  the widgets for the nodes on the current page only.
				InstantiateNodes();	

				m_busyTrophyNode = null;

				m_indexOnPage = 0;
				// For example, direction 1 from base 0 gives base 14, so slot 0 then shows trophy
				// 14.
				m_baseIndexInPage += (direction *  k_rowsPerPage * k_columnsPerPage);
				
				DrawNavigationButtons();
				
				m_completedDucksLabel.text = SaveLoadManager.Instance.CurrentProfile.PlayerTrophyProgress.Trophies.Count.ToString();
			}
		}
	}
	
	public bool CanChangePage(int direction)
	{
		if(direction > 0)
		{
			
			// Moving forward is allowed only while trophies remain beyond this page. With 20
			// trophies, base 0 passes because 20 > 14, but base 14 fails because 20 > 28 is false.
			return SaveLoadManager.Instance.CurrentProfile.PlayerTrophyProgress.Trophies.Count > ((k_rowsPerPage * k_columnsPerPage) + m_baseIndexInPage);
		}
		else if(direction < 0)
		{
			return m_baseIndexInPage > 0;
		}
		
		// Direction 0 always counts as allowed, so ChangePage(0) redraws the current page from
		// slot 0.
		return true;
	}

	public void Update()
	{
		//update our stuff
		if(m_busyTrophyNode == null)
		{
			if(m_trophyNodes != null)
			{
				int currentIndex = m_indexOnPage + m_baseIndexInPage;
				// Filling stops after the 14th slot, and only ChangePage resets m_indexOnPage.
				if(m_indexOnPage  < (k_rowsPerPage) * (k_columnsPerPage))
				{
					PlayerTrophy trophy = null;
					
					m_busyTrophyNode = m_trophyNodes[m_indexOnPage];
					if(currentIndex < SaveLoadManager.Instance.CurrentProfile.PlayerTrophyProgress.Trophies.Count)
					{
						trophy = SaveLoadManager.Instance.CurrentProfile.PlayerTrophyProgress.Trophies[currentIndex];
					}
					
	  				// Slots past the end of the trophy list are still drawn and shown, with a null
	  				// trophy.
	  				m_busyTrophyNode.Draw(trophy);
		 			m_busyTrophyNode.gameObject.SetActive(true);

					++m_indexOnPage;
	 			}
			}
		}
		else if(!m_busyTrophyNode.IsBusy)
        {
            m_busyTrophyNode = null;
        }
	}
	
	private void DrawNavigationButtons()
	{
		if(m_backwardNavigationButton != null)
		{
			m_backwardNavigationButton.gameObject.SetActive(CanChangePage(-1));
		}
		
		if(m_forwardNavigationButton != null)
		{
			m_forwardNavigationButton.gameObject.SetActive(CanChangePage(1));
		}
	}

	private void InstantiateNodes()
	{
		if(m_trophyNodes == null)
		{
			m_trophyNodes = new List<UIDuckTrophyNode>();

			for(int i = 0; i != k_rowsPerPage * k_columnsPerPage; ++i)
			{
				if(m_duckTrophyNodePrefab != null)
				{
					// Node 9 falls in row 1, column 2, so its local position is (2 × offset.x,
					// offset.y, offset.z).
					Vector3 position = new Vector3(m_iconOffset.x * GetColumnForNode(i), 
					                               m_iconOffset.y * GetRowForNode(i), 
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
	
	private int GetRowForNode( int nodeIndex)
	{
		return nodeIndex / k_columnsPerPage;
	}
	
	private int GetColumnForNode(int nodeIndex)
	{
		return nodeIndex % k_columnsPerPage;
	}
}
