// Stand-in for TextMesh Pro's TMP_TextInfo, TMP_CharacterInfo, TMP_MeshInfo and TMP_LinkInfo: the parsed text's characters, vertex colours and links.
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// TextMesh Pro over-allocates these arrays and gives counts such as characterCount and
    /// linkCount; this stub has none of those counts.
    /// </summary>
    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo;
        public TMP_MeshInfo[] meshInfo;
        public TMP_LinkInfo[] linkInfo;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int materialReferenceIndex;
        public int vertexIndex;
        public Vector3 bottomLeft;
        public Vector3 topRight;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        private string m_id;
        private string m_text;

        internal TMP_LinkInfo(string id, int firstCharacterIndex)
        {
            m_id = id;
            m_text = "";
            linkTextfirstCharacterIndex = firstCharacterIndex;
            linkTextLength = 0;
        }

        internal void SetText(string linkText)
        {
            m_text = linkText;
        }

        public string GetLinkID()
        {
            return m_id;
        }

        public string GetLinkText()
        {
            return m_text;
        }
    }

    public enum TMP_VertexDataUpdateFlags
    {
        All = 255
    }
}
