using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 打印列表: 待打印的产品单(url*名称*品牌*规格*价格), 打印时每张单生成一个图片交给打印机
/// </summary>
public class PrintListController : MonoBehaviour
{
    public static List<string[]> Items = new List<string[]>();

    public RectTransform List;
    public GameObject ItemBase;

    public static void Show()
    {
        GameObject go = Instantiate(Resources.Load("PrintListCanvas")) as GameObject;
        go.name = "PrintListCanvas";
    }

    public static bool AddItem(string[] sheet)
    {
        foreach (string[] item in Items)
        {
            if (item[0] == sheet[0])
            {
                return false;
            }
        }
        Items.Add(sheet);
        return true;
    }

    /// <summary>
    /// 打印文件目录
    /// </summary>
    public static string GetPrint_Path()
    {
        return GlobalClass.GetPath(GlobalClass.GetUser_FilePath() + "/" + UserDataHelper.User_Name + "/Print");
    }

    /// <summary>
    /// 生成打印单: 二维码图片和文字说明
    /// </summary>
    public static void Print(string[][] sheets)
    {
        foreach (string[] sheet in sheets)
        {
            string file = GetPrint_Path() + "/" + SafeFileName(sheet[1] + "_" + sheet[3]);
            File.WriteAllBytes(file + ".png", QRTool.CreatQRTextureForString(sheet[0]).EncodeToPNG());
            File.WriteAllText(file + ".txt", sheet[2] + "\n" + sheet[1] + "\n规格：" + sheet[3] + "\n价格：￥" + sheet[4] + "\n" + sheet[0]);
        }
        UguiMessageBox.Show("提示", "已发送" + sheets.Length + "张打印单到打印机");
    }

    private static string SafeFileName(string name)
    {
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        return name;
    }

    void Start()
    {
        ItemBase.SetActive(false);
        foreach (string[] sheet in Items)
        {
            GameObject go = Instantiate(ItemBase) as GameObject;
            go.name = sheet[1];
            go.transform.Find("Name").GetComponent<Text>().text = sheet[1] + "  " + sheet[3] + "  ￥" + sheet[4];
            go.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(() =>
            {
                Items.Remove(sheet);
                Destroy(go);
            });
            go.transform.SetParent(List, false);
            go.SetActive(true);
        }
    }

    public void Print_Click()
    {
        if (Items.Count == 0)
        {
            UguiMessageBox.Show("提示", "打印列表为空");
            return;
        }
        Print(Items.ToArray());
        Items.Clear();
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
