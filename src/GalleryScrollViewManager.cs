/*
 * Takes presses on the scroll area's collider and records the press position in every button. On
 * release it tries the buttons in order until one reports a click.
 */
using UnityEngine;

public class GalleryScrollViewManager : MonoBehaviour {
	private Collider						col;
	private GalleryScrollViewButton[]		buttons;

	public void Initialize( GalleryScrollViewButton[] list ) {

		buttons = list;

		col = GetComponent<Collider>();
		if (col == null) {
			enabled = false;
		}
	}

	private void OnPress( bool isDown ) {

		if (buttons == null || col == null) { return; }

		if (isDown) {
			/* ボタン押下時 */
			foreach ( var b in buttons ) { b.OnPress( UICamera.lastTouchPosition ); }
		} else {
			// The area's own collider is off during release so the buttons' raycasts cannot hit
			// it.
			col.enabled = false;
			foreach ( var b in buttons ) { if (b.OnRelease()) { break; } }
			col.enabled = true;
		}
	}
}
