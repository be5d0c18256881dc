/*
 * Edits one ScheduleAnimationParameterData entry. A dropdown lists the animator's parameters, and
 * only the value widget matching the parameter's type is shown. Changes are written straight into
 * the data object. Choosing a parameter copies its name and type into the data, then switches the
 * widgets. Deletion goes to the action inspector by index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UI_ScheduleAnimationParameterInspector : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Dropdown parameterDropdown = null;
    [SerializeField]
    private Toggle boolValField = null;
    [SerializeField]
    private UI_IntPropertyField intValField = null;
    [SerializeField]
    private UI_FloatPropertyField floatValField = null;

    private readonly List<string> parameterNames = new List<string>();
    private readonly List<string> parameterIDs = new List<string>();
    private UI_ScheduleActionInspector actionInspector = null;

    private ScheduleAnimationParameterData data = null;
    private Animator animator = null;
    private int index = 0;
    #endregion Fields

    #region Methods

    public void AssignData(UI_ScheduleActionInspector actionInspector,
                           Animator animator,
                           ScheduleAnimationParameterData data,
                           int index)
    {
        this.data = data;
        name = "Parameter " + index;
        this.actionInspector = actionInspector;
        this.index = index;
        this.animator = animator;

        // Set up parameter dropdown
        parameterIDs.Clear();
        parameterNames.Clear();
        for (int i = 0; i < animator.parameters.Length; i++)
        {
            parameterIDs.Add(animator.parameters[i].name);
            parameterNames.Add(animator.parameters[i].name + " (" + animator.parameters[i].type.ToString() + ")");
        }

        parameterDropdown.ClearOptions();
        parameterDropdown.AddOptions(parameterNames);
        // Gives -1 when data.id matches no parameter.
        parameterDropdown.value = parameterIDs.IndexOf(data.id);

        // Choose which value field to display, display it and tell cur value
        UpdateValueFieldActiveState();
    }

    private void UpdateValueFieldActiveState()
    {
        switch (data.type)
        {
            case AnimatorControllerParameterType.Bool:
                boolValField.isOn = data.boolVal;
                // Listeners are cleared before adding, so repeated calls do not stack handlers.
                // The value is set before this listener is added.
                boolValField.onValueChanged.RemoveAllListeners();
                boolValField.onValueChanged.AddListener(OnBoolValueSet);
                break;

            case AnimatorControllerParameterType.Int:
                intValField.Initialize(data.intVal, OnIntValueSet);
                break;

            case AnimatorControllerParameterType.Float:
                floatValField.Initialize(data.floatVal, OnFloatValueSet);
                break;

            // Triggers have no value widget; boolVal is forced to true.
            case AnimatorControllerParameterType.Trigger:// Set to true, guarentee that it's triggered
                data.boolVal = true;
                break;
        }

        // One field ought to be active, disable everything else
        boolValField.gameObject.SetActive(data.type == AnimatorControllerParameterType.Bool);
        intValField.gameObject.SetActive(data.type == AnimatorControllerParameterType.Int);
        floatValField.gameObject.SetActive(data.type == AnimatorControllerParameterType.Float);
    }

    #endregion Methods

    #region Event Listeners

    public void OnParameterSelected(int index)
    {
        // Uses the dropdown index directly on animator.parameters, which holds because the options
        // were built in that order.
        data.id = animator.parameters[index].name;
        data.type = animator.parameters[index].type;
        Debug.Log("New ID is " + data.id);

        UpdateValueFieldActiveState();
    }

    public void OnBoolValueSet(bool val) { data.boolVal = val; }

    public void OnIntValueSet(int val) { data.intVal = val; }

    public void OnFloatValueSet(float val) { data.floatVal = val; }

    public void OnDeleteClick()
    {
        actionInspector.DeleteAnimationParameter(index);
    }
    #endregion Event Listeners
}
