/*
 * A panel driven by the Animator bool "Show", with a table of named callbacks that other code
 * registers and fires by key. Initialize must run first to fetch the RectTransform, CanvasGroup
 * and Animator and to apply the starting visibility. Show then refuses to run until
 * AssignReferences has set init. Hide and Toggle set the Animator bool, while ForceVisibility
 * jumps straight to the "Visible" or "Invisible" state. OnStateExit is where the object is finally
 * deactivated after a Hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Panel shown and hidden through the Animator bool "Show". isVisible is the requested state and
/// changes at once. _isVisible changes when a Show or Hide animation state exits, or when forced.
/// </summary>
public class BaseUIGroup : MonoBehaviour {
	[SerializeField] private bool disableWhenHidden = true;
	[SerializeField] protected PanelVisibility startingVisibility;
	[SerializeField] protected bool debug = false;
	/// <summary>
	/// Keys are unique: the first action added under a key is kept, and later adds with the same
	/// key are ignored.
	/// </summary>
	protected Dictionary<string, UnityAction> actionDict = new Dictionary<string, UnityAction> ();
	protected UIManager uiManager;
	protected RectTransform rect;
	protected Animator animator;
	protected CanvasGroup cg;
	protected bool init = false, isVisible = false;
	private bool _isVisible = false;

	public virtual void Initialize () {
		rect = GetComponent<RectTransform> ();
		cg = GetComponent<CanvasGroup> ();
		animator = GetComponent<Animator> ();
		// Any starting visibility other than Hidden counts as visible.
		ForceVisibility (startingVisibility != PanelVisibility.Hidden);
		if (disableWhenHidden)
			gameObject.SetActive (isVisible);
	}

	public virtual void Reinitilize () {
		ForceVisibility (startingVisibility != PanelVisibility.Hidden);
		if (disableWhenHidden)
			gameObject.SetActive (isVisible);
	}

	public virtual void AssignReferences (GameManager gm, UIManager uiManager) {
		this.uiManager = uiManager;
		// init is set only here, so calling Initialize alone still leaves Show logging an error
		// and returning.
		init = true;
	}

	public virtual void AddAction (string key, UnityAction action) {
		if (actionDict.ContainsKey (key))
			return;
		
		actionDict.Add (key, action);
	}

	public virtual void AddAction (params Tuple<string, UnityAction>[] actions) {
		for (int a = 0; a < actions.Length; a++)
			AddAction (actions[a].value1, actions[a].value2);
	}
	
	public virtual void AddActions (List<Tuple<string, UnityAction>> actions) {
		for (int a = 0; a < actions.Count; a++)
			AddAction (actions[a].value1, actions[a].value2);
	}

	public virtual void ClearActions () {
		actionDict.Clear ();
	}

	public virtual void Show () {
		if (!init) {
			Debug.LogError (name + ": Failed to Show UI group because it's not initialized!");
			return;
		}
		// The object is activated before the bool is set, because an Animator on an inactive
		// object does not play.
		if (disableWhenHidden)
			gameObject.SetActive (true);
		
		isVisible = true;
		animator.SetBool ("Show", true);
	}

	public virtual void Hide () {
		if (debug)
			Debug.Log (name + ": Attempting to hide");
		// The object stays active here; it is switched off only in OnStateExit once the Hide state
		// finishes.
		isVisible = false;
		animator.SetBool ("Show", false);
	}

	public virtual void Toggle () {
		if (isVisible)
			Hide ();
		else
			Show ();
	}
	
	public virtual bool BlockRaycast {
		get {
			return cg.blocksRaycasts;
		}
		set {
			cg.blocksRaycasts = value;
		}
	}

	public virtual void ForceVisibility (bool visible) {
		isVisible = visible;
		animator.SetBool ("Show", isVisible);
		
		if (disableWhenHidden && isVisible)
			gameObject.SetActive (true);
		// activeSelf checks only this object and not its parents, so the snap to a state is
		// skipped while the object itself is inactive.
		if (animator.gameObject.activeSelf)
			animator.Play (isVisible ? "Visible" : "Invisible");
		this._isVisible = isVisible;
		if (debug)
			Debug.Log ("Animator state is visible? " + animator.GetBool ("Show"));
	}

	public virtual void TriggerAction (string id) {
		if (actionDict.ContainsKey (id))
			actionDict[id] ();
	}

	public void OnStateExit (AnimatorStateInfo state) {
		if (state.IsName ("Show"))
			_isVisible = true;
		if (state.IsName ("Hide")) {
			_isVisible = false;
			// Rechecking isVisible stops the object from being disabled when Show was requested
			// again during the Hide animation.
			if (!isVisible && disableWhenHidden)
				gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Right after Show or Hide this still holds the old value until the matching animation state
	/// exits, unless ForceVisibility was used.
	/// </summary>
	public bool IsVisible () {
		return _isVisible;
	}
}
