/*
 * One piece of a drawn line that caches its RectTransform and turns an optional glow image on or
 * off; Initialize starts with the glow off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_LineRendererElement : MonoBehaviour {
	[SerializeField] protected Image glow;
	[HideInInspector] public RectTransform rect;
		
	public void Initialize () {
		rect = GetComponent<RectTransform> ();
		SetGlowActive (false);
	}

	public void SetGlowActive (bool active) {
		if (glow)
			glow.gameObject.SetActive (active);
	}
}
