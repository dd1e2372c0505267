/*
 * Relays a trigger hit on this child collider, by reflection, to every MonoBase component whose
 * type has an OnTriggerEnter method, on both the parent and the other object.
 */
using UnityEngine;
using System.Reflection;
using System;

public class CollisionTriggerForwarder : MonoBehaviour
{
	protected static void forwardToMethod(GameObject go, string name, params System.Object[] args)
	{
		if(go == null)
		{
			return;
		}
		MonoBase[] monoBases = go.GetComponents<MonoBase>();
		foreach(MonoBase mb in monoBases)
		{
			Type t = mb.GetType();
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			MethodInfo method = t.GetMethod(name, flags);
			if(method != null)
			{
				method.Invoke(mb, args);
			}
		}
	}
	private void OnTriggerEnter(Collider other)
	{
		forwardToMethod(transform.parent.gameObject, "OnTriggerEnter", other);
		// The other side is handed the parent's collider rather than this child's.
		forwardToMethod(other.gameObject, "OnTriggerEnter", transform.parent.GetComponent<Collider>());
	}
}
