/*
 * Fades all child UIWidgets in or out over 0.2 seconds of real time when SetVisible changes
 * visibility, and can stretch one named child sprite horizontally. A nonzero m_transitionStartTime
 * marks a fade in progress, and Update clears it once the fade completes.
 */
using UnityEngine;

public class UIButtonAlpha : MonoBehaviour {
    public bool m_isVisible             = true;
    public string m_buttonNameToScale   = "size_1";

	private UIWidget[] m_tweenTargets;
	private float m_transitionStartTime;
	private float m_transitionTime		= 0.2f;

	public void SetButtonScale(float scaleRatio)
	{
		ScaleChildWithName(m_buttonNameToScale, scaleRatio);
	}

	public void Update()
	{
		if (m_transitionStartTime != 0.0f)
		{
			float endAlpha 				= m_isVisible ? 1.0f : 0.0f;
			// Real time is used, so the fade still runs when the time scale is zero.
			float timeLerp 				= Mathf.Clamp((Time.realtimeSinceStartup - m_transitionStartTime) / m_transitionTime, 0.0f, 1.0f);
			// Fades from the opposite alpha; for example, hiding at 0.1 s in gives Lerp(1, 0, 0.5)
			// = 0.5.
			var alpha 					= Mathf.Lerp(1.0f - endAlpha, endAlpha, timeLerp);

			// Perform tween on child objects
			if (m_tweenTargets == null)
			{
				// The widget list, including inactive children, is cached on the first fade, so
				// children added later are not faded.
				m_tweenTargets 			= gameObject.GetComponentsInChildren<UIWidget>(true);
			}
			if (m_tweenTargets != null)
			{
				foreach (var widget in m_tweenTargets)
				{
					widget.alpha 		= alpha;
				}
			}

			// Tween complete
			if (timeLerp == 1.0f)
			{
				m_transitionStartTime 	= 0.0f;
			}
		}
	}

	public void SetVisible(bool isVisible)
	{
		// Repeated calls with the current value don't restart the fade.
		if (m_isVisible != isVisible)
		{
			m_transitionStartTime 		= Time.realtimeSinceStartup;
			m_isVisible 				= isVisible;
		}
	}

	private void ScaleChildWithName(string name, float scaleRatio)
	{
		var sprite 				        = GetChildWithName(name);
		if (sprite != null)
		{
			var scale 			        = sprite.transform.localScale;
			// Only x is multiplied, and the effect accumulates, so two calls with 2 give four
			// times the width.
			scale.x 			        *= scaleRatio;
			sprite.transform.localScale = scale;
		}
	}

	private void OffsetChildWithName(string name, float offset)
	{
		var sprite 				        = GetChildWithName(name);
		var local 				        = sprite.transform.localPosition;
		local.x 				        = offset;
		sprite.transform.localPosition  = local;
	}

	private UIWidget GetChildWithName(string name)
	{
		return Utility.GameHelpers.GetChildWithName<UISprite>(transform, name);
	}
}
