/*
 * A node that flies to a target's current world position over one second, starting from where it
 * stood when SetDestination was called and easing in along the way. On arrival it plays a pickup
 * effect and a sound, hands its value to the target and destroys itself. SetDestination must be
 * called before the first Update, because Update reads the target.
 */
using UnityEngine;
using Utility;
using Pinball;
public class UIFlyingNode : MonoBase
{
	public enum Type
	{
		STAR = 0,
		BUBBLE = 1,
		COUNT,
	};
	
	IUIFlyingNodeTarget m_target;
	public int m_value; 
	
	float m_tripTimer;
	float m_tripTime;
	
	Vector3 m_startingPos;
	
	void Update()
	{
		m_tripTimer += Time.deltaTime;
		
		float progress = Mathf.Min(m_tripTimer / m_tripTime, 1.0f);
	
		// The target's position is read every frame, so a target that moves is still reached.
		transform.position = Vector3.Lerp(m_startingPos, m_target.GetWorldPosition(), GameHelpers.EaseIn(progress));
		
		// Adding one frame's time lets the node arrive on the last frame before progress would
		// reach 1.
		if (progress + Time.deltaTime >= 1.0f)
		{
			OnReached();
		}
	}
	
	public void SetDestination(IUIFlyingNodeTarget target, int value)
	{
		m_target = target;
		m_value = value;
		
		m_tripTime = 1.0f;
		m_tripTimer = 0.0f;
		
		m_startingPos = transform.position;
	}
	
	protected virtual void OnReached()
	{
 		MonoSingleton<VfxPlayer>.Instance.Play("pick_up_general", 
                                               transform.position, 
                                               Quaternion.identity);	
		MonoSingleton<UIHudController>.Instance.PlaySound(SoundDictionary.ClipType.UI_SCORE_BUBBLE_HIT);
		m_target.AddValue(m_value);
		GameObject.Destroy(gameObject);	
	}
}
