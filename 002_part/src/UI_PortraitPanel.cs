/*
 * Shows two dialogue portraits with name plates, one per side, for the speaker and the other
 * participant. AssignPortrait maps the speaker to its side, loads each side's sprite and display
 * name from the level controller's actors, or clears a side whose ID is empty. The stored side IDs
 * are reused by OnlanguageChange to refresh names, and pointer enter and exit set the input
 * controller's overAllowedPanningUI flag while the pointer is over the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_PortraitPanel : BasePanel,
    IPointerEnterHandler,
    IPointerExitHandler
{
    [SerializeField]
    private Image leftSidePortrait = null;

    [SerializeField]
    private Image rightSidePortrait = null;

    [SerializeField]
    private TextMeshProUGUI leftSideName = null;

    [SerializeField]
    private TextMeshProUGUI rightSideName = null;

    private LevelController lc;
    private InputController ic;

    /// <summary>
    /// Reset to empty by ClearPortrait, which is how OnlanguageChange knows to skip a side.
    /// </summary>
    private string rightSideID;
    private string leftSideID;

    #region Override
    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        lc = gm.levelController;
        ic = gm.inputController;
    }
    #endregion

    public void AssignPortrait(
        string portraitID,
        string otherPortraitID,
        DialogueSpeaker side,
        string portraitExpressionID = "",
        string otherPortraitExpresionID = "")
    {
        // The speaker goes on the given side and the other ID opposite; e.g. side Right,
        // portraitID A, otherPortraitID B gives left B and right A. Expression IDs follow the same
        // mapping.
        leftSideID = (side == DialogueSpeaker.Left ? portraitID : otherPortraitID);
        rightSideID = (side == DialogueSpeaker.Right ? portraitID : otherPortraitID);

        string leftSideExpressionID = (side == DialogueSpeaker.Left ? portraitExpressionID : otherPortraitExpresionID);
        string rightSideExpressionID = (side == DialogueSpeaker.Right ? portraitExpressionID : otherPortraitExpresionID);

        if (!string.IsNullOrEmpty(leftSideID))
        {
            leftSidePortrait.sprite = lc.GetActor(leftSideID).GetPortrait(leftSideExpressionID);
            // SetNativeSize sizes the image to the new sprite's own dimensions.
            leftSidePortrait.SetNativeSize();
            leftSideName.text = lc.GetActor(leftSideID).GetDisplayName();
            leftSidePortrait.gameObject.SetActive(true);
            // The name text's parent is toggled so the whole name plate appears with the text.
            leftSideName.transform.parent.gameObject.SetActive(true); ;
        }
        else
        {
            ClearPortrait(DialogueSpeaker.Left);
        }

        // A right-side ID of Event shows no portrait and clears that side, which also resets
        // rightSideID to empty.
        if (!string.IsNullOrEmpty(rightSideID) && rightSideID != "Event")
        {
            rightSidePortrait.sprite = lc.GetActor(rightSideID).GetPortrait(rightSideExpressionID);
            rightSidePortrait.SetNativeSize();
            rightSideName.text = lc.GetActor(rightSideID).GetDisplayName();
            rightSidePortrait.gameObject.SetActive(true);
            rightSideName.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            ClearPortrait(DialogueSpeaker.Right);
        }
    }

    private void ClearPortrait(DialogueSpeaker side)
    {
        switch (side)
        {
            case DialogueSpeaker.Left:
                leftSidePortrait.sprite = null;
                leftSidePortrait.gameObject.SetActive(false);
                leftSideName.transform.parent.gameObject.SetActive(false);
                leftSideID = string.Empty;
                break;
            case DialogueSpeaker.Right:
                rightSidePortrait.sprite = null;
                rightSidePortrait.gameObject.SetActive(false);
                rightSideName.transform.parent.gameObject.SetActive(false);
                rightSideID = string.Empty;
                break;
            default:
                break;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ic.overAllowedPanningUI = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ic.overAllowedPanningUI = false;
    }

    /// <summary>
    /// Involve as event for language changing to correct display name.
    /// </summary>
    public void OnlanguageChange()
    {
        if (!string.IsNullOrEmpty(rightSideID))
        {
            rightSideName.text = lc.GetActor(rightSideID).GetDisplayName();
        }

        if (!string.IsNullOrEmpty(leftSideID))
        {
            leftSideName.text = lc.GetActor(leftSideID).GetDisplayName();
        }
    }
}
