/*
 * Queues messages and shows them one at a time through the UILeafHint on the child named
 * hint_node. The next message is taken only once that hint has stopped playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMessagePanel : MonoBehaviour 
{
    private UILeafHint m_hintNode;
    protected List<string> m_messageQueue;
    
    void Awake()
    { 
        Transform hintTransform = transform.Find("hint_node");
        
        if (hintTransform) 
        {
            m_hintNode = hintTransform.GetComponent<UILeafHint>();   
        }
       
        m_messageQueue = new List<string>();
    }
    
	public void PushMessage(string msg)
	{
        m_messageQueue.Add(msg);
	}
    
    void Update()
    {
        // This requires the hint_node child, because m_hintNode is used here without a check.
        if (m_messageQueue.Count > 0 && !m_hintNode.IsPlaying)
            ShowHint(m_messageQueue.PopFront());    
    }
        
	public void ShowHint(string msg)
	{
       m_hintNode.ShowHint(msg);
	}
    
}
