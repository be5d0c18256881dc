/*
 * Edits one ScheduleAnimationData entry through a dropdown of animation state names and a
 * transition duration field. Changes are written straight into the data object. Deletion goes to
 * the action inspector by this entry's index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;


public class UI_ScheduleAnimationInspector : UI_Collapsable
{
    #region Fields
    [SerializeField]
    private Dropdown animationDropdown = null;
    [SerializeField]
    private UI_FloatPropertyField transitionField = null;

    private readonly List<string> animNames = new List<string>();
    private UI_ScheduleActionInspector actionInspector = null;
    private ScheduleAnimationData data = null;
    private int index = 0;

    #endregion Fields

    #region Methods

    public void AssignData(UI_ScheduleActionInspector actionInspector
                         , int index
                         , ScheduleAnimationData data
                         , List<string> animNames)
    {
        name = "Animation " + index;

        this.actionInspector = actionInspector;
        this.index = index;
        this.data = data;

        // Copied so that OnAnimationSelected maps a dropdown index to the same names as the
        // options that were added.
        this.animNames.Clear();
        this.animNames.AddRange(animNames);

        animationDropdown.ClearOptions();
        animationDropdown.AddOptions(this.animNames);
        // IndexOf gives -1 when stateName is not in the list.
        animationDropdown.value = animNames.IndexOf(data.stateName);

        transitionField.Initialize(data.transitionDuration, OnTransitionTimeChanged);
        // Durations are limited to zero or more, with no upper bound.
        transitionField.AssignMinMax(0.0f, float.PositiveInfinity);
    }
    #endregion Methods

    #region Event Listeners
    public void OnAnimationSelected(int index)
    {
        data.stateName = animNames[index];
    }

    public void OnDeleteClick()
    {
        actionInspector.DeleteAnimation(index);
    }

    public void OnTransitionTimeChanged(float value)
    {
        data.transitionDuration = value;
    }
    #endregion Event Listeners
}
