/*
 * Builds small actor rigs inside the build callback given to Game.Play, then steps time with
 * Game.Run or Game.Until and reads positions, rotations, Animator parameters and controller state.
 * Objects made in the callback reach the test body through captured locals or by name through
 * GameObject.Find. AddWalker gives an actor a waypoint path, and AddFootprints adds a looping walk
 * and a footprint rig on top of it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// The actors' parts: navigation and locomotion, prop attachment, footprints, line-of-sight cones and head look.
/// </summary>
public class ActorTests
{
	/// <summary>An actor of the level with its NavMesh agent, its animated model and a path of waypoints.</summary>
	static BaseActor AddWalker(params Vector3[] points)
	{
		GameObject go = new GameObject("Walker");
		go.AddComponent<NavMeshAgent>();
		GameObject model = new GameObject("Model");
		model.transform.SetParent(go.transform, false);
		// The Animator and locomotion controller sit on a child named Model, where
		// GetComponentInChildren<Animator> finds them, while the agent and the actor stay on the
		// root.
		model.AddComponent<Animator>();
		model.AddComponent<ActorLocomotionController>();
		BaseActor actor = go.AddComponent<BaseActor>();
		WaypointController wc = new GameObject("Path").AddComponent<WaypointController>();
		Scenes.Blank(wc);
		// A fresh WaypointData, so the path holds only the given points, named P0, P1 and so on in
		// order.
		wc.waypointData = new WaypointData();
		for (int i = 0; i < points.Length; i++) wc.waypointData.waypoints.Add(new Waypoint("P" + i, points[i]));
		actor.waypointController = wc;
		return actor;
	}

	/// <summary>
	/// The actor's footprint controller on its model, whose walk lays a left and then a right step; the footprint
	/// prefab, kept out of sight, is examined as part of the footprints' evidence.
	/// </summary>
	static ActorFootprintController AddFootprints(BaseActor actor)
	{
		GameObject model = actor.GetComponentInChildren<Animator>().gameObject;
		var walk = new RuntimeAnimatorController();
		// A one-second looping Walk state whose footstep events fire at a quarter (intParameter 0)
		// and three quarters (intParameter 1) of the cycle, so each second of walking fires both
		// once.
		Scenes.Set(walk, "states", new[] { new RuntimeAnimatorController.State { name = "Walk", length = 1f, loop = true, events = new[] {
			new AnimationEvent { functionName = "OnFootstepEventTriggered", time = 0.25f, intParameter = 0 },
			new AnimationEvent { functionName = "OnFootstepEventTriggered", time = 0.75f, intParameter = 1 } } } });
		model.GetComponent<Animator>().runtimeAnimatorController = walk;
		ActorFootprintController afc = model.AddComponent<ActorFootprintController>();
		AnimatedFootstepTrigger trigger = model.AddComponent<AnimatedFootstepTrigger>();
		Scenes.Set(trigger, "footprintController", afc);
		Scenes.Blank(trigger);
		GameObject print = new GameObject("Print");
		print.transform.position = new Vector3(0f, -100f, 0f);
		print.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.1f, 0.4f);
		print.AddComponent<EvidenceExamineTrigger>();
		Scenes.Set(afc, "leftFootstepPrefab", print);
		Scenes.Set(afc, "rightFootstepPrefab", print);
		foreach (string foot in new[] { "leftFoot", "rightFoot" })
		{
			Transform t = new GameObject(foot).transform;
			t.SetParent(actor.transform, false);
			// The feet hang from the actor's root, 0.2 to either side along its local x axis.
			t.localPosition = new Vector3(foot == "leftFoot" ? -0.2f : 0.2f, 0f, 0f);
			Scenes.Set(afc, foot, t);
		}
		KnowledgeDataContainer kdc = ScriptableObject.CreateInstance<KnowledgeDataContainer>();
		// This id names the evidence object the prints are placed under and the knowledge the
		// examination discovers, as the footprint test checks.
		kdc.data = new KnowledgeData { id = "WalkerFootprints", name = "Footprints" };
		Scenes.Set(afc, "footprintEvidenceContainer", kdc);
		return afc;
	}

	[Fact]
	public void AnActorWalksItsWaypointsWithItsAgentAndDrivesItsLocomotion()
	{
		Game.Start();
		BaseActor walker = null;
		Game.Play("Two Brothers Case", () =>
		{
			Level.Build();
			walker = AddWalker(Vector3.zero, new Vector3(0f, 0f, 6f), new Vector3(6f, 0f, 6f));
			walker.GetComponentInChildren<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
			walker.GetComponentInChildren<Animator>().gameObject.AddComponent<AnimationIKController>();
		});
		Animator animator = walker.GetComponentInChildren<Animator>();
		Game.Until(() => walker.transform.position.z > 3f);
		// Halfway along the first leg, from the origin to (0,0,6), the walker moves along +z, so
		// its yaw reads 0 to one decimal place.
		Assert.True(animator.GetFloat("Speed") > 1f);
		Assert.Equal(0f, walker.transform.rotation.eulerAngles.y, 1);
		Game.Until(() => Vector3.Distance(walker.transform.position, new Vector3(6f, 0f, 6f)) < 0.1f);
		Game.Run(0.5f);
		Assert.Equal(0f, animator.GetFloat("Speed"));
		// Past the last point and half a second more, it has stopped and faces along the final leg
		// from (0,0,6) to (6,0,6), a yaw near 90.
		Assert.InRange(walker.transform.rotation.eulerAngles.y, 85f, 95f);

		// The model's IK pass runs after each Animator update.
		int passes = 0;
		Application.LogCallback count = (message, trace, type) => { if (message == "Model: OnAnimatorIK") passes++; };
		Application.logMessageReceived += count;
		Game.Run(1f);
		Application.logMessageReceived -= count;
		// One pass per Animator update, so thirty passes in one second of Game.Run.
		Assert.Equal(30, passes);
	}

	[Fact]
	public void APropAttachesToAnActorsHandHeldWithBothHandsAndDropsWithPhysics()
	{
		Game.Start();
		AttachableObject cup = null;
		Transform rightHand = null, leftHand = null;
		Game.Play("Two Brothers Case", () =>
		{
			Level.Build();
			Transform rig = new GameObject("AdaRig").AddComponent<ActorAttachmentController>().transform;
			rig.position = new Vector3(4f, 0f, 0f);
			rightHand = new GameObject("HandR").AddComponent<ActorAttachmentPoint>().transform;
			rightHand.SetParent(rig, false);
			rightHand.localPosition = new Vector3(0.3f, 1f, 0.2f);
			leftHand = new GameObject("HandL").AddComponent<ActorAttachmentPoint>().transform;
			leftHand.GetComponent<ActorAttachmentPoint>().type = AttachmentPointType.LeftHand;
			leftHand.SetParent(rig, false);
			leftHand.localPosition = new Vector3(-0.3f, 1f, 0.2f);

			cup = new GameObject("Cup").AddComponent<AttachableObject>();
			Transform mesh = new GameObject("CupMesh").transform;
			mesh.SetParent(cup.transform, false);
			mesh.localPosition = new Vector3(0f, 0.1f, 0f);
			mesh.gameObject.AddComponent<Rigidbody>();
			Transform handle = new GameObject("Handle").transform;
			handle.SetParent(mesh, false);
			handle.localPosition = new Vector3(0f, 0f, 0.5f);
			Scenes.Set(cup, "offhandAttachmentTarget", handle);
		});
		Transform child = GameObject.Find("CupMesh").transform;
		// Though built as the cup's child, the mesh has no parent once play has begun.
		Assert.Null(child.parent);

		cup.ApplyAttachedState(true, "AdaRig", (int)AttachmentPointType.RightHand, true);
		Game.Run(0.1f);
		Assert.Equal(rightHand, cup.transform.parent);
		Assert.Equal(rightHand.position, cup.transform.position);
		Assert.Equal(cup.transform, child.parent);
		// While held, the mesh is back under the cup at its authored local offset (0, 0.1, 0) and,
		// as the next line checks, kinematic.
		Assert.Equal(new Vector3(0f, 0.1f, 0f), child.localPosition);
		Assert.True(child.GetComponent<Rigidbody>().isKinematic);
		Transform handle = GameObject.Find("Handle").transform;
		// The cup is turned so that, seen from the mesh, the handle at local z 0.5 points at the
		// left hand to within a tenth of a degree.
		Assert.True(Vector3.Angle(handle.position - child.position, leftHand.position - child.position) < 0.1f);

		Vector3 held = child.position;
		cup.Detach(true);
		Assert.Null(child.parent);
		// Dropping keeps the mesh's world position and hands its motion back to the Rigidbody.
		Assert.Equal(held, child.position);
		Assert.False(child.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void FootstepsLayFootprintsAtTheFeetThatAreExaminedAsOneEvidence()
	{
		Game.Start();
		ActorFootprintController afc = null;
		Game.Play("Two Brothers Case", () =>
		{
			PlayerTests.Build();
			// Both waypoints are the start point, so the walker stays at (2,0,2) while its walk
			// still lays prints.
			BaseActor walker = AddWalker(new Vector3(2f, 0f, 2f), new Vector3(2f, 0f, 2f));
			walker.transform.position = new Vector3(2f, 0f, 2f);
			// Yaw 90 turns local +x to world -z, so the left foot at local x -0.2 sits at world
			// (2,0,2.2) and the right at (2,0,1.8), as asserted below.
			walker.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			afc = AddFootprints(walker);
		});
		// Each cycle of the looping walk lays a left and a right print.
		int laid = afc.footprints.Count;
		Game.Run(1f);
		Assert.Equal(laid + 2, afc.footprints.Count);
		Transform left = afc.footprints[0]._object.transform, right = afc.footprints[1]._object.transform;
		EvidenceController evidence = Game.gm.levelController.GetEvidence().Find(e => e.name == "WalkerFootprints");
		Assert.Equal(evidence.transform, left.parent);
		Assert.Equal(evidence.transform, right.parent);
		Assert.True(Vector3.Distance(left.position, new Vector3(2f, 0f, 2.2f)) < 0.01f, left.position.ToString());
		Assert.True(Vector3.Distance(right.position, new Vector3(2f, 0f, 1.8f)) < 0.01f, right.position.ToString());
		// Each print is turned 15 degrees off the walker's yaw of 90, to 75 for the left and 105
		// for the right.
		Assert.Equal(75f, left.rotation.eulerAngles.y, 1);
		Assert.Equal(105f, right.rotation.eulerAngles.y, 1);

		// Pointing at a print shows the magnifier cursor; clicking the print and then the Examine
		// action's object examines the whole footprints evidence.
		PlayerTests.Point(right.position);
		Assert.Equal("cursor_magnify", Cursor.image.name);
		PlayerTests.Click(right.position);
		Game.Run(0.5f);
		UnityEngine.EventSystems.PointerDevice.Click(PlayerTests.Actions()["Examine"].gameObject);
		Game.Run(4f);
		Assert.True(evidence.IsExamined());
		Assert.True(Game.gm.knowledgeController.IsKnowledgeDiscovered("WalkerFootprints"));
	}

	[Fact]
	public void ALineOfSightConeMovesToItsSettingsDistancesAndResetsToItsOwn()
	{
		Game.Start();
		LOSController los = null;
		Game.Play("Two Brothers Case", () =>
		{
			Level.Build();
			GameObject go = new GameObject("WitnessLOS");
			// Kept inactive while the cones and the controller are added, so the controller's
			// sources are set before it is activated.
			go.SetActive(false);
			var sources = new List<LOS.LOSSource>();
			foreach (float reach in new[] { 10f, 25f })
			{
				GameObject source = new GameObject("Cone" + reach);
				source.transform.SetParent(go.transform, false);
				// Each cone's camera far plane is its own reach, 10 for the inner and 25 for the
				// outer; these are the values ResetLOSDist restores.
				source.AddComponent<Camera>().farClipPlane = reach;
				sources.Add(source.AddComponent<LOS.LOSSource>());
			}
			los = go.AddComponent<LOSController>();
			Scenes.Set(los, "sources", sources);
			go.SetActive(true);
		});
		// As a schedule's action sets it.
		los.adjustLOS = true;
		los.SetLOSAdjust(4f, 10f, 2f);
		Game.Run(1f);
		// After one second both distances have covered a third of the way: 10 toward 4 gives 8,
		// and 25 toward 10 gives 20.
		Assert.Equal(8f, los.InnerDist, 1);
		Assert.Equal(20f, los.OuterDist, 1);
		Game.Run(3f);
		Assert.Equal(4f, los.InnerDist);
		Assert.Equal(10f, los.OuterDist);
		los.adjustLOS = false;
		los.ResetLOSDist();
		Assert.Equal(10f, los.InnerDist);
		Assert.Equal(25f, los.OuterDist);
	}

	[Fact]
	public void AWitnessTurnsItsHeadTowardThePlayerTalkingToItAndLeavesItToTheAnimationAfterwards()
	{
		Game.Start();
		RecordableActor witness = null;
		Transform head = null;
		LevelController lc = Game.Play("Two Brothers Case", () =>
		{
			Level.Build();
			GameObject go = new GameObject("Witness");
			go.AddComponent<NavMeshAgent>();
			head = new GameObject("Head").transform;
			head.SetParent(go.transform, false);
			head.localPosition = new Vector3(0f, 1.6f, 0f);
			go.AddComponent<ActorFacingController>().headTransform = head;
			witness = go.AddComponent<RecordableActor>();
		});
		PlayerActor player = lc.GetPlayer();
		player.transform.position = new Vector3(5f, 0f, 0f);
		player.head.localPosition = new Vector3(0f, 1.6f, 0f);
		// As the dialogue with the witness begins.
		Game.gm.interrogationController.AssignActor(witness);
		Game.Run(0.1f);
		// A tenth of a second in, the head is turning but not yet on target: between 10 and 80
		// degrees off.
		Assert.InRange(Vector3.Angle(head.forward, player.head.position - head.position), 10f, 80f);
		Game.Run(1.5f);
		Assert.True(Vector3.Angle(head.forward, player.head.position - head.position) < 1f);

		Game.gm.interrogationController.dialogueActor = null;
		// With no dialogue actor the controller must leave the head alone, so a rotation set by
		// hand survives the next step.
		head.localRotation = Quaternion.identity;
		Game.Run(0.1f);
		Assert.Equal(Quaternion.identity, head.localRotation);
	}
}
