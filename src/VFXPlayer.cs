using UnityEngine;
using System.Collections.Generic;

public class VfxPlayer : MonoSingleton<VfxPlayer> 
{
	[System.Serializable]
	public class ParticleLifeRecord
	{
        public string		m_vfxName;
		public ParticleLife	m_vfxPrefab;
	}

    public List<ParticleLifeRecord>	m_particleLifePrefabs;
	
	
	protected override void Awake()
	{
		MonoSingleton<VfxPlayer>.Create();
	}


    /// <summary>
    /// Without a parent, effects go under this player and the position and rotation are always
    /// applied locally; under a given parent, offsetLocal false applies them in world space.
    /// </summary>
    public void Play(string vfx_name, Vector3 position, Quaternion rotation, Transform parent = null, bool offsetLocal = true)
    {
        if (parent == null) {
            parent = transform;
            offsetLocal = true;
        }

        ParticleLife par = Create(vfx_name, parent);
        if (par != null)
        {
            GameObject parGo = par.gameObject;
            
            // Reset first so a reused pooled effect keeps no offset from its last play.
            parGo.transform.localPosition = Vector3.zero;
            parGo.transform.localRotation = Quaternion.identity;
            if (offsetLocal) 
            {
                parGo.transform.localPosition = position;
                parGo.transform.localRotation = rotation; 
            }
            else
            {
                parGo.transform.position = position;
                parGo.transform.rotation = rotation;
            }
            
            par.PlayAll();
        }
    }
	
	
	
	private ParticleLife Create(string vfx_name, Transform parent)
	{
		ParticleLife ret = null;
		
		ParticleLifeRecord plRecord = m_particleLifePrefabs.Find(pl => pl.m_vfxName == vfx_name);
		if (plRecord == null)
		{
			Debug.LogWarning(string.Format("Missing VFX: {0}", vfx_name));
		}
		else
		{
            //We need to add a VFX_ prefix to the records so that they will not conflict with DespawnChildren()
            string eternalName = string.Format("VFX_{0}", vfx_name);

            //Search the parent's children to see if we have an object we previously spawned
            ParticleLife[] children = parent.gameObject.GetComponentsInChildren<ParticleLife>(true);
            // Includes inactive children, because only inactive ones are free to reuse.
            foreach (ParticleLife child in children)
            {
                //We can reuse it if and only if it has the right name and is not being drawn
                if (child.name.Equals(eternalName) && !child.gameObject.activeSelf)
                {
                    return child;
                }
            }				

			//Assuming that this isn't being called a LOT we can just instantiate all
			ret = UnityEngine.Object.Instantiate(plRecord.m_vfxPrefab) as ParticleLife;
			// Parenting is what lets later calls find this instance for reuse.
			ret.transform.parent = parent;
			ret.transform.name = eternalName;
		}
		
		return ret;
	}
	
	
	//Play all particles
	public void PlayAllVfx(Transform trans)
	{
	    ParticleSystem[] particleSystems = trans.GetComponentsInChildren<ParticleSystem>();
	    for (int i = 0; i<particleSystems.Length; i++)
	    {
			// Rotate if requested;
			if (particleSystems[i].GetComponent<RotationMarker>())
			{
				// Maps the object's yaw of 0..360 degrees to -PI..PI radians, e.g. 90 degrees
				// gives -PI/2.
				particleSystems[i].startRotation =  particleSystems[i].transform.rotation.eulerAngles.y/360 * Mathf.PI * 2 - Mathf.PI;
			}
			
			particleSystems[i].Play();
	    }	
	}
}
