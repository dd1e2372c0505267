using UnityEngine;

namespace Pinball
{
    public class CatchFrustrum : MonoBehaviour
    {
        void FixedUpdate()
        {
            // Because the frustrum will be rolling side to side, we
            // don't want to use it directly or copy its rotation.
            // This will force the Y up and Z around.
            Vector3 euler = transform.rotation.eulerAngles;
            transform.rotation = Quaternion.Euler(0.0f, euler.y, euler.z);

            // Keep the frustrum "grounded" on the Y axis to compensate
            // for the tilt sensing.
            transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
        }
        public bool DuckIsInRange()
        {
            // The check requires the duck to be both inside the collider bounds and on the pond.
            Bounds bounds = this.collider.bounds;
            Playfield playfield = MonoSingleton<GameController>.Instance.m_playfield;

            foreach (Duck duck in playfield.GetDucks())
            {
                if (bounds.Contains(duck.transform.position) && playfield.DuckIsOnThePond(duck))
                {
                    // A negative dot product means the duck faces against the catcher, roughly
                    // head-on. Ducks moving the same way are not counted.
                    Vector3 duckDirection = duck.transform.rotation * Vector3.forward;
                    Vector3 catcherDirection = transform.rotation * Vector3.forward;

                    float dotProduct = Vector3.Dot(catcherDirection, duckDirection);
                    if (dotProduct < 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
