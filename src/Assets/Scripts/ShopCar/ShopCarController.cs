using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 购物车: 账号的产品列表(PlayerPrefs), 可删除, 一起生成订单
/// </summary>
public class ShopCarController : MonoBehaviour
{
    public RectTransform List;
    public GameObject ItemBase;
    public Text Total;

    static string Key
    {
        get { return "ShopCar_" + UserDataHelper.User_Name; }
    }

    public static List<string> GetElements()
    {
        List<string> ids = new List<string>();
        foreach (string id in PlayerPrefs.GetString(Key, string.Empty).Split(','))
        {
            if (id != string.Empty && GlobalClass.Products.ContainsKey(id))
            {
                ids.Add(id);
            }
        }
        return ids;
    }

    static void SaveElements(List<string> ids)
    {
        PlayerPrefs.SetString(Key, string.Join(",", ids.ToArray()));
        PlayerPrefs.Save();
    }

    public static void AddElement(string id)
    {
        List<string> ids = GetElements();
        if (ids.Contains(id))
        {
            UguiNoticeBox.Show("该产品已在购物车中");
            return;
        }
        ids.Add(id);
        SaveElements(ids);
        UguiNoticeBox.Show("已加入购物车");
    }

    public static void Show()
    {
        GameObject go = Instantiate(Resources.Load("ShopCarCanvas")) as GameObject;
        go.name = "ShopCarCanvas";
    }

    void Start()
    {
        ItemBase.SetActive(false);
        foreach (string id in GetElements())
        {
            ProductData data = GlobalClass.Products[id];
            GameObject go = Instantiate(ItemBase) as GameObject;
            go.name = id;
            go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(data.MinPath);
            go.transform.Find("ProductName").GetComponent<Text>().text = data.ZHName + "  " + data.Size;
            go.transform.Find("Price").GetComponent<Text>().text = "￥" + data.GetDisplayPrice().ToString("0.00");
            go.transform.Find("Delete").GetComponent<Button>().onClick.AddListener(() =>
            {
                List<string> ids = GetElements();
                ids.Remove(id);
                SaveElements(ids);
                Destroy(go);
                go.transform.SetParent(null);
                UpdateTotal();
            });
            go.transform.SetParent(List, false);
            go.SetActive(true);
        }
        UpdateTotal();
    }

    void UpdateTotal()
    {
        float total = 0;
        foreach (string id in GetElements())
        {
            total += GlobalClass.Products[id].GetDisplayPrice();
        }
        Total.text = "￥" + total.ToString("0.00");
    }

    //购物车产品生成订单
    public void Order_Click()
    {
        List<string> ids = GetElements();
        if (ids.Count == 0)
        {
            UguiMessageBox.Show("提示", "购物车是空的");
            return;
        }
        WWWForm paramsWWWForm = new WWWForm();
        paramsWWWForm.AddField("a", "ordergetcode");
        paramsWWWForm.AddField("username", UserDataHelper.User_Name);
        paramsWWWForm.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.DevId));
        WWW request = new WWW(GlobalClass.NetworkApi, paramsWWWForm);
        UguiWaitingBox.Show("处理中...", request, (ResultWWW) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                string[] infos = ResultWWW.text.Split('*');
                switch (infos[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", infos[1]);
                        break;
                    case "1":
                        ItemOrderController.Show(ids, infos[1]);
                        Close();
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
            }
        });
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
