// Stand-in for Unity's UnityEngine.UI.InputField (engine not available here).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [System.Serializable] public class SubmitEvent : UnityEvent<string> { }
        [System.Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [System.NonSerialized] bool m_AllowInput;
        [System.NonSerialized] int m_CaretPosition;

        public InputType inputType = InputType.Standard;
        public CharacterValidation characterValidation = CharacterValidation.None;
        public LineType lineType = LineType.SingleLine;
        public int characterLimit;
        public bool readOnly;
        public char asteriskChar = '*';
        public OnValidateInput onValidateInput;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return m_AllowInput; } }
        public int caretPosition { get { return m_CaretPosition; } set { m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); } }

        // Sets the validation, input and line type a content type stands for (as Unity does).
        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.Standard: inputType = InputType.Standard; characterValidation = CharacterValidation.None; break;
                    case ContentType.Autocorrected: inputType = InputType.AutoCorrect; characterValidation = CharacterValidation.None; break;
                    case ContentType.IntegerNumber: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Password: lineType = LineType.SingleLine; inputType = InputType.Password; characterValidation = CharacterValidation.None; break;
                    case ContentType.Pin: lineType = LineType.SingleLine; inputType = InputType.Password; characterValidation = CharacterValidation.Integer; break;
                }
                UpdateLabel();
            }
        }

        // Setting the text validates it as typed input would be, and fires onValueChanged when it changed.
        public string text
        {
            get { return m_Text; }
            set
            {
                if (value == null) value = string.Empty;
                if (m_Text == value) return;
                value = value.Replace("\0", string.Empty);
                if (lineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
                if (onValidateInput != null || characterValidation != CharacterValidation.None)
                {
                    string t = string.Empty;
                    var validate = onValidateInput ?? Validate;
                    int count = characterLimit > 0 ? Mathf.Min(characterLimit, value.Length) : value.Length;
                    for (int i = 0; i < count; i++)
                    {
                        char c = validate(t, t.Length, value[i]);
                        if (c != 0) t += c;
                    }
                    value = t;
                }
                else if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                m_CaretPosition = Mathf.Min(m_CaretPosition, m_Text.Length);
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // The Player's typing (stand-in only): focus the field, replace its text with `typed` as keystrokes
        // would (validated, limited; ignored when read-only or not interactable), then leave it, firing onEndEdit.
        public void SimulateTyping(string typed)
        {
            if (!IsActive() || !IsInteractable()) return;
            ActivateInputField();
            if (!readOnly) text = typed;
            m_CaretPosition = m_Text.Length;
            DeactivateInputField();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_AllowInput = true;
            m_CaretPosition = m_Text.Length;
            UpdateLabel();
        }

        // Leaving the field ends the edit: onEndEdit fires with the text.
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            UpdateLabel();
            if (IsInteractable()) m_OnEndEdit.Invoke(m_Text);
        }

        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { m_AllowInput = false; base.OnDisable(); }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) ActivateInputField();
        }

        // The label shows the text (masked for passwords); the placeholder shows while it is empty.
        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected char Validate(string text, int pos, char ch)
        {
            if (characterValidation == CharacterValidation.None || !enabled) return ch;
            if (characterValidation == CharacterValidation.Integer || characterValidation == CharacterValidation.Decimal)
            {
                if (pos == 0 && text.Length > 0 && text[0] == '-') return (char)0;
                if (ch >= '0' && ch <= '9') return ch;
                if (ch == '-' && pos == 0) return ch;
                if (ch == '.' && characterValidation == CharacterValidation.Decimal && !text.Contains(".")) return ch;
            }
            else if (characterValidation == CharacterValidation.Alphanumeric)
            {
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
            }
            else if (characterValidation == CharacterValidation.Name)
            {
                if (char.IsLetter(ch)) return (pos == 0 || text[pos - 1] == ' ') ? char.ToUpper(ch) : char.ToLower(ch);
                if ((ch == ' ' || ch == '\'') && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'') return ch;
            }
            else if (characterValidation == CharacterValidation.EmailAddress)
            {
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
                if (ch == '@' && text.IndexOf('@') == -1) return ch;
                if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) != -1) return ch;
                if (ch == '.' && (pos == 0 || text[pos - 1] != '.')) return ch;
            }
            return (char)0;
        }
    }
}
