/*
 * Spins its transform each frame by Amount, as Euler degrees per second, scaled by smoothed frame
 * time.
 */
using UnityEngine;

public class RotateTransformBehaviour : MonoBehaviour
{
    public Vector3 Amount = Vector3.up;

    void Update()
    {
        transform.Rotate(Amount * Time.smoothDeltaTime);
    }
}
