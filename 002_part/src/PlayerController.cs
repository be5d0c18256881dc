using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Turns InputController's world-space pointer events into player actions. Hovering a selectable
/// outlines it and sets the cursor; a click on a selectable opens PlayerActionPanel with its actions
/// and the chosen one runs when the player arrives; a click elsewhere sends the player there. In
/// editing mode it drags the waypoint and facing markers, inserts waypoints on segments and places
/// a held waypoint with the next click.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public PlayerActor playerActor;

    GameManager gm;
    InputController ic;
    Camera cam;
    PlayerActionPanel actionPanel;
    CursorController cursor;

    bool allowInteraction = true;

    ISelectable hovered;
    IPointSelectable pointHovered;
    // Selected by the current press and released when the button goes up.
    ISelectable pressed;
    // The object the action panel was opened for, and the panel's actions in button order.
    ISelectable interacting;
    readonly List<ActionType> actions = new List<ActionType>();

    IDraggable dragged;
    float dragHeight;
    Vector3 dragOffset;
    IDroppable held;

    Vector3 lastPointer;
    Coroutine testimonyRoutine;

    public void AssignPlayerActor(PlayerActor playerActor)
    {
        this.playerActor = playerActor;
    }

    /// <summary>
    /// Runs on every level load, after InputController.OnLevelLoaded has replaced the world-space
    /// events, so the listeners are added to the new ones.
    /// </summary>
    public void Initialize(GameManager gm, UIManager um, InputController ic, CameraMovementController cmc)
    {
        this.gm = gm;
        this.ic = ic;
        cam = cmc.GetComponent<Camera>();
        cursor = gm.cursorController;
        actionPanel = um.GetPanel(PanelGroupType.HUD, "playerAction") as PlayerActionPanel;

        allowInteraction = true;
        hovered = pressed = interacting = null;
        pointHovered = null;
        dragged = null;
        held = null;

        ic.OnWorldSpaceHover.AddListener(OnHover);
        ic.OnWorldSpaceDrag.AddListener(OnDrag);
        ic.OnWorldSpaceInteract.AddListener(OnInteract);
        ic.OnWorldSpaceRelease.AddListener(OnRelease);
    }

    public void AllowWorldSpaceInteraction(bool allow)
    {
        allowInteraction = allow;
        if (!allow) ClearHover();
    }

    public void DeSelectInteractingObject()
    {
        interacting = null;
        ClearHover();
    }

    /// <summary>
    /// The object follows the pointer until the next click drops it.
    /// </summary>
    public void HoldDroppableObject(IDroppable droppable)
    {
        held = droppable;
        cursor.SetToGrab();
    }

    /// <summary>
    /// Called by PlayerActionPanel with the index of the pressed button: the player walks to the
    /// interaction position and the action runs on arrival.
    /// </summary>
    public void OnAction(int index, Vector3 targetPos, Vector3 interactionPos)
    {
        ActionType action = actions[index];
        ISelectable target = interacting;
        playerActor.SetOnArrivalAction(() => PerformAction(action, target, targetPos), targetPos, interactionPos);
        playerActor.OnAction(interactionPos);
    }

    public void OnLanguageChange()
    {
        if (interacting != null)
            actionPanel.UpdateName(GetDisplayName(interacting.GetSelectableData()));
    }

    /// <summary>
    /// Called by the player actor just before it is deactivated for the testimony; the actor is
    /// shown again once the testimony has ended.
    /// </summary>
    public void OnShowTestimony()
    {
        actionPanel.Hide();
        interacting = null;
        ClearHover();

        if (testimonyRoutine != null) StopCoroutine(testimonyRoutine);
        testimonyRoutine = StartCoroutine(HideTestimonyWhenEnded());
    }

    IEnumerator HideTestimonyWhenEnded()
    {
        InterrogationController interrogationController = gm.interrogationController;
        yield return new WaitUntil(() => interrogationController.TestimonyActive);
        yield return new WaitUntil(() => !interrogationController.TestimonyActive);
        testimonyRoutine = null;
        playerActor.OnHideTestimony();
    }

    #region World-space events
    void OnHover()
    {
        if (!allowInteraction) return;

        // InputController sends hover over the UI too; the UI covers the world there.
        if (EventSystem.current.IsPointerOverGameObject() && !ic.overAllowedPanningUI)
        {
            ClearHover();
            return;
        }

        RaycastHit hit;
        if (!PointerHit(out hit))
        {
            ClearHover();
            return;
        }

        SetHovered(hit.transform.GetComponent<ISelectable>());

        IPointSelectable point = hit.transform.GetComponent<IPointSelectable>();
        if (pointHovered != null && pointHovered != point) pointHovered.OnPointHoverExit();
        pointHovered = point;
        // Sent on every move, so the insert preview keeps to the pointer along the segment.
        if (point != null) point.OnPointHoverEnter(hit.point);
    }

    void OnInteract(InteractionType type)
    {
        if (!allowInteraction) return;

        if (held != null)
        {
            held.OnDrop();
            held = null;
            cursor.SetToDefualt();
            return;
        }

        RaycastHit hit;
        if (!PointerHit(out hit)) return;

        ISelectable selectable = hit.transform.GetComponent<ISelectable>();
        if (selectable != null)
        {
            pressed = selectable;
            selectable.OnSelect(type);
        }
        if (type != InteractionType.Primary) return;

        // Markers and segments exist only while editing schedules.
        IDraggable draggable = hit.transform.GetComponent<IDraggable>();
        if (draggable != null)
        {
            dragged = draggable;
            dragHeight = hit.point.y;
            // A waypoint keeps its height and the grab point; a facing marker keeps its own offset.
            dragOffset = draggable is WaypointMarker ? hit.point - hit.transform.position : Vector3.zero;
            draggable.OnStartDrag(hit.point);
            cursor.SetToGrab();
            return;
        }
        IPointSelectable point = hit.transform.GetComponent<IPointSelectable>();
        if (point != null)
        {
            point.OnPointSelect(hit.point);
            return;
        }

        if (GameManager.Mode != GameMode.Gameplay) return;

        actionPanel.Hide();
        if (selectable != null)
        {
            SelectableData data = selectable.GetSelectableData();
            if (data.actionMask != 0 || data.alreadyUsed) ShowActions(selectable, data, hit);
            return;
        }

        interacting = null;
        playerActor.ClearArrivalAction();
        playerActor.SetDestination(hit);
        playerActor.OnMove(hit.point, ic.DoubleMousePressed);
    }

    void OnDrag()
    {
        if (dragged == null) return;

        Vector3 point;
        if (PointerOnPlane(dragHeight, out point))
            MoveMarker(dragged, point - dragOffset);
    }

    void OnRelease()
    {
        if (dragged != null)
        {
            dragged.OnEndDrag();
            dragged = null;
            cursor.SetToDefualt();
        }
        if (pressed != null)
        {
            pressed.OnRelease();
            pressed = null;
        }
    }

    /// <summary>
    /// InputController sends no hover while editing, so the pointer is followed here: a held
    /// droppable moves with it over the ground at its own height, and markers and segments get
    /// their hover.
    /// </summary>
    void Update()
    {
        if (cam == null || GameManager.Mode != GameMode.Editing || !allowInteraction) return;

        if (held != null)
        {
            Vector3 point;
            if (PointerOnPlane(((Component)held).transform.position.y, out point))
                MoveMarker(held, point);
        }
        else if (dragged == null && Input.mousePosition != lastPointer)
        {
            OnHover();
        }
        lastPointer = Input.mousePosition;
    }
    #endregion

    #region Actions
    void ShowActions(ISelectable selectable, SelectableData data, RaycastHit hit)
    {
        interacting = selectable;
        actions.Clear();
        actionPanel.ClearActions();
        foreach (ActionType action in Enum.GetValues(typeof(ActionType)))
        {
            if ((data.actionMask & action) == 0) continue;
            actions.Add(action);
            // PlayerActionPanel reports the button index to OnAction; a button labelled "Locked"
            // cannot be pressed.
            actionPanel.AddAction(Tuple<string, UnityAction>.Create(action == ActionType.GetTestimony ? "Talk" : action.ToString(), null));
        }
        actionPanel.Show(GetDisplayName(data), hit, data.alreadyUsed);
    }

    void PerformAction(ActionType action, ISelectable target, Vector3 targetPos)
    {
        playerActor.OnInteractionSuccess(targetPos);
        if (interacting == target) interacting = null;

        switch (action)
        {
            case ActionType.GetTestimony:
                gm.dialogueController.StartDialogue(target.GetSelectableData().id);
                break;
            case ActionType.Open:
                (target as Door)?.OnUse();
                break;
            case ActionType.Use:
                (target as Teleporter)?.OnUse(playerActor.gameObject);
                break;
            case ActionType.Examine:
                // An examine trigger answers with its evidence's data, whose id is the evidence's
                // name.
                EvidenceController ec = target as EvidenceController;
                if (ec == null)
                {
                    string id = target.GetSelectableData().id;
                    ec = gm.levelController.GetEvidence().Find(e => e.name == id);
                }
                ec.OnExamine();
                gm.knowledgeController.AddKnowledgeList(ec.GetKnowledgeIDs(), null);
                break;
        }
    }

    /// <summary>
    /// The localised term when there is one, else the display name, else the id.
    /// </summary>
    string GetDisplayName(SelectableData data)
    {
        string displayName = string.IsNullOrEmpty(data.termID) ? null : I2.Loc.LocalizationManager.GetTranslation(data.termID);
        if (string.IsNullOrEmpty(displayName)) displayName = data.displayName;
        if (string.IsNullOrEmpty(displayName)) displayName = data.id;
        return displayName;
    }
    #endregion

    #region Hover and pointer
    void SetHovered(ISelectable selectable)
    {
        if (selectable == hovered) return;

        if (hovered != null)
        {
            hovered.OnHoverExit();
            cursor.SetToDefualt();
        }
        hovered = selectable;
        if (hovered == null) return;

        // The cursor is set first, so a selectable that sets its own cursor on hover has the last
        // word.
        ActionType mask = hovered.GetSelectableData().actionMask;
        if (hovered is IDraggable) cursor.SetToGrab();
        else if ((mask & ActionType.GetTestimony) != 0) cursor.SetToSpeak();
        else if ((mask & ActionType.Examine) != 0) cursor.SetToMagnify();
        else if ((mask & (ActionType.Open | ActionType.Use)) != 0) cursor.SetToPoint();
        hovered.OnHoverEnter();
    }

    void ClearHover()
    {
        SetHovered(null);
        if (pointHovered != null)
        {
            pointHovered.OnPointHoverExit();
            pointHovered = null;
        }
    }

    bool PointerHit(out RaycastHit hit)
    {
        return Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit);
    }

    /// <summary>
    /// Where the pointer's ray meets the horizontal plane at height.
    /// </summary>
    bool PointerOnPlane(float height, out Vector3 point)
    {
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        float distance = ray.direction.y != 0 ? (height - ray.origin.y) / ray.direction.y : -1;
        point = ray.GetPoint(distance);
        return distance >= 0;
    }

    /// <summary>
    /// The draggable and droppable markers take their new position through their own SetPosition.
    /// </summary>
    void MoveMarker(object marker, Vector3 position)
    {
        WaypointMarker waypoint = marker as WaypointMarker;
        if (waypoint != null) waypoint.SetPosition(position);
        FacingTargetMarker facing = marker as FacingTargetMarker;
        if (facing != null) facing.SetPosition(position);
    }
    #endregion
}
