/*
 * Groups the rooms and all child renderers and colliders of one level section, and shows or hides
 * that whole section at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSectionController : MonoBehaviour
{
    [SerializeField]
    private List<RoomController> rooms = new List<RoomController>();

    private Renderer[] renderers;
    private Collider[] colliders;
    
    private bool visibility = true;

    public void Initialize(LevelController lc)
    {
        // The child renderers and colliders are cached once here, so SetVisibility needs
        // Initialize first and misses children added later.
        renderers = GetComponentsInChildren<Renderer>();
        colliders = GetComponentsInChildren<Collider>();

        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i] == null)
            {
                Debug.LogError("Rooms is null at " + i);
            }

            rooms[i].Initialize();
        }
    }

    public void ToggleVisibility()
    {
        // The toggle flips its own flag. SetVisibility called directly does not update that flag.
        visibility = !visibility;
        SetVisibility(visibility);
    }

    /// <summary>
    /// Colliders are switched along with renderers, so a hidden section also stops blocking
    /// raycasts and physics.
    /// </summary>
    public void SetVisibility(bool render)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = render;
        }
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = render;
        }
    }
}
