/*
 * Serializable definition of one loot item on top of Wearable: its ID, localized name key, owning
 * set, an ability with its value, a weighting (m_gatchaWeighting), an icon and a decor object.
 */
using System;
using UnityEngine;

/**
 * Loot Define
 * 
 * Inherits from wearable define to create a wearable within a loot definition
 */
[Serializable]
public class LootDefine : Wearable
{
    /// <summary>
    /// Values are grouped by set in hundreds, matching the name prefixes: 101 to 104 are the
    /// gentleman items and 501 to 504 the pirate ones; EEmpty is 0.
    /// </summary>
    public enum LootID
    {
        EEmpty = 0,
        EGentlemanBeard = 101,
        EGentlemanGlasses = 102,
        EGentlemanHat = 103,
        EGentlemanTie = 104,
        ERoyalCrown = 201,
        ERoyalGem = 202,
        ERoyalGlasses = 203,
        ERoyalBeard = 204,
        EFemaleLipstick = 301,
        EFemaleGlasses = 302,
        EFemaleHair = 303,
        EFemaleTie = 304,
        EFlameBeard = 401,
        EFlameGlasses = 402,
        EFlameHair = 403,
        EFlameMedal = 404,
        EPirateNoseRing = 501,
        EPirateGoggles = 502,
        EPirateHat = 503,
        EPirateTie = 504
    }

    public LootID m_ID;
    public string m_nameKey;
    public LootSetDefine.SetID m_setID;

    public LootAbility m_ability;
    public float m_abilityValue;    

    public int m_gatchaWeighting;

    public string m_icon;
    public GameObject m_decor;

    public string Name
    {
        // Resolved through Localization on every read.
        get { return Localization.instance.Get(m_nameKey); }
    }
}
