// Stand-in for the LOS plug-in's object hider: shows its renderers only while some enabled LOSSource reaches it (always, if there is none) and ForceInvisibility is off.
using UnityEngine;

namespace LOS
{
    public class LOSObjectHider : MonoBehaviour
    {
        bool m_ForceInvisibility;

        public bool ForceInvisibility
        {
            set { m_ForceInvisibility = value; Apply(); }
        }

        void LateUpdate()
        {
            Apply();
        }

        void Apply()
        {
            bool visible = !m_ForceInvisibility;
            LOSSource[] sources = FindObjectsOfType<LOSSource>();
            bool anySource = false;
            bool seen = false;
            foreach (LOSSource source in sources)
            {
                if (!source.isActiveAndEnabled)
                    continue;
                anySource = true;
                seen |= source.Sees(transform.position);
            }
            if (anySource && !seen)
                visible = false;
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
                r.enabled = visible;
        }
    }
}
