/*
 * Makes the Image on this object, if there is one, ignore raycasts on pixels with alpha below 0.1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_AlphaSelectable : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Image image = GetComponent<Image> ();
		if (image)
			image.alphaHitTestMinimumThreshold = 0.1f;
	}
	
}
