/*
 * Saves the current tiling design as a plan folder and rebuilds a scene from such a folder.
 * CreatPlanXml walks the house meshes, the pinhua objects in PinhuaController, the lines in
 * BodaxianController and the areas in AreaController. It writes their textures as image files and
 * one plan.xml, plus a paving.xml of product names built by CreatPavingString. SavePlan_Click
 * allows a save only when IsUseProduct finds a real product; the SavePlan coroutine then takes a
 * screenshot, writes the folder, records it locally and asks the server for a code. Start,
 * RestorePlan and RestoreNetPlan all run the LoadPlan coroutine, which reads plan.xml and branches
 * on its version node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Scene component holding the save and load logic; the static fields let other code request a load
/// before Start runs, and UserPlan exposes the instance to callers.
/// </summary>
public class PlanController : MonoBehaviour
{
    /// <summary>
    /// Start checks this together with LoadPlanName to choose a local plan load; LoadPlan resets it
    /// to false when it finishes, whatever the outcome, so each request is used once.
    /// </summary>
    public static bool IsLoadPlan = false;                      // 加载方案标记
    /// <summary>
    /// Hidden by SavePlan before the screenshot is taken; the server-error, connection-failure and
    /// role "5" branches of the save callback show it again.
    /// </summary>
    public GameObject WindowsUI;
    /// <summary>
    /// Folder name under GlobalClass.GetUserPlan_Path(); RestorePlan joins it to that path, and
    /// LoadPlan clears it at the end of every load.
    /// </summary>
    public static string LoadPlanName;                          // 用来加载的方案ID
    /// <summary>
    /// Full folder path of a plan to load; Start uses it only when no local plan is requested, and
    /// LoadPlan clears it as soon as it begins.
    /// </summary>
    public static string LoadNetPlanPath;                          // 用来加载的网络方案路径

    /// <summary>
    /// Static reference to the first PlanController set in Awake, used by other code to reach the
    /// save and load methods.
    /// </summary>
    public static PlanController UserPlan;        // 存储施工图状态

    /// <summary>
    /// A later instance replaces UserPlan only while it is null; Unity's overloaded null check also
    /// treats a destroyed earlier instance as null, so that instance gets replaced too.
    /// </summary>
    private void Awake()
    {
        if (UserPlan == null)
            UserPlan = this;
    }

    // 加载方案
    private void Start()
    {
        // A local plan takes precedence. If IsLoadPlan is true but the name is empty, control
        // falls through to the network path check instead of loading nothing.
        if (IsLoadPlan && !string.IsNullOrEmpty(LoadPlanName))
        {
            RestorePlan(LoadPlanName);
        }
        else if (!string.IsNullOrEmpty(LoadNetPlanPath))
        {
            RestoreNetPlan(LoadNetPlanPath);
        }
    }

    #region Plan流程方法(生成单个方案文件)

    /// <summary>
    /// Writes every image and the plan.xml into Dirpath, which must already exist because
    /// File.WriteAllBytes does not create folders. Nodes are appended in a fixed order: reflection
    /// settings, house meshes, pinhua objects, border lines, then areas. LoadPlan processes nodes
    /// in document order, so this order is also the restore order. With CreatPavXML true,
    /// paving.xml is written first.
    /// </summary>
    public void CreatPlanXml(string Dirpath, bool CreatPavXML = true)
    {
        // The fixed file name plan.xml is the one LoadPlan requests from the same folder.
        string PavingXMLPath = Dirpath + "/plan.xml";

        if (CreatPavXML)
        {
            // Writes paving.xml into the same folder, before any image or plan.xml is written.
            CreatMaterialDetailed(Dirpath);
        }


        string xmlstring = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note><scenenumber psbparent='" + PSBLoadProduct.ParentName + "'>" + GlobalClass.OpenSceneName + "</scenenumber>content</note>";
        // Accumulates every child node as text and is inserted into the template once, at the end.
        string content = string.Empty;
        // Must stay the first appended node so that it lands at index 1. LoadPlan accepts only
        // "4.0" and "7.0", and this writer produces the 7.0 layout.
        content += "\n<version content='7.0'/>";

        // 反射相关信息
        content += "\n<xml type='reject' floorReflection='" + RejectController.Init.FloorReflectionDepth + "' wallReflection='" + RejectController.Init.WallReflectionDepth + "' isEnableShadow='" + RejectController.Init.IsEnableShadow + "' />";

        // Only direct children of the parent of ModeClass are visited here, unlike
        // CreatPavingString, which searches all descendants with GetComponentsInChildren.
        Transform ModeList = ModeStaticClass.ModeClass.transform.parent;
        for (int i = 0; i < ModeList.childCount; i++)
        {
            // Each child is tested against the House layer below; children on other layers are
            // skipped and produce no zhuan node.
            GameObject ModeObject = ModeList.GetChild(i).gameObject;

            // 保守写法，只判断House层（遗留情况）
            if (ModeObject.layer == LayerMask.NameToLayer("House"))
            {
                // Reading renderer.material gives this renderer its own material instance, so the
                // values read below belong to this object alone.
                Material Material = ModeObject.GetComponent<MeshRenderer>().material;
                // The texture is encoded to the JPG below, and its name is stored as productname
                // because the loaded copy is renamed to it on restore.
                Texture2D Texture = (Texture2D)Material.mainTexture;
                // Scale and offset are copied into plain vectors so that they can be formatted
                // with three decimals in the node.
                Vector2 Scale = new Vector2(Material.mainTextureScale.x, Material.mainTextureScale.y);
                Vector2 Offset = new Vector2(Material.mainTextureOffset.x, Material.mainTextureOffset.y);
                // These three shader properties are what the 7.0 loader puts back with SetFloat
                // and SetVector.
                float Angle = Material.GetFloat("_Angle");
                float OpenZF = Material.GetFloat("_OpenZF");
                Vector4 SingleSize = Material.GetVector("_ZhuanFeng");
                // Stays empty when neither source below has a gap setting, so the zf attribute is
                // written as an empty string.
                string ChamferZFId = string.Empty;
                // HaveZhuanFeng is keyed by object name; a mesh registered there takes priority
                // over an area entity with the same name.
                if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(ModeObject.name))
                {
                    // Stored through ZhuanFeng.ToString, and the 7.0 loader turns it back into an
                    // object with ZhuanFeng.StringToZhuanFeng.
                    ChamferZFId = ModeStaticClass.ModeClass.HaveZhuanFeng[ModeObject.name].ToString();
                }
                else if (ModeObject.tag == "area")
                {
                    // Used only for objects tagged "area" that are not registered in
                    // HaveZhuanFeng; the value comes from the AreaEntity component.
                    ChamferZFId = ModeObject.GetComponent<AreaEntity>().ZF.ToString();
                }

                // Unity throws from EncodeToJPG when a texture is not readable. The catch logs the
                // message and moves on, so that mesh is left out of plan.xml instead of stopping
                // the whole save.
                try
                {
                    // The JPG bytes are encoded once and serve both the length check and the file
                    // write.
                    byte[] BT = Texture.EncodeToJPG();
                    // An empty encode writes no file and no node, so the loader never asks for an
                    // image that is not on disk.
                    if (BT.Length > 0)
                    {
                        // The file is named after the object, for example an object "Floor1" gives
                        // Floor1.jpg, and the node's texturename attribute points at it.
                        File.WriteAllBytes(Dirpath + "/" + ModeObject.name + ".jpg", BT);
                        // Vector2.ToString("0.000") produces text such as "(1.000, 2.000)", which
                        // GlobalClass.StringToVector2 parses back on load. The modename attribute
                        // is how the loader finds the object again, through GetGameObject.
                        content += "\n<xml modename='" + ModeObject.name + "' type='zhuan' texturename='" + ModeObject.name + ".jpg' productname='" + Texture.name + "' tiling='" + Scale.ToString("0.000") + "' offset='" + Offset.ToString("0.000") + "' angle='" + Angle.ToString("0.000") + "' openzf='" + OpenZF + "' zhuanfeng='" + SingleSize.ToString("0.000") + "' zf='" + ChamferZFId + "'/>";
                    }
                }
                catch (Exception ex)
                {
                    // The error is only logged, and the loop carries on with the next child.
                    Debug.Log(ex.Message);
                }
            }
        }

        // Walks PinhuaController's list in order. Each entry's object name holds a type prefix and
        // an id separated by '*', and the id becomes the base of every file this entry writes.
        for (int i = 0; i < PinhuaController.UserController.PinhuaList.Count; i++)
        {
            GameObject Pinhua = PinhuaController.UserController.PinhuaList[i].PinhuaObject;
            // Assumes the name contains '*'. For "ph01*5", name1 is "ph01" and name2 is "5".
            string name1 = Pinhua.name.Split('*')[0];
            string name2 = Pinhua.name.Split('*')[1];
            // The prefix picks the layout: ph01 has one border texture, ph02 has two, and any
            // other prefix is saved as a single mesh through its renderer materials.
            switch (name1)
            {
                // zhuanjiao, bodaxian, huapian
                //xml, image, position, angle, rotation, w, h
                case "ph01":
                    // The ph01 prefab keeps its part textures, angle and size on
                    // PinhuaChildPosition.
                    PinhuaChildPosition PCP = Pinhua.GetComponent<PinhuaChildPosition>();
                    string Texture = string.Empty;
                    // Parts whose texture name contains "Irregular" or "Default" are not written.
                    // Their attribute is left out, so on load the prefab keeps its own texture for
                    // that part.
                    if (IsUseTextrue(PCP.Zhuanjiao.name))
                    {
                        // With id "5" this writes Zhuanjiao5.jpg; the loader reads the file name
                        // back from the zhuanjiao attribute.
                        File.WriteAllBytes(Dirpath + "/" + "Zhuanjiao" + name2 + ".jpg", PCP.Zhuanjiao.EncodeToJPG());
                        // Each part has two attributes, the file name and the product name, and
                        // the loader renames the loaded texture with the second one.
                        Texture += " zhuanjiao=" + "'Zhuanjiao" + name2 + ".jpg' zjproductname='" + PCP.Zhuanjiao.name + "'";
                    }

                    if (IsUseTextrue(PCP.Bodaxian.name))
                    {
                        File.WriteAllBytes(Dirpath + "/" + "Bodaxian" + name2 + ".jpg", PCP.Bodaxian.EncodeToJPG());
                        Texture += " bodaxian=" + "'Bodaxian" + name2 + ".jpg' bdxproductname='" + PCP.Bodaxian.name + "'";
                    }

                    if (IsUseTextrue(PCP.Huapian.name))
                    {
                        File.WriteAllBytes(Dirpath + "/" + "Huapian" + name2 + ".jpg", PCP.Huapian.EncodeToJPG());
                        Texture += " huapian=" + "'Huapian" + name2 + ".jpg' hpproductname='" + PCP.Huapian.name + "'";
                    }

                    // The list entry's Image is saved as a PNG named after the id and referenced
                    // by the image attribute. The loader falls back to a shared image only when
                    // that attribute is missing.
                    string ImagePath = Dirpath + "/" + name2 + ".png";
                    PinhuaData PD = PinhuaController.UserController.PinhuaList[i];
                    File.WriteAllBytes(ImagePath, PD.Image.EncodeToPNG());
                    // The angle lives on the component, while position and rotation are taken from
                    // the transform in world space, which is also how the loader assigns them.
                    float Angle = PCP.Angle;
                    Vector2 Size = new Vector2(PCP.w, PCP.h);
                    Vector3 Position = Pinhua.transform.position;
                    // Euler angles are copied into a new vector so they can be formatted with
                    // three decimals; the loader rebuilds the rotation with Quaternion.Euler.
                    Vector3 Rotation = new Vector3(Pinhua.transform.rotation.eulerAngles.x, Pinhua.transform.rotation.eulerAngles.y, Pinhua.transform.rotation.eulerAngles.z);
                    // dazhuancut is written through bool.ToString, giving "True" or "False", which
                    // bool.Parse reads back. The zf text from ZF.ToString is restored by
                    // ZhuanFeng.StringToZhuanFeng in the 7.0 loader.
                    content += "\n<xml modename='" + Pinhua.name + "' image='" + name2 + ".png'   type='pinhua' dazhuancut='" + PCP.IsDaZhuanCut + "' zf='" + PCP.ZF.ToString() + "'" + Texture + " size='" + Size.ToString("0.000") + "' position='" + Position.ToString("0.000") + "' rotation='" + Rotation.ToString("0.000") + "' angle='" + Angle.ToString("0.000") + "' bodaxianwidth='" + PCP.BodaxianWidth + "'/>";
                    break;

                // zhuanjiao, bodaxian, bodaxian2, huapian
                //xml, image, position, angle, rotation, w, h
                case "ph02":
                    // Same steps as ph01, but through Pinhua2ChildPosition, which has a second
                    // border texture.
                    Pinhua2ChildPosition PC2P = Pinhua.GetComponent<Pinhua2ChildPosition>();
                    string Texture2 = string.Empty;
                    if (IsUseTextrue(PC2P.Zhuanjiao.name))
                    {
                        File.WriteAllBytes(Dirpath + "/" + "Zhuanjiao" + name2 + ".jpg", PC2P.Zhuanjiao.EncodeToJPG());
                        Texture2 += " zhuanjiao=" + "'Zhuanjiao" + name2 + ".jpg'  zjproductname='" + PC2P.Zhuanjiao.name + "'";
                    }

                    if (IsUseTextrue(PC2P.Bodaxian.name))
                    {
                        File.WriteAllBytes(Dirpath + "/" + "Bodaxian" + name2 + ".jpg", PC2P.Bodaxian.EncodeToJPG());
                        Texture2 += " bodaxian=" + "'Bodaxian" + name2 + ".jpg'  bdxproductname='" + PC2P.Bodaxian.name + "'";
                    }

                    // The second border gets its own file prefix, Bodaxian2, and its own
                    // attributes, bodaxian2 and bdx2productname.
                    if (IsUseTextrue(PC2P.Bodaxian2.name))
                    {
                        File.WriteAllBytes(Dirpath + "/" + "Bodaxian2" + name2 + ".jpg", PC2P.Bodaxian2.EncodeToJPG());
                        Texture2 += " bodaxian2=" + "'Bodaxian2" + name2 + ".jpg' bdx2productname='" + PC2P.Bodaxian2.name + "'";
                    }

                    if (IsUseTextrue(PC2P.Huapian.name))
                    {
                        File.WriteAllBytes(Dirpath + "/" + "Huapian" + name2 + ".jpg", PC2P.Huapian.EncodeToJPG());
                        Texture2 += " huapian=" + "'Huapian" + name2 + ".jpg'  hpproductname='" + PC2P.Huapian.name + "'";
                    }

                    // The preview PNG is handled exactly as in the ph01 case.
                    string ImagePath2 = Dirpath + "/" + name2 + ".png";
                    PinhuaData PD2 = PinhuaController.UserController.PinhuaList[i];
                    File.WriteAllBytes(ImagePath2, PD2.Image.EncodeToPNG());
                    float Angle2 = PC2P.Angle;
                    Vector2 Size2 = new Vector2(PC2P.w, PC2P.h);
                    Vector3 Position2 = Pinhua.transform.position;
                    Vector3 Rotation2 = new Vector3(Pinhua.transform.rotation.eulerAngles.x, Pinhua.transform.rotation.eulerAngles.y, Pinhua.transform.rotation.eulerAngles.z);
                    // The attribute set matches ph01 apart from the extra bodaxian2 attributes
                    // carried in Texture2.
                    content += "\n<xml modename='" + Pinhua.name + "'  image='" + name2 + ".png'  type='pinhua' dazhuancut='" + PC2P.IsDaZhuanCut + "' zf='" + PC2P.ZF.ToString() + "'" + Texture2 + " size='" + Size2.ToString("0.000") + "' position='" + Position2.ToString("0.000") + "' rotation='" + Rotation2.ToString("0.000") + "' angle='" + Angle2.ToString("0.000") + "' bodaxianwidth='" + PC2P.BodaxianWidth + "'/>";
                    break;

                // Any prefix other than ph01 or ph02 ends up here, and the object must carry a
                // MeshRenderer and a PinhuaMonomer component.
                default:
                    string Textures = string.Empty;
                    // Material slot index j ties each saved texture to its slot. The loader walks
                    // the prefab's slots in the same order and looks for the texture-j attribute.
                    for (int j = 0; j < Pinhua.GetComponent<MeshRenderer>().materials.Length; j++)
                    {
                        // Only slots using the "Unlit/Texture" shader with a usable texture name
                        // are saved; other slots get no attribute and keep the prefab's texture on
                        // load.
                        if (Pinhua.GetComponent<MeshRenderer>().materials[j].shader.name == "Unlit/Texture" && IsUseTextrue(Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name))
                        {
                            // With id "7" and slot 2 this writes 7_2.jpg. The texture goes through
                            // the ApplyTextureByTexture extension before encoding, unlike the ph01
                            // and ph02 part textures, which are encoded directly.
                            File.WriteAllBytes(Dirpath + "/" + name2 + "_" + j + ".jpg", (Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture as Texture2D).ApplyTextureByTexture().EncodeToJPG());
                            // The attributes are named texture-j and productnamej, matching the
                            // names the loader builds from its slot index.
                            Textures += " texture-" + j + "='" + name2 + "_" + j + ".jpg' productname" + j + "='" + Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name + "'";
                        }
                    }

                    File.WriteAllBytes(Dirpath + "/" + name2 + ".png", PinhuaController.UserController.PinhuaList[i].Image.EncodeToPNG());
                    // A monomer's size is the single Diameter value, not a width and height pair,
                    // so its size attribute is one number.
                    float Size1 = Pinhua.GetComponent<PinhuaMonomer>().Diameter;
                    Vector3 Position1 = Pinhua.transform.position;
                    Vector3 Rotation1 = new Vector3(Pinhua.transform.rotation.eulerAngles.x, Pinhua.transform.rotation.eulerAngles.y, Pinhua.transform.rotation.eulerAngles.z);
                    content += "\n<xml modename='" + Pinhua.name + "' image='" + name2 + ".png'  type='pinhua'" + Textures + " size='" + Size1.ToString("0.000") + "' position='" + Position1.ToString("0.000") + "' rotation='" + Rotation1.ToString("0.000") + "'/>";
                    break;
            }
        }

        // Each border line writes bodaxian plus its list index as a JPG. Its node text comes from
        // BodaxianData.GetXMLString with the same index, and the loader's bodaxian case opens the
        // file named in the node's texturename attribute.
        for (int i = 0; i < BodaxianController.Init.BodaxianList.Count; i++)
        {
            BodaxianData BD = BodaxianController.Init.BodaxianList[i];
            // The try mirrors the house mesh loop: if a line's texture cannot be encoded, only
            // that line is left out of the plan.
            try
            {
                byte[] BT = BD.LineTexture.EncodeToJPG();
                if (BT.Length > 0)
                {
                    File.WriteAllBytes(Dirpath + "/" + "bodaxian" + i + ".jpg", BT);
                    content += "\n" + BD.GetXMLString(i);
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        // Each area writes its own node and may write its own files into Dirpath. The loader's
        // area case hands the node and folder back to that area's Reduction coroutine.
        for (int i = 0; i < AreaController.Init.Areas.Count; i++)
        {
            content += AreaController.Init.Areas[i].GetXMLString(Dirpath);
        }

        // Fills the placeholder in the template with all the accumulated nodes.
        xmlstring = xmlstring.Replace("content", content);
        // File.WriteAllText replaces any existing plan.xml and writes UTF-8 without a byte order
        // mark, which agrees with the encoding named in the header.
        File.WriteAllText(PavingXMLPath, xmlstring);
    }

    /// <summary>
    /// Writes the product listing from CreatPavingString as paving.xml next to plan.xml.
    /// </summary>
    private void CreatMaterialDetailed(string DirPath)
    {
        File.WriteAllText(DirPath + "/paving.xml", CreatPavingString());
    }

    /// <summary>
    /// Builds, but does not write, an XML list of the products used. Texture names are read as
    /// category@number@products, with the products separated by '$'. For example, "X@n01@A$B" with
    /// X being one of the five listed category prefixes gives pavingname X, pavingnum n01 and
    /// productnames "A$B". Sources are house meshes, border lines and pinhua objects, in that
    /// order.
    /// </summary>
    public string CreatPavingString()
    {
        string xmlstring = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note>content</note>";
        string content = string.Empty;
        // GetComponentsInChildren returns the parent itself and all active descendants at any
        // depth, so nested meshes are listed here even though CreatPlanXml only looks at direct
        // children.
        Transform[] ModeChilds = ModeStaticClass.ModeClass.transform.parent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < ModeChilds.Length; i++)
        {
            GameObject Mode = ModeChilds[i].gameObject;
            if (Mode.layer == LayerMask.NameToLayer("House"))
            {
                // Meshes with no main texture are skipped before the name is split.
                if (Mode.GetComponent<MeshRenderer>().material.mainTexture != null)
                {
                    string Name = Mode.GetComponent<MeshRenderer>().material.mainTexture.name;
                    // When the prefix matches one of the listed categories, the name must have at
                    // least three '@' parts, because Names[1] and Names[2] are read without a
                    // length check.
                    string[] Names = Name.Split('@');
                    if (Names[0] == "不规则铺贴" || Names[0] == "组合铺贴" || Names[0] == "常规铺贴" || Names[0] == "背景墙" || Names[0] == "腰线")
                    {
                        string HV = string.Empty;
                        // The hv attribute stays empty for objects missing from FocusToPanoramic;
                        // otherwise the stored value is formatted with three decimals.
                        if (ModeStaticClass.ModeClass.FocusToPanoramic.ContainsKey(Mode.name))
                        {
                            HV = ModeStaticClass.ModeClass.FocusToPanoramic[Mode.name].ToString("0.000");
                        }
                        content += "\n<xml objectname='" + Mode.name + "' pavingname='" + Names[0] + "' pavingnum='" + Names[1] + "' productnames='" + Names[2] + "' hv='" + HV + "'/>";
                    }
                }
            }
        }

        // Border lines follow a separate rule. A combination-category name is split into its
        // fields. Any other non-empty prefix is listed as the regular paving category with the
        // fixed pavingnum cg01 and the whole texture name as productnames. An empty name splits to
        // a single empty string and is skipped.
        for (int i = 0; i < BodaxianController.Init.BodaxianList.Count; i++)
        {
            BodaxianData BD = BodaxianController.Init.BodaxianList[i];

            string Name = BD.LineTexture.name;
            string[] CBTName = Name.Split('@');
            if (CBTName[0] == "组合铺贴")
            {
                content += "\n<xml objectname='" + BD.Name + "' pavingname='" + CBTName[0] + "' pavingnum='" + CBTName[1] + "' productnames='" + CBTName[2] + "' />";
            }
            else if (CBTName[0] != string.Empty)
            {
                content += "\n<xml objectname='" + BD.Name + "' pavingname='常规铺贴' pavingnum='cg01' productnames='" + Name + "' />";
            }
        }

        // For each pinhua, the product names from its part textures are gathered into Materials
        // and written as one node. Combination-category names contribute each '$' part of their
        // third '@' field, and names that fail IsNotDefaultTextrue are dropped.
        for (int i = 0; i < PinhuaController.UserController.PinhuaList.Count; i++)
        {
            GameObject Pinhua = PinhuaController.UserController.PinhuaList[i].PinhuaObject;
            string ProductNames = string.Empty;
            ArrayList Materials = new ArrayList();
            // This method picks the layout from the PinhuaTypeObject component, while CreatPlanXml
            // picks it from the name prefix, so both must agree for an object to be saved and
            // listed the same way.
            switch (Pinhua.GetComponent<PinhuaTypeObject>().Type)
            {
                case PinhuaType.oneBodaxian:
                    if (Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name.Contains("组合铺贴"))
                    {
                        // Assumes a combination-category name has at least three '@' fields. For
                        // "X@n@A$Default$B", the parts are A, Default and B, and only A and B are
                        // kept.
                        string[] Names = Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                Materials.Add(Names[j]);
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name))
                    {
                        Materials.Add(Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name);
                    }

                    if (Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                Materials.Add(Names[j]);
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name))
                    {
                        Materials.Add(Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name);
                    }

                    if (Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                Materials.Add(Names[j]);
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name))
                    {
                        Materials.Add(Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name);
                    }

                    break;
                // Same as the single-border case, plus the second border texture of
                // Pinhua2ChildPosition.
                case PinhuaType.twoBodaxian:
                    if (Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                Materials.Add(Names[j]);
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name))
                    {
                        Materials.Add(Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name);
                    }

                    if (Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                Materials.Add(Names[j]);
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name))
                    {
                        Materials.Add(Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name);
                    }

                    // Unlike the other parts, the second border is first tested as a whole name. A
                    // combination name that contains "Default" anywhere is therefore dropped
                    // completely, and each kept part is added without a further check.
                    if (IsNotDefaultTextrue(Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name))
                    {
                        if (Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name.Contains("组合铺贴"))
                        {
                            string[] Names = Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name.Split('@')[2].Split('$');
                            for (int j = 0; j < Names.Length; j++)
                            {
                                if (IsNotDefaultTextrue(Names[j]))
                                {
                                    Materials.Add(Names[j]);
                                }
                            }
                        }
                        else
                        {
                            Materials.Add(Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name);
                        }
                    }

                    if (Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                Materials.Add(Names[j]);
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name))
                    {
                        Materials.Add(Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name);
                    }
                    break;
                // A monomer contributes one entry per "Unlit/Texture" material slot, with the same
                // combination splitting as the other layouts.
                case PinhuaType.monomer:
                    for (int j = 0; j < Pinhua.GetComponent<MeshRenderer>().materials.Length; j++)
                    {
                        if (Pinhua.GetComponent<MeshRenderer>().materials[j].shader.name == "Unlit/Texture")
                        {
                            if (Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name.Contains("组合铺贴"))
                            {
                                string[] Names = Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name.Split('@')[2].Split('$');
                                for (int x = 0; x < Names.Length; x++)
                                {
                                    if (IsNotDefaultTextrue(Names[x]))
                                    {
                                        Materials.Add(Names[x]);
                                    }
                                }
                            }
                            else if (IsNotDefaultTextrue(Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name))
                            {
                                Materials.Add(Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name);
                            }
                        }
                    }
                    break;
            }

            // Joins the collected names with '$'. For ["A", "B", "C"] the result is "A$B$C", and
            // an empty list gives an empty productnames attribute.
            for (int j = 0; j < Materials.Count; j++)
            {
                if (j == 0)
                {
                    ProductNames += Materials[j].ToString();
                }
                else
                {
                    ProductNames += "$" + Materials[j];
                }
            }
            // objectname uses the list index, such as Pinhua0 or Pinhua1, and pavingnum is the
            // name prefix before '*', such as ph01.
            content += "\n<xml objectname='Pinhua" + i + "' pavingname='拼花' pavingnum='" + Pinhua.name.Split('*')[0] + "'  productnames='" + ProductNames + "'/>";
        }

        xmlstring = xmlstring.Replace("content", content);
        return xmlstring;
    }

    /// <summary>
    /// Returns false when the name contains "Irregular" or "Default" (ordinal, case-sensitive). An
    /// empty name counts as usable, which is where it differs from IsNotDefaultTextrue.
    /// </summary>
    private bool IsUseTextrue(string name)
    {
        if (name.Contains("Irregular") || name.Contains("Default"))
            return false;
        else
            return true;
    }

    /// <summary>
    /// Same as IsUseTextrue, but an empty name also returns false. For example, "" gives false,
    /// "DefaultTile" gives false and "A12" gives true.
    /// </summary>
    private bool IsNotDefaultTextrue(string name)
    {
        if (name.Contains("Irregular") || name.Contains("Default") || name == string.Empty)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Follows the same sources as CreatPavingString, but returns true at the first product name
    /// that passes IsNotDefaultTextrue. It returns false only when house meshes, border lines and
    /// pinhua parts all carry default, irregular or empty names, or when there is nothing to check.
    /// </summary>
    private bool IsUseProduct()
    {
        bool IsUse = false;

        Transform[] ModeChilds = ModeStaticClass.ModeClass.transform.parent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < ModeChilds.Length; i++)
        {
            GameObject Mode = ModeChilds[i].gameObject;
            if (Mode.layer == LayerMask.NameToLayer("House"))
            {
                if (Mode.GetComponent<MeshRenderer>().material.mainTexture != null)
                {
                    string Name = Mode.GetComponent<MeshRenderer>().material.mainTexture.name;
                    string[] Names = Name.Split('@');
                    if (Names[0] == "不规则铺贴" || Names[0] == "组合铺贴" || Names[0] == "常规铺贴" || Names[0] == "背景墙" || Names[0] == "腰线")
                    {
                        // For house meshes, even non-combination categories are split on '$' in
                        // their third field, so a name with fewer than three '@' parts under a
                        // listed prefix cannot be read.
                        string[] NameArray = Names[2].Split('$');
                        for (int j = 0; j < NameArray.Length; j++)
                        {
                            if (IsNotDefaultTextrue(NameArray[j]))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                }
            }
        }

        // Border lines are checked in the same way as in CreatPavingString, but stop at the first
        // real product.
        for (int i = 0; i < BodaxianController.Init.BodaxianList.Count; i++)
        {
            BodaxianData BD = BodaxianController.Init.BodaxianList[i];

            string Name = BD.LineTexture.name;
            string[] CBTName = Name.Split('@');
            if (CBTName[0] == "组合铺贴")
            {
                string[] NameArray = CBTName[2].Split('$');
                for (int j = 0; j < NameArray.Length; j++)
                {
                    if (IsNotDefaultTextrue(NameArray[j]))
                    {
                        IsUse = true;
                        return IsUse;
                    }
                }
            }
            else if (CBTName[0] != string.Empty)
            {
                if (IsNotDefaultTextrue(CBTName[0]))
                {
                    IsUse = true;
                    return IsUse;
                }
            }
            
        }

        // Each pinhua is checked with the same per-layout rules as CreatPavingString. Here the
        // second border of ph02 is tested like the other parts, combination split first.
        for (int i = 0; i < PinhuaController.UserController.PinhuaList.Count; i++)
        {
            GameObject Pinhua = PinhuaController.UserController.PinhuaList[i].PinhuaObject;
            switch (Pinhua.GetComponent<PinhuaTypeObject>().Type)
            {
                case PinhuaType.oneBodaxian:
                    if (Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name))
                    {
                        IsUse = true;
                        return IsUse;
                    }

                    if (Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name))
                    {
                        IsUse = true;
                        return IsUse;
                    }

                    if (Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name))
                    {
                        IsUse = true;
                        return IsUse;
                    }

                    break;
                case PinhuaType.twoBodaxian:
                    if (Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name))
                    {
                        IsUse = true;
                        return IsUse;
                    }

                    if (Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name))
                    {
                        IsUse = true;
                        return IsUse;
                    }

                    if (Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name))
                    {
                        IsUse = true;
                        return IsUse;
                    }

                    if (Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name.Contains("组合铺贴"))
                    {
                        string[] Names = Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name.Split('@')[2].Split('$');
                        for (int j = 0; j < Names.Length; j++)
                        {
                            if (IsNotDefaultTextrue(Names[j]))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                    else if (IsNotDefaultTextrue(Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name))
                    {
                        IsUse = true;
                        return IsUse;
                    }

                    break;
                case PinhuaType.monomer:
                    for (int j = 0; j < Pinhua.GetComponent<MeshRenderer>().materials.Length; j++)
                    {
                        if (Pinhua.GetComponent<MeshRenderer>().materials[j].shader.name == "Unlit/Texture")
                        {
                            if (Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name.Contains("组合铺贴"))
                            {
                                string[] Names = Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name.Split('@')[2].Split('$');
                                for (int x = 0; x < Names.Length; x++)
                                {
                                    if (IsNotDefaultTextrue(Names[x]))
                                    {
                                        IsUse = true;
                                        return IsUse;
                                    }
                                }
                            }
                            else if (IsNotDefaultTextrue(Pinhua.GetComponent<MeshRenderer>().materials[j].mainTexture.name))
                            {
                                IsUse = true;
                                return IsUse;
                            }
                        }
                    }
                    break;
            }
        }

        // Reached only when no source returned early, so the value is still false.
        return IsUse;
    }
    #endregion

    #region 保存方案相关方法

    /// <summary>
    /// 保存方案
    /// </summary>
    public void SavePlan_Click()
    {
        // Saving needs at least one real product somewhere in the scene. Otherwise only a message
        // box is shown and no folder is created.
        if (IsUseProduct())
        {
            // Runs as a coroutine because the screenshot has to wait for the end of the frame.
            StartCoroutine(SavePlan());
        }
        else
        {
            UguiMessageBox.Show("提示", "必须使用一种产品才可以保存方案", UguiMessageButtonStyle.Ok);
        }
    }

    /// <summary>
    /// 将方案保存Xml文件
    /// </summary>
    /// <returns></returns>
    IEnumerator SavePlan()
    {
        // UI is hidden before the capture so that the SceneImage screenshot shows only the scene.
        WindowsUI.SetActive(false);
        // Remembers whether the location marker was visible, so that it is shown again only when
        // it had been showing.
        bool LocationShow = false;
        if (ModeStaticClass.ModeClass.LocationObject != null)
        {
            LocationShow = ModeStaticClass.ModeClass.LocationObject.activeSelf;
        }

        if (LocationShow)
        {
            ModeStaticClass.ModeClass.LocationObject.SetActive(false);
        }

        // DrawHome.UIController may not be present; the null check lets saving work without it.
        if (DrawHome.UIController.Init != null)
        {
            DrawHome.UIController.Init.UISetActive(false);
        }

        // ReadPixels must run after the frame has been rendered. Waiting for the end of the frame
        // means the pixels read are those of the frame drawn with the UI hidden.
        yield return new WaitForEndOfFrame();
        // 制造方案文件
        DateTime time = System.DateTime.Now;
        // The plan name is the scene name plus an MD5 of the current time text, so two saves with
        // the same time text get the same folder name.
        string PlanName = GlobalClass.OpenSceneName + GlobalClass.MD5Encrypt(time.ToString());
        string Dirpath = GlobalClass.GetUserPlan_Path() + "/" + PlanName;
        // An existing folder with that name is deleted with all its contents before being created
        // again, so old files never mix with the new save.
        if (Directory.Exists(Dirpath))
        {
            Directory.Delete(Dirpath, true);
        }
        Directory.CreateDirectory(Dirpath);
        // The full screen is read into an RGB24 texture without mipmaps and saved as
        // SceneImage.jpg at JPG quality 90.
        int Texturewidth = Screen.width;
        int Textureheight = Screen.height;
        Texture2D t = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        t.ReadPixels(new Rect(0, 0, Texturewidth, Textureheight), 0, 0, false);
        File.WriteAllBytes(Dirpath + "/" + "SceneImage.jpg", t.EncodeToJPG(90));
        // Visibility is restored right after the capture, before the slower XML and image writing.
        if (LocationShow)
        {
            ModeStaticClass.ModeClass.LocationObject.SetActive(true);
        }

        // The DrawHome UI comes back on the same condition under which it was hidden.
        if (DrawHome.UIController.Init != null)
        {
            DrawHome.UIController.Init.UISetActive(true);
        }
        // The default argument also writes paving.xml, so a saved plan folder holds both XML
        // files, the screenshot and all the textures.
        CreatPlanXml(Dirpath);

        // 注入数据库
        UserDataHelper.InsertPlan(PlanName, GlobalClass.OpenSceneName, time.ToString("yyyy-MM-dd HH:mm"));

        //获取支付码
        WWWForm Message = new WWWForm();
        // The request sends the action name, the user name and an MD5 hash of the device id. The
        // plan has already been written and recorded before this point.
        Message.AddField("a", "ordergetcode");
        Message.AddField("username", UserDataHelper.User_Name);
        Message.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.DevId));
        // Passing a WWWForm makes this a POST to GlobalClass.NetworkApi.
        WWW  NetworkObject = new WWW(GlobalClass.NetworkApi, Message);
        // The waiting box receives the request, and the callback closes it and then inspects the
        // request's error and text.
        UguiWaitingBox.Show("处理中...", NetworkObject, (ResultWWW) =>
        {
            UguiWaitingBox.Close();
            // An empty error means a reply arrived. Its text is split on '*' into a code and a
            // payload; for example, "1*abc" gives code "1" and payload "abc".
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                string[] Result = ResultWWW.text.Split('*');

                // Codes other than "-1" and "1" match no case here.
                switch (Result[0])
                {
                    //服务器出错     
                    case "-1":
                        // The payload is shown as the message text, and the save UI comes back.
                        UguiMessageBox.Show("提示", Result[1]);
                        WindowsUI.SetActive(true);
                        break;
                    //成功
                    case "1":
                        // The payload goes to OrderController before the role check, so both
                        // branches below see it.
                        OrderController.Init.SetNetInformation(Result[1]);
                        // For role "5" the user is only told the plan was saved locally. Any other
                        // role continues to OrderController with the plan name, scene and folder.
                        if (UserDataHelper.Role == "5")
                        {
                            UguiNoticeBox.Show("方案已经保存到本地，请前往个人中心查看");
                            WindowsUI.SetActive(true);
                        }
                        else
                        {
                            OrderController.Init.SetOrderInformation(PlanName, GlobalClass.OpenSceneName, Dirpath);
                        }
                        break;
                }
            }
            else
            {
                // The connection failed. The plan folder and the local record made earlier stay in
                // place; only the server step is missing.
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
                WindowsUI.SetActive(true);
            }
        });
    }
    #endregion

    #region 加载方案相关方法

    /// <summary>
    /// 清空列表
    /// </summary>
    /// <param name="List"></param>
    private void ClearList(RectTransform List)
    {
        // Destroy takes effect at the end of the frame, so childCount stays the same during the
        // loop. DetachChildren then empties the list at once, and unused assets are released.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 通过ID加载方案
    /// </summary>
    /// <param name="PlanName">方案名</param>
    public void RestorePlan(string PlanName)
    {
        // Plans saved with SavePlan sit under the user plan path in a folder named after the plan.
        string Dirpath = GlobalClass.GetUserPlan_Path() + "/" + PlanName;
        StartCoroutine(LoadPlan(Dirpath));
    }

    /// <summary>
    /// 通过网络启动参数加载方案(指定路径加载)
    /// </summary>
    /// <param name="dirpath"></param>
    public void RestoreNetPlan(string dirpath)
    {
        // Loads from a full path without any prefix; Start uses this for LoadNetPlanPath.
        StartCoroutine(LoadPlan(dirpath));
    }

    /// <summary>
    /// 加载指定路径的方案
    /// </summary>
    /// <param name="dirpath"></param>
    /// <returns></returns>
    IEnumerator LoadPlan(string dirpath)
    {
        // Reads dirpath/plan.xml and rebuilds the scene node by node, yielding while each file
        // loads. The network path is cleared first so that a later Start does not load the same
        // plan again. The version child picks the reader: 4.0 uses older gap attributes and turns
        // housepinhua into areas, 7.0 matches CreatPlanXml, and any other version is refused.
        LoadNetPlanPath = string.Empty;
        UguiWaitingBox.Show("加载中...");

        WWW LoadXml = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/plan.xml"));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            // 加载Xml文件
            XmlDocument XDT = new XmlDocument();
            // With no resolver set, XmlDocument does not fetch any external resources named in the
            // file while parsing.
            XDT.XmlResolver = null;
            XDT.LoadXml(LoadXml.text);
            // Child order matters: index 0 is scenenumber and index 1 is the version element.
            // Other children are picked out by their element name xml.
            XmlNodeList pavnodes = XDT.SelectSingleNode("note").ChildNodes;
            // Version "4.0" files have no area nodes and store gap settings as index numbers,
            // which are mapped to widths below.
            if (pavnodes[1].Name == "version" && pavnodes[1].Attributes["content"].Value == "4.0")
            {
                // psbparent is optional. When present, it is restored into PSBLoadProduct before
                // any objects are created.
                if (pavnodes[0].Attributes["psbparent"] != null)
                {
                    PSBLoadProduct.ParentName = pavnodes[0].Attributes["psbparent"].Value;
                }

                // 清空区域数据
                AreaController.Init.Clear();

                // Nodes are handled in document order, and most cases yield while their files
                // load, so one plan takes several frames to restore.
                foreach (XmlNode node in pavnodes)
                {
                    if (node.Name == "xml")
                    {
                        // Every xml node needs a type attribute. Types not named below are
                        // skipped.
                        switch (node.Attributes["type"].Value)
                        {
                            case "reject":
                                // float.Parse and bool.Parse use the current culture, the same one
                                // used when the values were written by string concatenation.
                                float FloorReflectionDepth = float.Parse(node.Attributes["floorReflection"].Value);
                                float WallReflectionDepth = float.Parse(node.Attributes["wallReflection"].Value);
                                bool IsEnableShadow = bool.Parse(node.Attributes["isEnableShadow"].Value);
                                RejectController.Init.SetReflectionAndShadow(FloorReflectionDepth, WallReflectionDepth, IsEnableShadow);
                                break;
                            case "bodaxian":
                                // The line's texture is loaded, given its product name, and passed
                                // with the node to BodaxianData.GetBodaxianData. The result is
                                // appended to BodaxianController's list, and a failed load skips
                                // the line silently.
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;

                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        // ApplyTextureOfMips is applied to each loaded texture
                                        // before it is named and stored.
                                        Texture2D Texture = LoadTexture.texture.ApplyTextureOfMips();
                                        Texture.name = node.Attributes["productname"].Value;
                                        BodaxianController.Init.BodaxianList.Add(BodaxianData.GetBodaxianData(node, Texture));
                                    }
                                }
                                break;
                            case "zhuan":
                                // The target mesh is found by modename, and its material instance
                                // is changed in place once the texture arrives.
                                Material zhuan = ModeStaticClass.ModeClass.GetGameObject(node.Attributes["modename"].Value).GetComponent<MeshRenderer>().material;
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;

                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        zhuan.mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                                        zhuan.mainTexture.name = node.Attributes["productname"].Value;
                                        // Version 4.0 keeps the gap tiling in zftiling and the gap
                                        // as zfindex, zfcolorindex and an optional chamferzfid,
                                        // rather than the zhuanfeng and zf attributes of 7.0.
                                        Vector2 Tiling = GlobalClass.StringToVector2(node.Attributes["tiling"].Value);
                                        Vector2 Offset = GlobalClass.StringToVector2(node.Attributes["offset"].Value);
                                        float Angle = float.Parse(node.Attributes["angle"].Value);
                                        float OpenZF = float.Parse(node.Attributes["openzf"].Value);
                                        Vector2 ZFTiling = GlobalClass.StringToVector2(node.Attributes["zftiling"].Value);
                                        int ZFIndex = int.Parse(node.Attributes["zfindex"].Value);
                                        int ZFColorIndex = int.Parse(node.Attributes["zfcolorindex"].Value);
                                        string ChamferZFID = node.Attributes["chamferzfid"] != null ? node.Attributes["chamferzfid"].Value : string.Empty;
                                        zhuan.mainTextureOffset = Offset;
                                        zhuan.mainTextureScale = Tiling;
                                        zhuan.SetFloat("_Angle", Angle);
                                        zhuan.SetFloat("_OpenZF", OpenZF);
                                        zhuan.SetVector("_ZhuanFeng", ZFTiling);

                                        // 重新设置砖缝
                                        int ZFWidth = 0;
                                        // Defaults used when no table entry matches: type 0, type
                                        // width 10 and direction 2.
                                        int ZFType = 0;
                                        int TypeWidth = 10;
                                        int TypeDirection = 2;
                                        // Maps the stored index to a width. For example, index 3
                                        // gives 10 and index 5 gives 1, while an index outside 1
                                        // to 5 leaves the width at 0.
                                        switch (ZFIndex)
                                        {
                                            case 1:
                                                ZFWidth = 3;
                                                break;
                                            case 2:
                                                ZFWidth = 6;
                                                break;
                                            case 3:
                                                ZFWidth = 10;
                                                break;
                                            case 4:
                                                ZFWidth = 15;
                                                break;
                                            case 5:
                                                ZFWidth = 1;
                                                break;
                                        }
                                        // "1" sets type 1, and "2" sets type 1 with direction 0.
                                        // An empty or other id keeps type 0 and direction 2.
                                        switch (ChamferZFID)
                                        {
                                            case "1":
                                                ZFType = 1;
                                                break;
                                            case "2":
                                                ZFType = 1;
                                                TypeDirection = 0;
                                                break;
                                        }
                                        // The arguments are width, type, type width, direction and
                                        // color index, in that order.
                                        ZhuanFeng ZF = new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ZFColorIndex);
                                        // Only an OpenZF of exactly 1 applies the gap. The
                                        // dictionary assignment adds the entry or replaces an
                                        // existing one, so CreatPlanXml can read it back on the
                                        // next save.
                                        if (OpenZF == 1)
                                        {
                                            ModeStaticClass.ModeClass.HaveZhuanFeng[node.Attributes["modename"].Value] = ZF;
                                            ZFController.Init.SetZhuanFeng(zhuan, ZF);
                                        }
                                    }
                                    else
                                    {
                                        // The texture error is shown, and this mesh keeps whatever
                                        // material it had.
                                        UguiMessageBox.Show("提示", LoadTexture.error, UguiMessageButtonStyle.Ok);
                                    }
                                }
                                break;
                            // 旧的户型拼花数据转换为区域
                            case "housepinhua":
                                // Older housepinhua nodes are rebuilt as Area04 areas. modename
                                // "Product7" gives layer 7 and a new object named "Area04*7".
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;

                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        string modename = node.Attributes["modename"].Value;
                                        int Layer = int.Parse(modename.Replace("Product", string.Empty));
                                        GameObject Area = new GameObject("Area04*" + Layer);
                                        // worldPositionStays false means the local values set
                                        // below are relative to the house parent.
                                        Area.transform.SetParent(ModeStaticClass.ModeClass.transform.parent, false);
                                        Area.AddComponent<Area04>();
                                        // Waits one frame after adding Area04, so its Start has
                                        // run by the time the AreaCenter child is looked up below.
                                        yield return null;

                                        // Registering the area means the next save writes it as an
                                        // area node instead of housepinhua.
                                        AreaController.Init.Areas.Add(Area.GetComponent<AreaBase>());
                                        // The old scale holds the size: x becomes Width and z
                                        // becomes Height. The transform scale is then reset to
                                        // one.
                                        Vector3 Scale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
                                        float Width = Scale.x;
                                        float Height = Scale.z;
                                        Area.transform.localPosition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                        Area.transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
                                        Area.transform.localScale = Vector3.one;
                                        // The area is lifted 0.001 along its own up axis, after
                                        // the saved position has been applied.
                                        Area.transform.position += Area.transform.up * 0.001f;
                                        Area04 A04 = Area.GetComponent<Area04>();
                                        A04.Layer = Layer;
                                        A04.Width = Width;
                                        A04.Height = Height;
                                        // The old flag is the text "True" or "False", and only
                                        // "True" turns the gap on.
                                        float OpenZF = node.Attributes["iszhuanfeng"].Value == "True" ? 1f : 0f;
                                        // islockuv is optional and defaults to false when missing.
                                        A04.GetComponentInChildren<AreaCenter>().Single = node.Attributes["islockuv"] == null ? false : bool.Parse(node.Attributes["islockuv"].Value);
                                        // The texture's pixel size is passed to
                                        // SetMainTextureScale, together with the gap flag.
                                        A04.GetComponentInChildren<AreaCenter>().SetMainTextureScale(new Vector2(LoadTexture.texture.width, LoadTexture.texture.height), OpenZF, Vector2.one);
                                        Material AreaMaterial = A04.GetComponentInChildren<AreaCenter>().GetComponent<MeshRenderer>().material;
                                        // Unlike the other cases, the loaded texture is used as it
                                        // is, without ApplyTextureOfMips.
                                        AreaMaterial.mainTexture = LoadTexture.texture;
                                        AreaMaterial.mainTexture.name = node.Attributes["productname"].Value;
                                        AreaMaterial.mainTextureOffset = Vector2.zero;
                                        AreaMaterial.color = Color.white;
                                        AreaMaterial.SetFloat("_Angle", float.Parse(node.Attributes["angle"].Value));

                                        string ChamferZFID = node.Attributes["chamferzfid"] != null ? node.Attributes["chamferzfid"].Value : string.Empty;
                                        // Same index-to-width and chamfer mapping as the zhuan
                                        // case. For areas, though, the gap is applied without
                                        // checking OpenZF and is also stored on the AreaEntity,
                                        // which CreatPlanXml reads for objects tagged "area".
                                        int ZFIndex = int.Parse(node.Attributes["zfindex"].Value);
                                        int ZFColorIndex = int.Parse(node.Attributes["zfcolorindex"].Value);
                                        int ZFWidth = 0;
                                        int ZFType = 0;
                                        int TypeWidth = 10;
                                        int TypeDirection = 2;
                                        switch (ZFIndex)
                                        {
                                            case 1:
                                                ZFWidth = 3;
                                                break;
                                            case 2:
                                                ZFWidth = 6;
                                                break;
                                            case 3:
                                                ZFWidth = 10;
                                                break;
                                            case 4:
                                                ZFWidth = 15;
                                                break;
                                            case 5:
                                                ZFWidth = 1;
                                                break;
                                        }
                                        switch (ChamferZFID)
                                        {
                                            case "1":
                                                ZFType = 1;
                                                break;
                                            case "2":
                                                ZFType = 1;
                                                TypeDirection = 0;
                                                break;
                                        }
                                        ZhuanFeng ZF = new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ZFColorIndex);
                                        ZFController.Init.SetZhuanFeng(AreaMaterial, ZF);
                                        A04.GetComponentInChildren<AreaCenter>().GetComponent<AreaEntity>().ZF = ZF;
                                    }
                                }
                                break;
                            case "pinhua":
                                // 用来区分单体换花(按名称分)
                                string ModeName = node.Attributes["modename"].Value;
                                // The part before '*' picks the prefab: ph01 and ph02 come from
                                // bundles with those names, and any other prefix is loaded as a
                                // monomer bundle of the same name.
                                string Name = ModeName.Split('*')[0];
                                if (Name == "ph01")
                                {
                                    // The prefab comes from an asset bundle file named ph01 under
                                    // the asset bundle path.
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph01")))
                                    {
                                        yield return LoadAsset;

                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            // Unload(false) frees the bundle but keeps the
                                            // instantiated object and the assets it has loaded.
                                            GameObject Pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset("ph01")) as GameObject;
                                            // The instance stays inactive until every field is
                                            // set, and Initialize is called after it is activated.
                                            Pinhua.SetActive(false);
                                            LoadAsset.assetBundle.Unload(false);

                                            Pinhua.name = ModeName;
                                            // Each part texture is optional. A missing attribute,
                                            // or a failed load, leaves the prefab's own texture on
                                            // that part.
                                            if (node.Attributes["zhuanjiao"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["zhuanjiao"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name = node.Attributes["zjproductname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["bodaxian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name = node.Attributes["bdxproductname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["huapian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["huapian"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Huapian = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name = node.Attributes["hpproductname"].Value;
                                                    }
                                                }
                                            }

                                            // dazhuancut is required and must parse as a bool.
                                            Pinhua.GetComponent<PinhuaChildPosition>().IsDaZhuanCut = bool.Parse(node.Attributes["dazhuancut"].Value);
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            Vector2 size = GlobalClass.StringToVector2(node.Attributes["size"].Value);
                                            // Position and rotation are world-space values,
                                            // matching what CreatPlanXml reads from
                                            // transform.position and rotation.
                                            Pinhua.transform.position = position;
                                            Pinhua.GetComponent<PinhuaChildPosition>().Angle = float.Parse(node.Attributes["angle"].Value);
                                            Pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            Pinhua.GetComponent<PinhuaChildPosition>().w = size.x;
                                            Pinhua.GetComponent<PinhuaChildPosition>().h = size.y;
                                            // In 4.0 the pinhua gap uses zhuanfengindex and
                                            // zhuanfengcolorindex, which are different attribute
                                            // names from the zhuan case, but the table is the
                                            // same.
                                            string ChamferZFID = node.Attributes["chamferzfid"] != null ? node.Attributes["chamferzfid"].Value : string.Empty;
                                            int ZFIndex = int.Parse(node.Attributes["zhuanfengindex"].Value);
                                            int ZFColorIndex = int.Parse(node.Attributes["zhuanfengcolorindex"].Value);
                                            int ZFWidth = 0;
                                            int ZFType = 0;
                                            int TypeWidth = 10;
                                            int TypeDirection = 2;
                                            // For example, index 2 with chamfer id "2" gives width
                                            // 6, type 1, type width 10 and direction 0.
                                            switch (ZFIndex)
                                            {
                                                case 1:
                                                    ZFWidth = 3;
                                                    break;
                                                case 2:
                                                    ZFWidth = 6;
                                                    break;
                                                case 3:
                                                    ZFWidth = 10;
                                                    break;
                                                case 4:
                                                    ZFWidth = 15;
                                                    break;
                                                case 5:
                                                    ZFWidth = 1;
                                                    break;
                                            }
                                            switch (ChamferZFID)
                                            {
                                                case "1":
                                                    ZFType = 1;
                                                    break;
                                                case "2":
                                                    ZFType = 1;
                                                    TypeDirection = 0;
                                                    break;
                                            }
                                            ZhuanFeng ZF = new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ZFColorIndex);
                                            Pinhua.GetComponent<PinhuaChildPosition>().ZF = ZF;
                                            // bodaxianwidth is optional; without it, the component
                                            // keeps its prefab value.
                                            Pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth = node.Attributes["bodaxianwidth"] != null ? float.Parse(node.Attributes["bodaxianwidth"].Value) : Pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth;

                                            // The y scale is flattened to 0.001, while x and z
                                            // stay at the prefab values.
                                            Pinhua.transform.localScale = new Vector3(Pinhua.transform.localScale.x, 0.001f, Pinhua.transform.localScale.z);
                                            Pinhua.SetActive(true);
                                            // Initialize runs last, after textures, size, angle
                                            // and gap have all been set on the component.
                                            Pinhua.GetComponent<PinhuaChildPosition>().Initialize();

                                            // The preview image comes from the plan folder when
                                            // the node names one. Otherwise it is taken from the
                                            // shared pinhua image folder as prefix.jpg.
                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value), Pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg"), Pinhua));
                                            }
                                        }
                                        else
                                        {
                                            // The bundle failed to load, so a message is shown and
                                            // no pinhua is added for this node.
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                else if (Name == "ph02")
                                {
                                    // Same as ph01, using Pinhua2ChildPosition with an extra
                                    // bodaxian2 part. The instance here is not set inactive before
                                    // configuration.
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph02")))
                                    {
                                        yield return LoadAsset;

                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            GameObject Pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset("ph02")) as GameObject;
                                            LoadAsset.assetBundle.Unload(false);

                                            Pinhua.name = ModeName;
                                            if (node.Attributes["zhuanjiao"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["zhuanjiao"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name = node.Attributes["zjproductname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["bodaxian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name = node.Attributes["bdxproductname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["bodaxian2"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian2"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2 = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name = node.Attributes["bdx2productname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["huapian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["huapian"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name = node.Attributes["hpproductname"].Value;
                                                    }
                                                }
                                            }

                                            Pinhua.GetComponent<Pinhua2ChildPosition>().IsDaZhuanCut = bool.Parse(node.Attributes["dazhuancut"].Value);
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            Vector2 size = GlobalClass.StringToVector2(node.Attributes["size"].Value);
                                            Pinhua.transform.position = position;
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().Angle = float.Parse(node.Attributes["angle"].Value);
                                            Pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().w = size.x;
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().h = size.y;
                                            string ChamferZFID = node.Attributes["chamferzfid"] != null ? node.Attributes["chamferzfid"].Value : string.Empty;
                                            int ZFIndex = int.Parse(node.Attributes["zhuanfengindex"].Value);
                                            int ZFColorIndex = int.Parse(node.Attributes["zhuanfengcolorindex"].Value);
                                            int ZFWidth = 0;
                                            int ZFType = 0;
                                            int TypeWidth = 10;
                                            int TypeDirection = 2;
                                            switch (ZFIndex)
                                            {
                                                case 1:
                                                    ZFWidth = 3;
                                                    break;
                                                case 2:
                                                    ZFWidth = 6;
                                                    break;
                                                case 3:
                                                    ZFWidth = 10;
                                                    break;
                                                case 4:
                                                    ZFWidth = 15;
                                                    break;
                                                case 5:
                                                    ZFWidth = 1;
                                                    break;
                                            }
                                            switch (ChamferZFID)
                                            {
                                                case "1":
                                                    ZFType = 1;
                                                    break;
                                                case "2":
                                                    ZFType = 1;
                                                    TypeDirection = 0;
                                                    break;
                                            }
                                            ZhuanFeng ZF = new ZhuanFeng(ZFWidth, ZFType, TypeWidth, TypeDirection, ZFColorIndex);
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().ZF = ZF;
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = node.Attributes["bodaxianwidth"] != null ? float.Parse(node.Attributes["bodaxianwidth"].Value) : Pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth;

                                            Pinhua.transform.localScale = new Vector3(Pinhua.transform.localScale.x, 0.001f, Pinhua.transform.localScale.z);
                                            Pinhua.SetActive(true);
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().Initialize();

                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value), Pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg"), Pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                else
                                {
                                    // Before a monomer is loaded, every file in the Combination
                                    // folder is loaded as an asset bundle and cached in
                                    // TextureAssetBundles by file name. Names already cached are
                                    // skipped, and these requests are not disposed, so the bundles
                                    // stay available.
                                    DirectoryInfo Folder = new DirectoryInfo(GlobalClass.GetAssetBunlde_Path() + "/Combination");
                                    FileInfo[] Textures = Folder.GetFiles();
                                    foreach (FileInfo temp in Textures)
                                    {
                                        if (!UIController.UIObject.TextureAssetBundles.ContainsKey(temp.Name))
                                        {
                                            WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                                            yield return LoadAsset;

                                            if (string.IsNullOrEmpty(LoadAsset.error))
                                            {
                                                UIController.UIObject.TextureAssetBundles.Add(temp.Name, LoadAsset.assetBundle);
                                            }
                                        }
                                    }

                                    // The monomer prefab comes from a bundle file named after the
                                    // prefix and holding an asset of the same name.
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + Name)))
                                    {
                                        yield return LoadAsset;

                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            GameObject Pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset(Name)) as GameObject;
                                            Pinhua.SetActive(false);
                                            LoadAsset.assetBundle.Unload(false);
                                            Pinhua.name = ModeName;
                                            // Slot i is matched to the texture-i and productnamei
                                            // attributes written by CreatPlanXml; slots without an
                                            // attribute keep their prefab texture.
                                            for (int i = 0; i < Pinhua.GetComponent<MeshRenderer>().materials.Length; i++)
                                            {
                                                if (node.Attributes["texture-" + i] != null)
                                                {
                                                    using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texture-" + i].Value)))
                                                    {
                                                        yield return LoadTexture;

                                                        if (string.IsNullOrEmpty(LoadTexture.error))
                                                        {
                                                            Pinhua.GetComponent<MeshRenderer>().materials[i].mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                                                            Pinhua.GetComponent<MeshRenderer>().materials[i].mainTexture.name = node.Attributes["productname" + i].Value;
                                                        }
                                                        else
                                                        {
                                                            // A failed slot texture is only logged, and the
                                                            // remaining slots still load.
                                                            Debug.Log(LoadTexture.error);
                                                        }
                                                    }
                                                }
                                            }

                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            // size holds the single diameter written from
                                            // PinhuaMonomer.
                                            float size = float.Parse(node.Attributes["size"].Value);
                                            Pinhua.transform.position = position;
                                            Pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            Pinhua.GetComponent<PinhuaMonomer>().Diameter = size;

                                            Pinhua.SetActive(true);

                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value), Pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg"), Pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
                // Assets no longer referenced after the swaps are released, then the waiting box
                // closes.
                Resources.UnloadUnusedAssets();
                UguiWaitingBox.Close();
            }
            else if (pavnodes[1].Name == "version" && pavnodes[1].Attributes["content"].Value == "7.0")
            {
                // Version 7.0 is the layout CreatPlanXml writes. Gap settings are restored from
                // serialized strings, and areas restore themselves through Reduction.
                if (pavnodes[0].Attributes["psbparent"] != null)
                {
                    PSBLoadProduct.ParentName = pavnodes[0].Attributes["psbparent"].Value;
                }

                // 清空区域数据
                AreaController.Init.Clear();

                Debug.Log("11");
                foreach (XmlNode node in pavnodes)
                {
                    if (node.Name == "xml")
                    {
                        switch (node.Attributes["type"].Value)
                        {
                            case "reject":
                                // Reflection depths and the shadow flag are applied through
                                // RejectController, as in the 4.0 branch.
                                float FloorReflectionDepth = float.Parse(node.Attributes["floorReflection"].Value);
                                float WallReflectionDepth = float.Parse(node.Attributes["wallReflection"].Value);
                                bool IsEnableShadow = bool.Parse(node.Attributes["isEnableShadow"].Value);
                                RejectController.Init.SetReflectionAndShadow(FloorReflectionDepth, WallReflectionDepth, IsEnableShadow);
                                break;
                            case "bodaxian":
                                // Border lines are restored exactly as in the 4.0 branch.
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;

                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        Texture2D Texture = LoadTexture.texture.ApplyTextureOfMips();
                                        Texture.name = node.Attributes["productname"].Value;
                                        BodaxianController.Init.BodaxianList.Add(BodaxianData.GetBodaxianData(node, Texture));
                                    }
                                }
                                break;
                            case "zhuan":
                                // Tiling and offset are set first, then angle, gap vector and gap
                                // flag, the same three shader properties CreatPlanXml read from
                                // the material.
                                Material zhuan = ModeStaticClass.ModeClass.GetGameObject(node.Attributes["modename"].Value).GetComponent<MeshRenderer>().material;
                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texturename"].Value)))
                                {
                                    yield return LoadTexture;

                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                    {
                                        zhuan.mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                                        zhuan.mainTexture.name = node.Attributes["productname"].Value;
                                        Vector2 Tiling = GlobalClass.StringToVector2(node.Attributes["tiling"].Value);
                                        Vector2 Offset = GlobalClass.StringToVector2(node.Attributes["offset"].Value);
                                        zhuan.mainTextureScale = Tiling;
                                        zhuan.mainTextureOffset = Offset;
                                        float Angle = float.Parse(node.Attributes["angle"].Value);
                                        float OpenZF = float.Parse(node.Attributes["openzf"].Value);
                                        // The zhuanfeng text was written by
                                        // Vector4.ToString("0.000"), and StringToVector4 parses it
                                        // back.
                                        Vector4 ZF = GlobalClass.StringToVector4(node.Attributes["zhuanfeng"].Value);
                                        // zf holds the text written by ZhuanFeng.ToString, or an
                                        // empty string when the mesh had no gap id at save time.
                                        ZhuanFeng ZhuanFeng = ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value);
                                        zhuan.SetFloat("_Angle", Angle);
                                        zhuan.SetVector("_ZhuanFeng", ZF);
                                        zhuan.SetFloat("_OpenZF", OpenZF);
                                        // When OpenZF is 1, HaveZhuanFeng is updated only if the
                                        // name is already registered, unlike the 4.0 branch, which
                                        // adds new entries. The gap is applied to the material in
                                        // either case.
                                        if (OpenZF == 1)
                                        {
                                            if (ModeStaticClass.ModeClass.HaveZhuanFeng.ContainsKey(node.Attributes["modename"].Value))
                                                ModeStaticClass.ModeClass.HaveZhuanFeng[node.Attributes["modename"].Value] = ZhuanFeng;
                                            ZFController.Init.SetZhuanFeng(zhuan, ZhuanFeng);
                                        }
                                    }
                                    else
                                    {
                                        // A failed texture load shows a generic message, and this
                                        // mesh keeps its current material.
                                        UguiMessageBox.Show("提示", "还原产品时出错");
                                    }
                                }
                                break;
                            case "area":
                                // The prefix of modename picks the area component, Area01 to
                                // Area05, and the full modename becomes the object's name.
                                string modename = node.Attributes["modename"].Value;
                                string AreaTpe = modename.Split('*')[0];
                                GameObject Area = new GameObject(modename);
                                Area.transform.SetParent(ModeStaticClass.ModeClass.transform.parent, false);
                                switch (AreaTpe)
                                {
                                    case "Area01":
                                        Area.AddComponent<Area01>();
                                        break;
                                    case "Area02":
                                        Area.AddComponent<Area02>();
                                        break;
                                    case "Area03":
                                        Area.AddComponent<Area03>();
                                        break;
                                    case "Area04":
                                        Area.AddComponent<Area04>();
                                        break;
                                    case "Area05":
                                        Area.AddComponent<Area05>();
                                        break;
                                }

                                // The added component is fetched as AreaBase and registered with
                                // AreaController before it restores itself.
                                AreaController.Init.Areas.Add(Area.GetComponent<AreaBase>());
                                // Waiting on Reduction keeps the restore in order: the next node
                                // is not handled until this area has finished loading from the
                                // node and the folder.
                                yield return StartCoroutine(Area.GetComponent<AreaBase>().Reduction(node, dirpath));
                                break;
                            case "pinhua":
                                // 用来区分单体换花(按名称分)
                                string ModeName = node.Attributes["modename"].Value;
                                string Name = ModeName.Split('*')[0];
                                // The ph01 path matches the 4.0 branch except that the gap is read
                                // from the zf string instead of index attributes.
                                if (Name == "ph01")
                                {
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph01")))
                                    {
                                        yield return LoadAsset;

                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            GameObject Pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset("ph01")) as GameObject;
                                            Pinhua.SetActive(false);
                                            LoadAsset.assetBundle.Unload(false);

                                            Pinhua.name = ModeName;
                                            if (node.Attributes["zhuanjiao"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["zhuanjiao"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Zhuanjiao.name = node.Attributes["zjproductname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["bodaxian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Bodaxian.name = node.Attributes["bdxproductname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["huapian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["huapian"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Huapian = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<PinhuaChildPosition>().Huapian.name = node.Attributes["hpproductname"].Value;
                                                    }
                                                }
                                            }

                                            Pinhua.GetComponent<PinhuaChildPosition>().IsDaZhuanCut = bool.Parse(node.Attributes["dazhuancut"].Value);
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            Vector2 size = GlobalClass.StringToVector2(node.Attributes["size"].Value);
                                            Pinhua.transform.position = position;
                                            Pinhua.GetComponent<PinhuaChildPosition>().Angle = float.Parse(node.Attributes["angle"].Value);
                                            Pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            Pinhua.GetComponent<PinhuaChildPosition>().w = size.x;
                                            Pinhua.GetComponent<PinhuaChildPosition>().h = size.y;
                                            // The zf attribute is the text written from
                                            // PCP.ZF.ToString in CreatPlanXml.
                                            Pinhua.GetComponent<PinhuaChildPosition>().ZF = ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value);
                                            Pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth = node.Attributes["bodaxianwidth"] != null ? float.Parse(node.Attributes["bodaxianwidth"].Value) : Pinhua.GetComponent<PinhuaChildPosition>().BodaxianWidth;

                                            Pinhua.transform.localScale = new Vector3(Pinhua.transform.localScale.x, 0.001f, Pinhua.transform.localScale.z);
                                            Pinhua.SetActive(true);
                                            Pinhua.GetComponent<PinhuaChildPosition>().Initialize();

                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value), Pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg"), Pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                else if (Name == "ph02")
                                {
                                    // The ph02 path matches its 4.0 counterpart except for the
                                    // gap, which again comes from the zf string.
                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/ph02")))
                                    {
                                        yield return LoadAsset;

                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            GameObject Pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset("ph02")) as GameObject;
                                            LoadAsset.assetBundle.Unload(false);

                                            Pinhua.name = ModeName;
                                            if (node.Attributes["zhuanjiao"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["zhuanjiao"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Zhuanjiao.name = node.Attributes["zjproductname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["bodaxian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" +GlobalClass.EscapeURL( dirpath + "/" + node.Attributes["bodaxian"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian.name = node.Attributes["bdxproductname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["bodaxian2"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["bodaxian2"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2 = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Bodaxian2.name = node.Attributes["bdx2productname"].Value;
                                                    }
                                                }
                                            }

                                            if (node.Attributes["huapian"] != null)
                                            {
                                                using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["huapian"].Value)))
                                                {
                                                    yield return LoadTexture;

                                                    if (string.IsNullOrEmpty(LoadTexture.error))
                                                    {
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian = LoadTexture.texture.ApplyTextureOfMips();
                                                        Pinhua.GetComponent<Pinhua2ChildPosition>().Huapian.name = node.Attributes["hpproductname"].Value;
                                                    }
                                                }
                                            }

                                            Pinhua.GetComponent<Pinhua2ChildPosition>().IsDaZhuanCut = bool.Parse(node.Attributes["dazhuancut"].Value);
                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            Vector2 size = GlobalClass.StringToVector2(node.Attributes["size"].Value);
                                            Pinhua.transform.position = position;
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().Angle = float.Parse(node.Attributes["angle"].Value);
                                            Pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().w = size.x;
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().h = size.y;
                                            // The gap is restored from the zf string, as in the
                                            // ph01 case.
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().ZF = ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value);
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth = node.Attributes["bodaxianwidth"] != null ? float.Parse(node.Attributes["bodaxianwidth"].Value) : Pinhua.GetComponent<Pinhua2ChildPosition>().BodaxianWidth;

                                            Pinhua.transform.localScale = new Vector3(Pinhua.transform.localScale.x, 0.001f, Pinhua.transform.localScale.z);
                                            Pinhua.SetActive(true);
                                            Pinhua.GetComponent<Pinhua2ChildPosition>().Initialize();

                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value), Pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg"), Pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                else
                                {
                                    // Monomers are restored as in the 4.0 branch: the Combination
                                    // bundles are cached first, then the prefab is loaded and its
                                    // slot textures applied.
                                    DirectoryInfo Folder = new DirectoryInfo(GlobalClass.GetAssetBunlde_Path() + "/Combination");
                                    FileInfo[] Textures = Folder.GetFiles();
                                    foreach (FileInfo temp in Textures)
                                    {
                                        if (!UIController.UIObject.TextureAssetBundles.ContainsKey(temp.Name))
                                        {
                                            WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(temp.FullName));
                                            yield return LoadAsset;

                                            if (string.IsNullOrEmpty(LoadAsset.error))
                                            {
                                                UIController.UIObject.TextureAssetBundles.Add(temp.Name, LoadAsset.assetBundle);
                                            }
                                        }
                                    }

                                    using (WWW LoadAsset = new WWW("file://" + GlobalClass.EscapeURL(GlobalClass.GetAssetBunlde_Path() + "/" + Name)))
                                    {
                                        yield return LoadAsset;

                                        if (string.IsNullOrEmpty(LoadAsset.error))
                                        {
                                            GameObject Pinhua = Instantiate(LoadAsset.assetBundle.LoadAsset(Name)) as GameObject;
                                            Pinhua.SetActive(false);
                                            LoadAsset.assetBundle.Unload(false);
                                            Pinhua.name = ModeName;
                                            // Material slots are visited by index so that
                                            // texture-i and productnamei line up with the slots
                                            // saved by CreatPlanXml.
                                            for (int i = 0; i < Pinhua.GetComponent<MeshRenderer>().materials.Length; i++)
                                            {
                                                if (node.Attributes["texture-" + i] != null)
                                                {
                                                    using (WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(dirpath + "/" + node.Attributes["texture-" + i].Value)))
                                                    {
                                                        yield return LoadTexture;

                                                        if (string.IsNullOrEmpty(LoadTexture.error))
                                                        {
                                                            Pinhua.GetComponent<MeshRenderer>().materials[i].mainTexture = LoadTexture.texture.ApplyTextureOfMips();
                                                            Pinhua.GetComponent<MeshRenderer>().materials[i].mainTexture.name = node.Attributes["productname" + i].Value;
                                                        }
                                                        else
                                                        {
                                                            Debug.Log(LoadTexture.error);
                                                        }
                                                    }
                                                }
                                            }

                                            Vector3 position = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                                            Vector3 rotation = GlobalClass.StringToVector3(node.Attributes["rotation"].Value);
                                            float size = float.Parse(node.Attributes["size"].Value);
                                            Pinhua.transform.position = position;
                                            Pinhua.transform.rotation = Quaternion.Euler(rotation);
                                            Pinhua.GetComponent<PinhuaMonomer>().Diameter = size;
                                            Pinhua.SetActive(true);
                                            if (node.Attributes["image"] != null)
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(dirpath + "/" + node.Attributes["image"].Value), Pinhua));
                                            }
                                            else
                                            {
                                                PinhuaController.UserController.PinhuaList.Add(new PinhuaData(ImageTool.LoadTexture2DByPath(GlobalClass.GetPinhuaImage_Path() + "/" + Name + ".jpg"), Pinhua));
                                            }
                                        }
                                        else
                                        {
                                            UguiMessageBox.Show("提示", "加载拼花模型失败，文件不存在");
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }

                // Unused assets are released once all nodes are done, and the waiting box closes.
                Resources.UnloadUnusedAssets();
                UguiWaitingBox.Close();
            }
            else
            {
                // Any version other than 4.0 or 7.0 loads nothing; the waiting box closes and a
                // message is shown.
                UguiWaitingBox.Close();
                UguiMessageBox.Show("提示", "由于系统功能更新，您当前的方案已经不可用！");
            }
        }
        else
        {
            // plan.xml could not be read, so the WWW error text is shown and nothing in the scene
            // changes.
            UguiWaitingBox.Close();
            UguiMessageBox.Show("提示", LoadXml.error);
        }
        // Every path through LoadPlan reaches these resets, so a finished or failed load does not
        // repeat on the next Start.
        IsLoadPlan = false;
        LoadPlanName = string.Empty;
    }
    #endregion
}
