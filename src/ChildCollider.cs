using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets a piece hear the physics messages of its child colliders. The static Attach calls add
/// one ChildCollider to each child object that has a collider (the parent's own colliders get
/// their messages directly) and store the delegate there; the child's OnTriggerEnter,
/// OnTriggerStay, OnCollisionEnter and OnCollisionStay then call it. Like
/// CollisionTriggerForwarder, but with delegates instead of reflection.
/// </summary>
public class ChildCollider : MonoBehaviour
{
    private Action<Collider> m_onTriggerEnter;
    private Action<Collider> m_onTriggerStay;
    private Action<Collision> m_onCollisionEnter;
    private Action<Collision> m_onCollisionStay;

    // Each returns the number of child colliders hooked (0 when there are none).
    public static int AttachChildEnterDelegate(Transform parent, Action<Collider> onTriggerEnter)
    {
        return Attach(parent, forwarder => forwarder.m_onTriggerEnter += onTriggerEnter);
    }

    public static int AttachChildEnterDelegate(Transform parent, Action<Collision> onCollisionEnter)
    {
        return Attach(parent, forwarder => forwarder.m_onCollisionEnter += onCollisionEnter);
    }

    public static int AttachChildStayDelegate(Transform parent, Action<Collider> onTriggerStay)
    {
        return Attach(parent, forwarder => forwarder.m_onTriggerStay += onTriggerStay);
    }

    public static int AttachChildStayDelegate(Transform parent, Action<Collision> onCollisionStay)
    {
        return Attach(parent, forwarder => forwarder.m_onCollisionStay += onCollisionStay);
    }

    /// <summary>
    /// Inactive children are included. A child with several colliders gets the delegate once, but
    /// each of its colliders counts.
    /// </summary>
    private static int Attach(Transform parent, Action<ChildCollider> hook)
    {
        int count = 0;
        HashSet<ChildCollider> hooked = new HashSet<ChildCollider>();
        foreach (Collider child in parent.GetComponentsInChildren<Collider>(true))
        {
            if (child.gameObject == parent.gameObject)
            {
                continue;
            }
            ChildCollider forwarder = child.GetComponent<ChildCollider>();
            if (forwarder == null)
            {
                forwarder = child.gameObject.AddComponent<ChildCollider>();
            }
            if (hooked.Add(forwarder))
            {
                hook(forwarder);
            }
            count++;
        }
        return count;
    }

    void OnTriggerEnter(Collider other)
    {
        if (m_onTriggerEnter != null) m_onTriggerEnter(other);
    }

    void OnTriggerStay(Collider other)
    {
        if (m_onTriggerStay != null) m_onTriggerStay(other);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (m_onCollisionEnter != null) m_onCollisionEnter(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        if (m_onCollisionStay != null) m_onCollisionStay(collision);
    }
}
