/*
 * In panorama mode, builds one clickable marker per move entry of the open scene and places it at
 * the screen position of the entry's world point. Markers for points behind the camera are hidden,
 * and the markers are repositioned at the end of every frame. Clicking a marker loads the scene
 * whose number is the marker's name: the scene file is read, unpacked into an asset bundle held in
 * PeiZhuanController.SceneTemp, and loaded additively.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// VR交互物
/// </summary>
public class MoveFocus : MonoBehaviour {

    public Canvas UICanvas;
    public RectTransform MovingFocusPanel;
    /// <summary>
    /// Move data found for the open scene. It is read again every frame to reposition the markers.
    /// </summary>
    private LayoutMoveData Data;

    void Start()
	{
        if (ModeStaticClass.ModeClass.IsPanoramic)
        {
            // GetLayoutMove runs before LoadMoveFocus searches GlobalClass.LayoutMoves.
            GlobalClass.GetLayoutMove();
            LoadMoveFocus();
        }
    }
    private void LoadMoveFocus() {
        Data = SearchTool.SearchData<LayoutMoveData>(GlobalClass.LayoutMoves, GlobalClass.OpenSceneName);
        // Markers are built only when the search result has a non-empty Id.
        if (!string.IsNullOrEmpty(Data.Id))
        {
            Object ButtonBase = Resources.Load("Prefabs/MoveFocus");
            for (int i = 0; i < Data.MoveList.Count; i++)
            {
                LMoveData lMoveData = Data.MoveList[i];
                GameObject BtnObj = Instantiate(ButtonBase) as GameObject;
                // The name is both the key UpdateFocusPosition uses to find the marker and the
                // scene number loaded on click.
                BtnObj.name = lMoveData.SceneNumber;
                BtnObj.transform.Find("TextBG/Label").GetComponent<Text>().text = lMoveData.Title;
                BtnObj.transform.SetParent(MovingFocusPanel, false);
                BtnObj.GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(Focus_Click);
                Vector2 Temp;

                Vector3 Pos = ModeStaticClass.ModeClass.CameraOrbitController.GetComponent<Camera>().WorldToScreenPoint(lMoveData.Position);
                // A negative z means the point is behind the camera, so the marker is hidden. If
                // the point cannot be mapped into the panel, the active state is left unchanged.
                if (Pos.z < 0)
                {
                    BtnObj.SetActive(false);
                }
                else
                {
                    if (RectTransformUtility.ScreenPointToLocalPointInRectangle(MovingFocusPanel, Pos, UICanvas.worldCamera, out Temp))
                    {
                        BtnObj.SetActive(true);
                        BtnObj.GetComponent<RectTransform>().anchoredPosition = Temp;
                    }
                }
            }
            if (Data.MoveList.Count > 0)
            {
                // The loop runs until the coroutine stops, and only when there is at least one
                // entry.
                StartCoroutine("IUpdateFocusPosition");
            }
        }
    }

    IEnumerator IUpdateFocusPosition() {
        while (true)
        {
            // Waiting for the end of the frame places markers after the camera has moved in that
            // frame.
            yield return new WaitForEndOfFrame();
            UpdateFocusPosition();
        }
    }

    private void UpdateFocusPosition() {
        for (int i = 0; i < Data.MoveList.Count;i++) {

            LMoveData lMoveData = Data.MoveList[i];
            // Entries without a matching marker are skipped.
            Transform FocusObj = MovingFocusPanel.Find(lMoveData.SceneNumber);
            if (FocusObj)
            {
                Vector2 Temp;
                Vector3 Pos = ModeStaticClass.ModeClass.CameraOrbitController.GetComponent<Camera>().WorldToScreenPoint(lMoveData.Position);
                if (Pos.z < 0)
                {
                    FocusObj.gameObject.SetActive(false);
                }
                else
                {
                    if (RectTransformUtility.ScreenPointToLocalPointInRectangle(MovingFocusPanel, Pos, UICanvas.worldCamera, out Temp))
                    {
                        FocusObj.gameObject.SetActive(true);
                        FocusObj.GetComponent<RectTransform>().anchoredPosition = Temp;
                    }
                }
            }
        }

    }
   
	private void Focus_Click(Button Btn)
	{
        string SceneNumber = Btn.name;
        StartCoroutine("ILoadScene",SceneNumber);
    }

    private IEnumerator ILoadScene(string SceneNumber) {
        UguiWaitingBox.Show("加载中...");
        // Clicking the scene that is already open loads nothing.
        if (SceneNumber != GlobalClass.OpenSceneName)
        {
            string FilePath = GlobalClass.GetScene_Path() + "/" + SceneNumber + ".unity3d";
            if (File.Exists(FilePath))
            {
                WWW LoadScene = new WWW("file://" + GlobalClass.EscapeURL(FilePath));
                yield return LoadScene;
                if (string.IsNullOrEmpty(LoadScene.error))
                {
                    // The file bytes are unpacked into a struct whose AbByte field holds the asset
                    // bundle. The bundle is kept in PeiZhuanController.SceneTemp so its scene can
                    // be loaded by name.
                    MySceneFile MSF = PressData.ByteToStruct(LoadScene.bytes);
                    AssetBundleCreateRequest AsBundle = AssetBundle.LoadFromMemoryAsync(MSF.AbByte);
                    yield return AsBundle;
                    PeiZhuanController.SceneTemp = AsBundle.assetBundle;

                    // The previous scene name is saved before OpenSceneName changes. Additive
                    // loading leaves that scene loaded.
                    GlobalClass.UnLoadSceneName = GlobalClass.OpenSceneName;
                    GlobalClass.OpenSceneName = SceneNumber;

                    SceneManager.LoadSceneAsync(SceneNumber, LoadSceneMode.Additive);
                }
                else
                {
                    UguiMessageBox.Show("提示", "文件加载失败");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "场景文件不存在");
            }
        }
    }
}
