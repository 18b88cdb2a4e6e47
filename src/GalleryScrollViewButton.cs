/*
 * Makes a button inside a scrolled gallery respond only to taps. Its collider normally stays off;
 * on release, if the touch moved at most 8 pixels on each axis from the press point, the collider
 * is switched on just for one raycast. A hit on this collider runs the first onClick handler of
 * its UIEventTrigger.
 */
using UnityEngine;

public class GalleryScrollViewButton : MonoBehaviour {

	private enum State {
		Standby		= 0,
		Press,
		On,
		Release,
	}

	private Collider			col;
	private UIEventTrigger		eventTrigger;
	private Vector2				pressPos = Vector2.zero;

	private void Start () {
		col = GetComponent<Collider>();
		eventTrigger = GetComponent<UIEventTrigger>();
		if (col == null) {
			enabled = false;
			return;
		}

		col.enabled = false;
	}

	public void OnPress(Vector2 pressPosition) {
		pressPos = pressPosition;
	}

	public bool OnRelease() {
		if (eventTrigger == null || eventTrigger.onClick.Count == 0) { return false; }

		if (UICamera.currentCamera == null) { return false; }

		var v = UICamera.lastTouchPosition;
		v -= pressPos;
		var isClicked = false;
		if (v.x >= -8.0f && v.x <= 8.0f && v.y >= -8.0f && v.y <= 8.0f) {
			col.enabled = true;
			RaycastHit hit;
			var p3 = new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 0.0f);
			if (Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(p3), out hit) && hit.collider == col) {
				eventTrigger.onClick[0].Execute();
				isClicked = true;
			}
			col.enabled = false;
		}
		return isClicked;
	}
}
