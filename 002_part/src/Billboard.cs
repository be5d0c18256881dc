/*
 * Copies the main camera's rotation onto this object each frame, cached once in Awake, so it stays
 * parallel to the view.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    Camera cam;

    private void Awake()
    {
        cam = Camera.main;
    }

    void Update()
    {
        if(transform.rotation != cam.transform.rotation)
        {
            transform.rotation = cam.transform.rotation;
        }
    }
}
