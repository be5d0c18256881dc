/*
 * A numeric text field that parses input as a float and clamps it to optional bounds before the
 * base property field takes it.
 */
using UnityEngine;
using UnityEngine.Events;

public class UI_FloatPropertyField : UI_PropertyField<float>
{
    private float min = float.NegativeInfinity;
    private float max = float.PositiveInfinity;

    public override void Initialize(float value, UnityAction<float> callback)
    {
        AssignValue(value);

        // Creating a new event on each call drops listeners added by earlier Initialize calls.
        OnPropertyChanged = new FloatEvent();
        OnPropertyChanged.AddListener(callback);

        base.Initialize(value, callback);
    }

    public class FloatEvent : UnityEvent<float>
    {

    }

    public void AssignMinMax(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    protected override bool Validate(string value, out float newValue)
    {
        bool success = float.TryParse(value, out newValue);
        if (success)
        {
            // The bounds are infinite until AssignMinMax runs; with 0 and 1, the input "2.5"
            // becomes 1.
            newValue = Mathf.Clamp(newValue, min, max);
        }

        return success;
    }
}
