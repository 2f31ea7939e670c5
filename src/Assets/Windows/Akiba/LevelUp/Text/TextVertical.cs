/*
 * Rewrites this object's UI Text at startup so each character sits on its own line and reads top
 * to bottom.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TextVertical : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        SetVerticalText(GetComponent<Text>().text);
    }


    public void SetVerticalText(string text)
    {
        string strVertical = string.Empty;

        for (int i = 0; i < text.Length; i++)
        {
            // The last character gets no newline, so there is no trailing blank line; empty text
            // stays empty.
            if (i != text.Length - 1)
            {
                strVertical = strVertical + text.Substring(i, 1) + "\n";
            }
            else
            {
                strVertical += text.Substring(i, 1);
            }
        }
        GetComponent<Text>().text = strVertical;

    }


}
