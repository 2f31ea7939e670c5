using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 产品打印单预览: 二维码, 名称, 品牌, 规格, 价格
/// </summary>
public class PrintProductController : MonoBehaviour
{
    public RawImage QRImage;
    public Text NameText, BrandText, SizeText, PriceText;
    string[] Sheet;

    public static void Show(string url, string name, string brand, string size, string price)
    {
        GameObject go = Instantiate(Resources.Load("PrintProductCanvas")) as GameObject;
        go.name = "PrintProductCanvas";
        PrintProductController ppc = go.GetComponent<PrintProductController>();
        ppc.Sheet = new string[] { url, name, brand, size, price };
        ppc.QRImage.texture = QRTool.CreatQRTextureForString(url);
        ppc.NameText.text = name;
        ppc.BrandText.text = brand;
        ppc.SizeText.text = size;
        ppc.PriceText.text = "￥" + price;
    }

    //加入打印列表
    public void AddList_Click()
    {
        if (PrintListController.AddItem(Sheet))
        {
            UguiNoticeBox.Show("已加入打印列表");
        }
        else
        {
            UguiNoticeBox.Show("该产品已在打印列表中");
        }
        Close();
    }

    public void Print_Click()
    {
        PrintListController.Print(new string[][] { Sheet });
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
