/*
 * Collects every BasePanel beneath this group, including inactive ones, and passes initialization,
 * reference assignment and reinitialization down to each panel after the base step runs. Panels
 * can then be looked up by their ID.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup), typeof(Animator))]
public class BasePanelGroup : BaseUIGroup
{
    BasePanel[] members;

    public override void Initialize()
    {
        base.Initialize();

        // Includes inactive children, since a group starting hidden has just deactivated itself.
        members = GetComponentsInChildren<BasePanel>(true);

        for (int i = 0; i < members.Length; i++)
        {
            members[i].Initialize();
        }
    }

    /// <summary>
    /// Needs Initialize to have run first, because members is filled there.
    /// </summary>
    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        for (int i = 0; i < members.Length; i++)
        {
            members[i].AssignReferences(gm, uiManager);
        }
    }

    public override void Reinitilize()
    {
        base.Reinitilize();
        for (int i = 0; i < members.Length; i++)
            members[i].Reinitilize();
    }

    public virtual BasePanel GetPanel(string panelID)
    {
        for (int i = 0; i < members.Length; i++)
        {
            // Returns the first match, so with duplicate IDs the later panels are unreachable; an
            // unknown ID yields null.
            if (panelID == members[i].ID) return members[i]; 
        }
        return null; 
    }
}
