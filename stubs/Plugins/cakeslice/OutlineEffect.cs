// Stand-in for cakeslice's OutlineEffect: the camera component that draws the enabled Outlines (no drawing here).
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour
    {
    }
}
