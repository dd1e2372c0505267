/*
 * Slot values are distinct powers of two, combinable with bitwise OR. Attach points name the bone
 * a worn item is parented to.
 */
using UnityEngine;

public class Wearable
{
    public enum ESlot
    {
        NONE    = 0,
        HEAD    = 1, // 2^0
        EYES    = 2, // 2^1
        BEARD   = 4, // 2^2
        NECK    = 8, // 2^3
    }

    public enum AttachPoint
    {
        HEAD = 0,
        EYES,
        BEARD,
        NECK,
        CHIN,
    }

    public ESlot        m_slot;
    public AttachPoint  m_attachPoint;
}
