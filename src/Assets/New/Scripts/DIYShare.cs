/*
 * Captures the current scene either as one screenshot or as a set of cube-face JPEGs, then shares,
 * uploads and archives them. Shader_Click picks the path: a flat capture runs GetImage, which
 * saves a screen JPEG and hands it to ShareController, while the panoramic choices run
 * GetPanoramicImages, which renders the faces plus a 400x400 thumbnail into the byte-array fields
 * and then calls UpLoadFiles. After the server answers "1" or "-1", or the user declines a retry
 * after a network error, AddUserVR writes the faces into a numbered local folder and an entry in
 * VRList.xml, and then ClearMemory drops the arrays. The byte arrays are state shared by capture,
 * upload and archive, so they must be filled before either of the later steps runs.
 * GetExteriorWallImages, UpLoadFilesOut and AddUserExteriorWall repeat this flow for a camera
 * orbiting outside the model, with five faces and no Down face.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DIYShare : MonoBehaviour {
    public GameObject UIWindow;
    public RawImage QRImage;

    /// <summary>
    /// Encoded JPEG bytes of the latest capture: filled by the capture coroutines, read by the
    /// upload and archive methods, and set to null by ClearMemory.
    /// </summary>
    private byte[] Front, Back, Up, Down, Left, Right,SceneCut;
    /// <summary>
    /// Set in Shader_Click. When it is true, a successful upload shows a QR code of the returned
    /// address and takes a screenshot instead of opening the share dialog.
    /// </summary>
    private bool IsVRImage;

    /// <summary>
    /// Outside panoramic mode, or with an outside orbit, no choice dialog is shown and a plain
    /// screenshot is taken. Otherwise the PhoneShare callback gets the chosen option name, and an
    /// unmatched name does nothing.
    /// </summary>
    public void Shader_Click() {
        if (ModeStaticClass.ModeClass.IsPanoramic == false || 
            ModeStaticClass.ModeClass.CameraOrbitController.RotationType == CameraRotationType.Outside)
        {
            // Coroutines here are started by name, so the string must match the method name
            // exactly, or Unity finds no coroutine to run.
            StartCoroutine("GetImage");
        }
        else
        {
            PhoneShare.Show(delegate(string SelectName)
            {
                switch (SelectName)
                {
                    case "ImageShare":
                        StartCoroutine("GetImage");
                        break;
                    case "VRShare":
                        IsVRImage = false;
                        StartCoroutine("GetPanoramicImages");
                        break;
                    case "ImageVRShare":
                        IsVRImage = true;
                        StartCoroutine("GetPanoramicImages");
                        break;
                }
            });
        }
    }

    IEnumerator GetImage() {
        // Hides the UI window and the compass object so the screenshot shows only the scene; both
        // are shown again after the file is written.
        UIWindow.SetActive(false);
        var LocationShow = false;
        if (ModeStaticClass.ModeClass.LocationObject != null) {
            LocationShow = ModeStaticClass.ModeClass.LocationObject.activeSelf;     //记录此时罗盘显示状态
        }
        if (LocationShow)
        {
            ModeStaticClass.ModeClass.LocationObject.SetActive(false);
        }
        // ReadPixels has to run after rendering has finished, so the capture waits for the end of
        // the frame; an earlier read would copy an unfinished frame buffer.
        yield return new WaitForEndOfFrame();
        int Texturewidth = Screen.width;
        int Textureheight = Screen.height;
        // Full-screen RGB24 texture with no mipmaps; for example, a 1920x1080 screen gives a
        // 1920x1080 JPEG.
        Texture2D t = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        t.ReadPixels(new Rect(0, 0, Texturewidth, Textureheight), 0, 0, false);
        //保存地址与方法
        string ImagePath = GlobalClass.GetUser_FilePath() + "/SceneImage.jpg";
        // Quality 90. The file name is fixed, so each capture overwrites the previous one.
        File.WriteAllBytes(ImagePath, t.EncodeToJPG(90));
        if (LocationShow)
        {
            ModeStaticClass.ModeClass.LocationObject.SetActive(true);   //恢复罗盘显示状态
        }

        UIWindow.SetActive(true);
        // A QR image turned on by a VR upload stays active through the capture and is hidden only
        // after the file is saved.
        QRImage.gameObject.SetActive(false);
        //分享
        ShareController.CreatShare(ImagePath, GlobalClass.OpenSceneName);
    }

    /// <summary>
    /// Renders each face from a temporary camera placed at the orbit camera's position into one
    /// shared 1024x1024 RenderTexture. It rotates the camera and waits a frame before each read, so
    /// every face is rendered with its new rotation.
    /// </summary>
    private IEnumerator GetPanoramicImages() {
        UguiWaitingBox.Show("处理中...");
        //生成全景相机
        var PanoramicCamera = Instantiate(Resources.Load("Share/PanoramicCamera")) as GameObject;
        PanoramicCamera.transform.position = ModeStaticClass.ModeClass.CameraOrbitController.transform.position;
        PanoramicCamera.transform.localScale = Vector3.one;
        //获取全景图片
        var RT = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
        PanoramicCamera.GetComponent<Camera>().targetTexture = RT;
        PanoramicCamera.transform.localRotation = ModeStaticClass.ModeClass.CameraOrbitController.transform.rotation;
        yield return new WaitForEndOfFrame();
        // The thumbnail is taken first, with the orbit camera's current rotation, and scaled to
        // 400x400.
        SceneCut = GetRTPixels(RT, 400, 400).EncodeToJPG();

        // Face names map to these angles: Front is yaw 180, Back is yaw 0, Left is -90 and Right
        // is 90, and Up and Down are pitch -90 and 90 with yaw 180.
        PanoramicCamera.transform.localRotation = Quaternion.Euler(0, 180, 0);
        yield return new WaitForEndOfFrame();
        Front = GetRTPixels(RT).EncodeToJPG();
        PanoramicCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForEndOfFrame();
        Back = GetRTPixels(RT).EncodeToJPG();
        PanoramicCamera.transform.localRotation = Quaternion.Euler(0, -90, 0);
        yield return new WaitForEndOfFrame();
        Left = GetRTPixels(RT).EncodeToJPG();
        PanoramicCamera.transform.localRotation = Quaternion.Euler(0, 90, 0);
        yield return new WaitForEndOfFrame();
        Right = GetRTPixels(RT).EncodeToJPG();
        PanoramicCamera.transform.localRotation = Quaternion.Euler(-90, 180, 0);
        yield return new WaitForEndOfFrame();
        Up = GetRTPixels(RT).EncodeToJPG();
        PanoramicCamera.transform.localRotation = Quaternion.Euler(90, 180, 0);
        yield return new WaitForEndOfFrame();
        Down = GetRTPixels(RT).EncodeToJPG();
        // The camera and the render texture are destroyed before upload; only the encoded byte
        // arrays remain.
        Destroy(PanoramicCamera);
        Destroy(RT);

        //上传服务器
        UpLoadFiles();
    }

    /// <summary>
    /// Posts the faces as multipart form data with action uploadvr. The reply is a '*'-separated
    /// string whose first field is the status code.
    /// </summary>
    private void UpLoadFiles() {
        // Computed once per call and reused for the local archive in every branch of the callback.
        var PavingString = PlanController.UserPlan.CreatPavingString();

        WWWForm wf = new WWWForm();
        wf.AddField("a", "uploadvr");
        wf.AddField("userid", UserDataHelper.User_Name);
        wf.AddBinaryData("up", Up);
        wf.AddBinaryData("down", Down);
        wf.AddBinaryData("left", Right);
        wf.AddBinaryData("right", Left);
        wf.AddBinaryData("front", Front);
        wf.AddBinaryData("back", Back);
        wf.AddField("brandid", UserDataHelper.Brand);
        // The paving field is left out for role "5", but the local archive still stores the paving
        // string.
        if(UserDataHelper.Role != "5")
        {
            wf.AddField("paving", PavingString);
        }
        wf.AddField("scenenumber", GlobalClass.OpenSceneName);

        var www = new WWW(GlobalClass.NetworkApi, wf);
        // UguiWaitingBox shows progress and calls back with the finished request; the callback
        // closes the box itself.
        UguiWaitingBox.Show("上传中...", www, delegate (WWW WWWResult) {
            Debug.Log(WWWResult.text);
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error)) {
                // Example: a reply of "1*X" splits into ["1","X"], so Str[1] is the remote address
                // used for sharing and stored as the archive url.
                var Str = WWWResult.text.Split(new char[] { '*' });
                switch (Str[0]) {
                    case "-1":
                        if (Str.Length > 1) {
                            UguiNoticeBox.Show(Str[1]);
                        }
                        // Even on "-1" the capture is archived locally, with an empty url.
                        AddUserVR(String.Empty, PavingString);
                        //清除内存缓存
                        ClearMemory();
                        UguiMessageBox.Show("提示", Str[1] + "\n文件已保存在本地，请前往\"我的VR\"查看");
                        break;
                    case "1":
                        // AddUserVR returns the ShareLogo path, which is passed to the share
                        // dialog as the local image.
                        var localurl = AddUserVR(Str[1], PavingString);
                        //清除内存缓存
                        ClearMemory();
                        if (IsVRImage == false)
                        {
                            ShareController.CreatShare(Str[1], localurl, GlobalClass.OpenSceneName);
                        }
                        else
                        {
                            QRImage.texture = QRTool.CreatQRTextureForString(Str[1]);
                            QRImage.gameObject.SetActive(true);
                            // GetImage then takes a screenshot while the QR image is active and
                            // hands it to the share flow.
                            StartCoroutine("GetImage");
                        }
                        UguiNoticeBox.Show("文件已保存在本地，请前往\"我的VR\"查看");
                        break;
                }
            }
            else {
                // On a network error the user may retry, which sends the byte arrays still held
                // again. Cancelling archives them locally with an empty url and then clears them.
                UguiMessageBox.Show("提示", "服务器连接失败，是否重试？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) {
                    if (Ubtn == UguiMessageButton.OK) {
                        UpLoadFiles();
                    }
                    else {
                        AddUserVR(String.Empty, PavingString);
                        //清除内存缓存
                        ClearMemory();
                        UguiNoticeBox.Show("文件已保存在本地，请前往\"我的VR\"查看");
                    }
                });
            }
        });
        // Runs right after the request is created, not after it completes.
        Resources.UnloadUnusedAssets();//释放内存
    }
    /// <summary>
    /// Exterior capture: the camera is parented to the model's parent and placed on each axis at
    /// half the orbit's MaxDistance, facing inward. For example, MaxDistance 20 gives Distance 10,
    /// so Front is shot from (0,0,-10) looking along +Z.
    /// </summary>
    private IEnumerator GetExteriorWallImages() {
        UguiWaitingBox.Show("处理中...");

        //生成全景相机
        var PanoramicCamera = Instantiate(Resources.Load("Share/PanoramicCamera")) as GameObject;
        PanoramicCamera.transform.SetParent(ModeStaticClass.ModeClass.transform.parent, false);//以模式为父级
        PanoramicCamera.transform.localScale = Vector3.one;
        //获取全景图片
        var RT = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);
        var Distance = ModeStaticClass.ModeClass.CameraOrbitController.GetComponent<CameraOrbit>().MaxDistance * 0.5f;

        PanoramicCamera.transform.localPosition = new Vector3(0, 0, -Distance);
        PanoramicCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
        PanoramicCamera.GetComponent<Camera>().targetTexture = RT;
        yield return new WaitForEndOfFrame();
        Front = GetRTPixels(RT).EncodeToJPG();
        // The thumbnail comes from the same Front render, scaled to 400x400.
        SceneCut = GetRTPixels(RT, 400, 400).EncodeToJPG();

        PanoramicCamera.transform.localPosition = new Vector3(0, 0, Distance);
        PanoramicCamera.transform.localRotation = Quaternion.Euler(0, 180, 0);
        yield return new WaitForEndOfFrame();
        Back = GetRTPixels(RT).EncodeToJPG();

        PanoramicCamera.transform.localPosition = new Vector3(Distance, 0, 0);
        PanoramicCamera.transform.localRotation = Quaternion.Euler(0, -90, 0);
        yield return new WaitForEndOfFrame();
        Left = GetRTPixels(RT).EncodeToJPG();

        PanoramicCamera.transform.localPosition = new Vector3(-Distance, 0, 0);
        PanoramicCamera.transform.localRotation = Quaternion.Euler(0, 90, 0);
        yield return new WaitForEndOfFrame();
        Right = GetRTPixels(RT).EncodeToJPG();

        PanoramicCamera.transform.localPosition = new Vector3(0, Distance, 0);
        // Pitch 90 from above makes the Up face look straight down at the model.
        PanoramicCamera.transform.localRotation = Quaternion.Euler(90, 0, 0);
        yield return new WaitForEndOfFrame();
        Up = GetRTPixels(RT).EncodeToJPG();

        Destroy(PanoramicCamera);
        Destroy(RT);

        //上传服务器
        UpLoadFilesOut();
    }
    
    /// <summary>
    /// Same protocol as UpLoadFiles, but with action uploadoutvr and five faces, and it archives
    /// through AddUserExteriorWall.
    /// </summary>
    private void UpLoadFilesOut() {
        var PavingString = PlanController.UserPlan.CreatPavingString();

        WWWForm wf = new WWWForm();
        wf.AddField("a", "uploadoutvr");
        wf.AddField("userid", UserDataHelper.User_Name);
        wf.AddBinaryData("up", Up);
        wf.AddBinaryData("left", Right);
        wf.AddBinaryData("right", Left);
        wf.AddBinaryData("front", Front);
        wf.AddBinaryData("back", Back);
        wf.AddField("brandid", UserDataHelper.Brand);
        if (UserDataHelper.Role != "5") {
            wf.AddField("paving", PavingString);
        }
        wf.AddField("scenenumber", GlobalClass.OpenSceneName);
        var www = new WWW(GlobalClass.NetworkApi, wf);
        UguiWaitingBox.Show("上传中...", www, delegate (WWW WWWResult) {
            Debug.Log(WWWResult.text);
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error)) {
                var Str = WWWResult.text.Split(new char[] { '*' });
                switch (Str[0]) {
                    case "-1":
                        AddUserExteriorWall(String.Empty, PavingString);
                        //清除内存缓存
                        ClearMemory();
                        UguiMessageBox.Show("提示", Str[1] + "\n文件已保存在本地，请前往\"我的VR\"查看");
                        break;
                    case "1":
                        var localurl = AddUserExteriorWall(Str[1], PavingString);
                        //清除内存缓存
                        ClearMemory();
                        if (IsVRImage == false) {
                            ShareController.CreatShare(Str[1], localurl, GlobalClass.OpenSceneName);
                        }
                        else {
                            QRImage.texture = QRTool.CreatQRTextureForString(Str[1]);
                            QRImage.gameObject.SetActive(true);
                            StartCoroutine("GetImage");
                        }
                        UguiNoticeBox.Show("文件已保存在本地，请前往\"我的VR\"查看");
                        break;
                }
            }
            else {
                UguiMessageBox.Show("提示", "服务器连接失败，是否重试？", UguiMessageButtonStyle.OkAndCancel, delegate (UguiMessageButton Ubtn) {
                    if (Ubtn == UguiMessageButton.OK) {
                        UpLoadFilesOut();
                    }
                    else {
                        AddUserExteriorWall(String.Empty, PavingString);
                        //清除内存缓存
                        ClearMemory();
                        UguiNoticeBox.Show("文件已保存在本地，请前往\"我的VR\"查看");
                    }
                });
            }
        });
        Resources.UnloadUnusedAssets();//释放内存
    }

    /// <summary>
    /// Same as AddUserVR, except that it writes no Down.jpg and tags the entry with type "1".
    /// </summary>
    private string AddUserExteriorWall(string Url,string PavingString)
    {
        var xmlpath = GlobalClass.GetUser_VRPath() + "/VRList.xml";

        // On first use VRList.xml is seeded with a counter of 0.
        if (!File.Exists(xmlpath)) {
            var NullXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note><index vrindex='0'/></note>";
            File.WriteAllText(xmlpath, NullXml);
        }

        var xmldoc = new XmlDocument();
        xmldoc.Load(xmlpath);
        var Nred = xmldoc.SelectSingleNode("note");
        var Index = xmldoc.SelectSingleNode("note/index");
        var Num = int.Parse(Index.Attributes["vrindex"].Value);
        var Path = GlobalClass.GetUser_VRPath() + "/" + Num;
        Directory.CreateDirectory(Path);

        File.WriteAllBytes(Path + "/Front.jpg", Front);
        File.WriteAllBytes(Path + "/Back.jpg", Back);
        File.WriteAllBytes(Path + "/Up.jpg", Up);
        File.WriteAllBytes(Path + "/Left.jpg", Left);
        File.WriteAllBytes(Path + "/Right.jpg", Right);
        File.WriteAllBytes(Path + "/Image.jpg", SceneCut);
        File.WriteAllBytes(Path + "/paving.xml", Encoding.UTF8.GetBytes(PavingString));

        // The 1x1 texture is a placeholder that LoadImage resizes to the decoded JPEG; it is then
        // scaled to 200x200 for the share icon.
        var Logo = new Texture2D(1, 1, TextureFormat.RGB24, false);
        Logo.LoadImage(SceneCut);
        File.WriteAllBytes(Path + "/ShareLogo.jpg", Logo.ZoomTextureByTexture(200, 200).EncodeToJPG(100));

        XmlElement xmlelem = xmldoc.CreateElement("VR");
        xmlelem.SetAttribute("id", Num.ToString());
        xmlelem.SetAttribute("title", GlobalClass.OpenSceneName);
        xmlelem.SetAttribute("url", Url);
        xmlelem.SetAttribute("time", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        xmlelem.SetAttribute("type", "1");
        Num++;
        Index.Attributes["vrindex"].Value = Num.ToString();
        Nred.AppendChild(xmlelem);
        xmldoc.Save(xmlpath);
        return Path + "/ShareLogo.jpg";
    }

    /// <summary>
    /// Makes the render texture the active target, copies all of it into a new readable texture,
    /// then clears the active target. Apply uploads the read pixels to the GPU.
    /// </summary>
    private Texture2D GetRTPixels(RenderTexture rt) 
    {
        RenderTexture.active = rt;
        var image = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, image.width, image.height), 0, 0, false);
        RenderTexture.active = null;
        image.anisoLevel = 16;
        image.filterMode = FilterMode.Trilinear;
        image.Apply();
        return image;
    }
    /// <summary>
    /// Same read, then scaled with ZoomTextureByTexture; for example, 1024x1024 becomes 400x400 for
    /// the thumbnail.
    /// </summary>
    private Texture2D GetRTPixels(RenderTexture rt,int width,int height) {
        RenderTexture.active = rt;
        var image = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, image.width, image.height), 0, 0, false);
        RenderTexture.active = null;
        image.anisoLevel = 16;
        image.filterMode = FilterMode.Trilinear;
        image.Apply();
        return image.ZoomTextureByTexture(width, height);
    }
    /// <summary>
    /// Drops the references so the encoded JPEGs can be collected. It must run only after
    /// archiving, which reads them.
    /// </summary>
    private void ClearMemory() {
        Front = null;
        Back = null;
        Up = null;
        Down = null;
        Left = null;
        Right = null;
        SceneCut = null;
    }
    /// <summary>
    /// Archives the six faces, thumbnail, share logo and paving XML into the next numbered folder
    /// under the user's VR path, adds a VR entry of type "0" to VRList.xml, and returns the share
    /// logo path.
    /// </summary>
    private string AddUserVR(string Url,string PavingString) {
        var xmlpath = GlobalClass.GetUser_VRPath() + "/VRList.xml";

        if (!File.Exists(xmlpath)) {
            var NullXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note><index vrindex='0'/></note>";
            File.WriteAllText(xmlpath, NullXml);
        }

        var xmldoc = new XmlDocument();
        xmldoc.Load(xmlpath);
        var Nred = xmldoc.SelectSingleNode("note");
        var Index = xmldoc.SelectSingleNode("note/index");
        // vrindex is the next free folder number. With vrindex 3 the files go into folder 3, the
        // new element gets id 3, and vrindex becomes 4.
        var Num = int.Parse(Index.Attributes["vrindex"].Value);
        var Path = GlobalClass.GetUser_VRPath() + "/" + Num;
        Directory.CreateDirectory(Path);

        File.WriteAllBytes(Path + "/Front.jpg", Front);
        File.WriteAllBytes(Path + "/Back.jpg", Back);
        File.WriteAllBytes(Path + "/Up.jpg", Up);
        File.WriteAllBytes(Path + "/Down.jpg", Down);
        File.WriteAllBytes(Path + "/Left.jpg", Left);
        File.WriteAllBytes(Path + "/Right.jpg", Right);
        File.WriteAllBytes(Path + "/Image.jpg", SceneCut);
        File.WriteAllBytes(Path + "/paving.xml", Encoding.UTF8.GetBytes(PavingString));

        var Logo = new Texture2D(1, 1, TextureFormat.RGB24, false);
        Logo.LoadImage(SceneCut);
        File.WriteAllBytes(Path + "/ShareLogo.jpg", Logo.ZoomTextureByTexture(200,200).EncodeToJPG(100));

        XmlElement xmlelem = xmldoc.CreateElement("VR");
        xmlelem.SetAttribute("id", Num.ToString());
        xmlelem.SetAttribute("title", GlobalClass.OpenSceneName);
        xmlelem.SetAttribute("url", Url);
        xmlelem.SetAttribute("time", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        xmlelem.SetAttribute("type", "0");
        // The counter goes up only after its folder is used and is saved with the new entry, so
        // the next archive gets its own folder.
        Num++;
        Index.Attributes["vrindex"].Value = Num.ToString();
        Nred.AppendChild(xmlelem);
        xmldoc.Save(xmlpath);
        return Path + "/ShareLogo.jpg";
    }
}
