// Stand-in for TextMesh Pro's TMP_TextUtilities: finds the <link> under a screen point.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        /// <summary>Index into textInfo.linkInfo of the link whose characters contain the point, or -1.</summary>
        public static int FindIntersectingLink(TextMeshProUGUI text, Vector3 position, Camera camera)
        {
            TMP_TextInfo info = text.textInfo;
            text.UpdateLayout();
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(text.rectTransform, position, camera, out local))
            {
                return -1;
            }
            for (int l = 0; l < info.linkInfo.Length; l++)
            {
                TMP_LinkInfo link = info.linkInfo[l];
                for (int i = 0; i < link.linkTextLength; i++)
                {
                    TMP_CharacterInfo c = info.characterInfo[link.linkTextfirstCharacterIndex + i];
                    if (local.x >= c.bottomLeft.x && local.x <= c.topRight.x && local.y >= c.bottomLeft.y && local.y <= c.topRight.y)
                    {
                        return l;
                    }
                }
            }
            return -1;
        }
    }
}
