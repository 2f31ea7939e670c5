/*
 * A popup for picking a customer. Show instantiates the "CustomerCanvas" prefab and stores the
 * callback. Start waits one frame, slides Windows to y 0, and then requests the user's customer
 * list as XML. The parsed entries go into MainItems and are handed to CPage. Searching filters
 * MainItems into a new list for the page. Sumbit passes the ticked customer's name, phone and
 * address to the callback and slides the window out before destroying it. DeleteCustomer and
 * UpdateCustomer are called by CustomerPage so MainItems follows deletes and edits.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.Events;
using System.Collections.Generic;
using System;

using UnityEngine.UI;
using DG.Tweening;
using System.Xml;

public class CustomerViewer : MonoBehaviour
{

    public RectTransform Windows;

    private UnityAction<string[]> CallBack;

    public CustomerPage CPage;

    /// <summary>
    /// The full unfiltered list, as CustomerData items. Search results are built from it and never
    /// replace it.
    /// </summary>
    private ArrayList MainItems = new ArrayList();
    /// <summary>
    /// The last search text applied, so a repeat of the same text skips rebuilding the page.
    /// </summary>
    private string SelectText = string.Empty;

    public static void Show(UnityAction<string[]> callback)
    {
        GameObject uiAddCanvas = Instantiate(Resources.Load("CustomerCanvas")) as GameObject;
        uiAddCanvas.GetComponent<CustomerViewer>().CallBack = callback;
    }

    void Start()
    {
        StartCoroutine(IStart());
    }

    IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0f, 0.3f).OnComplete(()=>
        {
            GetCustomer();
        }
        );
    }

    private void GetCustomer()
    {
        WWWForm wForm = new WWWForm();
        wForm.AddField("a", "cuslist");
        wForm.AddField("username", UserDataHelper.User_Name);

        WWW www = new WWW(GlobalClass.NetworkApi, wForm);

        UguiWaitingBox.Show("获取客户信息...", www, GetCompleteEvent: (WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                try
                {
                    XmlDocument XDoc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities named in
                    // the reply.
                    XDoc.XmlResolver = null;
                    XDoc.LoadXml(WWWResult.text);
                    // The reply needs a root "note" whose child nodes each carry id, title, phone
                    // and address attributes. title becomes CustomerName. A missing root or
                    // attribute throws and is caught below. If an attribute is missing mid-loop,
                    // MainItems is left partly filled and the page is not updated.
                    XmlNodeList xNodes = (XDoc.SelectSingleNode("note")).ChildNodes;
                    MainItems.Clear();
                    foreach (XmlNode xNode in xNodes)
                    {
                        MainItems.Add(new CustomerData(xNode.Attributes["id"].Value, xNode.Attributes["title"].Value, xNode.Attributes["phone"].Value, xNode.Attributes["address"].Value));
                    }
                    CPage.SetItems(MainItems);
                }
                catch
                {
                    UguiMessageBox.Show("提示", "服务器故障，请重试");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误");
            }
        }
        );
    }

    public void Close()
    {
        Windows.DOAnchorPosY(700f, 0.3f).OnComplete(() => 
        {
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Matches use string.Contains, which is ordinal and case-sensitive, on name, phone or address.
    /// For example, "138" keeps any customer whose phone contains 138. An empty box restores the
    /// full list.
    /// </summary>
    public void SelectCustomer(InputField InputText)
    {
        if(InputText.text!=SelectText)
        {
            if (InputText.text == string.Empty)
            {
                CPage.SetItems(MainItems);
            }
            else
            {
                ArrayList newItems = new ArrayList();
                for (int i = 0; i < MainItems.Count; i++)
                {
                    CustomerData Data = (CustomerData)MainItems[i];
                    if (Data.CustomerName.Contains(InputText.text) || Data.CustomerPhone.Contains(InputText.text) || Data.CustomerAddress.Contains(InputText.text))
                    {
                        newItems.Add(Data);
                    }
                }
                CPage.SetItems(newItems);
            }
            SelectText = InputText.text;
        }

    }

    public void Sumbit()
    {
        // CustomerID is set by CustomerPage.Select when a row is ticked. The array order is name,
        // phone, address.
        if (CPage.CustomerID!=string.Empty)
        {
            if(CallBack!=null)
            {
                CallBack(new string[3]{ CPage.CustomerName, CPage.CustomerPhone, CPage.CustomerAddress });
            }
            Close();
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择一个客户");
        }
    }

    /// <summary>
    /// Only the first entry with a matching Id is removed. An Id that is not in the list changes
    /// nothing.
    /// </summary>
    public void DeleteCustomer(string Id)
    {
        for (int i = 0; i < MainItems.Count; i++)
        {
            if (((CustomerData)MainItems[i]).Id == Id)
            {
                MainItems.RemoveAt(i);
                break;
            }
        }
    }

    public void UpdateCustomer(string Id, string cName, string cPhone, string cAddress)
    {
        for (int i = 0; i < MainItems.Count; i++)
        {
            if (((CustomerData)MainItems[i]).Id == Id)
            {
                MainItems[i] = new CustomerData(Id, cName, cPhone, cAddress);
                break;
            }
        }

    }

}
