/*
 * Spawns flying nodes that carry points from a world object to a HUD target. AddToScore passes the
 * amount through the game controller first, and it sends a node to the experience meter only when
 * the returned amount is positive. AddDuckBonus sends its whole amount to the duck bonus panel
 * during the duck return phase, and to the experience meter at all other times.
 */
using System.Collections.Generic;
using UnityEngine;
using Pinball;

//really this should be a pool for all fly nodes but I only have one type

//now it was changed to handle the diffrent target types
public class UIFlyingNodeController : MonoSingleton<UIFlyingNodeController>
{
	public List<UIFlyingNode> m_nodeList = new List<UIFlyingNode>();
	
	public void AddToScore(int scoreDelta, Transform trans, UIFlyingNode.Type type)
	{
		scoreDelta = MonoSingleton<GameController>.Instance.AddToScore(scoreDelta);
		if (scoreDelta > 0)
		{
			IUIFlyingNodeTarget t = MonoSingleton<UIHudController>.Instance.m_xpMeter;
			MonoSingleton<UIFlyingNodeController>.Instance.Move2Object3D(trans.gameObject, t, type, scoreDelta);
		}
	}

	public void AddDuckBonus(int duckScore, Transform trans, UIFlyingNode.Type type)
	{
        IUIFlyingNodeTarget sendTo;
        
        if (MonoSingleton<GameController>.Instance.IsDuckReturnPhase)
        {
            sendTo = MonoSingleton<UIHudController>.Instance.m_duckBonusPanel;
        }
        else 
        {
            sendTo = MonoSingleton<UIHudController>.Instance.m_xpMeter;
        }
        
		MonoSingleton<UIFlyingNodeController>.Instance.Move2Object3D(trans.gameObject, sendTo, type, duckScore);
		
	}
	
	void Move2Object3D(GameObject obj_from, IUIFlyingNodeTarget obj_to, UIFlyingNode.Type type, int scoreAmount)
	{
		// The type is used as a list index, so m_nodeList must hold one prefab per type in enum
		// order. A type equal to the list length is turned away here.
		if (type == (UIFlyingNode.Type)m_nodeList.Count)
		{
			return;
		}
		
		UIFlyingNode nodeClone = ObjectCacheManager.Spawn<UIFlyingNode>(m_nodeList[(int)type], obj_from.transform.position, Quaternion.identity);
	
		nodeClone.SetDestination(obj_to, scoreAmount);
	}
}
