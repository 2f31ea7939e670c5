/*
 * Shows a scrollable list of product rows built from EditProductData and passes row actions on to
 * listeners. Assigning Items rebuilds the whole list in a coroutine, one row per frame. AddItem,
 * UpdateItem and ClearGridView add one row, change one row or empty the list, and keep _items in
 * step with the rows. Each row GameObject is named with its product Id. That name is the key used
 * to look up data, raise DeleteItem and EditItem, and find rows to update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditProductGridView : MonoBehaviour
{
    private List<EditProductData> _items;
    public ScrollRect SR;
    private ScrollViewGrid SVG;
    public RectTransform ProductList;

    public List<EditProductData> Items
    {
        get { return _items; }
        // ILoadItems is started by name so that StopCoroutine(string) can stop it; a rebuild
        // already in progress is cancelled before the new one begins.
        set
        {
            _items = value;
            StopCoroutine("ILoadItems");
            StartCoroutine("ILoadItems");
        }
    }

    public event DeleteItemHandle DeleteItem;
    public event EditItemHandle EditItem;

    void Awake()
    {
        // SR must carry a ScrollViewGrid component, because every load path uses SVG.
        SVG = SR.GetComponent<ScrollViewGrid>();
    }

    IEnumerator ILoadItems()
    {
        // Clearing the rows, zeroing the scroll velocity and setting the content's Y to 0 return
        // the view to the top before rows are added. SVG stays disabled during the rebuild.
        GlobalClass.ClearList(ProductList);
        SVG.enabled = false;
        SR.velocity = Vector2.zero;
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        UnityEngine.Object ItemBase = Resources.Load("EditProductBase");
        for (int i = 0; i < _items.Count; i++)
        {
            GameObject Item = Instantiate(ItemBase) as GameObject;
            Item.name = _items[i].Id;
            Item.transform.Find("MainPanel/Name").GetComponent<Text>().text = _items[i].Name;
            Item.transform.Find("MainPanel/Size").GetComponent<Text>().text = _items[i].Size;
            Item.transform.Find("MainPanel/Type").GetComponent<Text>().text = EditProduct.GetTextType(_items[i].Type);
            Item.transform.Find("MainPanel/Image").GetComponent<UIEvent>().OnClick += ShowBigImage;
            Item.transform.Find("MainPanel/Edit/Delete").GetComponent<UIEvent>().OnClick += DeleteProduct;
            Item.transform.Find("MainPanel/Edit/Edit").GetComponent<UIEvent>().OnClick += EditItemProduct;
            Item.GetComponent<ImageItem>().ImagePath = @"file://" + GlobalClass.EscapeURL(GlobalClass.GetProduct_Path() + "/" + _items[i].MinImage);
            Item.transform.SetParent(ProductList, false);

            // The grid component is turned on as soon as more than six rows exist. Lists of six
            // rows or fewer get it only after the loop ends.
            if (ProductList.childCount > 6)
            {
                SVG.enabled = true;
            }
            // Yielding on each pass spreads instantiation over frames, one row per frame.
            yield return null;
        }
        if (!SVG.enabled)
        {
            SVG.enabled = true;
        }

    }

    public void AddItem(EditProductData epdata)
    {
        GameObject Item = Instantiate(Resources.Load("EditProductBase")) as GameObject;
        Item.name = epdata.Id;
        Item.transform.Find("MainPanel/Name").GetComponent<Text>().text = epdata.Name;
        Item.transform.Find("MainPanel/Size").GetComponent<Text>().text = epdata.Size;
        Item.transform.Find("MainPanel/Type").GetComponent<Text>().text = EditProduct.GetTextType(epdata.Type);
        Item.transform.Find("MainPanel/Image").GetComponent<UIEvent>().OnClick += ShowBigImage;
        Item.transform.Find("MainPanel/Edit/Delete").GetComponent<UIEvent>().OnClick += DeleteProduct;
        Item.transform.Find("MainPanel/Edit/Edit").GetComponent<UIEvent>().OnClick += EditItemProduct;
        Item.GetComponent<ImageItem>().ImagePath = @"file://" + GlobalClass.EscapeURL(GlobalClass.GetProduct_Path() + "/" + epdata.MinImage);
        // _items must already exist here; an Items assignment or ClearGridView provides it.
        _items.Add(epdata);
        Item.transform.SetParent(ProductList, false);
        // Only the first row triggers ScrollBarSetItem(-1). Every call then scrolls to the bottom
        // one frame later.
        if (ProductList.childCount == 1)
        {
            SVG.ScrollBarSetItem(-1);
        }
        StartCoroutine(UpdateSR());
    }

    IEnumerator UpdateSR()
    {
        // Waiting one frame lets the layout include the new row before a
        // verticalNormalizedPosition of 0 moves the view to the bottom.
        yield return null;
        SR.verticalNormalizedPosition = 0;
    }


    void ShowBigImage(GameObject Item)
    {
        EditProductData Data = SearchTool.SearchData(_items, Item.name);
        // The large-image view opens only when the found entry's Id equals the row name.
        if (Data.Id == Item.name)
        {
            string ContentText = "产品编号：" + Data.Name + "        产品尺寸：" + Data.Size;
            uguiShowProduct.Show(@"file://" + GlobalClass.EscapeURL(GlobalClass.GetProduct_Path() + "/" + Data.BigImage), ContentText);
        }
    }

    void DeleteProduct(GameObject Item)
    {
        if (DeleteItem != null)
        {
            // Deletion asks for confirmation. The row is destroyed only if the user picks Ok and
            // the DeleteItem handler returns true.
            UguiMessageBox.Show("提示", "您确定要删除这个产品吗？", UguiMessageButtonStyle.OkAndCancel,
                (UguiMessageButton UBtn) =>
                {
                    if (UBtn == UguiMessageButton.Ok)
                        if (DeleteItem(Item.name))
                        {
                            Destroy(Item);
                        }
                });
        }

    }

    void EditItemProduct(GameObject Item)
    {
        if (EditItem != null)
        {
            EditItem(Item.name);
        }

    }

    public void UpdateItem(EditProductData epdata)
    {

        // Both loops stop at the first match, so with duplicate Ids only the first data entry and
        // the first row are updated.
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Id == epdata.Id)
            {
                Items[i] = epdata;
                break;
            }
        }

        for (int i = 0; i < ProductList.childCount; i++)
        {
            Transform items = ProductList.transform.GetChild(i);
            if (items.name == epdata.Id)
            {
                items.transform.Find("MainPanel/Name").GetComponent<Text>().text = epdata.Name;
                items.transform.Find("MainPanel/Size").GetComponent<Text>().text = epdata.Size;
                items.transform.Find("MainPanel/Type").GetComponent<Text>().text = EditProduct.GetTextType(epdata.Type);

                string ImagePath = GlobalClass.GetProduct_Path() + "/" + epdata.MinImage;
                items.GetComponent<ImageItem>().ImagePath = @"file://" + GlobalClass.EscapeURL(ImagePath);
                items.GetComponent<ImageItem>().ImageBase.sprite = ImageTool.LoadSpritByPath(ImagePath, true);
                break;
            }
        }

    }

    public void ClearGridView()
    {
        GlobalClass.ClearList(ProductList);
        _items = new List<EditProductData>();
    }

    /// <summary>
    /// The handler returns whether the deletion succeeded; when it returns false, the row is kept.
    /// </summary>
    public delegate bool DeleteItemHandle(string ItemName);

    public delegate void EditItemHandle(string ItemName);

}
