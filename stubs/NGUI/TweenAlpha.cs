// Stand-in for NGUI 2's TweenAlpha: tweens the alpha of this object's UIPanel, or else of the first UIWidget in it or its children.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1.0f;
	public float to = 1.0f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float value = Mathf.Lerp(from, to, factor);
		UIPanel panel = GetComponent<UIPanel>();
		UIWidget widget = (panel == null) ? GetComponentInChildren<UIWidget>() : null;
		if (panel != null)
			panel.alpha = value;
		else if (widget != null)
			widget.alpha = value;
	}
}
