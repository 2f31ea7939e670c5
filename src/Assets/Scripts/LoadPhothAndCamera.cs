/*
 * Lets the user pick an image from the photo library or the camera, hands it to
 * TransFormController for adjustment, then either applies it straight to
 * TextureController.UserTexture or first uploads it as a custom product. Both entry points check
 * the second character of UserDataHelper.Permissions, and if it is not "1" they offer to open
 * GlobalClass.AppUpdateUrl instead. After adjustment, users whose Role is not "5" are asked
 * whether to upload. The upload posts the full image and a thumbnail, records the server's reply
 * in products_content.xml, refreshes the user product list, and then applies the texture as the
 * local path does.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoadPhothAndCamera : MonoBehaviour {
    public Toggle CutButton;
    public void OpenPhotos_Click(GameObject btn) {

        // Substring(1, 1) needs Permissions to be at least two characters long, otherwise it
        // throws ArgumentOutOfRangeException.
        if (UserDataHelper.Permissions.Substring(1, 1) == "1") {
            ImageViewer.GetImageForPhoto((Texture2D Tex)=>{
                // A null texture from the picker counts as a failed pick, and only a failure
                // notice is shown.
                if (Tex != null) {
                    SuccessLoadImage(Tex);
                }
                else {
                    UguiMessageBox.Show("提示", "操作失败");
                }

            },btn);
        }
        else {
            // Only the Ok button opens the update URL; Cancel just closes the dialog.
            UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCancel, (UguiMessageButton Ubtn) => {
                if (Ubtn == UguiMessageButton.Ok) {
                    Application.OpenURL(GlobalClass.AppUpdateUrl);
                }
            });
        }
    }
    /// <summary>
    /// Same flow as OpenPhotos_Click, but the image comes from the camera and no button is passed
    /// along.
    /// </summary>
    public void OpenCamera_Click() {

        if (UserDataHelper.Permissions.Substring(1, 1) == "1") {
            ImageViewer.GetImageForCamera((Texture2D Tex) => {
                if (Tex != null) {
                    SuccessLoadImage(Tex);
                }
                else {
                    UguiMessageBox.Show("提示", "操作失败");
                }
            });
        }
        else {
            UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCancel, (UguiMessageButton Ubtn) => {
                if (Ubtn == UguiMessageButton.Ok) {
                    Application.OpenURL(GlobalClass.AppUpdateUrl);
                }
            });
        }
    }


    /// <summary>
    /// The texture handed to TransFormController's callback, not the picked original, is the one
    /// that gets applied or uploaded.
    /// </summary>
    private void SuccessLoadImage(Texture2D Tex) {
        TransFormController.Show(Tex, (Texture2D ResultTexture) => {
            // Role "5" skips the upload question and goes straight to Complete.
            if (UserDataHelper.Role != "5") {
                UguiMessageBox.Show("提示", "是否需要上传到‘自定义产品’栏目中？", UguiMessageButtonStyle.OkAndCancel, (UguiMessageButton Ubtn) => {
                    if (Ubtn == UguiMessageButton.Ok) {
                        UpLoadPhoto(ResultTexture);
                    }
                    else {
                        Complete(ResultTexture);
                    }
                });
            }
            else {
                Complete(ResultTexture);
            }


        });
    }

    /// <summary>
    /// Applies the image locally without uploading. The name is "Default" plus a 14-digit local
    /// timestamp, so two images applied within the same second get the same name.
    /// </summary>
    private void Complete(Texture2D ResultTexture) {
        TextureController.UserTexture.SelectTextureName = "Default" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
        TextureController.UserTexture.SetSelectTexture(ResultTexture, ResultTexture.width, ResultTexture.height);
        ResultTexture = null;
        Resources.UnloadUnusedAssets();
        // Irregular paving on a self-defined product opens the irregular panel next; every other
        // case only shows a notice that the image can now be paved.
        if (TextureController.UserTexture.PavingType == PavingMethod.Irregular && TextureController.UserTexture.PM == ProductModel.Self) {
            UIController.UIObject.Irregular_Show();
        }
        else {
            UguiNoticeBox.Show("图片加载成功，现在可以直接铺贴");
        }

    }
    
    /// <summary>
    /// Uploads the image as a custom product and then applies it. The texture is applied when the
    /// request finishes, whether the upload succeeded, was refused or failed.
    /// </summary>
    private void UpLoadPhoto(Texture2D BigTexture) {

        float x = BigTexture.width;
        float y = BigTexture.height;
        // Fits the thumbnail inside 240x240 while keeping the aspect ratio. A 1200x800 image gives
        // min(0.2, 0.3) = 0.2, so 240x160. Small images are scaled up: 120x60 gives 2, so 240x120.
        float fStandardThum = Mathf.Min(240f / x, 240f / y);
        x *= fStandardThum;
        y *= fStandardThum;
        //缩略图大小 
        Texture2D MinTexture = ImageTool.ZoomTextureByTexture(BigTexture, Mathf.FloorToInt(x), Mathf.FloorToInt(y));

        string dirPath = GlobalClass.GetUserProduct_Path();
        // Version stays empty when products_content.xml does not exist yet or its note root has no
        // version attribute.
        string Version = string.Empty;
        if (File.Exists(dirPath + "/products_content.xml")) {
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(dirPath + "/products_content.xml");
            XmlNode node = doc.SelectSingleNode("note");
            if (node.Attributes["version"] != null) {
                Version = node.Attributes["version"].Value;
            }
        }
        WWWForm form = new WWWForm();
        form.AddField("a", "saveuserproduct");
        form.AddField("version", Version);
        // Both images are sent as quality-100 JPEG. The size field is pixel width by height with
        // an "mm" suffix, e.g. 1200X800mm.
        form.AddBinaryData("thumb", BigTexture.EncodeToJPG(100));
        form.AddBinaryData("minthumb", MinTexture.EncodeToJPG(100));
        form.AddField("size", BigTexture.width + "X" + BigTexture.height + "mm");
        form.AddField("name", UserDataHelper.User_Name);
        WWW w = new WWW(GlobalClass.NetworkApi, form);


        UguiWaitingBox.Show("图片上传中...", w, (WWW WWWResult) => {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error)) {
                // The reply is split on '*'. Field 0 is the status. On "-1", field 1 is the
                // message shown. On "1", field 1 is the product id, 2 the title, 3 and 4 the
                // full-image and thumbnail file names, and 5 the new content version. Any other
                // status shows nothing.
                string[] RetuenMessage = WWWResult.text.Split('*');
                switch (RetuenMessage[0]) {
                    case "-1":
                        UguiMessageBox.Show("提示", RetuenMessage[1]);
                        break;
                    case "1":
                        //上传成功
                        UguiNoticeBox.Show("上传成功");
                        // The local copies are re-encoded at the default JPEG quality, not the
                        // quality 100 used for the upload.
                        File.WriteAllBytes(dirPath + "/" + RetuenMessage[3], BigTexture.EncodeToJPG());
                        File.WriteAllBytes(dirPath + "/" + RetuenMessage[4], MinTexture.EncodeToJPG());
                        // The server id becomes the texture name, which is used as
                        // SelectTextureName below.
                        BigTexture.name = RetuenMessage[1];
                        Resources.UnloadUnusedAssets();
                        //写xml
                        if (File.Exists(dirPath + "/products_content.xml")) {
                            XmlDocument doc = new System.Xml.XmlDocument();
                            doc.Load(dirPath + "/products_content.xml");
                            XmlNode node = doc.SelectSingleNode("note");
                            if (node.Attributes["version"] != null) {
                                // Stores the server's version on the note root, so the next upload
                                // reads and sends it.
                                node.Attributes["version"].Value = RetuenMessage[5];
                            }
                            else {
                                XmlElement Xelement = (XmlElement)node;
                                Xelement.SetAttribute("version", RetuenMessage[5]);
                            }

                            // Each uploaded product becomes an xml child of note: src holds the
                            // thumbnail file, puthumb holds the full image, and ptitle is the
                            // fixed custom-product category.
                            XmlElement element = doc.CreateElement("xml");
                            element.SetAttribute("src", RetuenMessage[4]);
                            element.SetAttribute("puthumb", RetuenMessage[3]);
                            element.SetAttribute("parentid", GlobalClass.UserProductPid);
                            element.SetAttribute("cid", RetuenMessage[1]);
                            element.SetAttribute("title", RetuenMessage[2]);
                            element.SetAttribute("ptitle", "自定义产品");
                            element.SetAttribute("size", BigTexture.width + "X" + BigTexture.height + "mm");
                            node.AppendChild(element);
                            doc.Save(dirPath + "/products_content.xml");
                        }
                        else {
                            // Without an existing file, the document is built as text, and the
                            // word content inside note is a placeholder that Replace swaps for the
                            // new element.
                            string XmlContent = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><note version='" + RetuenMessage[5] + "'>content</note>";
                            string InsertContent = "<xml src='" + RetuenMessage[4] + "' puthumb='" + RetuenMessage[3] + "' parentid='" + GlobalClass.UserProductPid + "' cid='" + RetuenMessage[1] + "' title='" + RetuenMessage[2] + "' ptitle='自定义产品' size='" + BigTexture.width + "X" + BigTexture.height + "mm' />";
                            File.WriteAllText(dirPath + "/products_content.xml", XmlContent.Replace("content", InsertContent));
                        }
                        // Reloads the product content and the user product list so the new entry
                        // appears.
                        GlobalClass.ResetProductContent();
                        LoadProduct.LoadProductObject.GetComponent<LoadProduct>().RefreshUserProduct();
                        break;
                }
            }

            // Reached for every finished request; on failure or status "-1" the texture keeps its
            // earlier name.
            TextureController.UserTexture.SelectTextureName = BigTexture.name;
            TextureController.UserTexture.SetSelectTexture(BigTexture, BigTexture.width, BigTexture.height);
            BigTexture = null;
            Resources.UnloadUnusedAssets();
            if (TextureController.UserTexture.PavingType == PavingMethod.Irregular && TextureController.UserTexture.PM == ProductModel.Self) {
                UIController.UIObject.Irregular_Show();
            }
        });



    }

}
