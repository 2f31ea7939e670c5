/*
 * Cycles a Text component through the message followed by zero, one, two and then three dots, each
 * shown for half a second. The timer is accumulated in Update and starts again after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 同时播放字体动画
/// </summary>
public class TextAnim : MonoBehaviour {
    public string MessageStr;
    Text MessageText;
    private float shotIndex;
    // Use this for initialization
    void Start () {
        MessageText = GetComponent<Text>();
        MessageText.text = MessageStr;
    }

    private void Update()
    {
        // For example, at 1.2 s the text is MessageStr plus two dots. On the frame the timer
        // reaches 2 it is reset to 0 and the text is left as it was.
        shotIndex += Time.deltaTime;
        if (shotIndex > 0 && shotIndex < 0.5f)
        {
            MessageText.text = MessageStr;
        }
        else if (shotIndex >= 0.5f && shotIndex < 1f)
        {
            MessageText.text = MessageStr +".";
        }
        else if (shotIndex >= 1f && shotIndex < 1.5f)
        {
            MessageText.text = MessageStr + "..";
        }
        else if (shotIndex >= 1.5f && shotIndex < 2f)
        {
            MessageText.text = MessageStr + "...";
        }
        else if (shotIndex >= 2f)
        {
            shotIndex = 0f;
        }
    }
}
