/*
 * Shows a challenge star as earned or not by switching between its Checkmark and Background child
 * sprites, which Awake looks up once.
 */
using UnityEngine;

public class UIChallengeStar : MonoBase {

    private UISprite m_enableSprite;
    private UISprite m_disableSprite;

    protected override void Awake()
    {
        base.Awake();

        Transform child = transform.FindChild("Background");
        if (child != null)
        {
            m_disableSprite = child.GetComponent<UISprite>();
        }
        child = transform.FindChild("Checkmark");
        if (child != null)
        {
            m_enableSprite = child.GetComponent<UISprite>();
        }
    }

    public void Toggle(bool flag)
    {
        // Both sprites must have been found in Awake, because Toggle does no null checks.
        m_enableSprite.gameObject.SetActive(flag);
        m_disableSprite.gameObject.SetActive(!flag);
    }
}
