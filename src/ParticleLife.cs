/*
 * Plays or stops all child particle systems together and deactivates the object once none are
 * alive. Awake collects the systems once, and Update keeps them in sync every frame.
 */
using UnityEngine;

public class ParticleLife : MonoBehaviour {
    public ParticleSystem[] m_particles;

    // Use this for initialization
	void Awake () {
        // Only active children found at Awake are included, so systems added later are ignored.
        m_particles = gameObject.GetComponentsInChildren<ParticleSystem>(false);
	}

    // Update is called once per frame
	void Update () {
        if (!IsAlive())
        {
            // done lifetime
            gameObject.SetActive(false);
        }
        else
        {
            foreach(ParticleSystem ps in m_particles)
            {
                // For marked systems, the Y angle is mapped to radians in [-π, π), so Y=90 gives
                // π/2 - π = -π/2.
                if (ps.GetComponent<RotationMarker>())
                {
                    // explicitly set rotation
                    ps.startRotation = ps.transform.rotation.eulerAngles.y/360*Mathf.PI*2 - Mathf.PI;
                }
            }
        }
	}

    public void PlayAll()
    {
        // Activating the object first lets Update resume its lifetime check.
        gameObject.SetActive(true);
        foreach (ParticleSystem ps in m_particles)
        {
            ps.Play();
        }
    }

    public void StopAll()
    {
        foreach (ParticleSystem ps in m_particles)
        {
            ps.Stop();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// An empty array counts as dead.
    /// </summary>
    bool IsAlive()
    {
        foreach (ParticleSystem ps in m_particles)
        {
            if (ps.IsAlive())
                return true;
        }
        return false;
    }
}
