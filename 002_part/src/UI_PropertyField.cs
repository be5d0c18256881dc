/*
 * Base for an editable field bound to a value of type T. AssignValue sets the value and text
 * without raising any event. OnValueSubmitted parses submitted text through Validate: on success
 * it keeps the text and invokes OnPropertyChanged, and otherwise it restores the last accepted
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public abstract class UI_PropertyField<T> : MonoBehaviour
{
    [SerializeField] protected InputField field;
    
    protected string origString;
    protected T curValue;

    public UnityEvent<T> OnPropertyChanged;

    public virtual void Initialize(T value, UnityAction<T> callback)
    {
        
    }

    public virtual T GetValue()
    {
        return curValue;
    }

    public virtual void AssignValue(T value)
    {
        curValue = value;
        
        origString = (value != null) ? value.ToString() : "";
        field.text = origString;
    }

    public virtual void OnValueSubmitted(string value)
    {
        T outValue;
        if(Validate(value, out outValue))
        {
            field.text = value;
            origString = value;
            curValue = outValue;

            if(OnPropertyChanged != null)
                OnPropertyChanged.Invoke(outValue);
        }
        else
        {
            field.text = origString;
        }
    }

    /// <summary>
    /// Rejects all input here, so a subclass must override it for any submission to be accepted.
    /// </summary>
    protected virtual bool Validate(string value, out T newValue)
    {
        newValue = default(T);
        return false;
    }
}
