/*
 * Fills one or two loot entries into a panel that starts hidden, setting each sub-panel's name,
 * set name and icon. It then restarts every tween under that sub-panel and under the whole panel,
 * and shows them. OnEndOfAnimation hides the panel again.
 */
using System;
using UnityEngine;

public class UILootInfoPanel : MonoBehaviour
{
	void Awake()
	{
		gameObject.SetActive(false);
	}
	
	[Serializable]
	public class LootSubPanel
	{
		public Transform root;
		public UILabel m_lootName;
		public UILabel m_setName;
		public UISprite m_lootIcon;
	}
	
	public LootSubPanel[] m_subPanels;
	
	/// <summary>
	/// m_subPanels needs at least two entries, and lootD1 must be non-null.
	/// </summary>
	public void ShowWithLootInfo(LootDefine lootD1, LootDefine lootD2)
	{
		ShowPanel(m_subPanels[0], lootD1);
		
		// show or hide the second panel based on if we have a two-loot info case
		if (lootD2 != null) {
			ShowPanel(m_subPanels[1], lootD2);
		}
		else {
			m_subPanels[1].root.gameObject.SetActive(false);
		}
		StartAnimations(transform);
	}
	
	private void ShowPanel(LootSubPanel subPanel, LootDefine lootD)
	{
		subPanel.m_lootName.text = lootD.Name;
		subPanel.m_setName.text = Singleton<EntityDefine>.Instance.GetLootSetByID(lootD.m_setID).Name;
		subPanel.m_lootIcon.spriteName = lootD.m_icon;
		StartAnimations(subPanel.root);
	}
	
	private void StartAnimations(Transform root) {
		// Passing true also collects tweeners on inactive objects, so hidden sub-panels get reset
		// before they are activated below.
		UITweener[] tweeners = root.gameObject.GetComponentsInChildren<UITweener>(true);
		foreach ( UITweener t in tweeners )
		{
			t.Reset();
			t.Play(true);	
		}
		root.gameObject.SetActive(true);
	}
	
	public void OnEndOfAnimation() {
		gameObject.SetActive(false);
	}
}
