using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level camera. Tracking orbits the player at the pitch, yaw and zoom distance that pan, rotate
/// and zoom input change, and hides the walls between the camera and the player. Scripted leaves the
/// position to TimelineBasedCameraController; Debug is a free camera.
/// </summary>
public class CameraMovementController : MonoBehaviour
{
    public CameraMode mode = CameraMode.Tracking;

    /// <summary>
    /// Where tracking puts the camera this frame, before the shake offset.
    /// </summary>
    [HideInInspector] public Vector3 camTrackingPos;
    public Vector3 shakePositionOffset { get; set; }

    // Free camera speeds: units and degrees per second.
    public float debugRotSpeed = 60.0f;
    public float debugDirSpeed = 10.0f;

    [SerializeField] float defaultZoom = 12.0f;
    [SerializeField] float levelStartZoomDuration = 2.0f;
    [SerializeField] float zoomSpeed = 2.0f;
    [SerializeField] float mousePanSpeed = 0.05f;
    [SerializeField] float keyboardPanSpeed = 8.0f;
    [SerializeField] float mouseRotateSpeed = 0.5f;
    [SerializeField] float keyboardRotateSpeed = 90.0f;
    [SerializeField] float minPitch = 20.0f;
    [SerializeField] float maxPitch = 80.0f;
    /// <summary>
    /// Height above the player's feet that the camera looks at and casts its wall ray to.
    /// </summary>
    [SerializeField] float playerHeight = 1.0f;

    LevelController lc;
    Transform player;
    WallSegmentController[] walls;
    List<WallSegmentController> wallsHit = new List<WallSegmentController>();
    List<WallSegmentController> wallsHitNow = new List<WallSegmentController>();

    bool init;
    float yaw, pitch, zoom;
    float startZoomTimer;
    Vector3 panOffset;
    bool panning, rotating;

    Quaternion Rotation { get { return Quaternion.Euler(pitch, yaw, 0); } }

    /// <summary>
    /// Starts from the camera's placed rotation, zoomed out to maxZoom, and eases to the default zoom
    /// over levelStartZoomDuration.
    /// </summary>
    public void Initialize(LevelController lc, UIManager um, InputController ic)
    {
        this.lc = lc;
        PlayerActor pa = lc.GetPlayer();
        player = pa != null ? pa.transform : null;
        walls = FindObjectsOfType<WallSegmentController>();
        wallsHit.Clear();

        Vector3 euler = transform.rotation.eulerAngles;
        yaw = euler.y;
        pitch = Mathf.Clamp(euler.x, minPitch, maxPitch);
        zoom = lc.maxZoom;
        startZoomTimer = 0;
        panOffset = Vector3.zero;
        shakePositionOffset = Vector3.zero;
        panning = rotating = false;
        mode = CameraMode.Tracking;
        init = true;
    }

    /// <summary>
    /// Debug is left only through ToggleCamMode, so the scripted cameras asking for Tracking every
    /// frame do not end the free camera.
    /// </summary>
    public void SetCameraMode(CameraMode mode)
    {
        if (this.mode == CameraMode.Debug) return;
        this.mode = mode;
    }

    public void ToggleCamMode()
    {
        mode = mode == CameraMode.Debug ? CameraMode.Tracking : CameraMode.Debug;
    }

    /// <summary>
    /// Drops the pan so the camera centres on the player again.
    /// </summary>
    public void TrackPlayer()
    {
        panOffset = Vector3.zero;
        SetCameraMode(CameraMode.Tracking);
    }

    /// <summary>
    /// 0 at minZoom (closest), 1 at maxZoom.
    /// </summary>
    public float GetZoomRatio()
    {
        if (lc == null || lc.maxZoom <= lc.minZoom) return 0;
        return Mathf.Clamp01((zoom - lc.minZoom) / (lc.maxZoom - lc.minZoom));
    }

    public bool LevelStartZoomHasCompleted()
    {
        return startZoomTimer >= levelStartZoomDuration;
    }

    #region Input
    public void OnMouseMoved(Vector2 delta)
    {
        if (rotating)
        {
            Rotate(delta.x * mouseRotateSpeed, -delta.y * mouseRotateSpeed);
        }
        else if (panning)
        {
            // The view follows the pointer, so the camera moves against it.
            Pan(delta * -mousePanSpeed);
        }
    }

    public void OnMouseScrolled(float amount)
    {
        if (mode == CameraMode.Debug)
        {
            transform.position += transform.forward * amount * zoomSpeed;
            return;
        }
        zoom = Mathf.Clamp(zoom - amount * zoomSpeed, lc.minZoom, lc.maxZoom);
    }

    public void OnCameraKeyboardPan(Vector2 direction)
    {
        if (direction == Vector2.zero) return;
        if (mode == CameraMode.Debug)
        {
            transform.position += (transform.right * direction.x + transform.forward * direction.y) * debugDirSpeed * Time.unscaledDeltaTime;
            return;
        }
        Pan(direction * keyboardPanSpeed * Time.unscaledDeltaTime);
    }

    public void OnCameraKeyboardRotate(Vector2 direction)
    {
        if (direction == Vector2.zero) return;
        float speed = (mode == CameraMode.Debug ? debugRotSpeed : keyboardRotateSpeed) * Time.unscaledDeltaTime;
        Rotate(direction.x * speed, direction.y * speed);
    }

    public void OnPanStarted() { panning = true; }
    public void OnPanStopped() { panning = false; }
    public void OnRotateStarted() { rotating = true; }
    public void OnRotateStopped() { rotating = false; }

    /// <summary>
    /// Moves the tracked point over the ground along the camera's heading; the free camera moves
    /// itself instead.
    /// </summary>
    void Pan(Vector2 amount)
    {
        if (mode == CameraMode.Debug)
        {
            transform.position += transform.right * amount.x + transform.up * amount.y;
            return;
        }
        Quaternion heading = Quaternion.Euler(0, yaw, 0);
        panOffset += heading * new Vector3(amount.x, 0, amount.y);
    }

    void Rotate(float yawDelta, float pitchDelta)
    {
        yaw += yawDelta;
        pitch = Mathf.Clamp(pitch + pitchDelta, minPitch, maxPitch);
        if (mode == CameraMode.Debug)
            transform.rotation = Rotation;
    }
    #endregion

    void LateUpdate()
    {
        if (!init) return;

        // Unscaled, so the level start and the camera keep going while the game is paused.
        if (startZoomTimer < levelStartZoomDuration)
        {
            startZoomTimer += Time.unscaledDeltaTime;
            zoom = Mathf.Lerp(lc.maxZoom, Mathf.Clamp(defaultZoom, lc.minZoom, lc.maxZoom), startZoomTimer / levelStartZoomDuration);
        }

        Vector3 focus = panOffset;
        if (player != null) focus += player.position + Vector3.up * playerHeight;
        camTrackingPos = focus - Rotation * Vector3.forward * zoom;

        if (mode != CameraMode.Tracking) return;

        transform.rotation = Rotation;
        transform.position = camTrackingPos + shakePositionOffset;
        UpdateWalls();
    }

    /// <summary>
    /// Hides every wall segment the ray from the camera to the player passes through, and shows again
    /// the ones it no longer does. The other walls follow the camera-angle rule of their room.
    /// </summary>
    void UpdateWalls()
    {
        wallsHitNow.Clear();
        // A hidden wall has turned its collider off, so the walls hidden by the ray are cast against
        // with theirs on, and turned off again below while they stay hit.
        SetColliders(wallsHit, true);
        if (player != null)
        {
            Vector3 toPlayer = player.position + Vector3.up * playerHeight - transform.position;
            float remaining = toPlayer.magnitude;
            Ray ray = new Ray(transform.position, toPlayer);
            RaycastHit hit;
            // Each hit is passed and the ray cast again beyond it, up to the player.
            while (remaining > 0 && Physics.Raycast(ray, out hit, remaining))
            {
                WallSegmentController wall = hit.collider.GetComponentInParent<WallSegmentController>();
                if (wall != null && !wallsHitNow.Contains(wall))
                    wallsHitNow.Add(wall);
                remaining -= hit.distance + 0.01f;
                ray = new Ray(ray.GetPoint(hit.distance + 0.01f), ray.direction);
            }
        }
        SetColliders(wallsHit, false);

        for (int i = 0; i < wallsHitNow.Count; i++)
        {
            if (!wallsHitNow[i].raycastHit)
                wallsHitNow[i].OnRaycastHit();
        }
        for (int i = 0; i < wallsHit.Count; i++)
        {
            if (!wallsHitNow.Contains(wallsHit[i]))
                wallsHit[i].OnRaycastMiss();
        }
        List<WallSegmentController> swap = wallsHit;
        wallsHit = wallsHitNow;
        wallsHitNow = swap;

        for (int i = 0; i < walls.Length; i++)
        {
            if (!walls[i].raycastHit)
                walls[i].UpdateVisibility();
        }
    }

    void SetColliders(List<WallSegmentController> segments, bool enabled)
    {
        for (int i = 0; i < segments.Count; i++)
        {
            Collider col = segments[i].GetComponent<Collider>();
            if (col != null) col.enabled = enabled;
        }
    }
}
