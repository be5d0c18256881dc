/*
 * Receives footstep animation events and drops those from clips blended below 0.4 weight. It
 * spawns footprints with intParameter 1 passed as true, then plays the footstep sound.
 */
using UnityEngine;

public class AnimatedFootstepTrigger : MonoBehaviour
{
	[SerializeField]
	private AnimatedFootstepSounds footstepSounds;
	[SerializeField]
	private ActorFootprintController footprintController;

	private readonly float minimumBlendWeight = 0.4f;

	public void OnFootstepEventTriggered(AnimationEvent animEvent)
	{
		if (footstepSounds == null) { return; }
		if (animEvent.animatorClipInfo.weight < minimumBlendWeight) { return; }
		if (footprintController)
		{
			footprintController.OnSpawnFootprints(animEvent.intParameter == 1);
		}
		footstepSounds.OnFootstepTriggered();
	}
}
