// Stand-in for the LOS plug-in's view source: a camera whose far clip plane is the reach of its line of sight.
using UnityEngine;

namespace LOS
{
    [RequireComponent(typeof(Camera))]
    public class LOSSource : MonoBehaviour
    {
        public bool UseDistanceBasedVisibility { get; set; }

        public Camera SourceCamera
        {
            get { return GetComponent<Camera>(); }
        }

        internal bool Sees(Vector3 point)
        {
            Camera cam = SourceCamera;
            return cam == null || Vector3.Distance(transform.position, point) <= cam.farClipPlane;
        }
    }
}
