/*
 * Looks up loading-screen content by level ID. Title and description first try a localized string
 * under a key built from the ID and fall back to the stored text. The illustration lookup returns
 * the sprite and its position.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StaticLevelLoadTextData : ScriptableObject
{
    public List<LevelLoadTextData> list = new List<LevelLoadTextData>();

    public string GetLevelDisplayTitle(string id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].levelID == id)
            {
                // Only the first entry with a matching ID is used, and a null or empty translation
                // falls back to the stored title.
                string localizedDisplayText = LocalizationManager.GetTranslation("UI/Loading/Title/" + id, true, 0, true, false, null, null);
                
                if(!String.IsNullOrEmpty(localizedDisplayText))
                    return localizedDisplayText;
                else 
                    return list[i].levelDisplayTitle;
            }
        }

        // An unknown ID gives an empty string rather than null.
        return "";
    }

    public string GetLevelLoadText(string id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].levelID == id)
            {
                string localizedDescText = LocalizationManager.GetTranslation("UI/Loading/Desc/" + id, true, 0, true, false, null, null);
                
                if (!String.IsNullOrEmpty(localizedDescText))
                    return localizedDescText;
                else
                    return list[i].loadingDescText;
            }
        }

        return "";
    }

    /// <summary>
    /// When no entry matches, position is Vector2.zero and the returned sprite is null.
    /// </summary>
    public Sprite GetLevelLoadIllustration(string id, out Vector2 position)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].levelID == id)
            {
                position = list[i].illustrationPosition;
                return list[i].levelIllustration;
            }
        }

        position = Vector2.zero;
        return null;
    }
}

[Serializable]
public class LevelLoadTextData
{
    [SerializeField]
    public string levelID;
    [SerializeField]
    public string levelDisplayTitle;
    [SerializeField, TextArea]
    public string loadingDescText;
    [SerializeField]
    public Sprite levelIllustration;
    [SerializeField]
    public Vector2 illustrationPosition;
}
