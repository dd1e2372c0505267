/*
 * Stores the names of entitled tiers; adding does not check for duplicates, and a tier is entitled
 * if it is listed.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerEntitlements
{

	public List<string> m_tiers;

	public PlayerEntitlements ()
	{
		m_tiers = new List<string>();
	}
				
	public void AddTierEntitlement(string tierName)
	{
		m_tiers.Add(tierName);
	}

	public bool GetEntitlementForTier(string tierName)
	{
		return m_tiers.Contains(tierName);
	}
}
