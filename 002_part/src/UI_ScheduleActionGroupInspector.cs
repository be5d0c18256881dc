/*
 * Edits one schedule action group in an editor panel, with fields, a toggle and two dropdowns
 * writing straight into the shared ScheduleActionGroupData; several edits then invoke
 * onRefreshSchedule with the actor id. Child inspectors for actions and contradictions are pooled:
 * they are made from templates on demand, reused, and hidden when the data has fewer entries.
 * Initialize must run first, because both list builders return early while init is false.
 * AssignReferences must supply the controllers before ShowScheduleActionGroup or any pointer
 * event, since those use them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using SimpleJSON;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class UI_ScheduleActionGroupInspector : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] private UI_ScheduleActionInspector scheduleActionInspectorTemplate;
	[SerializeField] private RectTransform scheduleActionParent;
	[SerializeField] private UI_ScheduleContradictionInspector scheduleContradictionInspectorTemplate;
	[SerializeField] private RectTransform scheduleContradictionParent;
	/// <summary>
	/// These pools only grow; entries past the current data count are deactivated rather than
	/// destroyed.
	/// </summary>
	readonly List<UI_ScheduleActionInspector> scheduleActionInspectors = new List<UI_ScheduleActionInspector>();
	readonly List<UI_ScheduleContradictionInspector> scheduleContradictionInspectors = new List<UI_ScheduleContradictionInspector>();
	[SerializeField] private UI_StringPropertyField actorNameField;
	[SerializeField] private UI_StringPropertyField nameField;
	[SerializeField] private UI_FloatPropertyField startTimeField;
	[SerializeField] private UI_FloatPropertyField endTimeField;
	[SerializeField] private UI_StringPropertyField textField;
	[SerializeField] private UI_StringPropertyField voiceClipField;
	[SerializeField] private RectTransform addContradictionButton;
	[SerializeField] private Toggle truthOfSpecificityToggle;
	[SerializeField] private Dropdown truthOfPhysicialityDropDown;
	[SerializeField] private Dropdown truthOfMotivationDropDown;

	/// <summary>
	/// The actor name, kept apart from data.id, which is the group name.
	/// </summary>
	private string id;
	private ScheduleActionGroupData data;
	private UnityAction<string> onRefreshSchedule;
	/// <summary>
	/// Set only by Initialize; until then AssignActionData and AssignContradictionData do nothing.
	/// </summary>
	private bool init = false;

	private LevelController lc;
	private InputController ic;

	public void Initialize(UnityAction<string> onRefreshSchedule)
	{
		this.onRefreshSchedule = onRefreshSchedule;
		init = true;
	}

	public void AssignReferences(LevelController lc, InputController ic)
    {
		this.lc = lc;
		this.ic = ic;
    }

	public void OnPointerEnter(PointerEventData eventData)
    {
		// Raised while the pointer is over this panel and cleared on exit.
		ic.overAllowedPanningUI = true;
    }
	public void OnPointerExit(PointerEventData eventData)
    {
		ic.overAllowedPanningUI = false;
    }

	/// <summary>
	/// Rebuilds only the action list from the stored id and data; it is handed to each action
	/// inspector as a callback so that they can redraw the group.
	/// </summary>
	public void RefreshInspector()
    {
		AssignActionData(id, data);
    }

	public void ShowScheduleActionGroup(string id, ScheduleActionGroupData data)
	{
		this.id = id;
		this.data = data;

		actorNameField.Initialize(id, OnActorNameChanged);
		nameField.Initialize(data.id, OnNameChanged);

		// Both times accept any non-negative value with no upper bound.
		startTimeField.AssignMinMax(0, float.PositiveInfinity);
		startTimeField.Initialize(data.startTime, OnStartTimeChanged);
		endTimeField.AssignMinMax(0, float.PositiveInfinity);
		endTimeField.Initialize(data.endTime, OnEndTimeChanged);

		textField.Initialize(data.text, OnTextChanged);

		voiceClipField.Initialize(data.voiceClipID, OnVoiceClipChanged);
		Debug.Log("Voice clip ID: " + data.voiceClipID);

		AssignActionData(id, data);
		AssignContradictionData(id, data);

		truthOfSpecificityToggle.isOn = data.truthOfSpecificity;

		// Index 0 of each dropdown is "None", which is the fallback when the stored evidence id is
		// not found; knowledge of any other type goes into neither list.
		List<string> truthOfPhysicalityOptions = new List<string> { "None" };
		List<string> truthOfMotiviationOptions = new List<string> { "None" };
		List<KnowledgeData> knowledge = lc.GetAllKnowledge();
        for (int i = 0; i < knowledge.Count; i++)
        {
            switch (knowledge[i].type)
            {
				case KnowledgeType.Physical:
					truthOfPhysicalityOptions.Add(knowledge[i].id);
					break;
				case KnowledgeType.Psychological:
					truthOfMotiviationOptions.Add(knowledge[i].id);
					break;
			}
		}

		RefreshDropdown(truthOfPhysicialityDropDown, truthOfPhysicalityOptions, data.truthOfPhysicialityEvidenceID);
		RefreshDropdown(truthOfMotivationDropDown, truthOfMotiviationOptions, data.truthOfMotiviationEvidenceID);
	}
    private void RefreshDropdown(Dropdown dropdown, List<string> options, string id)
    {
		dropdown.ClearOptions();
		dropdown.AddOptions(options);
		dropdown.value = GetEvidenceIndexInDropDown(id, dropdown);
    }

	/// <summary>
	/// Starts at 1 to skip "None": for options ["None","A","B"], ID "B" returns 2, and an unknown
	/// or null ID returns 0.
	/// </summary>
	private int GetEvidenceIndexInDropDown(string ID, Dropdown dropdown)
	{
		for(int i = 1; i < dropdown.options.Count; i++)
        {
			if (ID == dropdown.options[i].text)
				return i;
        }
		return 0;
	}

	/// <summary>
	/// Rebuilds the whole group, then expands only the action at actionIndex; an out-of-range index
	/// collapses all of them.
	/// </summary>
	public void ShowScheduleAction(string id, ScheduleActionGroupData data, int actionIndex)
	{
		ShowScheduleActionGroup(id, data);

		for (int i = 0; i < scheduleActionInspectors.Count; i++)
		{
			if (i == actionIndex)
				scheduleActionInspectors[i].OnExpand();
			else
				scheduleActionInspectors[i].OnCollapse();
		}
	}

	public void AssignActionData(string id, ScheduleActionGroupData data)
	{
		if (!init || data == null)
			return;

		// Creates only the missing inspectors: with 2 existing and 5 actions, it makes the ones
		// for indices 2 to 4.
		for (int i = scheduleActionInspectors.Count; i < data.actions.Count; i++)
		{
			var newScheduleActionInspector = Instantiate(scheduleActionInspectorTemplate, scheduleActionParent);
			scheduleActionInspectors.Add(newScheduleActionInspector);
			newScheduleActionInspector.Initialize(onRefreshSchedule, RefreshInspector);
			newScheduleActionInspector.AssignReferences(lc);
		}

		for (int i = 0; i < data.actions.Count; i++)
		{
			scheduleActionInspectors[i].AssignData(id, data, data.actions[i], i);
			scheduleActionInspectors[i].gameObject.SetActive(true);
		}

		// Surplus pooled inspectors are hidden, not removed.
		for (int i = data.actions.Count; i < scheduleActionInspectors.Count; i++)
		{
			scheduleActionInspectors[i].gameObject.SetActive(false);
		}
	}

	public void AssignContradictionData(string id, ScheduleActionGroupData data)
	{
		if (!init || data == null)
			return;

		for (int i = scheduleContradictionInspectors.Count; i < data.contradictingKnowledgeIDs.Count; i++)
		{
			var newScheduleConInspector = Instantiate(scheduleContradictionInspectorTemplate, scheduleContradictionParent);
			scheduleContradictionInspectors.Add(newScheduleConInspector);
		}

		for (int i = 0; i < data.contradictingKnowledgeIDs.Count; i++)
		{
			// The dialogue list is read at the same index, so the two contradiction lists must
			// stay equal in length; OnDeleteContradiction removes from both for that reason.
			scheduleContradictionInspectors[i].AssignData(this, data, data.contradictingKnowledgeIDs[i], data.contradictingDialogueIDs[i], i);
			scheduleContradictionInspectors[i].gameObject.SetActive(true);
		}

		for (int i = data.contradictingKnowledgeIDs.Count; i < scheduleContradictionInspectors.Count; i++)
		{
			scheduleContradictionInspectors[i].gameObject.SetActive(false);
		}

		// Runs after any Instantiate so the add button ends up last among its parent's children.
		addContradictionButton.SetAsLastSibling();
	}

	public void OnActorNameChanged(string n)
	{
		// Changes only this panel's actor id; the callback gets the new name.
		id = n;
		onRefreshSchedule.Invoke(id);
	}
	public void OnNameChanged(string n)
	{
		data.id = n;
		onRefreshSchedule.Invoke(id);
	}

	public void OnStartTimeChanged(float t)
	{
		// The action list is refreshed afterwards because each action inspector is given this same
		// group data.
		data.SetStartTime(t);

		onRefreshSchedule.Invoke(id);
		RefreshInspector();
	}

	public void OnEndTimeChanged(float t)
	{
		data.SetEndTime(t);

		onRefreshSchedule.Invoke(id);
		RefreshInspector();
	}

	public void OnTextChanged(string t)
    {
		data.text = t;

		onRefreshSchedule.Invoke(id);
	}

	public void OnVoiceClipChanged(string t)
	{
		data.voiceClipID = t;

		onRefreshSchedule.Invoke(id);
	}

	public void OnAddContradiction()
	{
		// Rebuilds the contradiction rows only; the schedule callback is not invoked.
		data.AddContradiction();
		AssignContradictionData(id, data);
	}

	public void OnDeleteContradiction(int index)
    {
		data.contradictingKnowledgeIDs.RemoveAt(index);
		data.contradictingDialogueIDs.RemoveAt(index);
		AssignContradictionData(id, data);
	}

	/// <summary>
	/// This and the two dropdown handlers below write the data without invoking onRefreshSchedule.
	/// </summary>
	public void OnTruthOfSpecificityToggle(bool toggle)
	{
		data.truthOfSpecificity = toggle;
	}

	public void OnTruthOfPhysicialitySelected()
	{
		// Stores the option text, so choosing "None" stores "None", which
		// GetEvidenceIndexInDropDown maps back to index 0.
		data.truthOfPhysicialityEvidenceID = truthOfPhysicialityDropDown.options[truthOfPhysicialityDropDown.value].text;
	}

	public void OnTruthOfMotiviationSelected()
	{
		data.truthOfMotiviationEvidenceID = truthOfMotivationDropDown.options[truthOfMotivationDropDown.value].text;
	}
}
