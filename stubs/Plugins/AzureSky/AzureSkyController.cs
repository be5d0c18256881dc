// Stand-in for Azure Sky's controller: holds the hour of day the sky is set to (no sky rendering here).
namespace UnityEngine.AzureSky
{
    public class AzureSkyController : MonoBehaviour
    {
        public float timeOverride;
    }
}
