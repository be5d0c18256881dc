/*
 * Holds a single spawnFootprints toggle assigned in the inspector and has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ScheduleActionFootprintInspector : MonoBehaviour
{
    public Toggle spawnFootprints;
}
