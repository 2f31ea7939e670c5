/*
 * Builds a scrollable toggle list of the products in psbproduct.xml whose parentname matches the
 * static ParentName, and loads the scene bundle of the product the user picks. The XML node list
 * is cached in a static field on first use. Each shown node is stored in PSBProductHashTable under
 * its id, which is also the list item's name, and PSBProduct_Click passes that name to LoadScene.
 * A missing bundle is downloaded from the node's url, a cached one is loaded when its stored
 * version matches, and otherwise the user chooses between updating and using the old copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PSBLoadProduct : MonoBehaviour {


    public static XmlNodeList PSBProductNode;
    public static string ParentName;
    public RectTransform ProductList;
    public Hashtable PSBProductHashTable = new Hashtable();
    void Start() {
        // The list is built only in PSB mode.
        if (ModeStaticClass.ModeClass.IsPSB) {
            StartCoroutine("LoadProduct");
        }
    }

    IEnumerator LoadProduct() {
        yield return null;
        // The static cache is shared by all instances, so the file is read once per run and later
        // edits to it are not seen.
        if (PSBProductNode == null) {
            string ConfigPath = GlobalClass.GetXml_Path() + "/psbproduct.xml";
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(ConfigPath);
            PSBProductNode = doc.SelectSingleNode("note").ChildNodes;
        }

        ClearList(ProductList);
        // The grid is switched off while items are added, and turned back on once five exist or
        // the loop ends. Scrolling is stopped and the list moved back to x = 0.
        ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = false;
        ProductList.transform.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
        ProductList.anchoredPosition = new Vector2(0, ProductList.anchoredPosition.y);
        foreach (XmlNode node in PSBProductNode) {
            // Every xml node needs parentname, and shown ones also need id, title, src and
            // scenename; a missing attribute makes .Value throw NullReferenceException.
            if (node.Name == "xml" && node.Attributes["parentname"].Value == PSBLoadProduct.ParentName) {
                // Hashtable.Add throws on a repeated key, so ids must be unique among the shown
                // nodes.
                PSBProductHashTable.Add(node.Attributes["id"].Value, node);
                GameObject go = Instantiate(Resources.Load("Prefabs/PSBProductBase")) as GameObject;
                go.name = node.Attributes["id"].Value;
                go.transform.SetParent(ProductList, false);
                go.transform.Find("MainPanel/ProductName").GetComponent<Text>().text = node.Attributes["title"].Value;
                string ImagePath = "file://" + GlobalClass.EscapeURL(GlobalClass.GetProduct_Path() + "/" + node.Attributes["src"].Value);
                go.GetComponent<ImageItem>().ImagePath = ImagePath;
                // A product whose scene bundle is not on disk yet is drawn at half opacity.
                if (!File.Exists(GlobalClass.GetScene_Path() + "/" + node.Attributes["scenename"].Value + ".unity3d")) {
                    go.GetComponent<ImageItem>().ImageBase.color = new Color(1, 1, 1, 0.5f);
                }
                // The open scene's product starts selected and locked. Its handler is attached
                // only afterwards, so this pre-selection does not start a load.
                if (node.Attributes["scenename"].Value == GlobalClass.OpenSceneName) {
                    go.GetComponent<Toggle>().isOn = true;
                    go.GetComponent<Toggle>().interactable = false;
                }
                go.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                go.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(PSBProduct_Click);
                // ClearList detached the old children, so childCount counts only the new items
                // here.
                if (ProductList.childCount == 5) {
                    ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
                }
                yield return null;
            }
        }
        if (!ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled) {
            ProductList.transform.parent.parent.GetComponent<ScrollViewGrid>().enabled = true;
        }
    }

    /// <summary>
    /// A selected toggle is locked so it cannot be clicked off, and its name, the product id, goes
    /// to LoadScene. A toggle turned off by the group is unlocked.
    /// </summary>
    public void PSBProduct_Click(Toggle Tog) {
        if (Tog.isOn) {
            Tog.interactable = false;
            StartCoroutine(LoadScene(Tog.name));
        }
        else {
            Tog.interactable = true;
        }

    }

    IEnumerator LoadScene(string Id) {
        
        XmlNode TempNode = PSBProductHashTable[Id] as XmlNode;
        string SceneName = TempNode.Attributes["scenename"].Value;
        // Choosing the scene that is already open does nothing.
        if (SceneName != GlobalClass.OpenSceneName) {
            if (!File.Exists(GlobalClass.GetScene_Path() + "/" + SceneName + ".unity3d")) {
                // On the download path the coroutine does not wait; the waiting box callback
                // handles the result.
                WWW LoadScene = new WWW(TempNode.Attributes["url"].Value);

                UguiWaitingBox.Show("下载文件中...", LoadScene, (WWW WWWResult) => {
                    UguiWaitingBox.Close();
                    if (string.IsNullOrEmpty(WWWResult.error)) {
                        string Path = GlobalClass.GetScene_Path() + "/" + SceneName + ".unity3d";
                        // The bundle is saved together with its version in a MySceneFile, so later
                        // loads can compare versions.
                        File.WriteAllBytes(Path, PressData.StructToByte(new MySceneFile(WWWResult.bytes, TempNode.Attributes["version"].Value.ToString())));
                        UguiWaitingBox.Show("加载中...");
                        PeiZhuanController.SceneTemp = LoadScene.assetBundle;
                        // The current name is copied to UnLoadSceneName before OpenSceneName is
                        // overwritten; swapping these lines would lose the old scene name.
                        GlobalClass.UnLoadSceneName = GlobalClass.OpenSceneName;
                        GlobalClass.OpenSceneName = SceneName;
                        SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Additive);
                    }
                    else {
                        UguiMessageBox.Show("提示", "文件下载失败");
                    }
                });

            }
            else {
                UguiWaitingBox.Show("加载中...");
                WWW LoadScene = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetScene_Path() + "/" + SceneName + ".unity3d"));
                yield return LoadScene;
                if (string.IsNullOrEmpty(LoadScene.error)) {

                    MySceneFile msf = PressData.ByteToStruct(LoadScene.bytes);
                    // A matching stored version means the cached bundle is current, and it loads
                    // without asking.
                    if (msf.Version == TempNode.Attributes["version"].Value.ToString()) {
                        PeiZhuanController.SceneTemp = AssetBundle.LoadFromMemory(msf.AbByte);

                        GlobalClass.UnLoadSceneName = GlobalClass.OpenSceneName;
                        GlobalClass.OpenSceneName = SceneName;
                        SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Additive);
                    }
                    else {
                        UguiWaitingBox.Close();
                        // Ok downloads again through UpdateScene; Cancel loads the outdated local
                        // bundle.
                        UguiMessageBox.Show("提示", "该文件已经更新，是否需要更新？", UguiMessageButtonStyle.OkAndCancel, (UguiMessageButton Ubtn) => {
                            if (Ubtn == UguiMessageButton.Ok) {
                                UpdateScene(TempNode.Attributes["url"].Value, SceneName, TempNode.Attributes["version"].Value);
                            }
                            else {
                                PeiZhuanController.SceneTemp = AssetBundle.LoadFromMemory(msf.AbByte);
                                GlobalClass.UnLoadSceneName = GlobalClass.OpenSceneName;
                                GlobalClass.OpenSceneName = SceneName;
                                SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Additive);
                            }
                        });
                    }
                }
                else {
                    UguiWaitingBox.Close();
                    UguiMessageBox.Show("提示", "加载失败");
                }
            }
        }
    }
    /// <summary>
    /// Same steps as LoadScene's download branch, with the caller's URL and version; used when the
    /// cached file is outdated.
    /// </summary>
    private void UpdateScene(string Url, string SceneName, string Version) {
        WWW LoadScene = new WWW(Url);
        UguiWaitingBox.Show("下载文件中...", LoadScene, (WWW WWWResult) => {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(LoadScene.error)) {
                string Path = GlobalClass.GetScene_Path() + "/" + SceneName + ".unity3d";
                File.WriteAllBytes(Path, PressData.StructToByte(new MySceneFile(LoadScene.bytes, Version)));
                UguiWaitingBox.Show("加载中...");
                PeiZhuanController.SceneTemp = LoadScene.assetBundle;
                GlobalClass.UnLoadSceneName = GlobalClass.OpenSceneName;
                GlobalClass.OpenSceneName = SceneName;
                SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Additive);

            }
            else {
                UguiMessageBox.Show("提示", "文件下载失败");
            }
        });
    }
    //清空列表
    private void ClearList(RectTransform List) {
        // Destroy takes effect only at the end of the frame, so DetachChildren is what brings
        // childCount to zero at once for the rebuild.
        for (var a = 0; a < List.childCount; a++) {
            Destroy(List.GetChild(a).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }
}
