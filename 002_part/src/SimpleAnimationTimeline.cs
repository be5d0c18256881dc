/*
 * Records and replays a SimpleAnimation component's layer weights and per-state time, weight and
 * enabled flag for a Chronos timeline, blending between samples on replay. Snapshots come either
 * from the component itself through CopySnapshot or from an Animator recording through
 * ImportSnapshotsFromAnimator. ConvertSnapshot maps the Animator's current/next state transitions
 * onto SimpleAnimation states and spreads blend tree weights across their child clips. Recording
 * switches the component to Mecanim mode; replay and pause switch it to SimpleAnim mode, and
 * ApplySnapshot and pause changes are forwarded to the timeline's otherTimelinesToAffect.
 */
using System.Collections.Generic;
using UnityEngine;
using Chronos;
using System.Linq;


public class SimpleAnimationTimeline : RecorderTimeline<SimpleAnimation, SimpleAnimationTimeline.Snapshot>
{




	#region Inner types
	public struct Snapshot
	{
		/// <summary>
		/// One entry per SimpleAnimation state; LerpSnapshots pairs entries by position, so both
		/// snapshots must list states in the same order and count.
		/// </summary>
		public StateSnapshot[] states;
		public float[] layerBlend;
	}

	public struct StateSnapshot
	{
		public int nameHash;
		public float normalizedTime;
		public float weight;
		public bool enabled;

		public bool isBlendTree;

	}

	public struct BlendTreeSnapshot{
		public float parameterX;
		public float parameterY;
	}
	#endregion

	/// <summary>
	/// When true, a zero start time is kept during lerping instead of being raised to 1.
	/// </summary>
	public bool isRecordableObject;
	SimpleAnimation.State state;

	Renderer[] renderers;
	bool isVisible;
	public bool isPresentDay; //whether not this is the setter of the scene... if not, it doesn't need ragdolls, etc

	/// <summary>
	/// Reused work lists for ConvertSnapshot, cleared on each call.
	/// </summary>
	readonly List<StateSnapshot> elementList = new List<StateSnapshot> ();
	readonly List<SimpleAnimation.EditorBlendTree> trees = new List<SimpleAnimation.EditorBlendTree> ();
	readonly List<StateSnapshot> treeSnapshots = new List<StateSnapshot> ();

	public SimpleAnimationTimeline(Timeline timeline, SimpleAnimation component) : base(timeline, component) { }

	// Extract a state from the reference component
	protected override Snapshot CopySnapshot() {
		Snapshot snapshot = new Snapshot();
		// Only layers 0 and 1 are captured.
		snapshot.layerBlend = new float[2];
		for (int i = 0; i < snapshot.layerBlend.Length; i++)
		{
			snapshot.layerBlend[i] = component.GetLayerWeight(i);
		}


		IEnumerable<SimpleAnimation.State> componentStates = component.GetStates();
		var states = new List<StateSnapshot>();
		foreach (SimpleAnimation.State componentState in componentStates) {
			StateSnapshot state = new StateSnapshot();
			state.nameHash = componentState.nameHash;
			state.normalizedTime = componentState.normalizedTime;
			state.weight = componentState.weight;
			state.enabled = componentState.enabled;
			states.Add(state);
		}
		snapshot.states = states.ToArray();
		return snapshot;
	}

	// Modify the reference component using the specified snapshot
	protected override void ApplySnapshot(Snapshot snapshot) {
		bool isPaused = component.IsPaused;
		if (isPaused) {
			component.Resume();
		}

		if (snapshot.layerBlend != null) {
			for (int i = 0; i < snapshot.layerBlend.Length; i++) {
				if (component.debug)
					Debug.Log (component.name + ": setting layer " + i + " to " + snapshot.layerBlend [i]);
				component.BlendLayer (i, snapshot.layerBlend [i]);
			}
		}

		// States missing from the component are skipped; disabled states only get their enabled
		// flag, not time or weight.
		for (int i = 0; i < snapshot.states.Length; i++) {
			state = component.GetState(snapshot.states[i].nameHash);
			if (state != null) {
				state.enabled = snapshot.states [i].enabled;
				if (state.enabled) {
					if (component.debug)
						Debug.Log (component.name + ": setting state " + state.name + " to " + snapshot.states [i].weight);
					state.normalizedTime = snapshot.states [i].normalizedTime; 
					// A fade time of 0 sets the weight at once, matching the sampled value.
					component.Blend (state.name, snapshot.states [i].weight, 0.0f);
				}
			}
		}

		if (isPaused) {
			component.Pause();
		}

		for (int i = 0; i < timeline.otherTimelinesToAffect.Count; i++) {
			timeline.otherTimelinesToAffect [i].simpleAnimationRecorder.ApplySnapshot (snapshot);
		}
	}


	protected override Snapshot LerpSnapshots(Snapshot from, Snapshot to, float t) {
		Snapshot snapshot = new Snapshot();

		if (from.layerBlend != null) {
			snapshot.layerBlend = new float[from.layerBlend.Length];
			for (int i = 0; i < from.layerBlend.Length; i++) {
				// Assumes both snapshots have the same layer count; a null from-array leaves the
				// result without layer weights.
				snapshot.layerBlend [i] = Mathf.Lerp (from.layerBlend [i], to.layerBlend [i], t);
			}
		}


		snapshot.states = new StateSnapshot[from.states.Length];
		for (int i = 0; i < from.states.Length; i++) {
			
			StateSnapshot state = new StateSnapshot();
			StateSnapshot fromState = from.states [i];
			StateSnapshot toState = to.states [i];
			state.nameHash = from.states[i].nameHash;
			// Time lerps when it runs forward or stays level between samples; a step back (a
			// restarted state) holds the earlier time. A zero start time becomes 1 for anything but
			// recordable objects.
			if (fromState.normalizedTime != 0.0f) {
				if (toState.normalizedTime >= fromState.normalizedTime) {
					state.normalizedTime = Mathf.Lerp (fromState.normalizedTime, toState.normalizedTime, t);
				} else {
					state.normalizedTime = fromState.normalizedTime;
				}
			}else if(!isRecordableObject){
				state.normalizedTime = 1.0f;
			}

			state.weight = Mathf.Lerp (fromState.weight, toState.weight, t);
			// A NaN weight from bad samples falls back to full weight.
			if (float.IsNaN (state.weight)) {
				state.weight = 1.0f;
			}
			

			state.enabled = fromState.enabled;
			state.isBlendTree = fromState.isBlendTree;
			snapshot.states[i] = state;
		}

		return snapshot;
	}

	/// <summary>
	/// Replaces all recorded data; times and snapshots are paired by index, so both lists should
	/// have the same length.
	/// </summary>
	public void ImportSnapshotsFromAnimator(List<float> times, List<AnimatorRecorderTimeline.Snapshot> snapshots, bool setSnapshotToEnd = true) {
		this.times.Clear ();
		if (times != null) {
			this.times.AddRange (times);
		}

		this.snapshots.Clear ();
		if (snapshots != null) {
			for (int i = 0; i < snapshots.Count; i++) {
				this.snapshots.Add (ConvertSnapshot (snapshots [i]));
			}
		}

		// Resets the recording timer so the next record interval starts fresh after the import.
		recordingTimer = 0.0f;
		if (setSnapshotToEnd) {
			SetSnapshotIndexToEnd ();
		}
	}

	/// <summary>
	/// Builds one entry per component state from the Animator elements, then, for blend trees,
	/// replaces the tree's child entries with weights derived from its float parameters.
	/// </summary>
	Snapshot ConvertSnapshot(AnimatorRecorderTimeline.Snapshot snapshot) {
		Snapshot converted = new Snapshot();

		if (snapshot.layerBlend != null) {
			converted.layerBlend = new float[snapshot.layerBlend.Length];
			for (int i = 0; i < snapshot.layerBlend.Length; i++) {
				converted.layerBlend [i] = snapshot.layerBlend [i];
			}
		}

		elementList.Clear ();
		foreach (SimpleAnimation.State componentState in component.GetStates()) {
			elementList.Add (GenerateStateSnapshot (componentState.name, componentState.nameHash, snapshot, false));
		}

		if (component.m_BlendTrees != null) {
			trees.Clear ();
			treeSnapshots.Clear ();
			for (int i = 0; i < component.m_BlendTrees.Length; i++) {
				SimpleAnimation.EditorBlendTree tree = component.m_BlendTrees [i];
				StateSnapshot treeSnapshot = GenerateStateSnapshot (tree.name, tree.nameHash, snapshot, true);
				// A tree with child trees first spreads its weight over its children into
				// treeSnapshots; those children are then processed as trees by pairing trees[i]
				// with treeSnapshots[i], which relies on childTrees being in the same order as the
				// entries added.
				if (tree.childTrees.Count > 0) {
					CalculateBlendTreeWeightByParameter (tree, treeSnapshot, GetParameterVector (tree, snapshot), treeSnapshots);
					trees.AddRange (tree.childTrees);
				} else {
					treeSnapshots.Add (treeSnapshot);
					trees.Add (tree);
				}
			}

			for (int i = 0; i < treeSnapshots.Count; i++) {
				CalculateBlendTreeWeightByParameter (trees [i], treeSnapshots [i], GetParameterVector (trees [i], snapshot), elementList);
			}
		}

		converted.states = elementList.ToArray ();
		return converted;
	}

	/// <summary>
	/// Reads the tree's X and Y parameters by name hash; parameters that are absent stay 0.
	/// </summary>
	Vector2 GetParameterVector(SimpleAnimation.EditorBlendTree tree, AnimatorRecorderTimeline.Snapshot snapshot) {
		Vector2 parameterVector = new Vector2 ();
		if (snapshot.floatParameters == null)
			return parameterVector;

		for (int i = 0; i < snapshot.floatParameters.Length; i++) {
			int hashX = Animator.StringToHash (tree.parameterX);
			int hashY = Animator.StringToHash (tree.parameterY);
			if (snapshot.floatParameters [i].nameHash == hashX) {
				parameterVector.x = snapshot.floatParameters [i].value;
			}
			if (snapshot.floatParameters [i].nameHash == hashY) {
				parameterVector.y = snapshot.floatParameters [i].value;
			}
		}
		return parameterVector;
	}

	/// <summary>
	/// Writes one entry per child into elementList, scaled so the children share the tree's weight,
	/// replacing any earlier entry with the same hash.
	/// </summary>
	void CalculateBlendTreeWeightByParameter(SimpleAnimation.EditorBlendTree tree, StateSnapshot treeSnapshot, Vector2 parameterVector, List<StateSnapshot> elementList) {
		List<float> weights = new List<float> ();
		float totalWeight = 0.0f;

		// 1D case: the child nearest the parameter and its neighbour on the parameter's side share
		// the weight linearly, e.g. thresholds 0, 1, 2 and x = 0.8 give child 1 weight 0.8 and
		// child 0 weight 0.2.
		if (tree.singleParameter) {
			int closestIndex = 0;
			int neighbourIndex = 0;
			float closestDist = float.PositiveInfinity;
			for (int i = 0; i < tree.children.Count; i++) {
				float dist = Mathf.Abs (tree.children [i].threshold - parameterVector.x);
				if (dist < closestDist) {
					closestDist = dist;
					closestIndex = i;
				}
			}

			if (parameterVector.x < tree.children [closestIndex].threshold) {
				neighbourIndex = closestIndex > 0 ? closestIndex - 1 : closestIndex;
			} else if (parameterVector.x > tree.children [closestIndex].threshold) {
				neighbourIndex = closestIndex < tree.children.Count - 1 ? closestIndex + 1 : closestIndex;
			} else {
				neighbourIndex = closestIndex;
			}

			float span = closestDist;
			// With no distinct neighbour (exact match or beyond the last threshold) the closest
			// child gets all the weight.
			if (neighbourIndex != closestIndex) {
				span = Mathf.Abs (tree.children [neighbourIndex].threshold - tree.children [closestIndex].threshold);
			} else {
				closestDist = 0.0f;
			}

			float closestRatio = 0.0f;
			float neighbourRatio = 0.0f;
			if (span != 0.0f) {
				closestRatio = closestDist / span;
				neighbourRatio = (span - closestDist) / span;
			}

			for (int i = 0; i < tree.children.Count; i++) {
				float weight = 0.0f;
				if (closestIndex == i) {
					weight = 1.0f - closestRatio;
				} else if (neighbourIndex == i) {
					weight = 1.0f - neighbourRatio;
				}
				weights.Add (weight);
				totalWeight += weight;
			}
		} else {
			for (int i = 0; i < tree.children.Count; i++) {
				// 2D case: each child's point is (threshold, threshold), and its weight falls
				// linearly to 0 at distance 1 from the parameter vector.
				float dist = Vector2.Distance (new Vector2 (tree.children [i].threshold, tree.children [i].threshold), parameterVector);
				float weight = Mathf.Max (0.0f, 1.0f - dist);
				weights.Add (weight);
				totalWeight += weight;
			}
		}

		float normalizer = 0.0f;
		// A zero-weight tree gives every child weight 0, as does a zero total.
		if (treeSnapshot.weight > 0.0f) {
			normalizer = totalWeight != 0.0f ? 1.0f / totalWeight : 0.0f;
		}

		for (int i = 0; i < tree.children.Count; i++) {
			StateSnapshot childSnapshot = new StateSnapshot ();
			int nameHash = Animator.StringToHash (tree.children [i].name);
			childSnapshot.nameHash = nameHash;
			childSnapshot.weight = weights [i] * normalizer * treeSnapshot.weight;
			if (childSnapshot.weight < 0.0f || childSnapshot.weight > 1.0f) {
				Debug.LogError (childSnapshot.nameHash + ": Invalid weight assigned!");
			}
			childSnapshot.normalizedTime = treeSnapshot.normalizedTime;
			childSnapshot.enabled = true;
			elementList.RemoveAll (e => e.nameHash == nameHash);
			elementList.Add (childSnapshot);
		}
	}

	/// <summary>
	/// Matches the state against each Animator element as the current or next state of a
	/// transition; with no match, the weight and time stay 0 but the state is still enabled.
	/// </summary>
	StateSnapshot GenerateStateSnapshot(string name, int nameHash, AnimatorRecorderTimeline.Snapshot snapshot, bool isBlendTree) {
		StateSnapshot stateSnapshot = new StateSnapshot { nameHash = nameHash, isBlendTree = isBlendTree };
		if (snapshot.elements == null) {
			Debug.LogError (component.transform.name + ": Snapshot elements are null for " + name);
			return stateSnapshot;
		}

		for (int i = 0; i < snapshot.elements.Length; i++) {
			AnimatorRecorderTimeline.SnapshotElement element = snapshot.elements [i];
			if (element.currentStateNameHash == nameHash) {
				stateSnapshot.normalizedTime = element.currentStateNormalizedTime;
				// During a transition the current state keeps 1 minus the progress and the next
				// state gets the progress, e.g. progress 0.3 gives 0.7 and 0.3.
				stateSnapshot.weight = 1.0f - element.transitionNormalizedTime;
				// A current state that is partly faded out is pinned to normalized time 1.
				if (stateSnapshot.weight != 0.0f && stateSnapshot.weight < 1.0f) {
					stateSnapshot.normalizedTime = 1.0f;
				}
				break;
			}
			if (element.nextStateNameHash == nameHash) {
				stateSnapshot.normalizedTime = element.nextStateNormalizedTime;
				stateSnapshot.weight = element.transitionNormalizedTime;
				break;
			}
		}

		stateSnapshot.enabled = true;
		return stateSnapshot;
	}

	public override bool IsRecording{
		get{
			return base.IsRecording;
		}
		set{
			base.IsRecording = value;
			if (isRecording) {
				component.Resume ();
				component.SetAnimMode (AnimationMode.Mecanim);
			} else {
				component.enabled = true;
				component.Pause ();
				component.SetAnimMode (AnimationMode.SimpleAnim);
			}
		}
	}

	public void UpdateComponentEnabledState(){
		component.enabled = true;
	}

	protected override void OnExhaustReplay() {
		base.OnExhaustReplay();

		// Pause the Animator when there is no recording left to replay
		if (!IsRecording)
		{
			component.Pause();
		}
	}

	protected override void PrepareForReplayForward() {
		base.PrepareForReplayForward();

		// Resume the animator if we're ticking the timeline towards the future
		if (canReplay)
			component.Resume();
	}



	protected override void PrepareForRewind() {
		base.PrepareForRewind();

		// Resume the animator if we're ticking the timeline towards the past
		if (canReplay)
			component.Resume();
	}
		
	public void HandlePauseStateChange(bool isPaused){

		// While recording only the enabled flag is touched; otherwise the mode follows the
		// direction (Mecanim when rewinding), and unpausing resumes only if the clock's time scale
		// is nonzero.
		if(isRecording)
			component.enabled = true;
		else{
			if (timeline.timelineState == Chronos.Timeline.State.Rewinding) {
				component.SetAnimMode (AnimationMode.Mecanim);
			} else {
				component.SetAnimMode (AnimationMode.SimpleAnim);
			}
			if (isPaused)
				component.Pause ();
			else {
				component.enabled = true;
				if (timeline.clock.localTimeScale != 0.0f)
					component.Resume ();
			}
		}

		for (int i = 0; i < timeline.otherTimelinesToAffect.Count; i++) {
			timeline.otherTimelinesToAffect [i].simpleAnimationRecorder.HandlePauseStateChange (isPaused);
		}
	}
}
