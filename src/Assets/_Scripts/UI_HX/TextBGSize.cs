/*
 * At start, and also in edit mode, widens this background to its Label's preferred text width plus
 * 20, keeping its height.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextBGSize : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GetComponent<RectTransform> ().sizeDelta = new Vector2 (transform.Find ("Label").GetComponent<Text> ().preferredWidth + 20, GetComponent<RectTransform> ().sizeDelta.y);
	}

}
