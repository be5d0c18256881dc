/*
 * Character name, portrait pool and rapport. The copy constructor builds a new portrait pool from
 * the source's pool.
 */
using UnityEngine;

[System.Serializable]
public class CharacterData
{
    public string name;
    public PortraitPool portraitPool;
    public float rapport;

    public CharacterData(CharacterData cd)
    {
        name = cd.name;
        portraitPool = new PortraitPool(cd.portraitPool);
    }
}
