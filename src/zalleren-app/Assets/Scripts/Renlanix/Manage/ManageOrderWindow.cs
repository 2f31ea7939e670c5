/*
 * OrderPage is a PageListBase pager of order rows reused from the GameObjectItems pool.
 * AdaptiveScreen works out how many rows fit on one page from the screen height. SetPageOrItems
 * fills the rows from OrderData, loading thumbnails one by one. Deleting an order asks for
 * confirmation and posts to GlobalClass.NetworkApi, and on success passes the row to the inherited
 * DeleteItem. DeleteUpdateItems refills the visible rows after a removal, and page turns slide the
 * List by 900 units with DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class OrderPage : PageListBase
{

    /// <summary>
    /// The row height in canvas units that decides how many rows a page holds.
    /// </summary>
    public float ItemHeight = 100;//产品条目高度
    //每页显示条目个数发生改变时调用
    public override void AdaptiveScreen()
    {
        VerticalLayoutGroup vlp = List.GetComponent<VerticalLayoutGroup>();
        // Scaled screen height minus the panel's top and bottom offsets, minus a further 80.
        float childAreaHeight = UICanvesScaler.GetScaleHeight() - Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - 80;//获取LIST的高度
        if (childAreaHeight < ItemHeight)//防止高度小于一个图片的高度
        {
            childAreaHeight = ItemHeight;
        }
        // For example, 530 / 100 gives 5 rows; with zero padding the spacing is (530 - 500) / 4 =
        // 7.5.
        int count = Mathf.FloorToInt(childAreaHeight / ItemHeight);//算出垂直可以显示多少个
        float spacing = 0;
        if (count > 1) //如果大于一个哪多余的高度平均分成间隔
        {
            spacing = (childAreaHeight - count * ItemHeight - vlp.padding.top - vlp.padding.bottom) / (count - 1);
        }
        // Capped at 20, so a tall screen spreads rows no further apart.
        if (spacing > 20)//最大不超过20，超过20的话主要是为了防止布局错乱
        {
            spacing = 20;
        }
        vlp.spacing = spacing;//填充上下间隔，适配图片显示居中
        // pageItems is the page size that DeleteUpdateItems and the loaders index against.
        pageItems = count;//填充条目个数
    }

    public override void ClearItem(GameObject Item)
    {
        Item.GetComponent<ManageOrderBase>().Clear();
        Item.SetActive(false);
        // Restoring the default name drops the order id that DeleteNetOrder would otherwise read.
        Item.name = "OrderBase";
    }

    //删除第一个条目
    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    //删除条目后的填充,参数是移除的条目的索引
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        // Shifts the rows after the removed slot up by one. ItemsIndex walks Items in step with
        // slot j.
        for (int j = index; j < pageItems; j++)//当前页要显示的条目
        {
            if (ItemsIndex < Items.Count)//当总列表数无法满足时
            {
                if (j < pageItems - 1)
                {
                    OrderData tempOD = (OrderData)Items[ItemsIndex];
                    // Rows other than the last take their data from Items but reuse the next row's
                    // already loaded sprite, so nothing reloads. For example, with pageItems 4 and
                    // slot 1 removed, slots 1 and 2 copy from slots 2 and 3, and slot 3 loads its
                    // item through the coroutine.
                    Sprite tempImage = GameObjectItems[j + 1].GetComponent<ManageOrderBase>().MinImage;
                    GameObjectItems[j].name = tempOD.OrderId;
                    GameObjectItems[j].GetComponent<ManageOrderBase>().SetOrderInformation(tempOD.OrderNumber,tempOD.OrderTime,tempOD.OrderWay,tempOD.OrderTotal,tempOD.OrderPay,tempOD.OrderState,tempOD.CustomerName,tempOD.CustomerPhone,tempOD.CustomerAddress, tempImage, tempOD.OrderBigImage);
                    GameObjectItems[j].SetActive(true);
                }
                else
                {
                    // Only the last slot needs a new thumbnail, loaded asynchronously.
                    StartCoroutine(IDeleteUpdateItems(ItemsIndex));
                }
            }
            else
            {
                // When Items runs out, this row is hidden and emptied, and the rows after it are
                // left as they were.
                ClearItem(GameObjectItems[j]);//由于删除了最后一个条目，总条目少于现在要显示的条目，则后面已使用的条目要隐藏并且要清空
                break;
            }
            ItemsIndex += 1;
        }
    }


    //加载删除条目后的下一个项
    IEnumerator IDeleteUpdateItems(int ItemIndex)
    {
        // The collider object and message are shown for the duration of the load and hidden at its
        // end.
        ColliderGamgObject.SetActive(true);
        MessageText.SetActive(true);//显示提示内容
        yield return null;
        OrderData temp = (OrderData)Items[ItemIndex];
        GameObjectItems[pageItems - 1].name = temp.OrderId;
        WWW LoadTexture = new WWW(temp.OrderMinImage);
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            // Scales the thumbnail to 200 by 200.
            Sprite tempImage = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 200, 200, true, true, false);
            GameObjectItems[pageItems - 1].GetComponent<ManageOrderBase>().SetOrderInformation(temp.OrderNumber, temp.OrderTime, temp.OrderWay, temp.OrderTotal, temp.OrderPay, temp.OrderState, temp.CustomerName, temp.CustomerPhone, temp.CustomerAddress, tempImage, temp.OrderBigImage);
        }
        else
        {
            // If the image fails to load, the row still appears, just without a thumbnail.
            GameObjectItems[pageItems - 1].GetComponent<ManageOrderBase>().SetOrderInformation(temp.OrderNumber, temp.OrderTime, temp.OrderWay, temp.OrderTotal, temp.OrderPay, temp.OrderState, temp.CustomerName, temp.CustomerPhone, temp.CustomerAddress, null, temp.OrderBigImage);
        }
        GameObjectItems[pageItems - 1].SetActive(true);
        MessageText.SetActive(false);
        ColliderGamgObject.SetActive(false);
        Resources.UnloadUnusedAssets();
    }





    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 900 units left over 0.3 s and then runs Complete.
        List.GetComponent<RectTransform>().DOLocalMoveX(-900, 0.3f).OnComplete(delegate ()
        {
            Complete();
        });
    }
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(900, 0.3f).OnComplete(delegate ()
        {
            Complete();
        });
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        // Rows are filled by a coroutine because each thumbnail waits for its own request.
        StartCoroutine(CreatItems(Items));
    }

    public GameObject MessageText;
    private IEnumerator CreatItems(ArrayList Items)
    {
        MessageText.SetActive(true);
        // Waiting one frame lets the loading message render before the first request.
        yield return null;
        WWW LoadTexture = null;
        // Items must not hold more entries than GameObjectItems, since row i is indexed directly.
        for (int i = 0; i < Items.Count; i++)
        {
            OrderData OD = (OrderData)Items[i];
            GameObjectItems[i].name = OD.OrderId;
            LoadTexture = new WWW(OD.OrderMinImage);
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                // Scales the loaded image to 120 by 90.
                Sprite tempImage = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 120, 90, true, true, false);//用网上的图片做计算,返回一个内嵌图，这样可以不用考虑类型
                GameObjectItems[i].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, tempImage, OD.OrderBigImage);
            }
            else
            {
                GameObjectItems[i].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, null, OD.OrderBigImage);
            }
            GameObjectItems[i].SetActive(true);
        }
        MessageText.SetActive(false);
        // Also hides the collider object, though this method does not show it.
        ColliderGamgObject.SetActive(false);
        Resources.UnloadUnusedAssets();
    }



    public void DeleteOrder(GameObject Item)
    {
        // Only OK goes on to the network delete; Cancel does nothing.
        UguiMessageBox.Show("提示", "您确定要删除该订单吗？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) {
            if (Ubtn == UguiMessageButton.OK)
            {
                DeleteNetOrder(Item);
            }
        });
    }

    private void DeleteNetOrder(GameObject Item)
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "orderdel");
        // The row's name is the order id set while filling the rows.
        form.AddField("id", Item.name);
        form.AddField("username", UserDataHelper.User_Name);
        WWW XmlWeb = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("订单删除中...", XmlWeb, delegate (WWW WWWResult)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // The reply is "code*message": "1" means success, and "-1" shows the text after
                // '*'. Any other code gives no feedback.
                string[] message= WWWResult.text.Split('*');
                switch(message[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", "删除成功");
                        DeleteItem(Item);
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", message[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误");
            }
        });
    }
}
