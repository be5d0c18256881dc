/*
 * Holds one portrait sprite renderer reference; it defines no behaviour.
 */
using UnityEngine;

public class ExorcismEffectC : MonoBehaviour {

    public SpriteRenderer portrait;
}
