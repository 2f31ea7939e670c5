/*
 * Drives the DIY panel. The panel slides in and out with DOTween and switches between tab 0 and
 * the cut tab by flipping mode flags on AlignmentController, CutController and TextureController.
 * ChangeTexture sends a newly selected product to the first active mode in a fixed order.
 * UpLoadImage posts a cropped image and its 240-pixel thumbnail to the server. On success it
 * writes both files, records them in products_content.xml, adds an entry to GlobalClass.Products,
 * and finally selects the image.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Security;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ZXing;

public class DIYProcess : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is kept; CutController calls UpLoadImage and the toggle
    /// through it.
    /// </summary>
    public static DIYProcess Init;
    public RectTransform Windows;
    public Toggle DIYProcessToggle;
    [Header("Tab模块")]
    public TabsController Tabs;

    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    public void Tabs_ValueChange()
    {
        // Tab 0 leaves cut mode and clears the crop, then puts alignment into texture-change mode
        // with conventional paving. Tab 1 turns cut mode on and resets alignment.
        switch (Tabs.Index)
        {
            case 0:
                CutController.UserCut.IsCut = false;
                CutController.UserCut.DisMemory();
                AlignmentController.Init.IsChangeTexture = true;
                TextureController.UserTexture.PavingType = PavingMethod.Convention;
                break;
            case 1:
                CutController.UserCut.IsCut = true;
                AlignmentController.Init.Reset();
                break;
        }
    }

    /// <summary>
    /// 变更铺
    /// 根据是否在组合铺贴/是否在切割DIY/是否在拼花/是否在自定义不规则花型/是否在校直
    /// </summary>
    /// <param name="ProductType"></param>
    public void ChangeTexture(string ProductType)
    {
        // The branches are checked in order and only the first matching mode receives the texture,
        // so combination wins over cut, then pinhua, irregular and alignment.
        if (CombinationClass.CmbObject.IsChangeTexture)
        {
            Debug.Log("combination");
            // Combination and irregular paving accept only "public" products whose name does not
            // contain the combination marker; pinhua only checks for "public".
            if (ProductType == "public" && !TextureController.UserTexture.SelectTextureName.Contains("组合铺贴"))
            {
                CombinationClass.CmbObject.ChangeTexture();
            }
            else
            {
                UguiNoticeBox.Show("该产品不能应用在组合上");
            }
        }
        else if (CutController.UserCut.IsCut)
        {
            Debug.Log("cut");
            CutController.UserCut.GetProduct(TextureController.UserTexture.SelectTexture);
        }
        else if (PinhuaController.UserController.IsChangeTexture)
        {
            Debug.Log("pinhua");
            if (ProductType == "public") 
            {
                PinhuaController.UserController.ChangeTexture();
            }
            else
            {
                UguiNoticeBox.Show("该产品不能应用在拼花上");
            }
        }
        else if (TextureController.UserTexture.PavingType == PavingMethod.Irregular)
        {
            Debug.Log("Irregular");
            if (ProductType == "public" && !TextureController.UserTexture.SelectTextureName.Contains("组合铺贴"))
            {
                // Irregular paving also requires that the product lists the current template's
                // name in PutieModel.
                if (GlobalClass.Products[TextureController.UserTexture.SelectTextureName].PutieModel.Contains(IrregularController.UserIrregular.UIMode.name))
                {
                    UIController.UIObject.Irregular_Show();
                    IrregularController.UserIrregular.SetTexture();
                }
                else
                {
                    UguiNoticeBox.Show("该产品不能应用此模板");
                }
            }
            else
            {
                UguiNoticeBox.Show("该产品不能应用在不规则上");
            }
        }
        else if (AlignmentController.Init.IsChangeTexture)
        {
            Debug.Log("alignment");
            AlignmentController.Init.SetTexture(TextureController.UserTexture.SelectTexture);
        }
    }


    public void Show()
    {
        Windows.gameObject.SetActive(true);
        // Slides the window to x -80 at the shared panel height and timing. The flags follow the
        // tab that is already selected.
        Windows.DOAnchorPos(new Vector2(-80, UIController.UIObject.ShowPanelPosY), UIController.UIObject.AnimSpeed);
        if (Tabs.Index == 0)
        {
            AlignmentController.Init.Reset();
            AlignmentController.Init.IsChangeTexture = true;
            TextureController.UserTexture.PavingType = PavingMethod.Convention;
        }
        else
        {
            CutController.UserCut.IsCut = true;
        }
    }

    public void Hide()
    {
        // The window is deactivated only after the slide ends, but the mode flags are cleared at
        // once.
        Windows.DOAnchorPos(new Vector2(-80, 700), UIController.UIObject.AnimSpeed).OnComplete(() =>
        {
            Windows.gameObject.SetActive(false);
        });
        CutController.UserCut.IsCut = false;
        AlignmentController.Init.Reset();
    }

    public void UpLoadImage(Texture2D BigTexture)
    {
        float Wd = BigTexture.width;
        float Ht = BigTexture.height;
        // The longer side of the thumbnail becomes 240. Example: 600x300 becomes 240x120.
        if (Wd > Ht)
        {
            Ht = Ht * 240f / Wd;
            Wd = 240f;
        }
        else
        {
            Wd = Wd * 240f / Ht;
            Ht = 240f;
        }

        Texture2D MinTexture = ImageTool.ZoomTextureByTexture(BigTexture, Mathf.FloorToInt(Wd), Mathf.FloorToInt(Ht), false, false);

        string dirPath = GlobalClass.GetUserProduct_Path();
        string XmlVersion = "";
        // The stored version, or an empty string when there is no file or attribute, is sent with
        // the upload.
        if (File.Exists(dirPath + "/products_content.xml"))
        {
            XmlDocument xmlDoc = new XmlDocument();
            // No external resources are resolved while this file is loaded.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(dirPath + "/products_content.xml");
            XmlNode xn = xmlDoc.SelectSingleNode("note");
            if (xn.Attributes["version"] != null)
            {
                XmlVersion = xn.Attributes["version"].Value;
            }
        }

        WWWForm form = new WWWForm();
        form.AddField("a", "saveuserproduct");
        form.AddField("version", XmlVersion);
        form.AddBinaryData("thumb", BigTexture.EncodeToJPG(100));
        form.AddBinaryData("minthumb", MinTexture.EncodeToJPG(100));
        form.AddField("size", BigTexture.width.ToString() + "X" + BigTexture.height.ToString() + "mm");
        form.AddField("name", UserDataHelper.User_Name);
        WWW www = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("图片上传中...", www, new UnityEngine.Events.UnityAction<WWW>((WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // The reply is split on '*'. A code of "-1" carries a message in [1]. A code of
                // "1" carries the id in [1], the title in [2], the large and small file names in
                // [3] and [4], and the new version in [5].
                string[] results = WWWResult.text.Split(new char[] { '*' });
                switch (results[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", results[1]);
                        break;
                    case "1":
                        // If either returned file name resolves outside dirPath, nothing is
                        // written. Selecting the texture after the switch still happens.
                        if (!IsInsideFolder(dirPath, results[3]) || !IsInsideFolder(dirPath, results[4]))
                        {
                            break;
                        }
                        UguiNoticeBox.Show("上传成功");
                        File.WriteAllBytes(dirPath + "/" + results[3], BigTexture.EncodeToJPG());
                        File.WriteAllBytes(dirPath + "/" + results[4], MinTexture.EncodeToJPG());

                        BigTexture.name = results[1];
                        Resources.UnloadUnusedAssets();
                        if (File.Exists(dirPath + "/products_content.xml"))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.XmlResolver = null;
                            xmlDoc.Load(dirPath + "/products_content.xml");
                            XmlNode xn = xmlDoc.SelectSingleNode("note");
                            // Sets the version attribute, creating it if it is missing, and
                            // appends one entry describing the new product.
                            if (xn.Attributes["version"] == null)
                            {
                                XmlElement xe = (XmlElement)xn;
                                xe.SetAttribute("version", results[5]);
                            }
                            else
                            {
                                xn.Attributes["version"].Value = results[5];
                            }
                            XmlElement xml = xmlDoc.CreateElement("xml");
                            xml.SetAttribute("src", results[4]);
                            xml.SetAttribute("puthumb", results[3]);
                            xml.SetAttribute("parentid", GlobalClass.UserProductPid);
                            xml.SetAttribute("cid", results[1]);
                            xml.SetAttribute("title", results[2]);
                            xml.SetAttribute("ptitle", "自定义产品");
                            xml.SetAttribute("size", BigTexture.width.ToString() + "X" + BigTexture.height.ToString() + "mm");
                            xn.AppendChild(xml);
                            xmlDoc.Save(dirPath + "/products_content.xml");
                        }
                        else
                        {
                            // With no file yet, a document is built from text. Every value from
                            // the server is escaped, and the placeholder "content" is replaced
                            // with the entry.
                            string C = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><note version='" + SecurityElement.Escape(results[5]) + "'>content</note>";
                            string D = "<xml src='" + SecurityElement.Escape(results[4]) + "' puthumb='" + SecurityElement.Escape(results[3]) + "' parentid='" + SecurityElement.Escape(GlobalClass.UserProductPid) + "' cid='" + SecurityElement.Escape(results[1]) + "' title='" + SecurityElement.Escape(results[2]) + "' ptitle='自定义产品' size='" + BigTexture.width.ToString() + "X" + BigTexture.height.ToString() + "mm' />";
                            File.WriteAllText(dirPath + "/products_content.xml", C.Replace("content", D));
                        }

                        string CategoryId = results[1];
                        string ProductName = results[2];
                        string ProductType = "public";
                        string PTitle = "自定义产品";
                        string PidAdd = GlobalClass.UserProductPid;
                        string Path = results[4];
                        string ThumbPath = results[3];
                        string BigPath = results[3];
                        string Size = BigTexture.width.ToString() + "X" + BigTexture.height.ToString() + "mm";
                        // An existing id is left unchanged. A new id gets a rebuilt dictionary
                        // with the new entry added before the existing ones.
                        if (!GlobalClass.Products.ContainsKey(CategoryId))
                        {
                            Dictionary<string, ProductData> Origin = new Dictionary<string, ProductData>();
                            Origin.Add(CategoryId, new ProductData(CategoryId, PidAdd, ProductType, ProductName, string.Empty, string.Empty, Path, Path, BigPath, ThumbPath, Size, string.Empty, string.Empty, string.Empty, "0", string.Empty, PTitle, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, null, null, null));
                            foreach (var item in GlobalClass.Products.Keys)
                            {
                                Origin.Add(item, GlobalClass.Products[item]);
                            }
                            GlobalClass.Products = Origin;
                        }
                        LoadProduct.LoadProductObject.GetComponent<LoadProduct>().RefreshUserProduct();
                        break;
                }
            }
            // This runs for every reply, including failures. The texture name becomes the returned
            // id only on success.
            TextureController.UserTexture.SelectTextureName = BigTexture.name;
            TextureController.UserTexture.SetSelectTexture(BigTexture, BigTexture.width, BigTexture.height);
            BigTexture = null;
            Resources.UnloadUnusedAssets();
        }));
    }

    /// <summary>
    /// Returns true only when fileName resolves strictly inside dirPath. Example: "../x.jpg"
    /// resolves beside the folder and "." resolves to the folder itself, so both return false, as
    /// does an empty name.
    /// </summary>
    private static bool IsInsideFolder(string dirPath, string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return false;
        }
        string basePath = Path.GetFullPath(dirPath + "/");
        string targetPath = Path.GetFullPath(dirPath + "/" + fileName);
        return targetPath.Length > basePath.Length && targetPath.StartsWith(basePath, StringComparison.Ordinal);
    }
}
