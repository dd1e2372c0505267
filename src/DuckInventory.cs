/*
 * Tracks the loot a duck wears and its level, and mirrors that loot as decorator objects on the
 * DuckInventoryView of the same GameObject. Init loads a saved DuckInfo, and GetDuckInfo turns the
 * current state back into one. PickUpLoot swaps whatever loot shares a slot with the new one. When
 * the set is full, it replaces the loot with the set's own loot list and rebuilds the body skin.
 * LevelUp records a trophy, clears the loot and advances the level. Awake must run before any
 * other call, because it creates the list and caches the view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DuckInventory : DuckComponent 
{
    /// <summary>
    /// Each entry should have a matching decorator in m_view, which is removed by matching the name
    /// of the loot's decor prefab.
    /// </summary>
    private List<LootDefine> 		m_loots;
    
    //Duck level
	private DuckLevelDefine.LevelID	m_duckLevelID;
    
    //Duck hat related
    private DuckInventoryView       m_view;


    protected override void Awake() 
    {
        m_loots = new List<LootDefine>();
        m_view = gameObject.GetComponent<DuckInventoryView>();
    }


    /// <summary>
    /// The level is reset first, and UpdateLootSetSkin then stores the saved level. ClearLoots runs
    /// before the list is replaced, so the previous loot's decorators are removed.
    /// </summary>
    public void Init(BraceList.DuckInfo duckInfo)
    { 
        m_duckLevelID = DuckLevelDefine.LevelID.ELevel0;

        ClearLoots();

        // Null or empty saved loot gives a fresh empty list. Otherwise each ID is resolved through
        // EntityDefine.
        if (duckInfo.m_loots != null && duckInfo.m_loots.Count != 0)
        {
            m_loots = duckInfo.m_loots.ConvertAll<LootDefine>( input => Singleton<EntityDefine>.Instance.GetLootByID(input) );
        }
        else
        {
            m_loots = new List<LootDefine>();
        }
        UpdateLootSetSkin(duckInfo.m_duckLevelID);
    }


    /// <summary>
    /// Stores loot IDs rather than definitions, so the result can be passed back into Init.
    /// </summary>
    public BraceList.DuckInfo GetDuckInfo()
    {
        BraceList.DuckInfo ret = new BraceList.DuckInfo();
        
        ret.m_loots = m_loots.ConvertAll<LootDefine.LootID>( input => input.m_ID );
        ret.m_duckLevelID = m_duckLevelID;

        return ret;
    }
    
    
    /// <summary>
    /// Returns the loot displaced from the same slot, lootD itself when refused because a set is
    /// complete, or null when nothing was displaced or lootD is null.
    /// </summary>
    public LootDefine PickUpLoot(LootDefine lootD)
    {
        LootDefine ret = null;

        if (lootD != null)
        {
            //We don't pick it up if the duck already wears a complete loot set
            if (!HasCompleteLootSet())
            {
                //Automatically drop any other loot at the same slot
                ret = GetLootInSlot(lootD.m_slot);
                if (ret != null)
                {
                    m_view.RemoveDecoratorWithName(ret.m_decor.name);
					m_loots.Remove(ret);						
                }

                //Now pick up the new loot
                m_loots.Add(lootD);
                m_view.AddDecorator(lootD.m_decor, lootD.m_attachPoint);  

                //A loot set is ready to use
                if (HasFullLootSet())
                {
                    //Clean the duck
                    ClearLoots();

                    //Get a set of new loots based on the set we have collected
                    List<LootDefine.LootID> setList = LootSetDefine.GetLootIDListFromSetID(lootD.m_setID);
                    // After ClearLoots, the set's full loot list replaces the collected pieces.
                    // UpdateLootSetSkin then re-adds a decorator for each one.
                    m_loots = setList.ConvertAll<LootDefine>( input => Singleton<EntityDefine>.Instance.GetLootByID(input) );

                    //Apply the new set of loots
                    UpdateLootSetSkin(m_duckLevelID);

                    //Plays stinger SFX for completing a set
                    MyDuck.Sounds.PlayStinger();
                    
                    //Charged loot effect
                    Pinball.NoneTriggerEffectPlayer vfx = GetComponent<Pinball.NoneTriggerEffectPlayer>();
                    // The effect plays only when the new list maps to a known set.
                    if (vfx != null && HasCompleteLootSet()) vfx.PlayVfx("OnSetCompleted");
                }

                MyDuck.DuckPhoto.IsDirty = true;
            }
            else
            {
                // can't pick it up, return it back
                ret = lootD;
            }
        }    
        return ret;
    }
    
    
    
    /// <summary>
    /// The order matters. Decorators are removed before the body swap, because UpdateLootSkin
    /// despawns the old body and re-resolves the bones. Re-adding them afterwards attaches them to
    /// the new body.
    /// </summary>
    private void UpdateLootSetSkin(DuckLevelDefine.LevelID duckLevelID)
    {
        if (m_loots != null)
        {
            LootSetDefine.SetID setID = GetLootSet();
            
            foreach(LootDefine l in m_loots)
            {
                m_view.RemoveDecoratorWithName(l.m_decor.name);
            }

            m_view.UpdateLootSkin(setID, duckLevelID);
            //Update the duck level
            m_duckLevelID = duckLevelID;
            
            MyDuck.OnResetSkin();

            foreach(LootDefine l in m_loots)
            {
                m_view.AddDecorator(l.m_decor, l.m_attachPoint);
            }
        }
    }


    /// <summary>
    /// Slots are bit flags, so a query of HEAD|EYES (3) matches a HEAD loot (1) because 3&amp;1 is
    /// 1. The first match in list order wins, and NONE (0) never matches.
    /// </summary>
    private LootDefine GetLootInSlot(Wearable.ESlot slot)
    {
        foreach(LootDefine lootD in m_loots)
        {
            if ((lootD.m_slot & slot) != 0)
            {
                return lootD;
            }
        }
        return null;
    }


    public bool HasLoot(LootDefine lootD)
    {
        return m_loots.Contains(lootD);
    }
    
    
    public bool HasCompleteLootSet()
    {
        return (GetLootSet() != LootSetDefine.SetID.ENotInSet);
    }


    public bool HasFullLootSet()
    {
        return LootSetDefine.IsFullLootSet(m_loots);
    }


	public LootSetDefine.SetID GetLootSet()
	{
		return LootSetDefine.GetSetIDFromLootList(m_loots);
	}


	/// <summary>
	/// The trophy is recorded before ClearLoots, while GetLootSet still sees the collected loot.
	/// The skin update afterwards uses an empty list.
	/// </summary>
	public void LevelUp()
    {
		Singleton<SaveLoadManager>.Instance.CurrentProfile.PlayerTrophyProgress.AddTrophy(GetLootSet(), m_duckLevelID);
		ClearLoots();
		UpdateLootSetSkin(DuckLevelDefine.GetNextLevel(m_duckLevelID));
    }


    private void ClearLoots()
    {
        if (m_loots != null)
        {
            foreach(LootDefine l in m_loots)
            {
                m_view.RemoveDecoratorWithName(l.m_decor.name);
            }

            m_loots.Clear();
            MyDuck.DuckPhoto.IsDirty = true;
        }
    }
	
	
	/// <summary>
	/// Loot multipliers are added to the level's base value. For example, a base of 1.0 with two
	/// 0.5 loots gives 2.0.
	/// </summary>
	public float GetScoreMultiplierFromLoot()
	{
        float score = Singleton<EntityDefine>.Instance.GetScoreMultiplierFromDuckLevel(m_duckLevelID);

        foreach(LootDefine lootD in m_loots)
        {
            if (lootD.m_ability == LootAbility.EScoreMultiplier)
            {
				score += lootD.m_abilityValue;
            }
        }
		
		return score;
    }
}
