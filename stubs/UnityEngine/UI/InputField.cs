// Stand-in for Unity UI's InputField: text (a change raises onValueChanged) and focus while selected.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private bool m_Focused;

        public string text
        {
            get { return m_Text; }
            set
            {
                if (value == null)
                    value = "";
                if (m_Text == value)
                    return;
                m_Text = value;
                if (m_TextComponent != null)
                    m_TextComponent.text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public bool isFocused
        {
            get { return m_Focused; }
        }

        public void ActivateInputField()
        {
            // Focus comes at once, even with no text component; Unity's InputField refuses without
            // one and gains focus only on its next update.
            if (IsActive() && IsInteractable())
                m_Focused = true;
        }

        public void DeactivateInputField()
        {
            m_Focused = false;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }
    }
}
