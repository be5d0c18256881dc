/*
 * Edits one schedule action's attachment settings in place, writing each toggle or dropdown change
 * straight into the ScheduleAttachmentData passed to Initialize. The attached flag decides which
 * controls appear. Attached shows the controller and attach-point dropdowns and the two-hands
 * toggle; detached shows only the physics toggle. Initialize must run before any handler, since
 * every handler writes into that data. It fills the dropdown options before selecting values, so
 * the indices exist when they are set.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ScheduleActionAttachmentInspector: MonoBehaviour
{
    [SerializeField] private Toggle attachedToggle;
    [SerializeField] private Toggle physicsToggle;
    [SerializeField] private Toggle twoHandsToggle;

    [SerializeField] private UI_Dropdown attachControllerDropdown;
    [SerializeField] private UI_Dropdown attachPointDropdown;

    /// <summary>
    /// Index 0 is "None", and the rest follow the order returned by GetAttachmentControllers, so a
    /// dropdown index maps straight into this list.
    /// </summary>
    private readonly List<string> attachmentControllerNames;
    private readonly List<string> attachPointTypes;

    private ScheduleAttachmentData data;

    public UI_ScheduleActionAttachmentInspector()
    {
        attachmentControllerNames = new List<string>();
        // attachmentPointType stores a position in this list; for example, 1 means "Right Hand".
        attachPointTypes = new List<string>() { "None", "Right Hand", "Left Hand", "Other" };
    }

    public void Initialize(LevelController lc, UI_ScheduleActionInspector inspector, ScheduleAttachmentData data)
    {
        Debug.Log("Initializing schedule action attachment inspector");

        this.data = data;

        attachedToggle.isOn = data.attached;
        physicsToggle.isOn = data.enablePhysics;
        twoHandsToggle.isOn = data.useTwoHands;

        UpdateAvailableOptions();

        UpdateDropdownOptions(lc);
        UpdateDropdownValues();
    }

    public void OnAttachmentControllerSelected(int index)
    {
        // Choosing "None" stores an empty ID rather than the label.
        data.attachmentControllerID = (index == 0) ? "" : attachmentControllerNames[index];
        Debug.Log("Updating data: " + data.attachmentControllerID);
    }

    public void OnAttachmentPointSelected(int index)
    {
        data.attachmentPointType = index;
    }

    public void OnAttachedToggle(bool attached)
    {
        data.attached = attached;
        UpdateAvailableOptions();
    }

    public void OnPhysicsToggle(bool enablePhysics)
    {
        data.enablePhysics = enablePhysics;
        UpdateAvailableOptions();
    }

    public void OnUseTwoHandsToggle(bool useTwoHands)
    {
        data.useTwoHands = useTwoHands;
        UpdateAvailableOptions();
    }

    private void UpdateDropdownOptions(LevelController lc)
    {
        attachControllerDropdown.ClearOptions();

        List<ActorAttachmentController> attachControllers = lc.GetAttachmentControllers();
        attachmentControllerNames.Clear();
        attachmentControllerNames.Add("None");
        for (int i = 0; i < attachControllers.Count; i++)
        {
            attachmentControllerNames.Add(attachControllers[i].name);
        }
        attachControllerDropdown.AddOptions(attachmentControllerNames);

        attachPointDropdown.ClearOptions();
        attachPointDropdown.AddOptions(attachPointTypes);
    }

    private void UpdateDropdownValues()
    {
        bool foundName = false;
        for(int i = 0; i < attachmentControllerNames.Count; i++)
        {
            if(data.attachmentControllerID == attachmentControllerNames[i])
            {
                foundName = true;
                attachControllerDropdown.value = i;
                break;
            }
        }
        // An empty or unknown ID, such as a name not among the level's controllers, falls back to
        // "None".
        if(foundName == false)
        {
            attachControllerDropdown.value = 0;
        }

        // The stored integer is used directly as the attach-point dropdown index.
        attachPointDropdown.value = data.attachmentPointType;
    }

    private void UpdateAvailableOptions()
    {
        // Physics applies only to a detached object, while the dropdowns and the two-hands toggle
        // apply only to an attached one.
        physicsToggle.gameObject.SetActive(!data.attached);
        attachControllerDropdown.gameObject.SetActive(data.attached);
        attachPointDropdown.gameObject.SetActive(data.attached);
        twoHandsToggle.gameObject.SetActive(data.attached);
    }
}
