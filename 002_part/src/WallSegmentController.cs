/*
 * Shows or hides a group of HideableObject walls as one segment, toggling its own collider with
 * them. Rooms register with it through AssignRoom. UpdateVisibility compares the flat directions
 * from the occupied room to this segment and to the main camera to decide whether it is shown.
 * Raycast hit and miss callbacks force it hidden or shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallSegmentController : MonoBehaviour
{
    public Transform visibilityTransform;
    public List<Transform> visibilityTransforms = new List<Transform>();

    [SerializeField]
    private List<RoomController> rooms = new List<RoomController>();
    [SerializeField]
    private List<HideableObject> walls = new List<HideableObject>();
    
    /// <summary>
    /// isVisible makes Show and Hide no-ops when the state would not change, so walls do not
    /// restart their fades.
    /// </summary>
    private bool isVisible = true;
    private Collider _collider;
    
    public bool raycastHit = false;


    private void Awake()
    {
        // Show and Hide use this cached collider, so they require Awake to have run.
        _collider = GetComponent<Collider>();
    }

    public void AssignRoom(RoomController rc)
    {
        rooms.Add(rc);
    }

    public void Show()
    {
        if (isVisible)
            return;
        
        for (int i = 0; i < walls.Count; i++)
        {
            walls[i].OnPlayerVisible();
        }

        isVisible = true;
        _collider.enabled = true;
    }

    public void Hide()
    {
        if (!isVisible)
            return;

        for (int i = 0; i < walls.Count; i++)
        {
            walls[i].OnPlayerObscured();
        }
        
        isVisible = false;
        _collider.enabled = false;
    }

    public void UpdateVisibility()
    {
        // Only the first assigned room with an entered character is used. If no room is occupied,
        // the segment keeps its current state.
        RoomController cr = rooms.Find(r => r.CharacterEntered);
        if (cr == null)
            return;

        Vector3 roomToWall = transform.position - cr.transform.position;
        roomToWall.y = 0;
        roomToWall.Normalize();

        Vector3 roomToCamera = Camera.main.transform.position - cr.transform.position;
        roomToCamera.y = 0;
        roomToCamera.Normalize();

        // Directions are flattened to the ground plane before comparing. Example: a wall straight
        // between the room and the camera gives 0° and is hidden, while a wall off to the side at
        // 90° is shown.
        if (Vector3.Angle(roomToCamera, roomToWall) > 60.0f)
        {
            Show();
            return;
        }

        Hide();
    }

    public void OnRaycastHit()
    {
        raycastHit = true;
        Hide();
    }

    public void OnRaycastMiss()
    {
        raycastHit = false;
        Show();
    }
}
