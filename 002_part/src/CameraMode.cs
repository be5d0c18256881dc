/// <summary>
/// Camera control modes: tracking, scripted, or debug.
/// </summary>
public enum CameraMode { Tracking, Scripted, Debug }
