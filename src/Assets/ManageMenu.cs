/*
 * Runs the management screen: a sliding filter panel, a tree menu whose content depends on the
 * user's role, and one content area that holds a single loaded prefab at a time. Awake picks the
 * menu text by role before the tree is used, and Start hands off to GlobalClass for product menu
 * setup. Selecting a leaf in the tree, or the tree's first selection, maps the item id to a prefab
 * under Resources/Manage. The previous content is destroyed, and the new prefab is parented and
 * stretched to fill ContentPanel. Some ids first check a permission flag and offer a link to get
 * the permission, and order ids pass a status code on to the order view. Utility buttons open
 * help, clear cache folders and show the calculator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;

public class ManageMenu : MonoBehaviour
{
    public RectTransform FilterPanel;
    public GameObject FilterBlocker;
    /// <summary>
    /// True while a slide tween runs; show and hide both return early while it is set, so tweens
    /// never overlap.
    /// </summary>
    bool AnimPlay;

    public MyTreeView TreeViewMenu;

    public void ShowFilterPanel()
    {
        if (AnimPlay)
            return;
        AnimPlay = true;
        // The panel and its blocker are switched on before sliding in, so the slide is visible and
        // clicks behind the panel are blocked straight away.
        FilterPanel.gameObject.SetActive(true);
        FilterBlocker.SetActive(true);
        // Slides the panel to minus its own width plus 50 on x; hiding slides it back to 50.
        FilterPanel.DOAnchorPosX(-FilterPanel.sizeDelta.x + 50, 0.3f).OnComplete(()=>
        {
            AnimPlay = false;
        });
    }
    public void HideFilterPanel()
    {
        if (AnimPlay)
            return;
        AnimPlay = true;
        // The panel and blocker are only switched off once the slide finishes, so the slide-out
        // plays fully.
        FilterPanel.DOAnchorPosX(50, 0.3f).OnComplete(() =>
        {
            AnimPlay = false;
            FilterBlocker.SetActive(false);
            FilterPanel.gameObject.SetActive(false);
        });
    }

    public RectTransform ContentPanel;
    private GameObject ShowContentObject;
    public GameObject HelpButton;

    void Awake()
    {
        // Role is compared as a string: "1", "6" and "5" each load their own menu file, and any
        // other value loads the default menu.
        switch (UserDataHelper.Role)
        {
            case "1":
                TreeViewMenu.MenuText = Resources.Load("Manage/ManageMenuFree") as TextAsset;
                break;
            case "6":
                TreeViewMenu.MenuText = Resources.Load("Manage/ManageMenuHHR") as TextAsset;
                break;
            case "5":
                TreeViewMenu.MenuText = Resources.Load("Manage/ManageMenuHHR2") as TextAsset;
                break;
            default:
                TreeViewMenu.MenuText = Resources.Load("Manage/ManageMenu") as TextAsset;
                break;
        }
    }

    void Start()
    {
        GlobalClass.SetProductMenuAndContent();
    }

    public void MenuStart(MyTreeView Tree)
    {
        LoadAsset(Tree.FristSelectItemId);
    }


    public void Help_Click()
    {
        HelpController.HelpShow("ManageHelp");
    }

    /// <summary>
    /// Items that have children only expand the tree; only leaf items load content.
    /// </summary>
    public void Menu_Click(MyTreeView Tree)
    {
        if (!Tree.SelectItem.HaveChild)
        {
            LoadAsset(Tree.SelectItem.Data.Id);
        }
    }

    void LoadAsset(string name)
    {
        switch (name)
        {
            case "Plan":
                // The first character of Permissions is the flag for Plan; "0" shows a prompt and
                // returns before Destroy, so the current content stays on screen.
                if (UserDataHelper.Permissions.Substring(0,1) == "0")
                {
                    UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
                    {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            // Only the Ok button opens the update URL; Cancel just closes the
                            // prompt.
                            Application.OpenURL(GlobalClass.AppUpdateUrl);
                        }
                    });
                    return;
                }
                // Only one content object lives under ContentPanel at a time; the old one is
                // destroyed before the new prefab is created.
                Destroy(ShowContentObject);
                if (Resources.Load("Manage/Plan") != null)
                {
                    GameObject NewObj = Instantiate(Resources.Load("Manage/Plan")) as GameObject;
                    NewObj.name = "Plan";
                    NewObj.transform.SetParent(ContentPanel, false);
                    ShowContentObject = NewObj;
                    NewObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    // Zero offsets for both corners make the instance fill its parent's anchors.
                    NewObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    // Unlike the other branches, Plan does not reset anchoredPosition3D, and it
                    // asks its ManagePaving component to load local plans.
                    NewObj.GetComponent<ManagePaving>().GetLocalPlan();
                }
                break;
            case "JSQManage":
                Destroy(ShowContentObject);
                if (Resources.Load("Manage/JSQPanel") != null)
                {
                    GameObject NewObj = Instantiate(Resources.Load("Manage/JSQPanel")) as GameObject;
                    NewObj.name = "JSQPanel";
                    NewObj.transform.SetParent(ContentPanel, false);
                    ShowContentObject = NewObj;
                    NewObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    NewObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                }
                break;
            case "allOrder":
            case "0Order":
            case "1Order":
            case "2Order":
            case "3Order":
            case "4Order":
            case "5Order":
            case "6Order":
            case "7Order":
            case "8Order":
                Destroy(ShowContentObject);
                if (Resources.Load("Manage/OrderManage") != null)
                {
                    GameObject NewObj = Instantiate(Resources.Load("Manage/OrderManage")) as GameObject;
                    NewObj.name = "OrderManage";
                    NewObj.transform.SetParent(ContentPanel, false);
                    ShowContentObject = NewObj;
                    NewObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    NewObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    NewObj.GetComponent<ManageOrderAdmin>().Type = "1";
                    // Stripping the suffix turns ids like "3Order" or "allOrder" into "3" or "all"
                    // for GetOrder.
                    NewObj.GetComponent<ManageOrderAdmin>().GetOrder(name.Replace("Order",string.Empty));
                }
                break;
            case "allSB":
            case "0SB":
            case "1SB":
            case "2SB":
            case "3SB":
            case "4SB":
            case "5SB":
            case "6SB":
            case "7SB":
            case "8SB":
                Destroy(ShowContentObject);
                if (Resources.Load("Manage/OrderManage") != null)
                {
                    GameObject NewObj = Instantiate(Resources.Load("Manage/OrderManage")) as GameObject;
                    // The SB ids use the same OrderManage prefab with Type "1" and differ only in
                    // object name and the suffix stripped from the id.
                    NewObj.name = "SBManage";
                    NewObj.transform.SetParent(ContentPanel, false);
                    ShowContentObject = NewObj;
                    NewObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    NewObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    NewObj.GetComponent<ManageOrderAdmin>().Type = "1";
                    NewObj.GetComponent<ManageOrderAdmin>().GetOrder(name.Replace("SB",string.Empty));
                }
                break;
            default:
                // The third character of Permissions (index 2) is the flag for DIYMode; other ids
                // here need no permission.
                if (name == "DIYMode" && UserDataHelper.Permissions.Substring(2, 1) == "0")
                {
                    UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCancel, (Ubtn) =>
                    {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            Application.OpenURL(GlobalClass.AppUpdateUrl);
                        }
                    });
                    return;
                }
                Destroy(ShowContentObject);
                // Any other id is taken as a prefab name under Manage; if none exists, the old
                // content has already been destroyed and the area stays empty.
                if (Resources.Load("Manage/" + name) != null)
                {
                    GameObject NewObj = Instantiate(Resources.Load("Manage/" + name)) as GameObject;
                    NewObj.name = name;
                    NewObj.transform.SetParent(ContentPanel, false);
                    ShowContentObject = NewObj;
                    NewObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    NewObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    NewObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                }
                break;
        }
    }

    /// <summary>
    /// 清理缓存
    /// </summary>
    public void CleraCache()
    {
        // Directory.Delete throws when a folder is missing; the empty catch swallows it, skips the
        // second delete if the first fails, and shows no message.
        try
        {
            Directory.Delete(GlobalClass.GetApp_Temp(), true);
            Directory.Delete(GlobalClass.persistentDataPath + "/Temp", true);

            // The confirmation appears only when both folders were deleted without an exception.
            UguiMessageBox.Show("提示", "清理完毕");
        }
        catch
        {
        }
    }

    /// <summary>
    /// 计算器入口
    /// </summary>
    public void ShowJSQ()
    {
        JSQView.Show();
    }
}
