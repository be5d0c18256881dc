/*
 * On enable, reads the inner UV rectangle of this object's sprite and writes it to _CustomUVS on
 * the shared material, affecting every renderer that shares it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteMaskController : MonoBehaviour
{
    private SpriteRenderer m_spriteRenderer;
    private Vector4 m_uvs;

    void OnEnable()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_uvs = UnityEngine.Sprites.DataUtility.GetInnerUV(m_spriteRenderer.sprite);
        m_spriteRenderer.sharedMaterial.SetVector("_CustomUVS",m_uvs);
    }
}
