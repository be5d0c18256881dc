// Stand-in for Unity UI's Image: sprite, override sprite, fill amount, hit-test threshold and native size.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount { get; set; } = 1f;

        public float alphaHitTestMinimumThreshold { get; set; }

        // Sprites here have no pixel size, so the native size is empty.
        public void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (overrideSprite == null || rt == null)
                return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = Vector2.zero;
        }
    }
}
