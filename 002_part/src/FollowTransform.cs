/*
 * Copies the pivot's world position onto this object every frame, leaving rotation and scale
 * alone.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour
{
    [SerializeField]
    private Transform pivot;
	void Update () {
        transform.position = pivot.position;
	}
}
