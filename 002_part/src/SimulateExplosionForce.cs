/*
 * Each time this component is enabled, it pushes every Rigidbody under go outward from this
 * object's position and turns on their gravity so they fall after the blast.
 */
using UnityEngine;

public class SimulateExplosionForce : MonoBehaviour
{
    public float force;
    public float radius;
    public float upwardModifier;

    public GameObject go;

    private void OnEnable()
    {
        foreach (Rigidbody rb in go.GetComponentsInChildren<Rigidbody>())
        {
            rb.AddExplosionForce(force, transform.position, radius, upwardModifier);
            rb.useGravity = true;
        }
    }
}
