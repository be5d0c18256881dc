/*
 * Holds six sprite renderer references set in the inspector; it defines no behaviour of its own.
 */
using UnityEngine;

public class ExorcismEffectB : MonoBehaviour {

    public SpriteRenderer daemonFull;
    public SpriteRenderer daemonBlurred_glow;
    public SpriteRenderer daemonBlurred_shadow;
    public SpriteRenderer dameon1A;
    public SpriteRenderer dameon1B;
    public SpriteRenderer dameon1C;
}
