/*
 * Drives a paged grid of scene entries. AdaptiveScreen sizes the grid and sets how many items fit
 * on a page. SetPageOrItems then fills the pooled item objects with SceneData and works out each
 * one's download state from the files on disk and the DownSceneController queue. Clicks are routed
 * by that state: a downloaded entry either loads a Unity scene additively, after fetching and
 * unpacking the latest plan archive, or opens the HX detail panel, while an entry that is not
 * downloaded or needs an update is queued. The Type string switches page-specific behaviour, and
 * shared state flows through DownSceneController.Init, HXShare.Init, SceneFavorites.Init and
 * GlobalClass statics.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScenePage : PageListBase
{
    //保存父规范信息(简化版)
    public float ParentPadding;

    /// <summary>
    /// Selects page behaviour by exact match: "DownLoad" treats any existing file as downloaded,
    /// "AllScene" keeps a deleted entry visible as NoDownLoad, and "Favorites" removes an entry
    /// once it is unfavourited.
    /// </summary>
    public string Type = string.Empty;

    /// <summary>
    /// Detail panel for entries whose type is not 0; its children are looked up by the names
    /// "HXParent" and "Title".
    /// </summary>
    public GameObject HXDetail;

    /// <summary>
    /// Holds the clicked item only while OpenHX sends its statistics message, and is null the rest
    /// of the time.
    /// </summary>
    private GameObject ShowItem;

    /// <summary>
    /// True while ILoadItems is assigning data, so toggle changes caused by setting Collection.isOn
    /// are not treated as user edits in Collection_ValueChange.
    /// </summary>
    private bool IsSetItems;

    /// <summary>
    /// 缩放屏幕
    /// </summary>
    public override void AdaptiveScreen()
    {
        // Fits whole rows of four columns into the visible height and caps row spacing at 30. For
        // example, 880 usable height, 200 cell height and 10 top and bottom padding give 4 rows,
        // spacing (880 - 800 - 20) / 3 = 20, pageItems 16 and a list height of 800 + 60 + 20 =
        // 880.
        GridLayoutGroup gridLayout = List.GetComponent<GridLayoutGroup>();
        //获取可用高度
        float ViewPointRectHeight = UICanvesScaler.GetScaleHeight() - Math.Abs(GetComponent<RectTransform>().offsetMax.y) - Math.Abs(GetComponent<RectTransform>().offsetMin.y) - ParentPadding;
        // Guarantees at least one row even when the usable height is smaller than a cell.
        if (ViewPointRectHeight < gridLayout.cellSize.y)
        {
            ViewPointRectHeight = gridLayout.cellSize.y;
        }
        //计算能放多少行数
        int Lines = (int)Mathf.Floor(ViewPointRectHeight / gridLayout.cellSize.y);
        //计算行间约束
        float SpacingY = 0;
        if (Lines > 1)
        {
            // Leftover height after cells and padding is split evenly between the Lines - 1 gaps;
            // with a single row there is no gap, so spacing stays zero.
            SpacingY = (ViewPointRectHeight - (Lines * gridLayout.cellSize.y) - gridLayout.padding.top - gridLayout.padding.bottom) / (Lines - 1);
        }
        else
        {
            SpacingY = 0;
        }
        if (SpacingY > 30) SpacingY = 30;

        gridLayout.spacing = new Vector2(gridLayout.spacing.x, SpacingY);
        // The grid is treated as always four columns wide, so the page size is rows times four.
        pageItems = Lines * 4;
        // The list rect is resized to hold the grid exactly, using the spacing just assigned
        // above.
        float ListWidth = (4 * gridLayout.cellSize.x) + (3 * gridLayout.spacing.x) + gridLayout.padding.left + gridLayout.padding.right;
        float ListHeight = (Lines * gridLayout.cellSize.y) + ((Lines - 1) * gridLayout.spacing.y) + gridLayout.padding.top + gridLayout.padding.bottom;
        List.sizeDelta = new Vector2(ListWidth, ListHeight);
    }

    public override void ClearItem(GameObject Item)
    {
        Item.GetComponent<SceneItem>().Clear();
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 1000 units left over AnimSpeed seconds, and the completion handler runs
        // only after the slide ends.
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000, AnimSpeed).OnComplete(() =>
        {
            Complete.Invoke();
        });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Mirror of NextPageAnimation, sliding the list 1000 units right.
        List.GetComponent<RectTransform>().DOLocalMoveX(1000, AnimSpeed).OnComplete(() =>
        {
            Complete.Invoke();
        });
    }


    public override void SetPageOrItems(ArrayList Items)
    {
        // StopCoroutine with a string only stops coroutines started with the same string, which is
        // why both calls use the name; a fill already running is cancelled before the new one
        // starts.
        StopCoroutine("ILoadItems");
        StartCoroutine("ILoadItems", Items);
    }

    /// <summary>
    /// Assigns each data entry to the pooled item at the same index, one item per frame, so
    /// GameObjectItems must hold at least Items.Count entries. A type 0 entry with its file present
    /// is DownLoaded when its version matches, and other types are DownLoaded when
    /// GetFileDownComplete is true. Otherwise ExiteNumber picks Update or NoDownLoad for -2,
    /// Waiting for 0 or -1, and DownLoading for any other value.
    /// </summary>
    private IEnumerator ILoadItems(ArrayList Items)
    {
        IsSetItems = true;
        if (HXDetail.activeSelf)
        {
            // Any open detail panel is closed whenever a new page is filled.
            CloseHXDetaile();
        }
        DownSceneController.Init.SceneList = List;
        DownSceneController.Init.SPage = this;
        // Reset so that only an entry found downloading during this fill becomes the controller's
        // current item.
        DownSceneController.Init.DownSceneItem = null;

        for (int i = 0; i < Items.Count; i++)
        {
            SceneData temp = (SceneData)Items[i];
            SceneItem sceneItem = GameObjectItems[i].GetComponent<SceneItem>();
            sceneItem.Data = temp;
            // Setting isOn raises the toggle's change event; IsSetItems being true makes
            // Collection_ValueChange ignore it.
            sceneItem.Collection.isOn = SceneFavorites.Init.FavoritesScenes.ContainsKey(temp.Scene_ID);
            if (temp.Type == 0)
            {
                string filepath = GlobalClass.GetApp_FilePath() + "/" + temp.Scene_Path;
                if (File.Exists(filepath))
                {
                    //判断是不是下载页面
                    if (Type == "DownLoad")
                    {
                        // On the download page an existing file counts as downloaded without any
                        // version check.
                        sceneItem.State = SceneItem.ItemState.DownLoaded;
                    }
                    else
                    {
                        // Type 0 entries compare the stored Version against the file on disk.
                        if (SceneItem.EqualsVersion(temp.Version, filepath))
                        {
                            sceneItem.State = SceneItem.ItemState.DownLoaded;
                        }
                        else
                        {
                            int No = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                            //不存在队列
                            if (No == -2)
                            {
                                sceneItem.State = SceneItem.ItemState.Update;
                            }
                            else if (No == 0 || No == -1)
                            {
                                sceneItem.State = SceneItem.ItemState.Waiting;
                            }
                            else
                            {
                                // The downloading item is registered with the controller as its
                                // current item.
                                DownSceneController.Init.DownSceneItem = sceneItem;
                                sceneItem.State = SceneItem.ItemState.DownLoading;
                            }
                        }
                    }
                }
                else
                {
                    int No = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                    //不存在队列
                    if (No == -2)
                    {
                        sceneItem.State = SceneItem.ItemState.NoDownLoad;
                    }
                    else if (No == 0 || No == -1)
                    {
                        sceneItem.State = SceneItem.ItemState.Waiting;
                    }
                    else
                    {
                        DownSceneController.Init.DownSceneItem = sceneItem;
                        sceneItem.State = SceneItem.ItemState.DownLoading;
                    }
                }
            }
            else
            {
                // Types other than 0 are judged by GetFileDownComplete on Scene_ID instead of a
                // version comparison.
                if (File.Exists(GlobalClass.GetApp_FilePath() + "/" + temp.Scene_Path))
                {
                    //判断是不是下载页面
                    if (Type == "DownLoad")
                    {
                        sceneItem.State = SceneItem.ItemState.DownLoaded;
                    }
                    else
                    {
                        //判断是否需要更新
                        if (SceneItem.GetFileDownComplete(temp.Scene_ID))
                        {
                            sceneItem.State = SceneItem.ItemState.DownLoaded;
                        }
                        else
                        {
                            int No = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                            //不存在队列
                            if (No == -2)
                            {
                                sceneItem.State = SceneItem.ItemState.Update;
                            }
                            else if (No == 0 || No == -1)
                            {
                                sceneItem.State = SceneItem.ItemState.Waiting;
                            }
                            else
                            {
                                DownSceneController.Init.DownSceneItem = sceneItem;
                                sceneItem.State = SceneItem.ItemState.DownLoading;
                            }
                        }
                    }
                }
                else
                {
                    int No = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                    //不存在队列
                    if (No == -2)
                    {
                        sceneItem.State = SceneItem.ItemState.NoDownLoad;
                    }
                    else if (No == 0 || No == -1)
                    {
                        sceneItem.State = SceneItem.ItemState.Waiting;
                    }
                    else
                    {
                        DownSceneController.Init.DownSceneItem = sceneItem;
                        sceneItem.State = SceneItem.ItemState.DownLoading;
                    }
                }
            }
            // Yielding once per item spreads the assignment work across frames.
            yield return null;
        }
        IsSetItems = false;
        // Runs after the fill to release assets that are no longer referenced.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Recomputes states with the same rules as ILoadItems, but for every pooled item, within a
    /// single frame, and from each item's current Data rather than a new list; DownSceneItem is
    /// only overwritten here, never reset.
    /// </summary>
    public void UpdateItemState()
    {
        for (int i = 0; i < GameObjectItems.Length; i++)
        {
            SceneItem sceneItem = GameObjectItems[i].GetComponent<SceneItem>();
            SceneData temp = sceneItem.Data;
            if (temp.Type == 0)
            {
                string filepath = GlobalClass.GetApp_FilePath() + "/" + temp.Scene_Path;
                if (File.Exists(filepath))
                {
                    //判断是不是下载页面
                    if (Type == "DownLoad")
                    {
                        sceneItem.State = SceneItem.ItemState.DownLoaded;
                    }
                    else
                    {
                        if (SceneItem.EqualsVersion(temp.Version, filepath))
                        {
                            sceneItem.State = SceneItem.ItemState.DownLoaded;
                        }
                        else
                        {
                            int No = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                            //不存在队列
                            if (No == -2)
                            {
                                sceneItem.State = SceneItem.ItemState.Update;
                            }
                            else if (No == 0 || No == -1)
                            {
                                sceneItem.State = SceneItem.ItemState.Waiting;
                            }
                            else
                            {
                                DownSceneController.Init.DownSceneItem = sceneItem;
                                sceneItem.State = SceneItem.ItemState.DownLoading;
                            }
                        }
                    }
                }
                else
                {
                    int No = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                    //不存在队列
                    if (No == -2)
                    {
                        sceneItem.State = SceneItem.ItemState.NoDownLoad;
                    }
                    else if (No == 0 || No == -1)
                    {
                        sceneItem.State = SceneItem.ItemState.Waiting;
                    }
                    else
                    {
                        DownSceneController.Init.DownSceneItem = sceneItem;
                        sceneItem.State = SceneItem.ItemState.DownLoading;
                    }
                }
            }
            else
            {
                if (File.Exists(GlobalClass.GetApp_FilePath() + "/" + temp.Scene_Path))
                {
                    //判断是不是下载页面
                    if (Type == "DownLoad")
                    {
                        sceneItem.State = SceneItem.ItemState.DownLoaded;
                    }
                    else
                    {
                        //判断是否需要更新
                        if (SceneItem.GetFileDownComplete(temp.Scene_ID))
                        {
                            sceneItem.State = SceneItem.ItemState.DownLoaded;
                        }
                        else
                        {
                            int No = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                            //不存在队列
                            if (No == -2)
                            {
                                sceneItem.State = SceneItem.ItemState.Update;
                            }
                            else if (No == 0 || No == -1)
                            {
                                sceneItem.State = SceneItem.ItemState.Waiting;
                            }
                            else
                            {
                                DownSceneController.Init.DownSceneItem = sceneItem;
                                sceneItem.State = SceneItem.ItemState.DownLoading;
                            }
                        }
                    }
                }
                else
                {
                    int No = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                    //不存在队列
                    if (No == -2)
                    {
                        sceneItem.State = SceneItem.ItemState.NoDownLoad;
                    }
                    else if (No == 0 || No == -1)
                    {
                        sceneItem.State = SceneItem.ItemState.Waiting;
                    }
                    else
                    {
                        DownSceneController.Init.DownSceneItem = sceneItem;
                        sceneItem.State = SceneItem.ItemState.DownLoading;
                    }
                }
            }
        }
    }

    public void Item_Click(GameObject Item)
    {
        SceneItem sceneItem = Item.GetComponent<SceneItem>();
        // Entries with VIP "1" are blocked for role "5" before any state is checked.
        if (UserDataHelper.Role == "5")
        {
            if (sceneItem.Data.VIP == "1")
            {
                UguiMessageBox.Show("提示", "这个场景是VIP场景，暂未向免费用户开放使用");
                return;
            }
        }
        // Waiting and DownLoading entries match neither branch, so clicking them does nothing.
        if (sceneItem.State == SceneItem.ItemState.DownLoaded)
        {
            if (sceneItem.Data.Type == 0)
            {
                StartCoroutine(LoadScene(Item));
            }
            else
            {
                StartCoroutine(OpenHX(Item));
            }
        }
        else if (sceneItem.State == SceneItem.ItemState.Update || sceneItem.State == SceneItem.ItemState.NoDownLoad)
        {
            LoadSceneFile(Item);
        }
    }

    /// <summary>
    /// 由Item_Click控制 双击action
    /// </summary>
    /// <param name="Item"></param>
    private void LoadSceneFile(GameObject Item)
    {
        // The item is marked Waiting before it is queued; its GameObject name serves as the Id and
        // Scene_Number as the name passed to the controller.
        SceneItem sceneItem = Item.GetComponent<SceneItem>();
        string Id = Item.name;
        string Name = sceneItem.Data.Scene_Number;
        sceneItem.State = SceneItem.ItemState.Waiting;
        if (sceneItem.Data.Type == 0)
        {
            //加入队列
            DownSceneController.Init.AddDown(Id, Name);
        }
        else
        {
            // Entries whose type is not 0 are queued only when GlobalClass.HXLayout contains the
            // Id; otherwise a message is shown.
            if (GlobalClass.HXLayout.Contains(Id))
            {
                DownSceneController.Init.AddHXDown(Id, Name);
            }
            else
            {
                UguiMessageBox.Show("提示", "缺少可用文件");
            }
        }
    }

    /// <summary>
    /// 加载场景操作
    /// </summary>
    /// <param name="Item"></param>
    /// <returns></returns>
    private IEnumerator LoadScene(GameObject Item)
    {
        // Before opening the scene, asks the server for the current plan and, on success, unpacks
        // it on a worker thread. It then reads the local scene file, loads its asset bundle from
        // memory and loads the scene named by Scene_Number additively.
        SceneItem sceneItem = Item.GetComponent<SceneItem>();
        string path = GlobalClass.GetApp_FilePath() + "/" + sceneItem.Data.Scene_Path;
        string Name = sceneItem.Data.Scene_Number;
        string Id = Item.name;
        UguiWaitingBox.Show("加载场景...");
        //更新方案
        string OldPlanName = NetPlanController.GetPlanName(Name);
        // The plan folder name is Scene_Number followed by the plan id, so stripping the number
        // yields the id sent to the server. For example, "S01" and "S0117" give "17", and no
        // existing plan gives an empty id.
        string OldPlanId = OldPlanName.Replace(Name, string.Empty);
        string DirPath = NetPlanController.GetPlanPath();
        WWWForm message = new WWWForm();
        message.AddField("a", "userGetPlanOnce");
        message.AddField("scene_number", Name);
        message.AddField("id", OldPlanId);
        message.AddField("username", UserDataHelper.User_Name);

        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetWorkObject;
        if (string.IsNullOrEmpty(NetWorkObject.error))
        {
            string NetText = NetWorkObject.text;
            // The reply is '*'-separated: a status, then the plan id, then the Base64 archive.
            string[] Relusts = NetText.Split('*');
            //1为获取数据成功
            switch (Relusts[0])
            {
                case "1":
                    // File and archive work runs on a thread through WaitForThreadedTask, and the
                    // coroutine resumes after it ends. Any exception inside is caught and dropped,
                    // so scene loading continues either way.
                    yield return new WaitForThreadedTask(() =>
                    {
                        try
                        {
                            string zip = DirPath + "/" + Relusts[1] + ".zip";
                            string outputDir = DirPath + "/" + Name + Relusts[1];
                            // Both the archive path and the output folder must resolve inside the
                            // plan directory, otherwise nothing is written.
                            if (!IsInsideFolder(DirPath, zip) || !IsInsideFolder(DirPath, outputDir))
                            {
                                return;
                            }
                            string StrHead = Relusts[0] + "*" + Relusts[1] + "*";
                            // Removing the "status*id*" head leaves the Base64 payload. For a
                            // reply "1*17*..." with Name "S01", the archive is written to
                            // DirPath/17.zip and extracted to DirPath/S0117.
                            byte[] databuffer = Convert.FromBase64String(NetText.Replace(StrHead, string.Empty));
                            //生成.zip文件
                            File.WriteAllBytes(zip, databuffer);

                            // Makes SharpZipLib read entry names as UTF-8, so non-ASCII file names
                            // resolve correctly.
                            ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
                            //生成文件夹
                            try
                            {
                                using (ICSharpCode.SharpZipLib.Zip.ZipFile zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
                                {
                                    // Every entry is checked before extraction; one that resolves
                                    // outside the output folder throws, which lands in the catch
                                    // below and deletes the archive without extracting.
                                    foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zipFile)
                                    {
                                        if (!IsInsideFolder(outputDir, Path.Combine(outputDir, entry.Name)))
                                        {
                                            throw new IOException("Invalid zip entry: " + entry.Name);
                                        }
                                    }
                                }
                                ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
                                // The archive is opened with UserDataHelper.Brand as its password.
                                fastZip.Password = UserDataHelper.Brand;
                                fastZip.ExtractZip(zip, outputDir, null);
                                File.Delete(zip);
                                //删除旧版本
                                if (OldPlanName != string.Empty)
                                {
                                    // The previous plan folder is deleted only after the new one
                                    // has been extracted.
                                    Directory.Delete(DirPath + "/" + OldPlanName, true);
                                }
                            }
                            catch
                            {
                                // On any failure the archive is removed if it is still present.
                                if (File.Exists(zip))
                                {
                                    File.Delete(zip);
                                }
                            }
                        }
                        catch
                        {

                        }
                    }, System.Threading.ThreadPriority.Normal);
                    break;
                default:
                    break;
            }
        }
        // Looked up again after the update so that the newest plan folder, if any, becomes the
        // load path; without one, LoadNetPlanPath is left unchanged.
        string PlanName = NetPlanController.GetPlanName(Name);
        if (!string.IsNullOrEmpty(PlanName))
        {
            //要设置加载方案路径
            PlanController.LoadNetPlanPath = NetPlanController.GetPlanPath() + "/" + PlanName;
        }

        Debug.Log(path);

        using (WWW LoadFile = new WWW("file://" + GlobalClass.EscapeURL(path)))
        {
            yield return LoadFile;
            if (string.IsNullOrEmpty(LoadFile.error))
            {
                // The file is converted to a MySceneFile whose AbByte holds the asset bundle
                // loaded below.
                MySceneFile msf = PressData.ByteToStruct(LoadFile.bytes);
                PSBLoadProduct.ParentName = Name;
                SendMessageToServer.SendSceneMessage(Id);
                //场景配件读取
                PeiZhuanController.SceneTemp = AssetBundle.LoadFromMemory(msf.AbByte);
                GlobalClass.OpenSceneName = Name;
                // The currently active scene's name is saved before the additive load, alongside
                // the name of the scene being opened.
                GlobalClass.HideSceneName = SceneManager.GetActiveScene().name;
                // Additive mode keeps the current scene loaded under the new one.
                yield return SceneManager.LoadSceneAsync(Name, LoadSceneMode.Additive);
            }
            else
            {
                // On a read error the waiting box is closed before the message is shown.
                UguiWaitingBox.Close();
                UguiMessageBox.Show("提示", "LoadSceneError:" + LoadFile.error);
            }
        }
    }

    private static bool IsInsideFolder(string baseDir, string path)
    {
        // Resolves both paths and compares prefixes without regard to case. The base gets exactly
        // one trailing separator, so "C:/plans" accepts "C:/plans/a.zip" but not
        // "C:/plans2/a.zip", and ".." segments are resolved before comparing.
        string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
    }

    private IEnumerator OpenHX(GameObject Item)
    {
        // Reads the entry file, deserializes it to MySceneFile and then its AbByte to HXFile. It
        // builds an HXBase under the panel's HXParent, shows the panel with Scene_Text as its
        // title, and passes the id, number, image path, points and size to HXShare.
        SceneItem sceneItem = Item.GetComponent<SceneItem>();
        string path = GlobalClass.GetApp_FilePath() + "/" + sceneItem.Data.Scene_Path;
        string Name = sceneItem.Data.Scene_Number;
        string Id = Item.name;
        string filepath = "file://" + GlobalClass.EscapeURL(path);
        string HXText = sceneItem.Data.Scene_Text;
        using (WWW LoadFile = new WWW(filepath))
        {
            yield return LoadFile;
            if (string.IsNullOrEmpty(LoadFile.error))
            {
                // ShowItem is set only for the statistics call below and cleared right after it.
                ShowItem = Item;
                MySceneFile msf = PressData.DescSerialization<MySceneFile>(LoadFile.bytes);
                HXFile hx = PressData.DescSerialization<HXFile>(msf.AbByte);
                //实例化
                GameObject temp = Instantiate(Resources.Load("HX/HXBase")) as GameObject;
                temp.name = Id;
                temp.transform.SetParent(HXDetail.transform.Find("HXParent"), false);
                HXDetail.SetActive(true);
                temp.GetComponent<HXBase>().CreatBase(hx);
                HXDetail.transform.Find("Title").GetComponent<Text>().text = HXText;
                //发送统计信息
                SendMessageToServer.SendSceneMessage(ShowItem.GetComponent<SceneItem>());
                ShowItem = null;

                HXShare.Init.HXId = Id;
                HXShare.Init.HXNumber = Name;
                HXShare.Init.HXImagePath = GlobalClass.GetApp_FilePath() + "/" + sceneItem.Data.Scene_Image;
                HXShare.Init.HXPoints = hx.Points;
                HXShare.Init.ImageSize = hx.HXSize;
            }
            else
            {
                UguiMessageBox.Show("提示", "LoadSceneError:" + LoadFile.error);
            }
        }
    }

    public void CloseHXDetaile()
    {
        // Undoes what OpenHX set up: clears the HXParent children, hides the panel, blanks the
        // title and hides the share panel.
        GlobalClass.ClearList(HXDetail.transform.Find("HXParent").GetComponent<RectTransform>());
        HXDetail.SetActive(false);
        HXDetail.transform.Find("Title").GetComponent<Text>().text = string.Empty;
        HXShare.Init.HidePanel();
    }

    /// <summary>
    /// 删除按钮
    /// </summary>
    /// <param name="Item"></param>
    public void Delete_Click(GameObject Item)
    {
        // Deletion happens only in the OK callback, after the user confirms.
        UguiMessageBox.Show("提示", "您确定要删除该场景文件吗", UguiMessageButtonStyle.OkAndCancel, MessageButton =>
        {
            switch (MessageButton)
            {
                case UguiMessageButton.Ok:
                    int index = GetIndexInItems(Item);
                    try
                    {
                        SceneItem sceneItem = Item.GetComponent<SceneItem>();
                        string filePath = GlobalClass.GetApp_FilePath() + "/" + sceneItem.Data.Scene_Path;
                        // The file's ".version" companion is deleted along with it.
                        string fileversion = GlobalClass.GetApp_FilePath() + "/" + sceneItem.Data.Scene_Path + ".version";
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                        if (File.Exists(fileversion))
                        {
                            File.Delete(fileversion);
                        }
                        // On the all-scene page the entry stays and shows as not downloaded; other
                        // pages remove it from the list.
                        if (Type == "AllScene")
                        {
                            sceneItem.State = SceneItem.ItemState.NoDownLoad;
                        }
                        else
                        {
                            DeleteItem(Item);
                        }
                    }
                    catch
                    {
                        // Any exception during deletion shows a failure message instead of
                        // propagating.
                        UguiMessageBox.Show("提示", "删除失败");
                    }
                    break;
                default:
                    break;
            }
        });
        // Runs right after the dialog opens, not after the answer, so the item's hover state is
        // cleared straight away.
        ExecuteEvents.Execute(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
    }

    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        // Recycles the slot at index: it is cleared and moved to the end of the list, and
        // GameObjectItems is rebuilt from child order so the array matches the visual order.
        ClearItem(GameObjectItems[index]);
        GameObjectItems[index].transform.SetAsLastSibling();
        for (int i = 0; i < pageItems; i++)
        {
            GameObjectItems[i] = List.GetChild(i).gameObject;
        }
        // The last slot takes the data entry pageItems - index - 1 places after ItemsIndex when
        // one exists. For pageItems 16, index 3 and ItemsIndex 40 that is Items[52]; otherwise the
        // slot stays cleared.
        if ((ItemsIndex + (pageItems - index - 1)) < Items.Count)
        {
            SceneData temp = (SceneData)Items[ItemsIndex + (pageItems - index - 1)];
            SceneItem sceneItem = GameObjectItems[pageItems - 1].GetComponent<SceneItem>();
            sceneItem.Data = temp;
            // Refreshes every slot's state, including the newly filled last one.
            UpdateItemState();
        }
    }

    /// <summary>
    /// 更新按钮
    /// </summary>
    /// <param name="Item"></param>
    public void UpdateItem(GameObject Item)
    {
        // Uses the same queuing path as a click on an Update or NoDownLoad entry.
        LoadSceneFile(Item);
    }

    public void ShowBigImage(GameObject Item)
    {
        string Id = Item.name;
        SceneItem sceneItem = Item.GetComponent<SceneItem>();
        // Large images are cached in the temp folder under the item's name plus ".jpg", so only
        // the first view of each goes to the server.
        string PatidPath = GlobalClass.GetApp_Temp() + "/" + Id + ".jpg";
        if (File.Exists(PatidPath))
        {
            uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(PatidPath), sceneItem.UISceneNumberText.text);
        }
        else
        {
            LoadBigImage(Id, PatidPath, sceneItem.UISceneNumberText.text);
        }
        ExecuteEvents.Execute(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
    }

    private void LoadBigImage(string Id, string ImagePath, string TitleText)
    {
        // Posts the scene id to the server. A reply text of "null" means there is no image;
        // otherwise the reply bytes are saved to the cache path and shown, and any write or
        // display error is reported as a failure message.
        WWWForm message = new WWWForm();
        message.AddField("a", "showsceneimage");
        message.AddField("sceneid", Id);
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, message);
        UguiWaitingBox.Show("获取数据...", NetWorkObject, (WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                if (WWWResult.text == "null")
                {
                    UguiMessageBox.Show("提示", "没有找到文件");
                }
                else
                {
                    try
                    {
                        File.WriteAllBytes(ImagePath, WWWResult.bytes);
                        uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(ImagePath), TitleText);
                    }
                    catch
                    {
                        UguiMessageBox.Show("提示", "文件获取失败");
                    }
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "文件获取失败,请检查网络连接");
            }
        });
    }

    public void Collection_ValueChange(GameObject Item)
    {
        ExecuteEvents.Execute(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        // Changes made by ILoadItems while IsSetItems is true are ignored.
        if (!IsSetItems)
        {
            SceneItem sceneItem = Item.GetComponent<SceneItem>();
            string Id = Item.name;
            if (sceneItem.Collection.isOn)
            {
                // The notice is shown only when FavoritesEdit reports success.
                if (SceneFavorites.Init.FavoritesEdit(Id, true))
                {
                    UguiNoticeBox.Show("已关注，请到【风格分类-状态-关注】查看");
                }
            }
            else
            {
                if (SceneFavorites.Init.FavoritesEdit(Id, false))
                {
                    // On the favourites page an unfavourited entry is removed from the list.
                    if (Type == "Favorites")
                    {
                        DeleteItem(Item);
                    }
                }
            }
        }
    }
}
