/*
 * Declares an empty component whose RequireComponent attribute makes Unity add an Animator
 * alongside it.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimSimulator : MonoBehaviour {
}
