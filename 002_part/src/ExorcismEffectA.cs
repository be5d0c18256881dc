/*
 * Holds portrait sprite and glow transform references; has no behaviour.
 */
using UnityEngine;

public class ExorcismEffectA : MonoBehaviour {

    public SpriteRenderer portrait;
    public SpriteRenderer portrait_flat;
    public Transform portraitGlowTransform;
}
