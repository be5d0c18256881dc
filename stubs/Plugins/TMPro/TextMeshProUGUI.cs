// Stand-in for TextMesh Pro's TextMeshProUGUI: a UI text Graphic holding rich text, with per-character info and <link> spans.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;

        [System.NonSerialized] private TMP_TextInfo m_textInfo;
        [System.NonSerialized] private string m_textInfoSource;

        public string text
        {
            get { return m_text; }
            set
            {
                if (value == null)
                {
                    value = "";
                }
                if (m_text == value)
                {
                    return;
                }
                m_text = value;
                // The event is raised here on assignment; TextMesh Pro raises it when the text
                // mesh is regenerated after the change.
                TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>Number of characters shown (used by the typewriter stand-in).</summary>
        public int maxVisibleCharacters
        {
            // Only stored: nothing here hides characters past this count, as TextMesh Pro does
            // when it renders.
            get { return m_maxVisibleCharacters; }
            set { m_maxVisibleCharacters = value; }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                // Rebuilt as soon as the text differs, whereas TextMesh Pro refreshes textInfo
                // only when the mesh is generated; its characterInfo array may also be longer than
                // the character count, while this one is exact.
                if (m_textInfo == null || m_textInfoSource != m_text)
                {
                    BuildTextInfo();
                }
                return m_textInfo;
            }
        }

        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
        {
            // Nothing is rendered; the edited colours stay in textInfo.meshInfo.
        }

        private void BuildTextInfo()
        {
            string source = m_text ?? "";
            var chars = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            int openLink = -1;

            int i = 0;
            while (i < source.Length)
            {
                int close = source[i] == '<' ? TagEnd(source, i) : -1;
                if (close < 0)
                {
                    chars.Append(source[i]);
                    i++;
                    continue;
                }
                // Any tag-shaped span is dropped and only link tags act; TextMesh Pro applies its
                // other rich-text tags and prints tags it does not recognise as text.
                string tag = source.Substring(i + 1, close - i - 1);
                if (tag.StartsWith("link=") || tag.StartsWith("link "))
                {
                    string id = tag.Substring(5).Trim().Trim('"', '\'');
                    links.Add(new TMP_LinkInfo(id, chars.Length));
                    openLink = links.Count - 1;
                }
                else if (tag == "/link")
                {
                    CloseLink(links, openLink, chars);
                    openLink = -1;
                }
                i = close + 1;
            }
            CloseLink(links, openLink, chars);

            var info = new TMP_TextInfo();
            info.characterInfo = new TMP_CharacterInfo[chars.Length];
            int visible = 0;
            for (int c = 0; c < chars.Length; c++)
            {
                info.characterInfo[c].character = chars[c];
                info.characterInfo[c].materialReferenceIndex = 0;
                if (!char.IsWhiteSpace(chars[c]))
                {
                    info.characterInfo[c].vertexIndex = visible * 4;
                    visible++;
                }
            }
            Color32[] colors = new Color32[Mathf.Max(4, visible * 4)];
            Color32 baseColor = color;
            for (int v = 0; v < colors.Length; v++)
            {
                colors[v] = baseColor;
            }
            info.meshInfo = new TMP_MeshInfo[] { new TMP_MeshInfo { colors32 = colors } };
            info.linkInfo = links.ToArray();

            m_textInfo = info;
            m_textInfoSource = m_text;
            UpdateLayout();
        }

        private static void CloseLink(List<TMP_LinkInfo> links, int index, StringBuilder chars)
        {
            if (index < 0)
            {
                return;
            }
            TMP_LinkInfo link = links[index];
            link.linkTextLength = chars.Length - link.linkTextfirstCharacterIndex;
            link.SetText(chars.ToString(link.linkTextfirstCharacterIndex, link.linkTextLength));
            links[index] = link;
        }

        // A tag is "<" + letter, "/" or "#" ... ">" with no "<" inside; returns the index of ">" or -1.
        private static int TagEnd(string s, int start)
        {
            if (start + 1 >= s.Length)
            {
                return -1;
            }
            char first = s[start + 1];
            if (!char.IsLetter(first) && first != '/' && first != '#')
            {
                return -1;
            }
            for (int j = start + 1; j < s.Length; j++)
            {
                if (s[j] == '>')
                {
                    return j;
                }
                if (s[j] == '<')
                {
                    return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Places each character in the rect's local space as a fixed-size cell (width fontSize/2,
        /// height fontSize), left to right from the top-left corner, wrapping at the rect's width.
        /// </summary>
        internal void UpdateLayout()
        {
            TMP_CharacterInfo[] info = textInfo.characterInfo;
            Rect r = rectTransform.rect;
            float w = m_fontSize * 0.5f;
            float h = m_fontSize;
            float x = r.xMin;
            float y = r.yMax;
            for (int c = 0; c < info.Length; c++)
            {
                if (info[c].character == '\n')
                {
                    info[c].bottomLeft = new Vector3(x, y - h, 0f);
                    info[c].topRight = new Vector3(x, y, 0f);
                    x = r.xMin;
                    y -= h;
                    continue;
                }
                if (r.width > 0f && x > r.xMin && x + w > r.xMax + 0.001f)
                {
                    x = r.xMin;
                    y -= h;
                }
                info[c].bottomLeft = new Vector3(x, y - h, 0f);
                info[c].topRight = new Vector3(x + w, y, 0f);
                x += w;
            }
        }
    }
}
