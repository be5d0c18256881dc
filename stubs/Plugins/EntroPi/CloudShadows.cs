// Stand-in for EntroPi's CloudShadows: the cloud-shadow projector and the multiplier on its scroll speed (no projection here).
using UnityEngine;

namespace EntroPi
{
    public class CloudShadows : MonoBehaviour
    {
        public float SpeedMultiplier { get; set; } = 1f;
    }
}
