/*
 * Lets callers set the title text of the testimony overlay.
 */
using UnityEngine;
using TMPro;

public class TestimonyOverlayPanel : BasePanel {

	[SerializeField] TextMeshProUGUI title;
	public void SetTitle(string title){
		this.title.text = title;
	}
}
