/*
 * SquarePage is the pager of template tiles that ModeManagement fills. IsAll decides whether each
 * tile shows AddBtn, which stores the template through UserDataHelper, or DeleteBtn, which removes
 * it. SetPageOrItems restarts the ILoadItems coroutine, which names each tile, shows it and then
 * loads its image. Add_Click caps each type at 50 stored templates, and Delete_Click requires more
 * than 2. Both remove the tile with DeleteItem, after which DeleteUpdateItems shifts the remaining
 * tiles up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using DG.Tweening;

public class SquarePage : PageListBase
{
    /// <summary>
    /// Set by ModeManagement before SetItems; both the loader and the refill read it.
    /// </summary>
    public bool IsAll = true;
    public override void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
        Item.name = "object";
        // Both buttons are hidden so a reused tile shows no button from its previous list.
        Item.transform.Find("AddBtn").gameObject.SetActive(false);
        Item.transform.Find("DeleteBtn").gameObject.SetActive(false);
        Item.transform.Find("Image").GetComponent<RawImage>().texture = null;
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 820 units over AnimSpeed, then runs Complete.
        List.GetComponent<RectTransform>().DOLocalMoveX(-820, AnimSpeed).OnComplete(delegate () {
            Complete();
        });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(820, AnimSpeed).OnComplete(delegate () {
            Complete();
        });
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        // Stopping by name cancels a loader still running from the previous list, so two loaders
        // never write to the same tiles.
        StopCoroutine("ILoadItems");
        StartCoroutine("ILoadItems", Items);
    }

    IEnumerator ILoadItems(ArrayList Items)
    {
        WWW LoadTexture = null;
        for (int i = 0; i < Items.Count; i++)
        {
            PavingTemplateData temp = (PavingTemplateData)Items[i];
            GameObjectItems[i].name = temp.Mode_Name;
            // IsAll selects the button here, and ClearItem must have hidden the other one.
            if(IsAll)
            {
                GameObjectItems[i].transform.Find("AddBtn").gameObject.SetActive(true);
            }
            else
            {
                GameObjectItems[i].transform.Find("DeleteBtn").gameObject.SetActive(true);
            }
            GameObjectItems[i].SetActive(true);
            LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.Mode_Ipath));
            // The tile is visible before its image arrives; a failed load leaves the image empty.
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                GameObjectItems[i].transform.Find("Image").GetComponent<RawImage>().texture = LoadTexture.texture;
            }
        }
        LoadTexture = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 单击添加模型到模型库
    /// </summary>
    public void Add_Click(GameObject Item)
    {
        // The type comes from Items[0], since ModeManagement gives every item in one list the same
        // modetype. With 49 stored, one more can be added.
        if(UserDataHelper.GetModeSumByType(((PavingTemplateData)Items[0]).Mode_Type)<50)//控制每个类型的模型数最大不超过50个
        {
            // Resolves the tile to its index in the full Items list before reading its data.
            int itemIndex = GetIndexInItems(Item);
            PavingTemplateData temp = (PavingTemplateData)Items[itemIndex];
            if (UserDataHelper.InsertMode(temp.Mode_Name, temp.Mode_Type))//添加到数据库
            {
                // The tile leaves the "all" view only once it is stored in the database.
                DeleteItem(Item);
            }
            else
            {
                UguiMessageBox.Show("提示", "添加失败，请重试");
            }
            Resources.UnloadUnusedAssets();
        }
        else
        {
            UguiMessageBox.Show("提示", "每个类型最多可以添加50个模型，请删除不需要的再添加");
        }
    }

    /// <summary>
    /// 单击删除数据库里面的模型
    /// </summary>
    public void Delete_Click(GameObject Item)
    {
        // The count must exceed 2, so with 3 stored one can go and 2 remain.
        if(UserDataHelper.GetModeSumByType(((PavingTemplateData)Items[0]).Mode_Type)>2)//控制每种类型最少保留2个
        {
            UguiMessageBox.Show("提示", "您确定要删除该模型吗", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn)
            {
                if (Ubtn == UguiMessageButton.OK)
                {
                    // The index is looked up after confirmation, when the dialog closes.
                    int itemIndex = GetIndexInItems(Item);
                    if (UserDataHelper.DeleteModeByName(((PavingTemplateData)Items[itemIndex]).Mode_Name))
                    {
                        DeleteItem(Item);
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "删除失败，请重试");
                    }
                }
            });
        }
        else
        {
            UguiMessageBox.Show("提示", "每个类型最少需要2个以上才可以删除");
        }
    }


    //删除第一个条目
    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }


    //删除条目后的填充,参数是移除的条目的索引
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        for (int j = index; j < pageItems; j++)//当前页要显示的条目
        {
            if (ItemsIndex < Items.Count)//当总列表数无法满足时
            {
                if (j < pageItems - 1)
                {
                    // Rows before the last copy the texture and name from the next tile instead of
                    // reloading them.
                    GameObjectItems[j].transform.Find("Image").GetComponent<RawImage>().texture = GameObjectItems[j + 1].transform.Find("Image").GetComponent<RawImage>().texture;
                    GameObjectItems[j].name = GameObjectItems[j + 1].name;
                    if (IsAll)
                    {
                        GameObjectItems[j].transform.Find("AddBtn").gameObject.SetActive(true);
                    }
                    else
                    {
                        GameObjectItems[j].transform.Find("DeleteBtn").gameObject.SetActive(true);
                    }
                    GameObjectItems[j].SetActive(true);
                }
                else
                {
                    // The last slot gets the next item from Items and loads its image.
                    StartCoroutine(IDeleteUpdateItems(ItemsIndex));
                }
            }
            else
            {
                // When Items runs out, this tile is hidden and emptied, and the loop ends.
                ClearItem(GameObjectItems[j]);//由于删除了最后一个条目，总条目少于现在要显示的条目，则后面已使用的条目要隐藏并且要清空
                break;
            }
            ItemsIndex += 1;
        }
    }

    IEnumerator IDeleteUpdateItems(int ItemIndex)
    {
        PavingTemplateData temp = (PavingTemplateData)Items[ItemIndex];
        // The name and button are set before the image loads, so the tile is usable at once.
        GameObjectItems[pageItems - 1].name = temp.Mode_Name;
        if (IsAll)
        {
            GameObjectItems[pageItems - 1].transform.Find("AddBtn").gameObject.SetActive(true);
        }
        else
        {
            GameObjectItems[pageItems - 1].transform.Find("DeleteBtn").gameObject.SetActive(true);
        }
        GameObjectItems[pageItems - 1].SetActive(true);
        WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.Mode_Ipath));
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            GameObjectItems[pageItems - 1].transform.Find("Image").GetComponent<RawImage>().texture = LoadTexture.texture;
        }
    }
}
