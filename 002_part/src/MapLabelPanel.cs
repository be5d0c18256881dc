/*
 * Keeps one MapLabelElement per string id, instantiating it from labelTemplate on first use and
 * reusing it after that. The other methods look labels up by the same id and do nothing for an
 * unknown one. SetLabel returns early until the panel's init flag is set, and it places the label
 * two units above the given position, while RepositionLabel uses the position as given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapLabelPanel : BasePanel
{
    [SerializeField]
    private GameObject labelTemplate;

    private readonly Dictionary<string, MapLabelElement> labels = new Dictionary<string, MapLabelElement>();

    public void ClearLabels()
    {
        foreach(var kvp in labels)
        {
            Destroy(kvp.Value.gameObject);
        }
        // Cleared after the loop, because removing entries from a Dictionary while enumerating it
        // throws.
        labels.Clear();
    }

    public void SetVisibility(string id, bool visibility)
    {
        if (labels.ContainsKey(id))
        {
			labels[id].SetVisibility(visibility);
        }
    }

    public void SetLabel(string id, string characterName, string labelText, Color c, Vector3 pos, WaypointController wc, int index)
    {
        if (!init) { return; }

        MapLabelElement element = null;

        if (labels.ContainsKey(id))
        {
            element = labels[id];
        }
        else
        {
            element = Instantiate(labelTemplate, transform).GetComponent<MapLabelElement>();
            element.name = id;
            labels.Add(id, element);
        }

        element.transform.position = pos + (Vector3.up * 2f);
        element.AssignData(characterName, labelText, c, wc, index);
    }

    public void ChangeLabelText(string id, string text)
    {
        if (labels.ContainsKey(id))
        {
            // Writes to the first UnityEngine.UI Text in the label's hierarchy, a different
            // component type from the TextMeshPro name label.
            labels[id].GetComponentInChildren<Text>().text = text;
        }
    }

    public void RepositionLabel(string id, Vector3 pos)
    {
        if (labels.ContainsKey(id))
        {
            labels[id].transform.position = pos;
        }
    }

    public void RemoveLabel(string id)
    {
        if (labels.ContainsKey(id))
        {
            GameObject.Destroy(labels[id].gameObject);
            labels.Remove(id);
        }
    }
}
