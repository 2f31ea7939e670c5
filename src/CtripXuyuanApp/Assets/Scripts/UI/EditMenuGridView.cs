/*
 * Keeps a scrollable list of menu-category rows in step with a list of ProductMenuData. Each row
 * is a copy of the "EditMenuBase" prefab with an Information view and an Edit view. The Items
 * setter rebuilds every row, and AddItem appends one row. Every row's buttons route to Item_Click,
 * which finds the row from the clicked button and acts by button name. Delete and Save ask the
 * DeleteItem or ChangeItem subscribers first, and they change the list or the display only when
 * the handler returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditMenuGridView : MonoBehaviour
{
    /// <summary>
    /// Save updates the row's Information texts only when this returns true; otherwise it shows a
    /// failure message and reverts the edit controls.
    /// </summary>
    public delegate Boolean ChangeItemHandle(ProductMenuData pmdata);
    public delegate Boolean DeleteItemHandle(string ItemName);
    /// <summary>
    /// Delete does nothing when this has no subscriber; Save likewise needs a ChangeItem
    /// subscriber.
    /// </summary>
    public event DeleteItemHandle DeleteItem;
    public event ChangeItemHandle ChangeItem;

    /// <summary>
    /// The row last put into edit mode. Edit cancels it before switching to another row; Save and
    /// Cancel do not reset it.
    /// </summary>
    private GameObject EditItem;
    public RectTransform List;
    public ScrollRect SR;

    /// <summary>
    /// Rows and entries are matched by Id, because each row's GameObject name is set to its item's
    /// Id.
    /// </summary>
    List<ProductMenuData> _items = new List<ProductMenuData>();


    /// <summary>
    /// The getter returns the live list, so adding to it directly does not create rows; use AddItem
    /// for that.
    /// </summary>
    public List<ProductMenuData> Items
    {
        get
        {
            return _items;
        }
        set
        {
            _items = value;

            // The container is cleared before the rows are rebuilt, so setting Items twice does
            // not leave duplicate rows.
            GlobalClass.ClearList(List);

            RefreshGridViewItems();
        }
    }


    /// <summary>
    /// 刷新显示
    /// </summary>
    private void RefreshGridViewItems()
    {
        UnityEngine.Object go = Resources.Load("EditMenuBase");

        for (int i = 0; i < _items.Count; i++)
        {
            ProductMenuData pmdata = _items[i];

            GameObject newitem = Instantiate(go) as GameObject;
            // The Id stored as the row name is what Item_Click, GetPMData and ExistsMenuName use
            // to find the data behind a row.
            newitem.name = pmdata.Id;

            newitem.transform.Find("Information/Name").GetComponent<Text>().text = pmdata.Name;
            newitem.transform.Find("Information/Type").GetComponent<Text>().text = EditProduct.GetTextType(pmdata.Type);
            // A Prodiy of "0" displays "显示"; any other value displays "不显示".
            newitem.transform.Find("Information/Prodiy").GetComponent<Text>().text = pmdata.Prodiy == "0" ? "显示" : "不显示";

            newitem.transform.Find("Edit/NameInputField").GetComponent<InputField>().text = pmdata.Name;
            // The toggle is on only for "0"; Save maps it back, with on giving "0" and off giving
            // "1".
            newitem.transform.Find("Edit/Prodiy").GetComponent<Toggle>().isOn = pmdata.Prodiy == "0" ? true : false;
            // The dropdown index is found by matching option text against
            // EditProduct.GetTextType's label, so GetTypeDropdownValue returns -1 when no option
            // matches.
            newitem.transform.Find("Edit/TypeDropdown").GetComponent<Dropdown>().value = this.GetTypeDropdownValue(newitem.transform.Find("Edit/TypeDropdown").GetComponent<Dropdown>().options, EditProduct.GetTextType(pmdata.Type));

            // All four buttons share Item_Click, which tells them apart by the button's GameObject
            // name.
            newitem.transform.Find("Information/ButtonList/Edit").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Item_Click);
            newitem.transform.Find("Information/ButtonList/Delete").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Item_Click);
            newitem.transform.Find("Edit/ButtonList/Save").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Item_Click);
            newitem.transform.Find("Edit/ButtonList/Cancel").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Item_Click);


            // Passing false keeps the prefab's local layout instead of its world position.
            newitem.transform.SetParent(List, false);
        }

        StartCoroutine(UpdateSR());
    }


    /// <summary>
    /// 添加带显示
    /// </summary>
    /// <param name="pmdata"></param>
    public void AddItem(ProductMenuData pmdata)
    {
        // Builds a single row the same way RefreshGridViewItems does, without rebuilding the
        // others.
        _items.Add(pmdata);

        GameObject newitem = Instantiate(Resources.Load("EditMenuBase")) as GameObject;
        newitem.name = pmdata.Id;

        newitem.transform.Find("Information/Name").GetComponent<Text>().text = pmdata.Name;
        newitem.transform.Find("Information/Type").GetComponent<Text>().text = EditProduct.GetTextType(pmdata.Type);
        newitem.transform.Find("Information/Prodiy").GetComponent<Text>().text = pmdata.Prodiy == "0" ? "显示" : "不显示";

        newitem.transform.Find("Edit/NameInputField").GetComponent<InputField>().text = pmdata.Name;
        newitem.transform.Find("Edit/Prodiy").GetComponent<Toggle>().isOn = pmdata.Prodiy == "0" ? true : false;
        newitem.transform.Find("Edit/TypeDropdown").GetComponent<Dropdown>().value = this.GetTypeDropdownValue(newitem.transform.Find("Edit/TypeDropdown").GetComponent<Dropdown>().options, EditProduct.GetTextType(pmdata.Type));

        newitem.transform.Find("Information/ButtonList/Edit").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Item_Click);
        newitem.transform.Find("Information/ButtonList/Delete").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Item_Click);
        newitem.transform.Find("Edit/ButtonList/Save").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Item_Click);
        newitem.transform.Find("Edit/ButtonList/Cancel").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Item_Click);

        newitem.transform.SetParent(List, false);

        StartCoroutine(UpdateSR());
    }

    /// <summary>
    /// Waits one frame so the new rows are laid out; then a vertical position of 0 scrolls to the
    /// bottom, where the newest row sits.
    /// </summary>
    IEnumerator UpdateSR()
    {
        yield return null;
        SR.verticalNormalizedPosition = 0;
    }

    private void Item_Click(Button Btn)
    {
        // The buttons sit at Row/(Information|Edit)/ButtonList/Button, so three parents up is the
        // row root; changing the prefab's nesting breaks this.
        GameObject Item = Btn.transform.parent.parent.parent.gameObject;
        switch (Btn.name)
        {
            case "Delete":
                if (this.DeleteItem != null)
                {
                    // The Id is captured now because the dialog callback runs only after the user
                    // answers.
                    string ItemName = Item.name;
                    UguiMessageBox.Show("提示", "删除之后会清除该系列下边所有产品\n确定要删除吗?", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton ubtn) {
                        if (ubtn == UguiMessageButton.Ok)
                        {
                            // On success the row is destroyed and only the first entry with that
                            // Id is removed; return leaves the callback once it is found.
                            if (this.DeleteItem(ItemName))
                            {
                                Destroy(Item);

                                //从集合中清除
                                for (int i = 0; i < this._items.Count; i++)
                                {
                                    if (_items[i].Id == ItemName)
                                    {
                                        _items.RemoveAt(i);
                                        return;
                                    }
                                }
                            }
                        }
                    });
                    
                }
                break;
            case "Edit":
                if (EditItem != null)
                {
                    //取消之前的编辑
                    this.CancelEdit(EditItem);
                }
                // Hides the read-only view and shows the edit controls for the clicked row.
                EditItem = Item;
                Item.transform.Find("Information").gameObject.SetActive(false);
                Item.transform.Find("Edit").gameObject.SetActive(true);
                break;
            case "Save":
                if(this.ChangeItem != null)
                {
                    //需要更新的
                    ProductMenuData pmData = this.GetPMData(Item.name);
                    //保存之前的编辑
                    string name = Item.transform.Find("Edit/NameInputField").GetComponent<InputField>().text;
                    // Every saved change is sent with status "6", whatever the item held before.
                    string status = "6";
                    string prodiy = Item.transform.Find("Edit/Prodiy").GetComponent<Toggle>().isOn ? "0" : "1";
                    // The type is read back from the dropdown caption's label and converted by
                    // EditProduct.GetTypeValue.
                    string type = EditProduct.GetTypeValue(Item.transform.Find("Edit/TypeDropdown").GetComponent<Dropdown>().captionText.text);

                    // If the name, visibility and type are all unchanged, ChangeItem is not called
                    // and the row simply returns to its Information view.
                    if (name != pmData.Name || prodiy != pmData.Prodiy || type != pmData.Type)
                    {
                        // An empty name or a name taken by another item leaves the row in edit
                        // mode so the user can correct it.
                        if (name != string.Empty)
                        {
                            if (!this.ExistsMenuName(name, pmData.Id))
                            {
                                // A new ProductMenuData is built from the row's Id and the edited
                                // values; on success the Information texts are copied from the
                                // edit controls.
                                if(this.ChangeItem(new ProductMenuData(Item.name,name, status,prodiy, type)))
                                {
                                    Item.transform.Find("Information/Name").GetComponent<Text>().text = name;
                                    Item.transform.Find("Information/Type").GetComponent<Text>().text = Item.transform.Find("Edit/TypeDropdown").GetComponent<Dropdown>().captionText.text;
                                    Item.transform.Find("Information/Prodiy").GetComponent<Text>().text = prodiy == "0" ? "显示" : "不显示";
                                    Item.transform.Find("Information").gameObject.SetActive(true);
                                    Item.transform.Find("Edit").gameObject.SetActive(false);
                                }
                                else
                                {
                                    UguiMessageBox.Show("提示", "保存失败");
                                    // Reverting after a failed save restores the controls from the
                                    // Information texts, which still hold the last accepted
                                    // values.
                                    this.CancelEdit(Item);
                                }
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "分类名称已经存在");
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "请输入分类名称");
                        }
                    }
                    else
                    {
                        Item.transform.Find("Information").gameObject.SetActive(true);
                        Item.transform.Find("Edit").gameObject.SetActive(false);
                    }
                }
                break;
            case "Cancel":
                this.CancelEdit(Item);
                break;
        }
    }

    /// <summary>
    /// Restores the edit controls from the Information texts rather than from _items, so the
    /// displayed values act as the saved state.
    /// </summary>
    private void CancelEdit(GameObject Item)
    {
        Item.transform.Find("Information").gameObject.SetActive(true);
        Item.transform.Find("Edit").gameObject.SetActive(false);
        //还原值
        //特效名称
        Item.transform.Find("Edit/NameInputField").GetComponent<InputField>().text = Item.transform.Find("Information/Name").GetComponent<Text>().text;
        //特效分类
        Item.transform.Find("Edit/TypeDropdown").GetComponent<Dropdown>().value = this.GetTypeDropdownValue(Item.transform.Find("Edit/TypeDropdown").GetComponent<Dropdown>().options,Item.transform.Find("Information/Type").GetComponent<Text>().text);

        //是否显示
        Item.transform.Find("Edit/Prodiy").GetComponent<Toggle>().isOn = Item.transform.Find("Information/Prodiy").GetComponent<Text>().text == "显示";
    }

    /// <summary>
    /// 得到type分类在下拉菜单中的值
    /// </summary>
    /// <param name="options"></param>
    /// <param name="Value"></param>
    /// <returns></returns>
    public int GetTypeDropdownValue(List<Dropdown.OptionData> options, string Value)
    {
        // A linear search that returns the first option with identical text, or -1 when there is
        // none.
        for (int i = 0; i < options.Count; i++)
        {
            if (options[i].text == Value)
            {
                return i;
            }
        }
        return -1;
    }


    /// <summary>
    /// 根据Id号返回PMdata
    /// </summary>
    /// <param name="Id"></param>
    /// <returns></returns>
    private ProductMenuData GetPMData(string Id)
    {
        // Returns the first entry whose Id matches, or ProductMenuData.GetEmpty() when none does.
        for (int i = 0; i < this._items.Count; i++)
        {
            if (this._items[i].Id == Id)
            {
                return this._items[i];
            }
        }
        return ProductMenuData.GetEmpty();
    }

    /// <summary>
    /// 根据PMdata判断是否存在
    /// </summary>
    /// <param name="MenuName"></param>
    /// <param name="Id"></param>
    /// <returns></returns>
    private bool ExistsMenuName(string  MenuName,string Id)
    {
        // True only when some item with a different Id already has this exact name. For example,
        // with A "Tea" and B "Cake", renaming B to "Tea" returns true, while saving A as "Tea"
        // returns false.
        for (int i = 0; i < this._items.Count; i++)
        {
            ProductMenuData pmData = this._items[i];
            if (pmData.Name == MenuName && pmData.Id != Id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 清空列表
    /// </summary>
    public void ClearGridView()
    {
        // A fresh list is assigned instead of clearing the old one, so a list handed in through
        // Items is left unchanged.
        GlobalClass.ClearList(List);
        this._items = new List<ProductMenuData>();
    }
}
