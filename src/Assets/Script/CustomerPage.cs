/*
 * Fills, resets and animates customer rows for the PageListBase list, and keeps the details of the
 * customer the user has ticked. SetItem names each row GameObject with its customer Id. Select,
 * DeleteNetWork and Customer.SaveNetwork read that name back as the id. Deletes and edits change
 * this page's Items and also call CViewer, so the viewer's full list stays the same as what the
 * page shows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class CustomerPage : PageListBase
{
    public CustomerViewer CViewer;

    public string CustomerID;
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;

    /// <summary>
    /// Puts a row back into a blank reusable state: hidden, toggle off and clickable again, texts
    /// and inputs empty, panel closed at (0,0), not editing. The static ShowCustomerBase is cleared
    /// whichever row had its panel open.
    /// </summary>
    public override void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
        Item.name = "CustomerBase";
        Item.transform.Find("CustomerInformation/Select").GetComponent<Toggle>().isOn = false;
        Item.transform.Find("CustomerInformation/Select").GetComponent<Toggle>().interactable = true;
        Item.transform.Find("CustomerInformation/NameText").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("CustomerInformation/PhoneText").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("CustomerInformation/AddressText").GetComponent<Text>().text = string.Empty;

        Item.transform.Find("CustomerEdit/NameInputField").GetComponent<InputField>().text = string.Empty;
        Item.transform.Find("CustomerEdit/PhoneInputField").GetComponent<InputField>().text = string.Empty;
        Item.transform.Find("CustomerEdit/AddressInputField").GetComponent<InputField>().text = string.Empty;
        Item.GetComponent<Customer>().ButtonPanel.gameObject.SetActive(false);
        Item.GetComponent<Customer>().ButtonPanel.anchoredPosition = new Vector2(0f, 0f);
        Item.GetComponent<Customer>().IsShow = false;
        Customer.ShowCustomerBase = null;
        Item.GetComponent<Customer>().IsEdit = false;
    }

    /// <summary>
    /// The list slides 900 units left over AnimSpeed, and Complete runs only after the tween
    /// finishes. ProPageAnimation mirrors this with +900.
    /// </summary>
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(-900, AnimSpeed).OnComplete(()=>
        {
            Complete();
        }
        );
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(900, AnimSpeed).OnComplete(() => 
        {
            Complete();
        }
        );
    }

    /// <summary>
    /// ItemData must be a CustomerData, or the cast throws InvalidCastException.
    /// </summary>
    public override void SetItem(GameObject ItemObject, object ItemData)
    {
        CustomerData itemdata = (CustomerData)ItemData;
        ItemObject.name = itemdata.Id;
        ItemObject.transform.Find("CustomerInformation/NameText").GetComponent<Text>().text = itemdata.CustomerName;
        ItemObject.transform.Find("CustomerInformation/PhoneText").GetComponent<Text>().text = itemdata.CustomerPhone;
        ItemObject.transform.Find("CustomerInformation/AddressText").GetComponent<Text>().text = itemdata.CustomerAddress;
        ItemObject.SetActive(true);
    }

    /// <summary>
    /// Ticking a toggle makes it non-interactable so the user can't untick it directly. The
    /// Toggle's grandparent is the row, whose name is the Id. Its parent holds the three texts that
    /// CustomerViewer.Sumbit later returns.
    /// </summary>
    public void Select(Toggle Tog)
    {
        if(Tog.isOn)
        {
            Tog.interactable = false;
            CustomerID = Tog.transform.parent.parent.name;
            CustomerName = Tog.transform.parent.Find("NameText").GetComponent<Text>().text;
            CustomerPhone = Tog.transform.parent.Find("PhoneText").GetComponent<Text>().text;
            CustomerAddress = Tog.transform.parent.Find("AddressText").GetComponent<Text>().text;
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    public void DeleteNetWorkItem(GameObject Item)
    {
        DeleteNetWork(Item);
    }

    /// <summary>
    /// Sends the row's name as cid together with the current user name. On a "1" reply, the panel
    /// is hidden and the row is removed from the page and from the viewer's list.
    /// </summary>
    private void DeleteNetWork(GameObject item)
    {
        WWWForm wForm = new WWWForm();
        wForm.AddField("a", "delcustomer");
        wForm.AddField("cid", item.name);
        wForm.AddField("username", UserDataHelper.User_Name);

        WWW www = new WWW(GlobalClass.NetworkApi, wForm);

        UguiWaitingBox.Show("删除客户中...", www, (WWWResult) => 
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] result = WWWResult.text.Split('*');
                switch (result[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", "删除客户成功");
                        item.GetComponent<Customer>().HideEdit();
                        // The id is read before DeleteItem. ClearItem renames a row to
                        // "CustomerBase", so reading it afterwards could return that name instead.
                        string cid = item.name;
                        DeleteItem(item);
                        CViewer.DeleteCustomer(cid);
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", result[1]);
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

    /// <summary>
    /// The entry at the row's index is replaced with a fresh CustomerData, and the viewer's copy is
    /// updated too. Without that, clearing a search would restore the old values.
    /// </summary>
    public void UpdateItem(GameObject Item,string cName,string cPhone,string cAddress)
    {
        Items[GetIndexInItems(Item)] = new CustomerData(Item.name, cName, cPhone, cAddress);
        CViewer.UpdateCustomer(Item.name, cName, cPhone, cAddress);
    }

}
