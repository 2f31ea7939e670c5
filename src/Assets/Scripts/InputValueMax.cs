/*
 * Keeps an input field's whole-number value between 0 and 10000. It re-checks the value every
 * frame and disables the add or minus button at the matching limit. AddSum and MinusSum change the
 * value by 100, and the next Update applies the limits.
 */
using UnityEngine;
using MYUI;
using UnityEngine.UI;

public class InputValueMax : MonoBehaviour {
    public Button AddButton, MinusButton;
    MyInputField TextBox;

    // 用于设置输入框最大10000(mm)
	void  Start () {
        TextBox = GetComponent<MyInputField>();
	}
	
	// Update is called once per frame
	void Update () {
        // Both buttons are re-enabled every frame, so a button stays disabled only while its limit
        // holds.
        AddButton.interactable = MinusButton.interactable = true;
        if (TextBox.text != string.Empty)
        {
            if (int.Parse(TextBox.text) >= 10000)
            {
                TextBox.text = "10000";
                AddButton.interactable = false;
            }
            if (int.Parse(TextBox.text) <= 0)
            {
                TextBox.text = "0";
                MinusButton.interactable = false;
            }
        }
    }

    public void AddSum()
    {
        // An empty field becomes 100. Values past 10000 are clamped on the next frame.
        if (TextBox.text == string.Empty)
        {
            TextBox.text = "100";
        }
        else
        {
            TextBox.text = (int.Parse(TextBox.text) + 100).ToString();
        }
    }

    public void MinusSum()
    {
        if (TextBox.text == string.Empty)
        {
            // An empty field becomes 100 here as well. A value below zero is raised to 0 on the
            // next frame.
            TextBox.text = "100";
        }
        else
        {
            TextBox.text = (int.Parse(TextBox.text) - 100).ToString();
        }
    }
}
