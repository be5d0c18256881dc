/*
 * Labelled camera preset pairing a zoom range end with field of view and tilt.
 */
using UnityEngine;

[System.Serializable]
public class CameraSettingData
{
    public string label;

    public float zoomRangeEnd;
    public float fov;
    public float tilt;
}
