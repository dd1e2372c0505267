/*
 * Base for duck parts: lazily finds and caches the Duck on the same object.
 */
using UnityEngine;

public class DuckComponent : MonoBehaviour
{
	protected virtual void Awake()
	{
		if (MyDuck != null)
		{
		}
	}

	public Duck MyDuck
	{
		get
		{
			if (m_duck == null)
			{
				m_duck = gameObject.GetComponent<Duck>();
			}
			return m_duck;
		}
	}

	private Duck m_duck;
}
