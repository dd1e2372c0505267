/*
 * Keeps one ParticleLife per DuckVFXType, indexed by the enum value and sized by COUNT. Awake
 * stops them all. StartSwimming stops nesting and starts the swimming and splashing effects.
 */
using UnityEngine;

public class DuckVfx : MonoBehaviour
{
    public enum DuckVFXType
    {
        SWIMMING = 0,
        SPLASHING,
        CATCHING,
        NESTING,
        COUNT
    }

    public ParticleLife[] m_VFXList = new ParticleLife[(int)DuckVFXType.COUNT];

    private void Awake()
    {
        StopAllVFX();
    }

    public void StartVFXOfType(DuckVFXType dType)
    {
        m_VFXList[(int)dType].PlayAll();
    }

    public void StopVFXOfType(DuckVFXType dType)
    {
        m_VFXList[(int)dType].StopAll();
    }


    public void StopAllVFX()
    {
        foreach(ParticleLife par in m_VFXList)
        {
            par.StopAll();
        }
    }
    
    
    public void StartSwimming()
    {
        StopVFXOfType(DuckVfx.DuckVFXType.NESTING);
        StartVFXOfType(DuckVfx.DuckVFXType.SWIMMING);
        StartVFXOfType(DuckVfx.DuckVFXType.SPLASHING);
    }
}
