using UnityEngine;

/// <summary>
/// Base of scene objects that reflect the loaded save (e.g. a level's unlock state, for the level named by id).
/// </summary>
public abstract class SaveLoadComponent : MonoBehaviour
{
    public enum DataType { Level }

    public DataType type;
    public string id;

    public abstract void OnLoadData(SavedGameData data);
}
