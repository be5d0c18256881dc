/*
 * An extra selectable area of a piece of evidence that relays hover events and selection-data
 * requests to its EvidenceController and lets the controller switch its outline. Init, called by
 * the controller, stores it and uses this object's Outline or, if there is none, the controller's.
 */
using UnityEngine;
using cakeslice;

public class EvidenceExamineTrigger : MonoBehaviour, ISelectable
{
    private EvidenceController ec;
    private Outline outline;

    public bool SelectionAvailable
    {
        // Always selectable, whatever the evidence's own SelectionAvailable says.
        get {
            return true;
        }
    }

	public void Init(EvidenceController ec)
    {
        this.ec = ec;

        outline = GetComponent<Outline>();
        if (outline == null)
        {
            outline = ec.outlineRenderer;
        }
    }
	public void OnHoverEnter()
    {
        // Hover goes through the controller so that the whole evidence, including every trigger,
        // highlights together.
        if (ec)
        {
            ec.OnHoverEnter();
        }
    }

	public void OnHoverExit()
    {
        if (ec)
        {
            ec.OnHoverExit();
        }
    }

    public void Highlight()
    {
        if (outline)
        {
            outline.eraseRenderer = false;
            outline.enabled = true;
        }
    }

    public void Unhighlight()
    {
        if (outline)
        {
            outline.eraseRenderer = true;
            outline.enabled = false;
        }
    }

    public void OnSelect(InteractionType type)
    {
    }

    public void OnRelease()
    {
    }

    public SelectableData GetSelectableData()
    {
        if (ec)
        {
            return ec.GetSelectableData();
        }

        // Before Init there is no controller, so empty data is returned.
        return new SelectableData();
    }
}
