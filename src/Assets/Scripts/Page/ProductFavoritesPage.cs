/*
 * Shows a page of the user's favorited products and lets the user open or remove one. Each item
 * slot is a GameObject with "ProductImage" and "ProductName" children, filled from
 * GlobalClass.Products. Its name stores "favoriteId*productId": Delete reads the first part for
 * the server request, and Item_Click reads the second for the catalog lookup. Removal asks for
 * confirmation and posts a Del_Userfavorite request; on a "1" reply the slot goes to DeleteItem,
 * and DeleteUpdateItems shifts the following slots up by one. The page animations tween the List
 * container 800 units left or right.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnEvent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProductFavoritesPage : PageListBase
{
    public ProductFavorites Favorites;
    /// <summary>
    /// Resets a slot: it is hidden, its text and sprite are blanked, and its name no longer
    /// contains '*'.
    /// </summary>
    public override void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
        Item.name = "object";
        Item.transform.Find("ProductName").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("ProductImage").GetComponent<Image>().sprite = null;
    }

    /// <summary>
    /// Slides the List container to local x -800 over AnimSpeed seconds and calls Complete only
    /// when the tween ends, so the caller's page switch waits for the slide.
    /// </summary>
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(-800, AnimSpeed).OnComplete(delegate
        {
            Complete();
        });
    }

    /// <summary>
    /// Mirror of NextPageAnimation, sliding to local x +800.
    /// </summary>
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(800, AnimSpeed).OnComplete(delegate
        {
            Complete();
        });
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        // Stopping by name works because the coroutine is also started by name below; a fill still
        // running for an earlier page is cancelled, so two fills never write the same slots.
        StopCoroutine("ISetProduct");
        StartCoroutine("ISetProduct", Items);
    }

    /// <summary>
    /// Fills slot i from Items[i] and skips favorites whose Product_Id is not in
    /// GlobalClass.Products. It yields one frame after each shown item, so sprite loads are spread
    /// across frames instead of all happening at once.
    /// </summary>
    IEnumerator ISetProduct(ArrayList Items)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            ProductFavoriteData ProductSet = (ProductFavoriteData)Items[i];
            if (GlobalClass.Products.ContainsKey(ProductSet.Product_Id))
            {
                ProductData Data = GlobalClass.Products[ProductSet.Product_Id];
                GameObjectItems[i].transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(Data.MinXGPath);
                // Example: favorite Id 17 for product "A05" gives the name "17*A05".
                GameObjectItems[i].name = ProductSet.Id + "*" + ProductSet.Product_Id;
                GameObjectItems[i].transform.Find("ProductName").GetComponent<Text>().text = "名称：" + Data.ZHName;
                GameObjectItems[i].SetActive(true);
                yield return null;
            }
        }        
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }
        // Frees assets that are no longer referenced, such as sprites replaced on these slots.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Only an Ok press goes on to Delete; Cancel leaves the item in place.
    /// </summary>
    public void DeleteFavorite(GameObject Item)
    {
        UguiMessageBox.Show("提示", "您确定要取消这个产品的关注吗？", UguiMessageButtonStyle.OkAndCancel, delegate(UguiMessageButton Ubtn)
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                Delete(Item);
            }
        });
    }

    private void Delete(GameObject Item)
    {
        // The part before '*' is the favorite record id, e.g. "17" from "17*A05".
        string id = Item.name.Split('*')[0];
        WWWForm message = new WWWForm();
        message.AddField("a", "Del_Userfavorite");
        message.AddField("id", id);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        UguiWaitingBox.Show("删除中...", NetworkObject, delegate(WWW WWWResult)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // Only the first '*'-separated token is checked. "1" removes the slot and "-1"
                // shows a failure box; any other reply, or a network error, shows nothing.
                string[] Results = WWWResult.text.Split('*');
                switch (Results[0])
                {
                    case "1":
                        DeleteItem(Item);
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", "删除失败");
                        break;
                }
            }

        });
    }

    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    /// <summary>
    /// Walks the slots from index to the last one, copying slot i+1 into slot i and loading the
    /// last slot from Items[ItemsIndex]. Once ItemsIndex reaches Items.Count, it clears the current
    /// slot and stops. Example with pageItems 4, index 1, ItemsIndex 5: with 7 items, slots 2 and 3
    /// move into 1 and 2 and slot 3 is cleared; with 9 items, slot 3 is reloaded from Items[7].
    /// </summary>
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        for (int i = index; i < pageItems; i++)
        {
            if (ItemsIndex < Items.Count)
            {
                if (i < pageItems - 1)
                {
                    GameObjectItems[i].transform.Find("ProductImage").GetComponent<Image>().sprite = GameObjectItems[i + 1].transform.Find("ProductImage").GetComponent<Image>().sprite;
                    GameObjectItems[i].name = GameObjectItems[i + 1].name;
                    GameObjectItems[i].transform.Find("ProductName").GetComponent<Text>().text = GameObjectItems[i + 1].transform.Find("ProductName").GetComponent<Text>().text;
                    GameObjectItems[i].SetActive(true);
                }
                else
                {
                    if (ItemsIndex < Items.Count)
                    {
                        ProductFavoriteData ProductSet = (ProductFavoriteData)Items[ItemsIndex];
                        if (GlobalClass.Products.ContainsKey(ProductSet.Product_Id))
                        {
                            ProductData Data = GlobalClass.Products[ProductSet.Product_Id];
                            GameObjectItems[pageItems - 1].transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(Data.MinPath);
                            GameObjectItems[pageItems - 1].name = ProductSet.Id + "*" + ProductSet.Product_Id;
                            GameObjectItems[pageItems - 1].transform.Find("ProductName").GetComponent<Text>().text = "名称：" + Data.ZHName;
                            GameObjectItems[pageItems - 1].SetActive(true);
                        }
                    }
                    else
                    {
                        ClearItem(GameObjectItems[i]);
                        break;
                    }
                }
            }
            else
            {
                ClearItem(GameObjectItems[i]);
                break;
            }
            ItemsIndex++;
        }
    }

    public void Item_Click(GameObject Item)
    {
        string[] ids = Item.name.Split('*');
        if (GlobalClass.Products.ContainsKey(ids[1]))
        {
            ProductData Data = GlobalClass.Products[ids[1]];
            string _URL = "file://" + GlobalClass.EscapeURL(Data.BigPath);
            uguiShowProduct.Show(_URL, "名称：" + Data.ZHName);
        }
    }
}
