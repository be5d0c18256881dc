// Stand-in for TextMesh Pro's TMP_InputField: a selectable field holding editable text.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
        }
    }
}
