// Stand-in for payment (billing): the pay window shows the pay QR and the order stays unpaid; PayResult is the payment platform's notice.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 订单付款：显示付款二维码（付款结果由支付平台通知）
/// </summary>
public class PayController : MonoBehaviour
{
    public static PayController Init;

    public Text OrderText;
    public Text TotalText;
    public RawImage QRImage;

    string OrderId;
    Action<string, bool> CallBack;
    bool Paid = false;

    void Awake()
    {
        Init = this;
    }

    public static void Show(string PayCode, string OrderNumber, string Total)
    {
        Show(PayCode, OrderNumber, OrderNumber, Total, Total, null);
    }

    public static void Show(string PayUrl, string Oid, string OrderNumber, string Total, string Pay, Action<string, bool> callBack)
    {
        GameObject go = Instantiate(Resources.Load("PayCanvas")) as GameObject;
        go.name = "PayCanvas";
        PayController PC = go.GetComponent<PayController>();
        PC.OrderId = Oid;
        PC.CallBack = callBack;
        PC.OrderText.text = "订单编号：" + OrderNumber;
        PC.TotalText.text = "需付款(元)：" + float.Parse(Pay).ToString("0.00");
        if (!PayUrl.StartsWith("http"))
        {
            PayUrl = GlobalClass.NetworkUrl + "/pay/" + PayUrl;
        }
        PC.QRImage.texture = QRTool.CreatQRTextureForString(PayUrl);
    }

    /// <summary>
    /// 支付平台通知付款结果
    /// </summary>
    public void PayResult(bool success)
    {
        Paid = success;
        if (success)
        {
            UguiNoticeBox.Show("付款成功");
            Close();
        }
    }

    public void Close()
    {
        if (CallBack != null)
        {
            CallBack(OrderId, Paid);
        }
        Destroy(gameObject);
    }
}
