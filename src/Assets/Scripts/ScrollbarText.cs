/*
 * Each frame, shows this object's Scrollbar value as a whole percent in the child Text, e.g. 0.256
 * becomes "26%".
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarText : MonoBehaviour {
    Text ScrollbarTextO;
    Scrollbar Scroll;
    void Start() {
        Scroll = this.GetComponent<Scrollbar>();
        ScrollbarTextO = this.GetComponent<RectTransform>().Find("Text").GetComponent<Text>();
    }
    void Update() {
        float Value = Scroll.value / 1 * 100;
        ScrollbarTextO.text = Value.ToString("0") + "%";
    }
}
