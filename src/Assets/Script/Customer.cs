/*
 * Drives one customer row in a scrolling list: a left swipe slides its button panel into view, a
 * right swipe slides it back, and a tap anywhere on a row closes whichever panel is open. The
 * static ShowCustomerBase holds the row whose panel is open. A swipe only opens a panel while
 * ShowCustomerBase is null, so a swipe opens no second panel while one stays open. Edit mode swaps
 * the display texts for input fields and blocks swipes. Saving posts the edited fields, then
 * updates the texts, the owning CustomerPage's data and the mode.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Customer : MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler,IPointerClickHandler
{
    public RectTransform ButtonPanel;

    /// <summary>
    /// Pointer x at the start of a drag, compared against the x at its end to decide the swipe
    /// direction.
    /// </summary>
    private float OldX;
    public bool IsShow;

    /// <summary>
    /// Set only once an open tween completes, and reset to null by every close path here and by
    /// CustomerPage.ClearItem.
    /// </summary>
    public static Customer ShowCustomerBase;

    private Text NameText;
    private Text PhoneText;
    private Text AddressText;

    private InputField NameInput;
    private InputField PhoneInput;
    private InputField AddressInput;

    public bool IsEdit;

    void Awake()
    {
        NameText = transform.Find("CustomerInformation/NameText").GetComponent<Text>();
        PhoneText = transform.Find("CustomerInformation/PhoneText").GetComponent<Text>();
        AddressText = transform.Find("CustomerInformation/AddressText").GetComponent<Text>();

        NameInput = transform.Find("CustomerEdit/NameInputField").GetComponent<InputField>();
        PhoneInput = transform.Find("CustomerEdit/PhoneInputField").GetComponent<InputField>();
        AddressInput = transform.Find("CustomerEdit/AddressInputField").GetComponent<InputField>();
    }


    #region Drag
    public void OnBeginDrag(PointerEventData eventData)
    {
        OldX = eventData.position.x;
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Swipes need more than 10 units of travel: starting at x 200, ending at 215 (+15) closes an
    /// open panel, ending at 185 (-15) opens one, and ending anywhere from 190 to 210 does nothing.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if(IsEdit)
        {
            return;
        }
        float NowX = eventData.position.x;
        if (NowX -OldX>10f)
        {
            if (IsShow)
            {
                ButtonPanel.DOAnchorPos(new Vector2(0f, 0f), 0.3f, true).OnComplete(() => 
                {
                    ButtonPanel.gameObject.SetActive(false);
                    IsShow = false;
                    ShowCustomerBase = null;
                });
            }
        }
        else if(NowX-OldX<-10f)
        {
            if (!IsShow&&ShowCustomerBase==null)
            {
                ButtonPanel.gameObject.SetActive(true);
                // The panel moves left by its own width, so with a sizeDelta.x of 240 it ends at
                // (-240, 0). IsShow and ShowCustomerBase change only when the tween completes.
                ButtonPanel.DOAnchorPos(new Vector2(-ButtonPanel.sizeDelta.x, 0f), 0.3f, true).OnComplete(() =>
                {
                    IsShow = true;
                    ShowCustomerBase = this;
                }
                );
            }

        }
    }

    #endregion

    #region Pointer
    public void OnPointerClick(PointerEventData eventData)
    {
        // The double negation uses Unity's object-to-bool conversion, which is false for null and
        // for destroyed objects. The open panel may belong to another row than the one tapped.
        if(!!ShowCustomerBase&&ShowCustomerBase.IsShow)
        {
            ShowCustomerBase.ButtonPanel.DOAnchorPos(new Vector2(0f, 0f), 0.3f, true).OnComplete(() =>
            {
                ShowCustomerBase.ButtonPanel.gameObject.SetActive(false);
                ShowCustomerBase.IsShow = false;
                ShowCustomerBase = null;
            });
        }

    }
    #endregion


    /// <summary>
    /// The current texts are copied into the inputs, and the panel is snapped shut without a tween,
    /// so the row enters edit mode with nothing open.
    /// </summary>
    public void Edit_Click()
    {
        transform.Find("CustomerInformation").gameObject.SetActive(false);
        transform.Find("CustomerEdit").gameObject.SetActive(true);

        NameInput.text = NameText.text;
        PhoneInput.text = PhoneText.text;
        AddressInput.text = AddressText.text;

        ButtonPanel.gameObject.SetActive(false);
        ButtonPanel.anchoredPosition = new Vector2(0f, 0f);
        IsShow = false;
        ShowCustomerBase = null;

        IsEdit = true;

    }

    public void EndEdit_Click()
    {
        transform.Find("CustomerInformation").gameObject.SetActive(true);
        transform.Find("CustomerEdit").gameObject.SetActive(false);

        NameInput.text = string.Empty;
        PhoneInput.text = string.Empty;
        AddressInput.text = string.Empty;

        IsEdit = false;
    }

    public void HideEdit()
    {
        ButtonPanel.anchoredPosition = new Vector2(0f, 0f);
        ButtonPanel.gameObject.SetActive(false);
        IsShow = false;
        ShowCustomerBase = null;
    }

    /// <summary>
    /// Name, then phone, then address are checked, and the first empty one gets a prompt. A request
    /// is sent only when at least one field differs from the displayed text.
    /// </summary>
    public void Save_Click()
    {
        if (NameInput.text!=string.Empty)
        {
            if (PhoneInput.text!=string.Empty)
            {
                if (AddressInput.text!=string.Empty)
                {
                    if (NameInput.text!=NameText.text||PhoneInput.text!=PhoneText.text||AddressInput.text!=AddressText.text)
                    {
                        // name is this GameObject's name, which CustomerPage.SetItem sets to the
                        // customer's Id.
                        SaveNetwork(name, NameInput.text, PhoneInput.text, AddressInput.text);
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "信息没有变动");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入地址");
                }

            }
            else
            {
                UguiMessageBox.Show("提示", "请输入联系电话");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入姓名");
        }
    }

    /// <summary>
    /// The reply is split on '*'. A first field of "1" means success, and "-1" carries a message in
    /// the second field. Anything else, including an empty reply, falls to the generic failure
    /// message.
    /// </summary>
    private void SaveNetwork(string Id,string cName,string cPhone,string cAddress)
    {
        WWWForm wForm = new WWWForm();
        wForm.AddField("a", "editcustomer");
        wForm.AddField("id", Id);
        wForm.AddField("customername", cName);
        wForm.AddField("customerphone", cPhone);
        wForm.AddField("customeraddress", cAddress);

        WWW www = new WWW(GlobalClass.NetworkApi, wForm);

        UguiWaitingBox.Show("保存中...", www, (WWWResult) => 
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] result = WWWResult.text.Split('*');
                switch (result[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", "保存成功");
                        NameText.text = cName;
                        PhoneText.text = cPhone;
                        AddressText.text = cAddress;
                        // The row must sit two levels below the CustomerPage object, or
                        // GetComponent returns null here.
                        transform.parent.parent.GetComponent<CustomerPage>().UpdateItem(gameObject, cName, cPhone, cAddress);
                        EndEdit_Click();
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示",result[1]);
                        break;
                    default:
                        UguiMessageBox.Show("提示", "系统故障，请重试");
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误");
            }
        }
        );

    }

}
