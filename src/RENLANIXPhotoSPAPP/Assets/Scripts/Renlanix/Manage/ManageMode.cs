/*
 * Builds the list of paving-template images for the chosen mode and hands it to a SquarePage
 * pager. Three toggle handlers record the mode (type), the source (IsAll) and, for the combination
 * mode, the sub-kind (IsZjbdx). Each handler then calls GetModeList to rebuild the list.
 * GetModeList also decides whether the square or the rectangle pager is visible and whether the
 * combination sub-menu appears. In the "all" view it lists the jpg files that UserDataHelper has
 * not stored yet; in the selected view it lists stored names whose image still exists and deletes
 * the records whose image is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System;

public class ModeManagement : MonoBehaviour
{
    public GameObject BottomObject;
    public GameObject SquareObject;    //转场物体
    public GameObject RectangleObject;    //转场物体

    public GameObject CombinationMenuObject;//组合菜单

    /// <summary>
    /// Holds the active mode's toggle name, which GetModeList compares against the GlobalClass mode
    /// constants. A value matching none of them leaves imagePath empty. It starts on the irregular
    /// mode, so Start shows that list first.
    /// </summary>
    string type = GlobalClass.IrregularMode;
    /// <summary>
    /// True lists folder templates not yet added; false lists templates already stored through
    /// UserDataHelper.
    /// </summary>
    bool IsAll = true; 
    /// <summary>
    /// Read only while type is the combination mode: true picks the zjbdx images and the rectangle
    /// pager, false picks the huapian images and the square pager.
    /// </summary>
    private bool IsZjbdx = false;

    void Start()
    {
        // Fills the first list from the field defaults, so the irregular mode's "all" view
        // appears.
        GetModeList();
    }
    public void ChangeModeType(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Once the toggle is on it cannot be clicked off again; it becomes interactable again
            // only when its isOn turns false by other means.
            Tog.interactable = false;
            // The toggle's GameObject name is used directly as the mode key, so toggle names must
            // equal the GlobalClass mode constants.
            type = Tog.name;
            GetModeList();
        }
        else
        {
            Tog.interactable = true;
        }
    }
    public void ChangeSet(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            // A toggle named neither "All" nor "IsSelect" leaves IsAll unchanged but still
            // triggers a rebuild.
            switch (Tog.name)
            {
                case "All":
                    IsAll = true;
                    break;
                case "IsSelect":
                    IsAll = false;
                    break;
            }
            GetModeList();
        }
        else
        {
            Tog.interactable = true;
        }
    }
    public void CombinationType(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            // Same pattern as ChangeSet: only "huapian" and "zjbdx" change IsZjbdx.
            switch (Tog.name)
            {
                case "huapian":
                    IsZjbdx = false;
                    break;
                case "zjbdx":
                    IsZjbdx = true;
                    break;
            }
            GetModeList();
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void GetModeList()
    {
        string imagePath=string.Empty;
        string modetype=string.Empty;
        // Each case sets three things: the image folder, which pager object and sub-menu are
        // visible, and modetype, the key the templates are stored under.
        switch (type)
        {
            case GlobalClass.CombinationMode:
                CombinationMenuObject.SetActive(true);
                if(IsZjbdx)
                {
                    SquareObject.SetActive(false);
                    RectangleObject.SetActive(true);
                    imagePath = GlobalClass.GetZjbdxImage_Path();
                    // Joining the mode and sub-kind with "-" keeps zjbdx and huapian templates as
                    // separate types in the database.
                    modetype = GlobalClass.CombinationMode+"-"+ GlobalClass.CombinationMode_zjbdx;
                }
                else
                {
                    SquareObject.SetActive(true);
                    RectangleObject.SetActive(false);
                    imagePath = GlobalClass.GetHuapianImage_Path();
                    modetype = GlobalClass.CombinationMode+"-"+ GlobalClass.CombinationMode_huapian;
                }
                break;
            case GlobalClass.ConventionMode:
                imagePath = GlobalClass.GetConventionImage_Path();
                CombinationMenuObject.SetActive(false);
                SquareObject.SetActive(true);
                RectangleObject.SetActive(false);
                modetype = GlobalClass.ConventionMode;
                break;
            case GlobalClass.IrregularMode:
                imagePath = GlobalClass.GetIrregularImage_Path();
                CombinationMenuObject.SetActive(false);
                SquareObject.SetActive(true);
                RectangleObject.SetActive(false);
                modetype = GlobalClass.IrregularMode;
                break;
            case GlobalClass.PinhuaMode:
                imagePath = GlobalClass.GetPinhuaImage_Path();
                CombinationMenuObject.SetActive(false);
                SquareObject.SetActive(true);
                RectangleObject.SetActive(false);
                modetype = GlobalClass.PinhuaMode;
                break;
        }

        // In the "all" view the image folder is the source and the database only filters it.
        if(IsAll)
        {
            //得到文件列表
            System.IO.FileInfo[] JpgFileList = (new System.IO.DirectoryInfo(imagePath)).GetFiles("*.jpg");
            ArrayList List = new ArrayList();
            foreach (FileInfo file in JpgFileList)
            {
                // Strips the extension to get the template name, so "A01.jpg" becomes "A01".
                // Replace removes every occurrence of the extension text anywhere in the name.
                string NetName = file.Name.Replace(file.Extension, string.Empty);
                // Templates already stored are skipped, so this view only offers ones that can
                // still be added.
                if (!UserDataHelper.ExistsModeByName(NetName))
                {
                    List.Add(new PavingTemplateData(NetName, file.FullName, modetype));//添加到显示列表中
                }
            }
            // Only the zjbdx combination view uses the rectangle pager. IsAll is set before
            // SetItems because the pager reads it to choose which button each tile shows.
            if(type== GlobalClass.CombinationMode &&IsZjbdx)
            {
                RectangleObject.GetComponent<SquarePage>().IsAll = IsAll;
                RectangleObject.GetComponent<SquarePage>().SetItems(List);//载入列表
            }
            else
            {
                SquareObject.GetComponent<SquarePage>().IsAll = IsAll;
                SquareObject.GetComponent<SquarePage>().SetItems(List);//载入列表
            }
        }
        else
        {
            // In the selected view the database rows for this modetype are the source.
            DataTable dt =UserDataHelper.SelectModeByType(modetype);
            ArrayList List = new ArrayList();
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                string NetName = dt.Rows[j]["mode_name"].ToString();
                // The path is rebuilt as imagePath + "/" + name + ".jpg", so stored names must
                // match file names without their extension.
                if (System.IO.File.Exists(imagePath + "/" + NetName + ".jpg"))
                {
                    List.Add(new PavingTemplateData(NetName, imagePath + "/" + NetName + ".jpg", modetype));//添加到显示列表中
                }
                else
                {
                    // A side effect of listing: a record whose image file is missing is removed
                    // permanently.
                    UserDataHelper.DeleteModeByName(NetName);//图片不存在的方案从数据库中删除
                }
            }
            if (type == GlobalClass.CombinationMode && IsZjbdx)
            {
                RectangleObject.GetComponent<SquarePage>().IsAll = IsAll;
                RectangleObject.GetComponent<SquarePage>().SetItems(List);//载入列表
            }
            else
            {
                SquareObject.GetComponent<SquarePage>().IsAll = IsAll;
                SquareObject.GetComponent<SquarePage>().SetItems(List);//载入列表
            }
        }
    }
}
