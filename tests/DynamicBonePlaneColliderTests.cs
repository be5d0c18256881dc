/*
 * Checks that a dynamic bone plane collider pushes a particle sphere off the wrong side of its
 * plane. It runs for each of the three local axes as the plane's normal and for both bounds. The
 * test derives the plane's placement from the same transform and center it gives the collider.
 */
using UnityEngine;
using Xunit;

public class DynamicBonePlaneColliderTests
{
	[Theory]
	[InlineData(DynamicBoneColliderBase.Direction.X, DynamicBoneColliderBase.Bound.Outside)]
	[InlineData(DynamicBoneColliderBase.Direction.Y, DynamicBoneColliderBase.Bound.Outside)]
	[InlineData(DynamicBoneColliderBase.Direction.Z, DynamicBoneColliderBase.Bound.Outside)]
	[InlineData(DynamicBoneColliderBase.Direction.X, DynamicBoneColliderBase.Bound.Inside)]
	[InlineData(DynamicBoneColliderBase.Direction.Y, DynamicBoneColliderBase.Bound.Inside)]
	[InlineData(DynamicBoneColliderBase.Direction.Z, DynamicBoneColliderBase.Bound.Inside)]
	public void KeepsParticleOnItsSideOfThePlane(DynamicBoneColliderBase.Direction direction, DynamicBoneColliderBase.Bound bound)
	{
		EngineLoop.Reset();
		var collider = new GameObject("Plane").AddComponent<DynamicBonePlaneCollider>();
		collider.m_Direction = direction;
		collider.m_Bound = bound;
		collider.m_Center = new Vector3(0.5f, -0.2f, 1f);
		Quaternion rotation = Quaternion.Euler(30f, 45f, 60f);
		collider.transform.position = new Vector3(1f, 2f, 3f);
		collider.transform.rotation = rotation;

		// This is the local axis of the chosen direction. Turned by the rotation, it becomes the
		// plane's normal, and Inside flips it to the opposite side.
		Vector3 axis = direction == DynamicBoneColliderBase.Direction.X ? new Vector3(1f, 0f, 0f)
			: direction == DynamicBoneColliderBase.Direction.Y ? new Vector3(0f, 1f, 0f) : new Vector3(0f, 0f, 1f);
		// The side the particle must stay on, in world space.
		Vector3 keepSide = rotation * axis * (bound == DynamicBoneColliderBase.Bound.Outside ? 1f : -1f);
		// The center is a local offset, so it is rotated before it is added to the position; the
		// scale is 1.
		Vector3 pointOnPlane = new Vector3(1f, 2f, 3f) + rotation * new Vector3(0.5f, -0.2f, 1f);
		// Crossing with a fixed vector gives a direction perpendicular to the normal, 0.7 long. It
		// moves the test points away from the plane's center without changing their distance to
		// the plane.
		Vector3 along = Vector3.Cross(keepSide, new Vector3(0.3f, 0.4f, 0.5f)).normalized * 0.7f;

		// A particle of radius 0.1 behind the plane, or nearer to it than its radius, ends with its
		// whole sphere on the side; one farther away stays where it is.
		Vector3 wrongSide = pointOnPlane + along - keepSide * 0.4f;
		// A particle 0.4 behind the plane and one 0.05 in front both end 0.1 in front, which is
		// exactly one radius.
		collider.Collide(ref wrongSide, 0.1f);
		AssertNear(pointOnPlane + along + keepSide * 0.1f, wrongSide);

		Vector3 tooNear = pointOnPlane + along + keepSide * 0.05f;
		collider.Collide(ref tooNear, 0.1f);
		AssertNear(pointOnPlane + along + keepSide * 0.1f, tooNear);

		// A particle 0.3 in front is already clear by more than the 0.1 radius, so it is left
		// alone.
		Vector3 rightSide = pointOnPlane + along + keepSide * 0.3f;
		Vector3 before = rightSide;
		collider.Collide(ref rightSide, 0.1f);
		AssertNear(before, rightSide);
	}

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " but got " + actual);
	}
}
