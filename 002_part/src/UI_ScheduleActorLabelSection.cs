/*
 * Shows one schedule inside an actor row: its index, name, witness, active and reuse toggles,
 * shift buttons and snapshot index field. Initialize stores the callbacks from the row and the
 * schedule controller. Each UI event then forwards to one of them with this section's index.
 * Initialize must run before any event handler, since the callbacks are null until then and only
 * OnReuseToggle checks for that.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class UI_ScheduleActorLabelSection : MonoBehaviour
{
    /// <summary>
    /// Returns whether a schedule ID is already in use; OnNameChanged drops a name for which it
    /// returns true.
    /// </summary>
    public delegate bool ConditionAction(string val);

    #region Fields
    [SerializeField]
    private Text indexLabel = null;
    [SerializeField]
    private TextMeshProUGUI nameLabel = null;
    [SerializeField]
    private TMP_InputField nameField = null;
    [SerializeField]
    private TMP_InputField witnessField = null;
    [SerializeField]
    private Toggle activeToggle = null;
    [SerializeField]
    private Toggle reuseToggle = null;
    [SerializeField]
    private Button upButton = null;
    [SerializeField]
    private Button downButton = null;
    [SerializeField]
    private UI_IntPropertyField snapshotIndexField = null;

    [SerializeField]
    private Sprite buttonActive = null;
    [SerializeField]
    private Sprite buttonNormal = null;

    private Button button = null;
    /// <summary>
    /// This schedule's position in the list, passed with every callback.
    /// </summary>
    private int index = 0;

    private UnityAction<int> onActiveIndexChanged = null;
    private UnityAction<string, int> onScheduleIdChanged = null;
    private UnityAction<string, int> onWitnessChanged = null;
    private UnityAction<int, int> onScheduleIndexShifted = null;
    private UnityAction<int, int> onSnapshotIndexChanged = null;
    private UnityAction<int> onDuplicateTimeline = null;
    private UnityAction<int> onDeleteTimeline = null;
    private UnityAction<int> onDeleteSnapshot = null;
    private UnityAction<int, bool> onReuseToggle = null;
    public ConditionAction scheduleIdExists = null;

    #endregion Fields

    #region Methods

    public void Initialize(string labelText, string actorText, string witnessText,
                           int index, bool isReusing, int snapshotIndex, int activeIndex, ConditionAction scheduleIdExists,
                           UnityAction<int> onActiveIndexChanged, UnityAction<string, int> onScheduleIdChanged,
                           UnityAction<string, int> onWitnessChanged, UnityAction<int, int> onSnapshotIndexChanged,
                           UnityAction<int> onDuplicateTimeline, UnityAction<int> onDeleteTimeline, UnityAction<int> onDeleteSnapshot,
                           UnityAction<int, bool> onReuseToggle, UnityAction<int, int> onScheduleIndexShifted)
    {
        // The Button may be absent; SetInteractable, IsInteractable and SetPrimary all tolerate
        // that.
        button = GetComponent<Button>();

        if (indexLabel)
        {
            // For example, index 2 gives "Index 2:".
            indexLabel.text = "Index " + index + ":";
        }

        if (nameLabel)
        {
            // Editing mode shows the schedule ID, other modes show the actor's display name.
            if (GameManager.Mode == GameMode.Editing)
            {
                nameLabel.text = labelText;
            }
            else
            {
                nameLabel.text = actorText;
            }
        }
        if (nameField)
        {
            nameField.text = labelText;
        }
        // A null witnessText leaves the field's current text in place.
        if (witnessField != null && witnessText != null)
        {
            witnessField.text = witnessText;
        }


        this.index = index;
        UpdateToggleState(index == activeIndex);

        this.scheduleIdExists = scheduleIdExists;
        this.onActiveIndexChanged = onActiveIndexChanged;
        this.onScheduleIdChanged = onScheduleIdChanged;
        this.onWitnessChanged = onWitnessChanged;
        // Must be assigned before the UpdateReuseToggleState call at the end, which invokes it.
        // snapshotIndexField.Initialize also runs first, so GetValue returns snapshotIndex.
        this.onSnapshotIndexChanged = onSnapshotIndexChanged;
        if(snapshotIndexField)
        {
            snapshotIndexField.Initialize(snapshotIndex, OnSnapshotIndexChanged);
        }

        this.onDuplicateTimeline = onDuplicateTimeline;
        this.onDeleteTimeline = onDeleteTimeline;
        this.onDeleteSnapshot = onDeleteSnapshot;

        this.onReuseToggle = onReuseToggle;
        this.onScheduleIndexShifted = onScheduleIndexShifted;

        // With a snapshot field present, every Initialize therefore reports the snapshot index to
        // the controller, even when it is unchanged.
        UpdateReuseToggleState(isReusing);
    }

    public void SetInteractable(bool interactable)
    {
        if(button)
        {
            button.interactable = interactable;
        }
    }

    public bool IsInteractable()
    {
        // False when there is no Button component.
        return button && button.interactable;
    }

    /// <summary>
    /// endIndex is the last schedule index. For example, with 3 schedules (endIndex 2), row 0
    /// disables up, row 2 disables down and row 1 keeps both.
    /// </summary>
    public void UpdateButtonScheduleShiftButtonState(int endIndex)
    {
        if(upButton)
        {
            upButton.interactable = (index != 0);
        }
        if(downButton)
        {
            downButton.interactable = !(index == endIndex);
        }
    }

    #region UI
    public void UpdateToggleState(bool isOn)
    {
        if (activeToggle)
        {
            activeToggle.isOn = isOn;
        }
    }

    public void UpdateReuseToggleState(bool isOn)
    {
        // Update the toggle value
        if (reuseToggle)
        {
            reuseToggle.isOn = isOn;
        }

        // Toggle has changed, so reflect that in the snapshot selection too
        if (snapshotIndexField)
        {
            // The field is shown only while reusing, but the snapshot callback fires whether the
            // toggle turned on or off.
            snapshotIndexField.gameObject.SetActive(isOn);

            // Tell schedulecontroller to drag new snapshot
            // copy into our newly active schedule
            onSnapshotIndexChanged(index, snapshotIndexField.GetValue());
        }
    }
    #endregion UI
    #endregion Methods

    #region Event Listeners
    public void OnToggle(bool toggle)
    {
        // Only a toggle being turned on selects a schedule; turning one off reports nothing.
        if (!toggle)
        {
            return;
        }

        onActiveIndexChanged(index);
    }

    public void OnReuseToggle(bool toggle)
    {
        if(onReuseToggle == null)
        {
            Debug.LogError(nameLabel.text + ": Reuse toggle is null!");
            return;
        }
        onReuseToggle(index, toggle);
    }

    public void OnScheduleShiftUp()
    {
        // Row 2, for example, requests a shift from 2 to 1. The end buttons are disabled by
        // UpdateButtonScheduleShiftButtonState, so the target index stays in range.
        onScheduleIndexShifted(index, index - 1);
    }

    public void OnScheduleSwitchDown()
    {
        onScheduleIndexShifted(index, index + 1);
    }

    public void SetNameColor(Color32 color)
    {
        if (nameLabel)
        {
            nameLabel.color = color;
        }
    }

    public void SetPrimary(bool isPrimary)
    {
        if(button && button.image)
        {
            // Both sprite and overrideSprite are set, because an override sprite is drawn in place
            // of the sprite.
            button.image.sprite = button.image.overrideSprite = isPrimary ? buttonActive : buttonNormal;
        }
    }

    public void SetNameText(string text)
    {
        if (nameLabel)
        {
            nameLabel.text = text;
        }
    }

    public void OnNameChanged(string id)
    {
        // A taken ID is dropped without any change to the field's text here.
        if (scheduleIdExists(id))
        {
            return;
        }

        // UI_ScheduleActorLabelSection waits until it can send an event to set the name.
        // Otherwise, it'll set off the event with every character typed.
        onScheduleIdChanged(id, index);
    }

    public void OnWitnessChanged(string witnessID)
    {
        onWitnessChanged(witnessID, index);
    }

    public void OnSnapshotIndexChanged(int snapshotIndex)
    {
        onSnapshotIndexChanged(index, snapshotIndex);
    }

    public void OnDuplicate()
    {
        onDuplicateTimeline(index);
    }

    public void OnDelete()
    {
        onDeleteTimeline(index);
    }

    public void OnDeleteSnapshot()
    {
        onDeleteSnapshot(index);
    }
    #endregion Event Listeners
}
