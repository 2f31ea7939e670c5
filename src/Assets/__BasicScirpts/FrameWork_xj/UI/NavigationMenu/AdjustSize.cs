using UnityEngine;

/// <summary>
/// Also runs in the editor, so the width updates while editing the layout.
/// </summary>
[ExecuteInEditMode]
public class AdjustSize : MonoBehaviour {

    public RectTransform Reference;
    private Vector2 ReferenceSize;
    public float Padding = 30;
	// Use this for initialization
	void Start () {
        // Without a Reference the width is left alone. The width is set once in Start, so later
        // changes to Reference's size are not followed.
        if (Reference != null)
        {
            // Preferred width is the reference's preferred width plus Padding, for example 120 +
            // 30 = 150. A LayoutElement is required on this object.
            GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth = UnityEngine.UI.LayoutUtility.GetPreferredWidth(Reference)+Padding;
        }
	}
	
	// Update is called once per frame
	void Update () {
        
	}
}
