/*
 * Opens a window named after this object on a double click. A mouse release outside the UI whose
 * ray on the Pinhua layer hits a collider with this object's name counts as a click. Two such
 * clicks within 0.18 seconds call ShowPinhuaWidows, and on Android and iPhone a click counts only
 * while exactly one touch is down.
 */
using UnityEngine;


public class PinhuaTypeObject : MonoBehaviour {

	public PinhuaType Type;
	public float PinhuaCameraSize;

	private bool IsDown = false;
	private float TempTime = 0;

	Ray ray;
	RaycastHit hit;


	private void Double_Click () {
		UIController.UIObject.ShowPinhuaWidows (gameObject.name);
	}

	// Update is called once per frame
	void Update () {

		if (!IPointerOverUI.Instance.IsPointerOverUIObject ()) {
			if (Input.GetMouseButtonUp (0)) {
				ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				if (Physics.Raycast (ray, out hit, 100, 1 << LayerMask.NameToLayer ("Pinhua"))) {
					if (hit.collider.name == name) {
						IsDown = true;
					}
				}
			}

			if (Input.GetMouseButtonUp (0) && IsDown) {
				ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				if (Physics.Raycast (ray, out hit, 100, 1 << LayerMask.NameToLayer ("Pinhua"))) {
					if (hit.collider.name == name) {
						if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
							if (Input.touchCount == 1) {
								if (Time.time - TempTime <= 0.18f) {
									Double_Click ();
								}
								TempTime = Time.time;                    
							}
						} else {
							if (Time.time - TempTime <= 0.18f) {
								Double_Click ();
							}
							TempTime = Time.time;
						}
					}
				}
			}
		}
	}
}
