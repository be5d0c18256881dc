using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets a control's value without firing its onValueChanged listeners. An empty event is swapped in
/// for the assignment, then the original is put back.
/// </summary>
public static class UIEventSyncExtensions
{
    /// <summary>
    /// These empty events are shared by every call. Any listener added to them would fire on every
    /// SetValue of that control type.
    /// </summary>
    private static Slider.SliderEvent emptySliderEvent = new Slider.SliderEvent();
    private static Toggle.ToggleEvent emptyToggleEvent = new Toggle.ToggleEvent();
    private static InputField.OnChangeEvent emptyInputFieldEvent = new InputField.OnChangeEvent();

    public static void SetValue(this Slider instance, float value)
    {
        // Cache the current Slider Event.
        var onValueChanged = instance.onValueChanged;
        // Replace the Slider Event with the empty one.
        instance.onValueChanged = emptySliderEvent;
        // Set slider value to the new value.
        instance.value = value;
        // Replace the Slider Event with the cached one.
        instance.onValueChanged = onValueChanged;
    }

    public static void SetValue(this Toggle instance, bool value)
    {
        // Cache the current Toggle Event.
        var onValueChanged = instance.onValueChanged;
        // Replace the Toggle Event with the empty one.
        instance.onValueChanged = emptyToggleEvent;
        // Set toggle value to the new value.
        instance.isOn = value;
        // Replace the Toggle Event with the cached one.
        instance.onValueChanged = onValueChanged;
    }

    public static void SetValue(this InputField instance, string value)
    {
        // Cache the current InputField Event.
        var onValueChanged = instance.onValueChanged;
        // Replace the InputField Event with the empty one.
        instance.onValueChanged = emptyInputFieldEvent;
        // Set InputField text to the new value.
        instance.text = value;
        // Replace the InputField Event with the cached one.
        instance.onValueChanged = onValueChanged;
    }
}
