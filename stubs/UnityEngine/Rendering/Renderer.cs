// Stand-in for the Unity engine's Renderer family (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer): state only, nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [System.NonSerialized] private bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        // A renderer with no material answers with a default one, as the engine's built-in material would.
        public Material sharedMaterial
        {
            get
            {
                EnsureOne();
                return m_Materials[0];
            }
            set { m_Materials = new[] { value }; m_Instanced = false; }
        }

        // The first read gives this renderer its own copies of its materials.
        public Material material
        {
            get
            {
                EnsureOne();
                if (!m_Instanced)
                    Instance();
                return m_Materials[0];
            }
            set { m_Materials = new[] { value }; m_Instanced = true; }
        }

        private void EnsureOne()
        {
            if (m_Materials.Length == 0 || m_Materials[0] == null)
                m_Materials = new[] { new Material((Shader)null) };
        }

        private void Instance()
        {
            var copies = new Material[m_Materials.Length];
            for (int i = 0; i < copies.Length; i++)
                copies[i] = m_Materials[i] != null ? new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" } : null;
            m_Materials = copies;
            m_Instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    // Blend shape weights are accepted and dropped: nothing reads them back.
    public class SkinnedMeshRenderer : Renderer
    {
        public void SetBlendShapeWeight(int index, float value)
        {
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];
        [SerializeField] private Gradient m_ColorGradient = new Gradient();

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, Mathf.Max(0, value)); }
        }

        public Gradient colorGradient { get { return m_ColorGradient; } set { m_ColorGradient = value; } }
        public Color endColor { get; set; } = Color.white;

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }
}
