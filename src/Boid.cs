/*
 * Moves one fish in a flock and places its GameObject in the scene. Each Run step adds wall pushes
 * and the weighted alignment, cohesion and separation forces to acc, drops the vertical part,
 * integrates acc into vel and pos, wraps pos across the walls, then maps pos from the wall box
 * into the transform's small scene range. Tuning values come from the Swarm singleton, so Swarm
 * must exist before Run, and SetWalls must set the box first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class Boid : MonoBehaviour
{

    public Vector3 pos;
    public Vector3 vel;
    public Vector3 acc;
    public Vector3 ali;
    public Vector3 coh;
    public Vector3 sep;
    float h;
    float t;
    public float heightL;
    public float widthL;
    public float lengthL;

    public float heightH = 100.0f;
    public float widthH = 100.0f;
    public float lengthH = 100.0f;
    
    /// <summary>
    /// Half of each wall extent, set by SetWalls and read only by TrueD.
    /// </summary>
    public float halfW;
    public float halfH;
    public float halfL;

    public float x;
    public float y;
    public float z;

    public Boid(Vector3 inPos)
    {
        pos = new Vector3();
        pos = inPos;
        vel = new Vector3(Swarm.random(-1.0f, 1.0f), Swarm.random(-1.0f, 1.0f), 0.0f);
        acc = new Vector3(0.0f, 0.0f, 0.0f);
    }

    public Boid(Vector3 inPos, Vector3 inVel)
    {
        pos = new Vector3();
        pos = inPos;

        vel = new Vector3();
        vel = inVel;
        acc = new Vector3(0.0f, 0.0f);
    }

    public void SetPosn(Vector3 inPos)
    {
        pos = new Vector3();
        pos = inPos;
        
        // Each velocity component is uniform in -1..1; random(1, -1) covers the same range in
        // reverse.
        vel = new Vector3(Swarm.random(-1.0f, 1.0f), Swarm.random(-1.0f, 1.0f), Swarm.random(1.0f, -1.0f));
        acc = new Vector3(0.0f, 0.0f, 0.0f);
    }

    public void SetWalls(Vector3 corner1, Vector3 corner2)
    {
        heightL = corner1.y;
        heightH = corner2.y;
        widthL = corner1.x;
        widthH = corner2.x;
        lengthL = corner1.z;
        lengthH = corner2.z;

        halfW = Mathf.Abs((widthH - widthL)/2.0f);
        halfH = Mathf.Abs((heightH - heightL) / 2.0f);
        halfL = Mathf.Abs((lengthH - lengthL) / 2.0f);
    }

    private void checkForNan(Vector3 v)
    {
        if (float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z))
            Debug.Log("Nan spotted");
    }
    public void Run(List<Boid> boids)
    {
        t += 0.1f;

        checkForNan(pos);
        checkForNan(vel);
        checkForNan(acc);

        if (Swarm.GetInstance().avoidWalls)
        {
            // Each wall pushes away with inverse-square distance weighting, times 5. A boid on a
            // wall, where the wrap puts it, gets no push from that wall.
            acc = acc + avoid(new Vector3(pos.x, heightH, pos.z), true) * 5;
            checkForNan(acc);
            acc = acc + avoid(new Vector3(pos.x, heightL, pos.z), true) * 5;
            checkForNan(acc);
            acc = acc + avoid(new Vector3(widthH, pos.y, pos.z), true) * 5;
            checkForNan(acc);
            acc = acc + avoid(new Vector3(widthL, pos.y, pos.z), true) * 5;
            checkForNan(acc);
            acc = acc + avoid(new Vector3(pos.x, pos.y, lengthL), true) * 5;
            checkForNan(acc);
            acc = acc + avoid(new Vector3(pos.x, pos.y, lengthH), true) * 5;
            checkForNan(acc);
        }

        flock(boids);
        checkForNan(pos);
        checkForNan(vel);
        checkForNan(acc);

        // Vertical acceleration is dropped after all forces are summed, so vel.y changes only when
        // ClampMagnitude scales the whole velocity.
        acc.y = 0;

        move();
        checkBounds();
        render();

        // Normalizes pos within the walls; with walls 0..1000 and pos.x 500, x is 0.5 and tX below
        // is 0.
        x = (pos.x - widthL) / (widthH - widthL);
        y = (pos.y - heightL) / (heightH - heightL);
        z = (pos.z - lengthL) / (lengthH - lengthL);
        float tX;
        float tY;
        float tZ;
        // Maps the 0..1 box to scene space: x to -8..8, y to 0.1..-0.65 (inverted), z to 3..24.
        tX = (x * 16) + -8;
        tY = (y * -0.75f) + 0.1f;
        tZ = (z * 21) + 3;
        this.transform.position = new Vector3(tX,tY,tZ);

        float rX;
        // Atan2 in radians times 57.29578 gives degrees; vel (1,0,0) gives 90 and vel (0,0,1)
        // gives 0, so the heading follows the xz velocity.
        rX = 90.0f + (Mathf.Atan2(-1 * vel.z, vel.x)) * 57.29578f;
        this.transform.eulerAngles = new Vector3(90.0f, rX, 0.0f);

    }

    void flock(List<Boid> boids)
    {
        ali = alignment(boids);
        checkForNan(ali);
        coh = cohesion(boids);
        checkForNan(coh);
        sep = seperation(boids);
        checkForNan(sep);
        acc = acc + (ali * Swarm.GetInstance().alignmentMultiplier);
        checkForNan(acc);
        acc = acc + (coh * Swarm.GetInstance().cohesionMultiplier);
        checkForNan(acc);
        acc = acc + (sep * Swarm.GetInstance().seperationtMultiplier);
        checkForNan(acc);
    }

    void scatter()
    {

    }

    void move()
    {
        // Acc is spent into vel, vel is capped at maxSpeed, then acc is reset so the next step's
        // forces start from zero.
        vel = vel + acc;
        vel = Vector3.ClampMagnitude(vel, Swarm.GetInstance().maxSpeed);
        pos = pos + vel;
        acc = acc * 0;
    }

    void checkBounds()
    {
        // Crossing a wall puts the boid on the opposite wall; a boid exactly on a wall stays
        // there.
        if (pos.x > widthH) 
            pos.x = widthL;
        if (pos.x < widthL) 
            pos.x = widthH;
        if (pos.y > heightH)
            pos.y = heightL;
        if (pos.y < heightL)
            pos.y = heightH;
        if (pos.z > lengthH)
            pos.z = lengthL;
        if (pos.z < lengthL)
            pos.z = lengthH;
    }

    void render()
    {
    }

    /// <summary>
    /// Without arrival, returns the offset to target capped at maxSteerForce. With arrival, desired
    /// speed grows with distance up to maxSpeed at 100 units (dist 50, maxSpeed 4 gives 2), and the
    /// uncapped result is that desired velocity minus vel.
    /// </summary>
    Vector3 steer(Vector3 target, bool arrival)
    {
        Vector3 steer = new Vector3();
        if (!arrival)
        {
            steer = target - pos;
            steer = Vector3.ClampMagnitude(steer, Swarm.GetInstance().maxSteerForce);
        }
        else
        {
            Vector3 targetOffset = target - pos;
            float dist = targetOffset.magnitude;
            float rampedSpeed = Swarm.GetInstance().maxSpeed * (dist / 100.0f);
            float limitedSpeed = rampedSpeed < Swarm.GetInstance().maxSpeed ? rampedSpeed : Swarm.GetInstance().maxSpeed;
            Vector3 desiredVel = targetOffset * (limitedSpeed / dist);
            steer = desiredVel - vel;
        }

        return steer;
    }

    /// <summary>
    /// Returns the vector from target to the boid; weighted, it is divided by d squared, so its
    /// length is 1/d: a wall 10 away gives 0.1, or 0.5 after Run's factor of 5.
    /// </summary>
    Vector3 avoid(Vector3 target, bool weight)
    {
        Vector3 steer = new Vector3();
        steer = pos - target;

        if (weight)
        {
            float d = Vector3.Distance(pos, target);
            // d > 0 skips a target at the boid's own position, where steer is zero anyway.
            if (d > 0)
                steer *= 1.0f / (d * d);
        }

        return steer;
    }

    /// <summary>
    /// Sums a unit vector away from each neighbour in range, scaled by 1/d, so a neighbour 2 units
    /// away adds 0.5; unlike alignment and cohesion, the sum is not clamped.
    /// </summary>
    Vector3 seperation(List<Boid> boids)
    {
        Vector3 posSum = new Vector3(0, 0, 0);
        Vector3 repel;

        foreach (Boid bod in boids)
        {
            if (bod == this)
                continue;

            float d = Vector3.Distance(pos, bod.pos);
            if (d > 0 && d <= Swarm.GetInstance().neighborhoodRadius)
            {
                repel = pos - bod.pos;
                repel.Normalize();
                repel /= d;
                posSum += repel;
            }
        }

        return posSum;
    }

    /// <summary>
    /// Per axis, a gap over half the box is reduced by half the box (dx 700 with halfW 500 becomes
    /// 200), then the gaps combine as a Euclidean length.
    /// </summary>
    float TrueD(Vector3 p1, Vector3 p2)
    {
        float dx = Mathf.Abs(p1.x - p2.x);
        if (dx > halfW)
            dx -= halfW;
        float dy = Mathf.Abs(p1.y - p2.y);
        if (dy > halfH)
            dy -= halfH;
        float dz = Mathf.Abs(p1.z - p2.z);
        if (dz > halfL)
            dz -= halfL;
        return Mathf.Sqrt((dx * dx) + (dy * dy) + (dz * dz));
    }

    /// <summary>
    /// Returns the neighbours' mean velocity clamped to maxSteerForce, not its difference from this
    /// boid's velocity: (2,0,0) and (0,2,0) average to (1,1,0), then clamp to length 0.1 by
    /// default.
    /// </summary>
    Vector3 alignment (List<Boid> boids)
    {
        Vector3 velSum = new Vector3(0, 0, 0);
   
        int count = 0;

        foreach (Boid bod in boids)
        {
            if (bod == this)
                continue;

            float d = Vector3.Distance(pos, bod.pos);

            if(d > 0 && d <= Swarm.GetInstance().neighborhoodRadius)
            {
                velSum += bod.vel;
                count++;
            }
        }

        if (count > 0)
        {
            velSum /= count;
            velSum = Vector3.ClampMagnitude(velSum, Swarm.GetInstance().maxSteerForce);
        }

        return velSum;
    }

    Vector3 cohesion (List<Boid> boids)
    {
        Vector3 posSum = new Vector3(0, 0, 0);
        Vector3 steer = new Vector3(0, 0, 0);

        int count = 0;
        
        foreach(Boid bod in boids)
        {
            if (bod == this)
                continue;

            float d = Vector3.Distance(pos, bod.pos);

            if (d > 0 && d <= Swarm.GetInstance().neighborhoodRadius)
            {
                posSum += bod.pos;
                count++;
            }
        }

        // Steers toward the neighbours' average position, clamped to maxSteerForce. With no
        // neighbours the result stays zero.
        if (count > 0)
        {
            posSum /= count;
            steer = posSum - pos;
            steer = Vector3.ClampMagnitude(steer, Swarm.GetInstance().maxSteerForce);
        }

        return steer;
    }
}
