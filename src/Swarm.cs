/*
 * Owns the flock: one Swarm spawns the fish from the "fish" resource, gives each the same wall
 * box, and in FixedUpdate runs every boid every delaycountReset fixed steps. Boids read their
 * tuning values from it through GetInstance.
 */
using UnityEngine;
using System.Collections.Generic;

class Swarm : MonoBehaviour
{
    private static Swarm mInstance;

    private List<Boid> boids = new List<Boid>();

    private static float width = 1000.0f;
    private static float height = 1000.0f;
    private static float length = 1000.0f;

    private static int fishCount = 10;

    public int delaycount;
    public float neighborhoodRadius = 100.0f;
    public float maxSpeed = 4.0f;
    public float maxSteerForce = 0.1f;
    public bool avoidWalls = true;
    public int delaycountReset = 1;

    public float alignmentMultiplier = 1.0f;
    public float cohesionMultiplier = 2.0f;
    public float seperationtMultiplier = 5.0f;


    public static Swarm GetInstance()
    {
        return mInstance;
    }

    public void Awake()
    {
        // A second Swarm destroys its own GameObject; the first stays as the instance and its root
        // object survives scene loads.
        if (mInstance != null && mInstance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            mInstance = this;
            DontDestroyOnLoad(transform.root.gameObject);
        }
    }

    /// <summary>
    /// Uniform between the bounds; the arguments may come in either order.
    /// </summary>
    public static float random(float minV, float maxV)
    {
        return minV + UnityEngine.Random.value * (maxV - minV);
    }

    private void Start()
    {
        float midX = width / 2;
        float midY = height / 2;
        float midZ = length / 2;
        GameObject prefab = (GameObject)UnityEngine.Resources.Load("fish");
        for (int i = 0; i < fishCount; i++)        
        {
            // Spawns fall within 100 units of the box centre, 400..600 per axis at the default
            // size.
            float tX = random(midX - 100, midX + 100);
            float tY = random(midY - 100, midY + 100);
            float tZ = random(midZ - 100, midZ + 100);
            
            GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
            go.transform.parent = this.transform;
            Boid boid = go.GetComponent<Boid>();
            boid.SetPosn(new Vector3(tX, tY, tZ));
            boids.Add(boid);
        }
        foreach (Boid b in boids)
        {
            b.SetWalls(new Vector3(0, 0, 0),new Vector3(width,height,length));
        }
        delaycount = delaycountReset;
    }

    void FixedUpdate()
    {
        // With delaycountReset 3, boids run every third fixed step; Run goes in list order, so
        // later boids see earlier ones' moved positions.
        delaycount--;
        if (delaycount <= 0)
        {
            delaycount = delaycountReset;
            foreach (Boid b in boids)
            {
                b.Run(boids);
            }
        }
    }
}
