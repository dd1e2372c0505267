using UnityEngine;

/// <summary>
/// Marker component: VfxPlayer.PlayAllVfx rotates the particle systems that carry it.
/// </summary>
public class RotationMarker : MonoBehaviour {
}
