using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewControlPanel : BasePanel
{
    [SerializeField]
    private GameObject buttonPrefab;
    [SerializeField]
    private RectTransform buttonParent;

    private readonly List<GameObject> buttons = new List<GameObject>();
    private LevelController lc;

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        lc = gm.levelController;
        var sections = lc.GetSections();
        // Creates only the buttons missing from earlier calls, so repeated calls reuse existing
        // buttons, each losing its earlier listener. Extra buttons beyond the section count are
        // left as they are.
        for (int i = buttons.Count; i < sections.Count; ++i)
        {
            var go = Instantiate(buttonPrefab, buttonParent);
            buttons.Add(go);
            go.gameObject.SetActive(true);
        }

        for (int i = 0; i < sections.Count; ++i)
        {
            // Copied to a local so that each listener captures its own section name rather than
            // the shared loop state.
            var id = sections[i].name;
            buttons[i].GetComponentInChildren<Text>().text = sections[i].name;
            buttons[i].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            buttons[i].GetComponentInChildren<Button>().onClick.AddListener(() => OnViewToggle(id));
        }
    }

    public void OnViewToggle(string id)
    {
        lc.ToggleSectionVisibility(id);
    }
}
