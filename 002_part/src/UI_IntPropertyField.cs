/*
 * An integer text field that parses input and clamps it into a range before the base property
 * field takes it.
 */
using UnityEngine;
using UnityEngine.Events;

public class UI_IntPropertyField : UI_PropertyField<int>
{
    private int min;
    /// <summary>
    /// The default range is 0 to 9999, so "-5" becomes 0 and "12000" becomes 9999 until
    /// AssignMinMax changes it.
    /// </summary>
    private int max = 9999;

    public override void Initialize(int value, UnityAction<int> callback)
    {
        AssignValue(value);

        // Replacing the event drops any listener added by an earlier Initialize.
        OnPropertyChanged = new IntEvent();
        OnPropertyChanged.AddListener(callback);
        
        base.Initialize(value, callback);
    }


    public class IntEvent : UnityEvent<int>
    {

    }

    public void AssignMinMax(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    protected override bool Validate(string value, out int newValue)
    {
        bool success = int.TryParse(value, out newValue);
        if (success)
        {
            newValue = Mathf.RoundToInt(Mathf.Clamp(newValue, min, max));
        }

        return success;
    }
}
