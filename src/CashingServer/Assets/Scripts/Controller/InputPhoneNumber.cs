/*
 * Builds a numeric string from on-screen keypad presses and hands it to a callback. Show
 * instantiates the canvas prefab and stores the callback. Each key button passes its GameObject
 * through Keyboard_Click into InputChar, which edits the private _text buffer and copies it into
 * TextComponent. Ok_Click passes the buffer to the callback and destroys the canvas; Cancel_Click
 * destroys it without calling back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class InputPhoneNumber : MonoBehaviour
{
    UnityEngine.Events.UnityAction<string> CallBack;
    public Text Placeholder;
    public Text TextComponent;
    /// <summary>
    /// Zero or a negative value means no length cap; a positive value stops _text from growing past
    /// that many characters.
    /// </summary>
    public int CharacterLimit;
    string _text=string.Empty;
    public static void Show(UnityEngine.Events.UnityAction<string> _callBack)
    {
        GameObject InputCanvas = Instantiate(Resources.Load("InputPhoneCanvas")) as GameObject;
        InputCanvas.GetComponent<InputPhoneNumber>().CallBack = _callBack;
    }

    public void Ok_Click()
    {
        if (CallBack != null)
        {
            CallBack(_text);
        }
        Destroy(gameObject);
    }

    public void Cancel_Click()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// The button's GameObject name is used as the key value, so key objects must be named "AC",
    /// "Del", or the exact character they insert.
    /// </summary>
    public void Keyboard_Click(GameObject go)
    {
        InputChar(go.name);
    }

    public void InputChar(string text)
    {

        switch (text)
        {
            case "AC":
                _text = string.Empty;
                break;
            case "Del":
                if (_text.Length > 0)
                    _text = _text.Remove(_text.Length - 1, 1);
                break;
            // A buffer holding only "0" ignores another "0", so "00" is never produced.
            case "0":
                if (_text.Length == 1 && _text.Substring(0, 1) == "0")
                {
                    return;
                }
                if (CharacterLimit > 0)
                {
                    if (_text.Length + 1 <= CharacterLimit)
                    {
                        if (_text.Contains("."))
                        {
                            // Once a "." is present, a character is appended only while fewer than
                            // two follow the dot. For "12.3", IndexOf is 2 and Length-3 is 1, so
                            // "0" is added and gives "12.30"; after that, 2 > 2 fails and further
                            // digits are ignored.
                            if (_text.IndexOf(".") > _text.Length - 3)
                                _text += "0";
                        }
                        else
                        {
                            _text += "0";
                        }
                    }
                }
                else
                {
                    if (_text.Contains("."))
                    {
                        if (_text.IndexOf(".") > _text.Length - 3)
                            _text += "0";
                    }
                    else
                    {
                        _text += "0";
                    }
                }

                break;
            default:
                // A buffer of just "0" is replaced by the pressed key instead of extended, so
                // pressing "5" after "0" gives "5", not "05".
                if (_text.Length == 1 && _text.Substring(0, 1) == "0")
                {
                    if (CharacterLimit > 0)
                    {
                        if (_text.Length + 1 <= CharacterLimit)
                        {
                            _text = text;
                        }
                    }
                    else
                    {
                        _text = text;
                    }

                }
                else if (CharacterLimit > 0)
                {
                    if (_text.Length + 1 <= CharacterLimit)
                    {
                        if (_text.Contains("."))
                        {
                            if (_text.IndexOf(".") > _text.Length - 3)
                                _text += text;
                        }
                        else
                        {
                            _text += text;
                        }
                    }
                }
                else
                {
                    if (_text.Contains("."))
                    {
                        if (_text.IndexOf(".") > _text.Length - 3)
                            _text += text;
                    }
                    else
                    {
                        _text += text;
                    }
                }

                break;
        }

        // The placeholder is hidden while the buffer has text and shown again once AC or Del
        // empties it.
        TextComponent.text = _text;
        if (!string.IsNullOrEmpty(_text))
        {
            if (Placeholder != null)
                Placeholder.enabled = false;
        }
        else
        {
            if (Placeholder != null)
                Placeholder.enabled = true;
        }
    }
}
