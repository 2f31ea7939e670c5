using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace DrawHome
{
    public class InputWallLength : MonoBehaviour
    {
        public static void Show(bool openInputLength, float length, UnityEngine.Events.UnityAction<float> _callBack)
        {
            if (openInputLength)
            {
                GameObject go = Instantiate(Resources.Load("InputCanvas")) as GameObject;
                go.GetComponent<InputWallLength>().CallBack = _callBack;
                go.GetComponent<InputWallLength>().Length = length;
            }
            else
            {
                if (_callBack != null)
                {
                    _callBack(length);
                }
            }
        }
        UnityEngine.Events.UnityAction<float> CallBack;
        private float Length;
        string _text = string.Empty;
        [Header("提示文字")] public Text Placeholder;
        [Header("输入的文字")] public Text TextComponent;

        [Tooltip("字符限制(0无限制)")]
        public int CharacterLimit;

        private void Start()
        {
            Placeholder.text = (Length * 1000).ToString("0");
        }
        public void Ok_Click()
        {
            if (CallBack != null)
            {
                if (_text == string.Empty)
                {
                    CallBack(Length);
                }
                else
                {
                    CallBack(float.Parse(_text) / 1000);
                }
            }
            Destroy(gameObject);
        }

        public void Cancel_Click()
        {
            if (CallBack != null)
            {
                CallBack(Length);
            }
            Destroy(gameObject);
        }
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
                                if (_text.IndexOf(".") > _text.Length - 3)
                                    _text += "0";
                            }
                            else
                                _text += "0";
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
                            _text += "0";
                    }
                    break;
                default:
                    if (text == "." && _text.Contains("."))
                        break;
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
                    else
                    {
                        if (CharacterLimit > 0)
                        {
                            if (_text.Length + 1 <= CharacterLimit)
                            {
                                if (_text.Contains("."))
                                {
                                    if (_text.IndexOf(".") > _text.Length - 3)
                                        _text += text;
                                }
                                else
                                    _text += text;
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
                                _text += text;
                        }
                    }
                    break;
            }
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
}
