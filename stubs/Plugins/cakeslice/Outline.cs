// Stand-in for cakeslice's Outline: marks its object's renderer for the outline pass (no drawing here).
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        public bool eraseRenderer;
    }
}
