/*
 * Edits one contradiction entry of a ScheduleActionGroupData. Two string fields write into
 * contradictingKnowledgeIDs and contradictingDialogueIDs at the same index. Deletion goes to the
 * group inspector by that index.
 */
using UnityEngine;
using UnityEngine.Events;

public class UI_ScheduleContradictionInspector : UI_Collapsable
{
    #region Fields

    [SerializeField]
    private UI_StringPropertyField contradictionField = null;
    [SerializeField]
    private UI_StringPropertyField dialogueField = null;
    private UI_ScheduleActionGroupInspector actionGroupInspector = null;

    private int index = 0;

    private ScheduleActionGroupData data = null;

    #endregion Fields

    #region Methods

    public void AssignData(UI_ScheduleActionGroupInspector actionGroupInspector,
                           ScheduleActionGroupData data,
                           string contradictionID,
                           string dialogueID,
                           int index)
    {
        name = "Contradiction " + index;

        this.data = data;
        this.index = index;
        this.actionGroupInspector = actionGroupInspector;

        // The initial values come from the parameters, not from the data arrays.
        contradictionField.Initialize(contradictionID, OnContradictionIDChanged);
        dialogueField.Initialize(dialogueID, OnDialogueIDChanged);
    }
    #endregion Methods

    #region Event Listeners
    public void OnDeleteClick()
    {
        actionGroupInspector.OnDeleteContradiction(index);
    }

    /// <summary>
    /// Replaces the entry in place, so index must be within range of both arrays.
    /// </summary>
    public void OnContradictionIDChanged(string id) { data.contradictingKnowledgeIDs[index] = id; }

    public void OnDialogueIDChanged(string id) { data.contradictingDialogueIDs[index] = id; }
    #endregion Event Listeners
}
