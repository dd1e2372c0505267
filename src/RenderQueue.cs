/*
 * Applies render queue values to this object's shared materials once, at Start.
 */
using UnityEngine;

/// <summary>
/// use this component to change the RenderQueue of a gameobject
/// </summary>
[AddComponentMenu("Rendering/RenderQueue")]
[RequireComponent(typeof(Renderer))]
public class RenderQueue : MonoBehaviour
{
    [InspectorTooltip("Background is 1000, Geometry is 2000, AlphaTest is 2450, Transparent is 3000 and Overlay is 4000")]
    public int queue = 1;

    public int[] queues;

    protected void Start()
    {
        if (renderer == null || renderer.sharedMaterial == null || queues == null)
            return;
        renderer.sharedMaterial.renderQueue = queue;
        // Walks only as far as the shorter of queues and the material list. Entry 0 replaces queue
        // on the first material, and because the materials are shared the change reaches every
        // object that uses them.
        for (int i = 0; i < queues.Length && i < renderer.sharedMaterials.Length; ++i)
            renderer.sharedMaterials[i].renderQueue = queues[i];
    }
}
