/*
 * Lists the user's saved plans a page at a time and shows the paving details of one plan. PlanPage
 * fills its slots from plan records and handles delete, restore, share and paving view for each
 * slot. Every slot is named "id*name", and those handlers recover the plan name from it.
 * ManagePaving reads the plan's paving.xml and builds one row per paving entry, with a card for
 * each product found in GlobalClass.Products. It then swaps the plan window for the package
 * window, and PavingItem keeps each row's height and numbering in step with its cards. PlanPage
 * reaches ManagePaving through the static UserPaving instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Data;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 方案铺贴信息界面
/// </summary>
public class ManagePaving : MonoBehaviour {
    /// <summary>
    /// Only one of PlanWindows and PackageWindows is shown at a time: loading paving data ends on
    /// the package window, and BackPlanList returns to the plan window.
    /// </summary>
    public GameObject PackageWindows;
    public GameObject PlanWindows;
    public RectTransform PavingList;
    public GameObject NullText;

    /// <summary>
    /// Set by the first instance to wake and never replaced by later ones. PlanPage.ShowProductList
    /// calls LoadPaving through it.
    /// </summary>
    public static ManagePaving UserPaving;
    private void Awake()
    {
        if (UserPaving == null)
            UserPaving = this;
    }
    /// <summary>
    /// dirPath is a plan folder, and the paving data must be in paving.xml directly inside it. The
    /// work runs as a coroutine, so this returns before any rows exist.
    /// </summary>
    public void LoadPaving(string dirPath)
   {
        string PavingXmlPath = dirPath + "/paving.xml";
        StartCoroutine(CreatPavingInformation(PavingXmlPath));
    }
    /// <summary>
    /// Clears old rows and loads the XML, then builds one row per entry, waiting for each product
    /// thumbnail in turn. Whether the load worked or failed, it finishes by switching to the
    /// package window.
    /// </summary>
    IEnumerator CreatPavingInformation(string xmlpath)
    {
        ClearList(PavingList);
        // Scrolls the list back to the top so a new plan does not open at the previous scroll
        // offset.
        PavingList.anchoredPosition = new Vector2(0, 0);
        WWW LoadXml = new WWW("file://" + GlobalClass.EscapeURL(xmlpath));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(LoadXml.text);
            // The root element must be "note". Each child needs the attributes productnames,
            // objectname, pavingname and pavingnum, and objectname must be unique because
            // Hashtable.Add throws on a repeated key.
            XmlNodeList pavnodes = xmldoc.SelectSingleNode("note").ChildNodes;
            Hashtable PavingModes = new Hashtable();
            foreach (XmlNode node in pavnodes)
            {
                ArrayList productnames = new ArrayList();
                // productnames holds product ids separated by '$'. For example, "A01$B02" gives
                // the two ids "A01" and "B02".
                for(int i = 0;i< node.Attributes["productnames"].Value.Split('$').Length;i++)
                {
                    productnames.Add(node.Attributes["productnames"].Value.Split('$')[i]);
                }
                PavingModes.Add(node.Attributes["objectname"].Value, new ModePavingInformation(node.Attributes["pavingname"].Value, node.Attributes["pavingnum"].Value, productnames));
            }
            // A Hashtable has no defined enumeration order, so rows may not appear in the order of
            // the XML file.
            foreach(DictionaryEntry temp in PavingModes)
            {
                ModePavingInformation paving = (ModePavingInformation)temp.Value;
                if(paving.ProductNames.Count>0)
                {
                    GameObject pav = Instantiate(Resources.Load("Manage/PavingBase")) as GameObject;
                    pav.transform.SetParent(PavingList, false);
                    // The row is named after its paving number. The matching thumbnail is looked
                    // up as <pavingnum>.jpg below.
                    pav.name = paving.PavingNum;
                    pav.transform.localScale = new Vector3(1, 1, 1);
                    pav.transform.Find("PavingText").GetComponent<Text>().text = paving.PavingName + "\n" + paving.PavingNum.ToUpper();
                    // The paving name picks which image folder holds the row thumbnail. Any name
                    // not listed leaves the prefab's image unchanged.
                    switch (paving.PavingName)
                    {
                        case "常规铺贴":
                            pav.transform.Find("PavingImage").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetConventionImage_Path() + "/" + paving.PavingNum + ".jpg");
                            break;
                        case "组合铺贴":
                            pav.transform.Find("PavingImage").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetHuapianImage_Path() + "/" + paving.PavingNum + ".jpg");
                            break;
                        case "不规则铺贴":
                            pav.transform.Find("PavingImage").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetIrregularImage_Path() + "/" + paving.PavingNum + ".jpg");
                            break;
                        case "拼花":
                            pav.transform.Find("PavingImage").GetComponent<RawImage>().texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + paving.PavingNum + ".jpg");
                            break;
                        default:
                            break;
                    }

                    WWW LoadTexture = null;
                    for (int i = 0;i< paving.ProductNames.Count;i++)
                    {
                        string id = paving.ProductNames[i].ToString();
                        // Ids that have no entry in GlobalClass.Products get no card. The check at
                        // the end of the row relies on this.
                        if (GlobalClass.Products.ContainsKey(id))
                        {
                            ProductData data = GlobalClass.Products[id];
                            GameObject pack = Instantiate(Resources.Load("Manage/PackageBase")) as GameObject;
                            // The card is named with the product id, which ShowProduct reads back
                            // from the clicked image's parent.
                            pack.name = data.Id;
                            pack.transform.Find("ProductName").GetComponent<Text>().text = data.ZHName;
                            pack.transform.Find("ProductType").GetComponent<Text>().text = data.Ptitle;
                            pack.transform.Find("ProductSize").GetComponent<Text>().text = data.Size;

                            LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.MinPath));
                            // Waits for the local thumbnail to load. If it fails, the card keeps
                            // the prefab's sprite and is still added.
                            yield return LoadTexture;

                            if (string.IsNullOrEmpty(LoadTexture.error))
                            {
                                pack.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 80, 80);
                            }
                            // The card is only parented into the row after its image is settled,
                            // so cards appear one by one as they load.
                            pack.transform.SetParent(pav.transform.Find("ProductList").transform, false);
                            pack.transform.localScale = new Vector3(1, 1, 1);
                            pack.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                            LoadTexture = null;
                            // Waits one frame between cards, which spreads the work of a long
                            // product list over several frames.
                            yield return null;
                        }

                    }
                    // No cards means none of the row's ids were found in GlobalClass.Products, so
                    // the row shows a message in place of a product list.
                    if(pav.transform.Find("ProductList").transform.childCount==0)
                    {
                        pav.transform.Find("Message").GetComponent<Text>().text = "该产品已经下架";
                        pav.transform.Find("Message").gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            Debug.Log(LoadXml.error);
        }
        // This also runs when paving.xml failed to load, so the package window can open with an
        // empty list.
        Resources.UnloadUnusedAssets();
        PlanWindows.SetActive(false);
        PackageWindows.SetActive(true);
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so childCount stays fixed while the loop
    /// runs. DetachChildren then empties the list at once, so new rows can be added in the same
    /// frame.
    /// </summary>
    void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Follows menu nodes upward through their parentid values, recursively. It returns the title
    /// of the first ancestor whose parent is "6", or an empty string if no node has the given tid.
    /// </summary>
    string GetTypeFromProduct(string parentid)
    {
        string type = string.Empty;

        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if(node.Attributes["tid"].Value==parentid)
            {
                if(node.Attributes["parentid"].Value=="6")
                {
                    type = node.Attributes["title"].Value;
                    break;
                }
                else
                {
                    type = GetTypeFromProduct(node.Attributes["parentid"].Value);
                    break;
                }
            }
        }
        return type;
    }

    /// <summary>
    /// 展示产品包中产品的大图
    /// </summary>
    /// <param name="Btn"></param>
    private void ShowProduct(Button Btn)
    {
        // The button sits on a product card, whose name is the product id.
        string id = Btn.transform.parent.name;
        if(GlobalClass.Products.ContainsKey(id))
        {
            ProductData data = GlobalClass.Products[id];
            string name = data.ZHName;
            string size = data.Size;

            // Builds the caption from whichever of name and size are non-empty. If both are empty,
            // the caption stays empty.
            string showname = string.Empty;
            if (!string.IsNullOrEmpty(name))
                showname = "产品名称：" + name + "        ";
            if(!string.IsNullOrEmpty(size))
                showname += "产品尺寸：" + size;

            string imagepath = "file://" + GlobalClass.EscapeURL(data.BigPath);
            uguiShowProduct.Show(imagepath, showname);
        }
    }

    /// <summary>
    /// 为方案生成订单前的数据准备
    /// </summary>
    /// <param name="Btn"></param>
    public void ShowCreatOrderByPlan(Button Btn)
    {
        // The slot name has the form "id*name", so index 1 is the plan name.
        string Plan_Name = Btn.transform.parent.name.Split('*')[1];
        string Scene_Number = Btn.transform.parent.Find("SceneNumber").GetComponent<Text>().text;
        string dirPath = GlobalClass.GetUserPlan_Path() + "/" + Plan_Name;

        WWWForm wwwform = new WWWForm();
        wwwform.AddField("a", "ordergetcode");
        wwwform.AddField("username", UserDataHelper.User_Name);
        // The form sends the user name and an MD5 of the device id along with the action
        // "ordergetcode".
        wwwform.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.DevId));

        WWW www = new WWW(GlobalClass.NetworkApi, wwwform);
        UguiWaitingBox.Show("处理中...", www, delegate (WWW ResultWWW) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                // The reply is split on '*'. For example, "1*abc" passes "abc" to the order
                // controller, and "-1*text" shows the text as a message. Any other code is
                // ignored.
                string[] result = ResultWWW.text.Split('*');
                switch (result[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", result[1]);
                        break;
                    case "1":
                        ManageOrderController.Init.SetNetInformation(result[1]);
                        // The network data is set before the plan information, which is the order
                        // the controller receives them in here.
                        ManageOrderController.Init.SetOrderInformation(Plan_Name, Scene_Number, dirPath);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
            }
        });
    }

    /// <summary>
    /// 返回方案列表
    /// </summary>
    public void BackPlanList()
    {
        // Rows are cleared before the plan window returns, so the next plan opened starts from an
        // empty list.
        PackageWindows.SetActive(false);
        ClearList(PavingList);
        PlanWindows.SetActive(true);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Builds one PlanData per row of the user's plan table, then hands the list to the PlanPage
    /// under PlanPanel/Mask. Each plan's folder is derived from the plan name.
    /// </summary>
    public void GetLocalPlan()
    {
        ArrayList List = new ArrayList();
        DataTable dt = UserDataHelper.GetPlan();
        
        for(int i = 0;i<dt.Rows.Count;i++)
        {
            string plan_id = dt.Rows[i]["id"].ToString();
            string plan_name = dt.Rows[i]["plan_name"].ToString();
            string scene_number = dt.Rows[i]["scene_number"].ToString();
            string plan_time = dt.Rows[i]["plan_time"].ToString();

            string plan_path = GlobalClass.persistentDataPath + "/User/" + UserDataHelper.User_Name + "/Plan/" + plan_name;

            List.Add(new PlanData(plan_id, plan_name, scene_number, plan_path, plan_time));
        }
        
        // The empty-list text shows only when the user has no saved plans.
        NullText.SetActive(List.Count == 0 ? true : false);

        transform.Find("PlanPanel/Mask").GetComponent<PlanPage>().SetItems(List);
    }
}

/// <summary>
/// Sits on a paving row and runs every frame. When its product list's height changes, it renumbers
/// the cards from 1, hides the divider line on the last card only, and copies the height into the
/// row's LayoutElement. The parent layout then grows to fit. Height starts at 0, so the first
/// non-zero height triggers an update.
/// </summary>
public class PavingItem : MonoBehaviour
{
    private float Height;
    /// <summary>
    /// 实时更新鉴定信息面板的高度以及序号
    /// </summary>
    void Update()
    {
        float CurrentHeight = transform.Find("ProductList").GetComponent<RectTransform>().sizeDelta.y;
        if (CurrentHeight != Height)
        {
            //更改序号
            for (int i = 0; i < transform.Find("ProductList").childCount; i++)
            {
                transform.Find("ProductList").GetChild(i).Find("Num/Text").GetComponent<Text>().text = (i + 1).ToString();
                if (i == transform.Find("ProductList").childCount - 1)
                {
                    transform.Find("ProductList").GetChild(i).transform.Find("Line").gameObject.SetActive(false);
                }
                else
                {
                    transform.Find("ProductList").GetChild(i).transform.Find("Line").gameObject.SetActive(true);
                }
            }

            GetComponent<LayoutElement>().minHeight = CurrentHeight; //更改预览框的最小高度
            Height = CurrentHeight;
        }
    }
}

/// <summary>
/// 用户方案界面
/// </summary>
public class PlanPage : PageListBase
{
    /// <summary>
    /// 分享图片的地址
    /// </summary>
    public string ShareImagePath;
    /// <summary>
    /// The height of one plan slot, which sets how many slots fit on a page.
    /// </summary>
    public float ItemHeight = 100;
    /// <summary>
    /// Takes the usable height: the scaled screen height minus this panel's top and bottom offsets
    /// minus 80, with ItemHeight as the minimum. The slot count is the floor of that height over
    /// ItemHeight. Any height left over, after padding, is spread across the gaps, up to 20. For
    /// example, 550 with ItemHeight 100 and padding 10+10 gives 5 slots and (550-500-20)/4 = 7.5
    /// spacing.
    /// </summary>
    public override void AdaptiveScreen()
    {
        VerticalLayoutGroup VerticalPanel = List.GetComponent<VerticalLayoutGroup>();
        float ScreenHeight = UICanvesScaler.GetScaleHeight() - Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - 80;
        if (ScreenHeight < ItemHeight)
        {
            ScreenHeight = ItemHeight;
        }
        int PlanCount = Mathf.FloorToInt(ScreenHeight / ItemHeight);
        float PlanItemSpace = 0;

        if (PlanCount > 1)
        {
            PlanItemSpace = (ScreenHeight - PlanCount * ItemHeight - VerticalPanel.padding.top - VerticalPanel.padding.bottom) / (PlanCount - 1);
        }
        if (PlanItemSpace > 20)
        {
            PlanItemSpace = 20;
        }

        VerticalPanel.spacing = PlanItemSpace;

        this.pageItems = PlanCount;
    }

    /// <summary>
    /// Returns a slot to its blank, hidden state, renaming it "object" so it no longer carries a
    /// plan id and name.
    /// </summary>
    public override void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
        Item.name = "object";

        Item.transform.Find("PlanNumber").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("SceneNumber").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("PlanTime").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("PlanImage").GetComponent<Image>().sprite = null;
    }

    /// <summary>
    /// Slides the list 900 units left over AnimSpeed and calls Complete when the tween ends.
    /// ProPageAnimation below is the same with +900.
    /// </summary>
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(-900, AnimSpeed).OnComplete(delegate () {
            Complete();
        });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(900, AnimSpeed).OnComplete(delegate () {
            Complete();
        });
    }
    public override void SetPageOrItems(ArrayList Items)
    {
        // Stops any page load still running, so two loads never write to the same slots. The
        // string form of StartCoroutine is required for StopCoroutine by name to find it.
        StopCoroutine("ILoadItems");
        StartCoroutine("ILoadItems", Items);
    }

    /// <summary>
    /// Fills slot i from Items[i], so Items must hold no more entries than there are slots. Each
    /// thumbnail is waited for before its slot is shown.
    /// </summary>
    IEnumerator ILoadItems(ArrayList Items)
    {
        WWW LoadTexture = null;
        for (int i = 0; i < Items.Count; i++)
        {
            PlanData temp = (PlanData)Items[i];

            LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.Plan_Path + "/SceneImage.jpg"));
            yield return LoadTexture;

            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                GameObjectItems[i].transform.Find("PlanImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 160, 90);
            }
            else
            {
                Debug.Log(LoadTexture.error);
            }
            // This "id*name" format is what the delete, restore, share, paving and order handlers
            // split on.
            GameObjectItems[i].name = temp.Plan_Id + "*" + temp.Plan_Name;
            GameObjectItems[i].transform.Find("PlanNumber").GetComponent<Text>().text = "方案：" + (i + 1).ToString();
            GameObjectItems[i].transform.Find("SceneNumber").GetComponent<Text>().text = temp.Scene_Number;
            // Users with role "5" get the share and submit buttons disabled.
            if (UserDataHelper.Role == "5")
            {
                GameObjectItems[i].transform.Find("ProductShare").GetComponent<Button>().interactable = false;
                GameObjectItems[i].transform.Find("Sumbit").GetComponent<Button>().interactable = false;
            }

            GameObjectItems[i].transform.Find("PlanTime").GetComponent<Text>().text = temp.Plan_Time;
            GameObjectItems[i].SetActive(true);
        }
        LoadTexture = null;
        // Hides the blocking collider only once every slot on the page is filled.
        if (ColliderGamgObject != null)
            ColliderGamgObject.SetActive(false);
        Resources.UnloadUnusedAssets();
    }

    #region 按钮点击事件
    /// <summary>
    /// Runs only after the user confirms. The database record is deleted first, and only on success
    /// are the plan folder and the slot removed. The DHPlan scene XML is deleted only if no
    /// remaining plan still uses that scene number.
    /// </summary>
    public void Delete_Click(GameObject Item)
    {
        UguiMessageBox.Show("提示", "您确定要删除该方案吗", UguiMessageButtonStyle.OkAndCancel,
        delegate (UguiMessageButton Ubtn) {
            if (Ubtn == UguiMessageButton.Ok)
            {
                string plan_name = Item.name.Split('*')[1];
                int index = GetIndexInItems(Item);
                // The PlanData is read before DeleteItem, while the index still points at this
                // plan.
                PlanData data = (PlanData)Items[index];

                if (UserDataHelper.DeletePlan(plan_name))
                {
                    string scene_number = Item.transform.Find("SceneNumber").GetComponent<Text>().text;

                    string plan_path_local = data.Plan_Path;
                    if (Directory.Exists(plan_path_local))
                    {
                        Directory.Delete(plan_path_local, true);
                    }
                    if (!UserDataHelper.ExistsSceneNumber(scene_number) && File.Exists(GlobalClass.GetUser_FilePath() + "/DHPlan/" + scene_number + ".xml"))
                    {
                        File.Delete(GlobalClass.GetUser_FilePath() + "/DHPlan/" + scene_number + ".xml");
                    }

                    DeleteItem(Item);
                }
                else
                {
                    UguiMessageBox.Show("提示", "删除方案失败，请重试");
                }
                Resources.UnloadUnusedAssets();
            }
        });
    }

    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    /// <summary>
    /// Closes the gap left by a deleted slot by copying each following slot's name, texts and image
    /// up one place, and renumbers as it goes. The last slot is loaded from Items[ItemsIndex]. When
    /// ItemsIndex runs past Items, the slot is cleared and the loop ends. For example, with 5 slots
    /// and index 1, slots 1–3 copy from 2–4 and slot 4 loads the next plan or is cleared.
    /// </summary>
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        for (int i = index; i < pageItems; i++)
        {
            if (ItemsIndex < this.Items.Count)
            {
                if (i < pageItems - 1)
                {
                    GameObjectItems[i].name = GameObjectItems[i + 1].name;
                    GameObjectItems[i].transform.Find("PlanNumber").GetComponent<Text>().text = "方案：" + (i + 1).ToString();
                    GameObjectItems[i].transform.Find("SceneNumber").GetComponent<Text>().text = GameObjectItems[i + 1].transform.Find("SceneNumber").GetComponent<Text>().text;
                    GameObjectItems[i].transform.Find("PlanTime").GetComponent<Text>().text = GameObjectItems[i + 1].transform.Find("PlanTime").GetComponent<Text>().text;
                    GameObjectItems[i].transform.Find("PlanImage").GetComponent<Image>().sprite = GameObjectItems[i + 1].transform.Find("PlanImage").GetComponent<Image>().sprite;
                    GameObjectItems[i].SetActive(true);
                }
                else
                {
                    StartCoroutine(IDeleteUpdateItems(ItemsIndex));
                }
            }
            else
            {
                ClearItem(GameObjectItems[i]);
                return;
            }
            ItemsIndex++;
        }
    }

    /// <summary>
    /// Fills the last slot's texts at once and its image later. The image width keeps the picture's
    /// aspect at a height of 90: a 1600×900 image becomes 160×90.
    /// </summary>
    IEnumerator IDeleteUpdateItems(int ItemIndex)
    {
        PlanData temp = (PlanData)Items[ItemIndex];

        GameObjectItems[pageItems - 1].name = temp.Plan_Id + "*" + temp.Plan_Name;
        GameObjectItems[pageItems - 1].transform.Find("PlanNumber").GetComponent<Text>().text = "方案：" + pageItems.ToString();
        GameObjectItems[pageItems - 1].transform.Find("SceneNumber").GetComponent<Text>().text = temp.Scene_Number;
        GameObjectItems[pageItems - 1].transform.Find("PlanTime").GetComponent<Text>().text = temp.Plan_Time;
        GameObjectItems[pageItems - 1].SetActive(true);
        yield return null;

        WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.Plan_Path + "/SceneImage.jpg"));
        yield return LoadTexture;

        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            int iW = Mathf.FloorToInt(LoadTexture.texture.width * 90f / LoadTexture.texture.height);
            GameObjectItems[pageItems - 1].transform.Find("PlanImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, iW, 90);
        }
    }
    //恢复方案
    public void RestorePlan(GameObject Item)
    {
        string scene_name = Item.transform.Find("SceneNumber").GetComponent<Text>().text;
        // Scene numbers starting with "DH" are opened additively in the DrawHome scene. All other
        // scene numbers need a downloaded .unity3d file.
        if (scene_name.Substring(0, 2) == "DH")
        {
            string plan_name = Item.name.Split('*')[1];
            // The PlanController flags are set before the scene loads, so the opened scene can
            // pick up which plan to restore.
            PlanController.IsLoadPlan = true;
            PlanController.LoadPlanName = plan_name;

            DrawHome.UIController.PlanId = scene_name;
            GlobalClass.OpenSceneName = scene_name;
            GlobalClass.HideSceneName = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("DrawHome", LoadSceneMode.Additive);
        }
        else
        {
            if (UserDataHelper.Role == "5")
            {
                // For role "5", the scene must have exactly one database record, and a record
                // marked scene_vip "1" stops the restore.
                DataTable table = DataHelper.SelectSceneBySceneNumber(scene_name);

                if (table != null && table.Rows.Count == 1)
                {
                    string scene_vip = table.Rows[0]["scene_vip"].ToString();
                    //如果是Vip场景，不予以加载
                    if (scene_vip == "1")
                    {
                        UguiMessageBox.Show("提示", "这个场景是VIP场景，暂未对免费用户开放使用");
                        return;
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "未找到场景记录");
                    return;
                }
            }

            if (File.Exists(GlobalClass.GetScene_Path() + "/" + scene_name + ".unity3d"))
            {
                string plan_name = Item.name.Split('*')[1];
                PlanController.IsLoadPlan = true;
                PlanController.LoadPlanName = plan_name;
                UguiWaitingBox.Show("加载中...");
                StartCoroutine(LoadScene(scene_name));
            }
            else
            {
                UguiMessageBox.Show("提示", "您尚未下载该方案所需的场景，请去下载");
            }
        }
    }

    /// <summary>
    /// Unpacks the scene file and compares its version with the database record. When there is not
    /// exactly one record, the file's own version is used, so the check passes. On a match, the
    /// asset bundle is kept in PeiZhuanController.SceneTemp and the scene is loaded additively.
    /// Otherwise the waiting box closes and a message is shown.
    /// </summary>
    IEnumerator LoadScene(string scenenum)
    {
        // The using block disposes the WWW once the bundle has been read from its bytes.
        using (WWW LoadFile = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetScene_Path() + "/" + scenenum + ".unity3d")))
        {
            yield return LoadFile;
            if (string.IsNullOrEmpty(LoadFile.error))
            {
                MySceneFile msf = PressData.ByteToStruct(LoadFile.bytes);
                DataTable table = DataHelper.SelectSceneBySceneNumber(scenenum);
                string SceneVersion = string.Empty;
                if (table.Rows.Count == 1)
                {
                    SceneVersion = table.Rows[0]["scene_version"].ToString();
                }
                else
                {
                    SceneVersion = msf.Version;
                }

                if (msf.Version == SceneVersion)
                {
                    PeiZhuanController.SceneTemp = AssetBundle.LoadFromMemory(msf.AbByte);
                    GlobalClass.HideSceneName = SceneManager.GetActiveScene().name;
                    GlobalClass.OpenSceneName = scenenum;
                    yield return SceneManager.LoadSceneAsync(scenenum, LoadSceneMode.Additive);
                }
                else
                {
                    UguiWaitingBox.Close();
                    UguiMessageBox.Show("提示", "该场景文件已经更新，无法还原方案！");
                }

            }
            else
            {
                UguiWaitingBox.Close();
                UguiMessageBox.Show("提示", LoadFile.error);
            }
        }
    }

    /// <summary>
    /// 展示方案的铺贴信息
    /// </summary>
    /// <param name="Item"></param>
    public void ShowProductList(GameObject Item)
    {
        // The folder built here must contain paving.xml, since LoadPaving appends that file name.
        string plan_name = Item.name.Split('*')[1];
        string dirPath = GlobalClass.GetUserPlan_Path() + "/" + plan_name;

        ManagePaving.UserPaving.LoadPaving(dirPath);
    }
    /// <summary>
    /// 分享方案
    /// </summary>
    /// <param name="Item"></param>
    public void SharePlanImage(GameObject Item)
    {
        // Shares every plan whose name matches, and ShareImagePath ends up holding the path of the
        // last match.
        string plan_name = Item.name.Split('*')[1];
        for(int i = 0;i<Items.Count;i++)
        {
            PlanData temp = (PlanData)Items[i];
            if (temp.Plan_Name == plan_name)
            {
                ShareImagePath = temp.Plan_Path + "/SceneImage.jpg";
                ShareController.CreatShare(ShareImagePath, temp.Scene_Number);
            }

        }
    }
    #endregion
}
