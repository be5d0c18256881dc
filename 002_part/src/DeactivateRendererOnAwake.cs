/*
 * Hides this object's renderer as soon as it wakes and leaves every other component running.
 */
using UnityEngine;

public class DeactivateRendererOnAwake : MonoBehaviour {
    void Awake()
    {
        Renderer rend = GetComponent<Renderer>();
        if (rend)
        {
            rend.enabled = false;
        }
    }
}
