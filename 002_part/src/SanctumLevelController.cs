using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sanctum as a scene of rooms. Each room stays locked until the sanctum room id of a witness's
/// evidence is unlocked; entering makes the sanctum's scene the active one, leaving gives it back to
/// the level's physical scene.
/// </summary>
public class SanctumLevelController : MonoBehaviour
{
    [SerializeField] private string sceneID;
    [SerializeField] private List<RoomController> rooms = new List<RoomController>();

    private SceneController sc;

    public void Initialize(SceneController sc)
    {
        this.sc = sc;
        for (int i = 0; i < rooms.Count; i++)
        {
            rooms[i].Initialize(this);
        }
    }

    /// <summary>
    /// Unlocks the rooms of the actor's unlocked sanctum evidence and opens their doors.
    /// </summary>
    public void UnlockRooms(RecordableActor actor)
    {
        if (actor.sanctumEvidence == null) return;
        for (int i = 0; i < actor.sanctumEvidence.Length; i++)
        {
            if (!actor.sanctumEvidence[i].sanctumRoomUnlocked) continue;
            for (int r = 0; r < rooms.Count; r++)
            {
                rooms[r].UpdateEntranceUnlockState(actor.sanctumEvidence[i].sanctumRoomID);
            }
        }
        for (int r = 0; r < rooms.Count; r++)
        {
            rooms[r].UpdateEntranceOpenState();
        }
    }

    public void Enter(RecordableActor actor)
    {
        sc.SetSanctumSceneActive(sceneID);
        UnlockRooms(actor);
    }

    public void Leave()
    {
        sc.SetPhysicalSceneActive();
    }
}
