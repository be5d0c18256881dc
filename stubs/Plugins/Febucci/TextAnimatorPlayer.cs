// Stand-in for Febucci Text Animator's TextAnimatorPlayer: a typewriter that reveals its TextMeshProUGUI sibling's text over time.
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI
{
    public class TextAnimatorPlayer : MonoBehaviour
    {
        /// <summary>
        /// One steady rate for all characters in this stub; Text Animator's player instead waits
        /// per character and pauses longer after punctuation.
        /// </summary>
        [SerializeField] private float charactersPerSecond = 30f;

        /// <summary>Raised from Update once the whole text is shown, whether revealed or skipped.</summary>
        public event UnityAction onTypeWriterEnded;

        private TextMeshProUGUI tmp;
        private float shown;
        private int total;
        private bool typing;

        public void ShowText(string text)
        {
            if (tmp == null)
            {
                tmp = GetComponent<TextMeshProUGUI>();
            }
            tmp.text = text;
            total = tmp.textInfo.characterInfo.Length;
            shown = 0f;
            tmp.maxVisibleCharacters = 0;
            typing = true;
        }

        public void SkipTypewriter()
        {
            shown = total;
            typing = true;
            if (tmp != null)
            {
                tmp.maxVisibleCharacters = total;
            }
        }

        private void Update()
        {
            if (!typing)
            {
                return;
            }
            if (shown >= total)
            {
                typing = false;
                if (onTypeWriterEnded != null)
                {
                    onTypeWriterEnded();
                }
                return;
            }
            shown = Mathf.Min(total, shown + charactersPerSecond * Time.deltaTime);
            tmp.maxVisibleCharacters = (int)shown;
        }
    }
}
