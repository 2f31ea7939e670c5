/*
 * Shows one order in the list and holds its values; ManageOrderAdmin reads these public fields
 * when opening details and calls SetState after a successful payment. GetUIControls caches child
 * references once, and both SetOrderInformation and Clear call it first. SetState does not call
 * it, so it relies on an earlier call. Clear resets the item so it can be reused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ManageOrderBase : MonoBehaviour
{
    private Text OrderNumberText;
    private Text OrderTimeText;
    private Text OrderWayText;
    private Text OrderTotalText;
    private Text OrderPayText;
    private Text CustomerNameText;
    private Text CustomerPhoneText;
    private Text CustomerAddressText;
    private Text OrderStateText;
    private Image OrderImage;

    private GameObject DeleteBtn;

    public string OrderNumber;
    public string OrderTime;
    public string OrderWay;
    public string OrderTotal;
    public string OrderPay;
    public string OrderState;
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;
    public Sprite MinImage;
    public string BigImage;

    /// <summary>
    /// 获取UI控件
    /// </summary>
    public void GetUIControls()
    {
        // OrderImage doubles as the "already cached" flag; while it is null, every lookup is
        // repeated.
        if (OrderImage == null)
        {
            OrderNumberText = transform.Find("OrderNumber").GetComponent<Text>();
            OrderTimeText = transform.Find("Information/TimeText").GetComponent<Text>();
            OrderWayText = transform.Find("Information/WayText").GetComponent<Text>();
            OrderTotalText = transform.Find("Information/TotalText").GetComponent<Text>();
            OrderPayText = transform.Find("Information/PayText").GetComponent<Text>();
            OrderStateText = transform.Find("Information/StateText").GetComponent<Text>();
            CustomerNameText = transform.Find("Information/CustomerNameText").GetComponent<Text>();
            CustomerPhoneText = transform.Find("Information/CustomerPhoneText").GetComponent<Text>();
            CustomerAddressText = transform.Find("Information/CustomerAddressText").GetComponent<Text>();
            OrderImage = transform.Find("OrderImage").GetComponent<Image>();
            DeleteBtn = transform.Find("Edit/DeleteBtn").gameObject;
        }
    }
    /// <summary>
    ///  设置订单信息
    /// </summary>
    public void SetOrderInformation(string _orderNumber, string _orderTime, string _orderWay, string _orderTotal, string _orderPay,
        string _orderState, string _customerName, string _customerPhone, string _customerAddress, Sprite _image, string _bigImage)
    {
        GetUIControls();
        OrderNumber = _orderNumber;
        OrderTime = _orderTime;
        // "0" becomes self-pickup and any other code becomes logistics; the converted label is
        // stored, and the admin detail panel shows it directly.
        OrderWay = _orderWay == "0" ? "自提" : "物流";
        OrderTotal = _orderTotal;
        OrderPay = _orderPay;
        OrderState = _orderState;
        CustomerName = _customerName;
        CustomerPhone = _customerPhone;
        CustomerAddress = _customerAddress;
        MinImage = _image;
        BigImage = _bigImage;

        OrderImage.sprite = _image;
        OrderNumberText.text = OrderNumber;
        OrderTimeText.text = "创建时间：" + OrderTime;
        OrderWayText.text = "提货方式：" + OrderWay;
        OrderTotalText.text = "合计：" + OrderTotal;
        OrderPayText.text = "实际付款：" + OrderPay;
        OrderStateText.text = "状态：" + ConversionState(_orderState);
        CustomerNameText.text = "姓名：" + CustomerName;
        CustomerPhoneText.text = "电话：" + CustomerPhone;
        CustomerAddressText.text = "地址：" + CustomerAddress;

        // The delete button is visible only for states "0", "1" and "7".
        if (_orderState == "0" || _orderState == "1" || _orderState == "7")
        {
            transform.Find("Edit/DeleteBtn").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Edit/DeleteBtn").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same mapping as the admin screen minus "all"; an unknown code yields an empty label.
    /// </summary>
    string ConversionState(string _orderState)
    {
        string StateText = string.Empty;
        switch (_orderState)
        {
            case "0":
                StateText = "确认中";
                break;
            case "1":
                StateText = "未付款";
                break;
            case "2":
                StateText = "已付款";
                break;
            case "3":
                StateText = "处理中";
                break;
            case "4":
                StateText = "已发货";
                break;
            case "5":
                StateText = "已收货";
                break;
            case "6":
                StateText = "退货";
                break;
            case "7":
                StateText = "已完成";
                break;
            case "8":
                StateText = "异常";
                break;
        }
        return StateText;
    }

    // 回收对象池，清空
    public void Clear()
    {
        // Clears the displayed texts and stored values so that data from a previous order does not
        // show when the item is reused.
        GetUIControls();
        OrderImage.sprite = null;
        OrderNumberText.text = string.Empty;
        OrderTimeText.text = string.Empty;
        OrderWayText.text = string.Empty;
        OrderTotalText.text = string.Empty;
        OrderPayText.text = string.Empty;
        CustomerNameText.text = string.Empty;
        CustomerPhoneText.text = string.Empty;
        CustomerAddressText.text = string.Empty;

        OrderNumber = string.Empty;
        OrderTime = string.Empty;
        OrderWay = string.Empty;
        OrderTotal = string.Empty;
        OrderPay = string.Empty;
        OrderState = string.Empty;
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;
        MinImage = null;
        BigImage = string.Empty;
    }

    // 支付成功后更新列表状态
    public void SetState(string _state)
    {
        // State "2" hides the delete button and any other state shows it; this rule is broader
        // than the one SetOrderInformation applies.
        OrderState = _state;
        OrderStateText.text = "状态：" + ConversionState(_state);
        if (OrderState == "2")
        {
            DeleteBtn.SetActive(false);
        }
        else
        {
            DeleteBtn.SetActive(true);
        }
    }
}
