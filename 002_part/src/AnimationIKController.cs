/*
 * During each animator IK pass, logs the object's name and points the Animator's look-at fully
 * toward the world origin.
 */
using UnityEngine;

public class AnimationIKController : MonoBehaviour {

    Animator animator;

	// Use this for initialization
	void Awake () {
        animator = GetComponent<Animator>();

	}

    void OnAnimatorIK(int layerIndex)
    {
        Debug.Log(name + ": OnAnimatorIK");
        animator.SetLookAtPosition(Vector3.zero);
        animator.SetLookAtWeight(1.0f);
    }
	
}
