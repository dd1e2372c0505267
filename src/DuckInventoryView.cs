/*
 * Builds the duck's visible model under the "duck_custom" child: one body prefab whose name starts
 * with "duck_", plus spawned decorator objects parented to bones inside that body. UpdateLootSkin
 * swaps the body and re-resolves the bone transforms. AddDecorator must come after it, because
 * until then the bone fields are null. Bodies and decorators are spawned and despawned through
 * ObjectCacheManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DuckInventoryView : MonoBehaviour
{
    //From the buttom up 
    private static string s_headBone    = "Root/Stomach/Chest/Head/Hat";
    /// <summary>
    /// The bone paths are relative to the "duck_" body object, not to this transform.
    /// </summary>
    private static string s_eyesBone    = "Root/Stomach/Chest/Head/Glasses";
    private static string s_beardBone   = "Root/Stomach/Chest/Head/Beard";
    private static string s_neckBone    = "Root/Stomach/Chest/Necklace";
    private static string s_chinBone    = "Root/Stomach/Chest/Head/Chin";
    
    
    /// <summary>
    /// Spawned decorator instances, used to look them up by name on removal.
    /// </summary>
    private List<GameObject>	m_lootDecors;
    
    private Transform           m_duckCustom;
    private Transform           m_headTransform;
    private Transform           m_eyesTransform;
    private Transform           m_beardTransform;
    private Transform           m_neckTransform;
    private Transform           m_chinTransform;


    private void Awake()
    {
        m_lootDecors = new List<GameObject>();
        m_duckCustom = transform.FindChild("duck_custom");

        // Holds -1 until UpdateLootSkin first stores a set ID.
        CurrentSetId = (LootSetDefine.SetID)(-1);
    }


    public LootSetDefine.SetID CurrentSetId { get; set; }


    public void AddDecorator(GameObject decor, Wearable.AttachPoint ap)
    {
        // The decorator spawns at this view's pose, then is re-parented to the bone for its attach
        // point and zeroed there.
        GameObject lootD = ObjectCacheManager.Spawn<GameObject>(decor, transform.position, transform.rotation);

        switch(ap)
        {
            case Wearable.AttachPoint.HEAD:
                lootD.transform.parent = m_headTransform;
                break;
            case Wearable.AttachPoint.EYES:
                lootD.transform.parent = m_eyesTransform;
                break;
            case Wearable.AttachPoint.BEARD:
                lootD.transform.parent = m_beardTransform;
                break;
            case Wearable.AttachPoint.NECK:
                lootD.transform.parent = m_neckTransform;
                break;
            case Wearable.AttachPoint.CHIN:
                lootD.transform.parent = m_chinTransform;
                break;
        }

        UnifyLocalTransform(ref lootD);
        m_lootDecors.Add(lootD);        
    }
    
    
    public void RemoveDecoratorWithName(string name)
    {
        // Only the first instance whose name contains the given text is removed. A name that
        // occurs inside another decorator's name can therefore match that one instead.
        GameObject decoToRemove = m_lootDecors.Find(d => d.name.Contains(name));
            
        if (decoToRemove != null)
        {
            ObjectCacheManager.Despawn(decoToRemove, 0f);
            m_lootDecors.Remove(decoToRemove);
        }
    }
	
	
	public void UpdateLootSkin(LootSetDefine.SetID setid, DuckLevelDefine.LevelID duckLevelID)
	{
		//Cache the current set id
		CurrentSetId = setid;
		
        //Grab the skin which belongs to the id and change the 3D model accordingly
        GameObject body = Singleton<EntityDefine>.Instance.GetLootSkinBySetId(setid, duckLevelID);
		
		// Remove the old duck.
		foreach (Transform child in m_duckCustom)
		{
			// The old body is detached before despawning so that FindBone no longer sees it. The
			// loop breaks at once, so only the first "duck_" child is removed.
			if (child.name.StartsWith("duck_")) 
			{
				child.parent = null;
				ObjectCacheManager.Despawn(child.gameObject, 0f);
				break;
			}
		}
		
		// Create the duck and attach it.
        GameObject newBody = ObjectCacheManager.Spawn<GameObject>(body, Vector3.zero, Quaternion.identity);
 		newBody.transform.parent = m_duckCustom;
		UnifyLocalTransform(ref newBody);
		// The bones must be re-resolved against the new body. Otherwise the later decorators would
		// attach to the despawned body's bones.
		ResetBones();
    }
	
	
	private void ResetBones()
	{
        m_headTransform = FindBone(s_headBone);
        m_eyesTransform = FindBone(s_eyesBone);
        m_beardTransform = FindBone(s_beardBone);
        m_neckTransform = FindBone(s_neckBone);
        m_chinTransform = FindBone(s_chinBone);	
	}
    
    
    /// <summary>
    /// Returns null if there is no "duck_" child or the path is not found under it.
    /// </summary>
    private Transform FindBone(string bone)
    {
        foreach (Transform child in m_duckCustom)
        {
            if (child.name.StartsWith("duck_")) 
            {
                return child.FindChild(bone);
            }
        }
        return null;
    }


    private void UnifyLocalTransform(ref GameObject de)
    {
        de.transform.localPosition 	= Vector3.zero;
        de.transform.localScale 	= Vector3.one;
        de.transform.localRotation 	= Quaternion.identity;
    }
}
