// Stand-in for TextMesh Pro's TMP_InputField: a selectable field holding editable text (a change raises onValueChanged).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == (value ?? ""))
                    return;
                m_Text = value ?? "";
                onValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>
        /// Does nothing here; TMP_InputField starts editing the field on submit.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
        }
    }
}
