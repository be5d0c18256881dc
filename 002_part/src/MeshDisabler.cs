/*
 * Hides this object's renderer on Awake; an object without a renderer is left as it is.
 */
using UnityEngine;

public class MeshDisabler : MonoBehaviour {
    void Awake()
    {
        Renderer rend = GetComponent<Renderer>();
        if (rend)
        {
            rend.enabled = false;
        }
    }
}
