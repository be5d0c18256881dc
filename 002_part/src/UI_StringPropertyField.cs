/*
 * A plain string property field whose validation accepts any input unchanged.
 */
using UnityEngine.Events;

public class UI_StringPropertyField : UI_PropertyField<string>
{
    public override void Initialize(string value, UnityAction<string> callback) {
        AssignValue(value);

        // A fresh event replaces any earlier one, so calling Initialize again drops the previous
        // callback.
        OnPropertyChanged = new StringEvent();
        OnPropertyChanged.AddListener(callback);
    }

    public override void OnValueSubmitted(string value) {
        base.OnValueSubmitted(value);       
    }

    protected override bool Validate(string value, out string newValue) {
        newValue = value;
        return true;
    }
}
