/*
 * Collapses or expands a block of UI by switching a list of section objects off or on and swapping
 * which of two buttons is active. Awake applies the starting state from collapsedOnStart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Collapsable : MonoBehaviour, ICollapsable {
	[SerializeField] protected List<GameObject> collapsableSections = new List<GameObject> ();
	[SerializeField] protected GameObject collapseButton;
	[SerializeField] protected GameObject expandButton;
	protected bool isCollapsed = false;
	public bool collapsedOnStart = false;

	void Awake () {
		if (collapsedOnStart)
			OnCollapse ();
		else
			OnExpand ();
	}

	public void OnCollapse () {
		isCollapsed = true;
		UpdateCollapseState ();
	}

	public void OnExpand () {
		isCollapsed = false;
		UpdateCollapseState ();
	}

	protected virtual void UpdateCollapseState () {
		for (int a = 0; a < collapsableSections.Count; a++)
			collapsableSections[a].SetActive (!isCollapsed);
		// Both buttons are optional; the collapse button shows only while expanded and the expand
		// button only while collapsed.
		if (collapseButton != null)
			collapseButton.SetActive (!isCollapsed);
		if (expandButton != null)
			expandButton.SetActive (isCollapsed);
	}
}
