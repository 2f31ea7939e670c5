/*
 * Keeps the RectTransform's height equal to the Text's preferred height, setting it in Start and
 * again on any frame where the two differ, also in edit mode; the width is left unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoHeightText : MonoBehaviour
{
    UnityEngine.UI.Text Label;
    RectTransform RT;
    void Start()
    {
        Label = GetComponent<UnityEngine.UI.Text>();
        RT = GetComponent<RectTransform>();
        RT.sizeDelta = new Vector2(RT.sizeDelta.x, Label.preferredHeight);
    }

    void Update()
    {
        if (RT.sizeDelta.y != Label.preferredHeight)
        {
            RT.sizeDelta = new Vector2(RT.sizeDelta.x, Label.preferredHeight);
        }
    }
}
