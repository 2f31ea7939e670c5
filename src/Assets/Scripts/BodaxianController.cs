using MYUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UGUIDynamicText;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Xml;

public class BodaxianController : MonoBehaviour
{
    //显示窗体
    public GameObject WindowsUI;
    //总UI
    public GameObject BodaxianUI;
    //基础窗体
    public RectTransform Windows;
    //材质
    public Material LineMasterial;
    //编辑窗体
    public GameObject EditWindows;
    //按钮列表
    public RectTransform EditButtonList;
    //保存窗体
    public GameObject SaveWindows;
    //名称输入框
    public InputField NameInputField;
    //宽度输入框
    public MyInputField WidthInputField;
    //编辑控制类
    private DrawWaveLineController DrawInit;
    //放大镜相机
    public GameObject MagnifyingGlassCamera;
    //3Dui
    public GameObject Canvas3D;
    //放大镜
    public GameObject MagnifyingGlass;
    //波导线列表
    [Header("编辑波导线属性")]
    public GameObject BodaxianListWindows;
    //波导线列表
    public RectTransform BodaxianUIList;
    //是否编辑
    public bool IsModify = false;
    //缩放值组件
    public Slider ScaleSlider;

    public List<BodaxianData> BodaxianList = new List<BodaxianData>();
    public static BodaxianController Init;
    /// <summary>
    /// 主相机的fov
    /// </summary>
    private float MainFov = 80;
    /// <summary>
    /// 波导线名称
    /// </summary>
    private string BodaxianName = string.Empty;

    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            if (Canvas3D == null)
            {
                Canvas3D = new GameObject();
                Canvas3D.name = "Canvas3D";
                Canvas3D.transform.position = Vector3.zero;
            }
        }

    }
    //启动UI
    public void Show()
    {
        WindowsUI.SetActive(false);
        BodaxianUI.SetActive(true);

        UIController.UIObject.QuanjingBtn.isOn = false;

        StartCoroutine(IStart());

    }
    /// <summary>
    /// 开始动画
    /// </summary>
    /// <returns></returns>
    IEnumerator IStart()
    {
        Windows.gameObject.SetActive(true);
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f);
    }
    /// <summary>
    /// 开始绘制
    /// </summary>
    public void CreatBodaxianSumbit()
    {
        IsModify = false;
        BodaxianName = string.Empty;

        if (DrawWaveLineController.Init == null)
        {
            GameObject camera = Camera.main.gameObject;
            DrawInit = camera.AddComponent<DrawWaveLineController>();
            DrawInit.LineMaterial = LineMasterial;
            DrawInit.MainCamera = camera.GetComponent<Camera>();

            MainFov = DrawInit.MainCamera.fieldOfView;

            if (ModeStaticClass.ModeClass.IsPanoramic)
            {
                DrawInit.MainCamera.GetComponent<CameraOrbit>().MinFieldofview = 10;
                DrawInit.MainCamera.GetComponent<CameraOrbit>().MaxFieldofview = 110;
                DrawInit.MainCamera.GetComponent<CameraOrbit>().ChangeFov = ChangeScaleValue;
            }
            DrawInit.Canvas3D = Canvas3D.transform;

            EditWindows.SetActive(true);
            Windows.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 结束编辑
    /// </summary>
    public void WidthEndEdit()
    {
        if (WidthInputField.text == string.Empty || WidthInputField.text == "0")
        {
            WidthInputField.text = "100";
        }
    }
    /// <summary>
    /// 推出
    /// </summary>
    public void CancelBtn_Click()
    {
        WindowsUI.SetActive(true);
        BodaxianUI.SetActive(false);

        UIController.UIObject.QuanjingBtn.isOn = true;

    }

    #region 编辑

    /// <summary>
    /// 改变工具状态
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeState(Toggle Tog)
    {
        Tog.interactable = !Tog.isOn;

        ScaleSlider.gameObject.SetActive(false);
        if (Tog.isOn)
        {
            switch (Tog.name)
            {
                case "Brush":
                    DrawWaveLineController.SetToolState(ToolsState.Brush);
                    break;
                case "Delete":
                    DrawWaveLineController.SetToolState(ToolsState.Delete);
                    break;
                case "Rotate":
                    DrawWaveLineController.SetToolState(ToolsState.Rotate);
                    
                    Tog.transform.Find("Background").gameObject.SetActive(false);
                    Tog.transform.Find("Mark").gameObject.SetActive(true);
                    break;
                case "Move":
                    DrawWaveLineController.SetToolState(ToolsState.Move);
                    break;
                default:
                    break;
            }
            
        }
        else
        {
            switch (Tog.name)
            {
                case "Rotate":
                    Tog.transform.Find("Background").gameObject.SetActive(true);
                    Tog.transform.Find("Mark").gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// 缩放镜头
    /// </summary>
    /// <param name="slider"></param>
    public void ScaleCamera(Slider slider)
    {
        DrawInit.MainCamera.GetComponent<CameraOrbit>().SetFov(slider.value);
    }
    /// <summary>
    /// 改变缩放值
    /// </summary>
    /// <param name="value"></param>
    public void ChangeScaleValue(float value)
    {
        ScaleSlider.value = value;
    }

    /// <summary>
    /// 完成编辑
    /// </summary>
    public void Save_Click()
    {
        if (DrawInit.Points.Count == 0)
        {
            UguiMessageBox.Show("提示", "请先编辑波导线");
            return;
        }

        SetStateNone();

        EditWindows.SetActive(false);
        if (!IsModify)
        {
            WidthInputField.text = TextureController.UserTexture.SelectTexture.height.ToString();
            NameInputField.readOnly = false;
            NameInputField.text = "波导线" + (BodaxianList.Count + 1);
        }
        else
        {
            for (int i = 0; i < BodaxianList.Count; i++)
            {
                if (BodaxianList[i].Name == BodaxianName)
                {
                    WidthInputField.text = BodaxianList[i].Height.ToString();
                    break;
                }
            }
            NameInputField.text = BodaxianName;
            NameInputField.readOnly = true;

        }

        SaveWindows.SetActive(true);
    }
    //清除编辑
    private void SetStateNone()
    {
        for (int i = 0; i < EditButtonList.childCount; i++)
        {
            Toggle Tog = EditButtonList.GetChild(i).GetComponent<Toggle>();
            if (Tog != null)
            {
                if (Tog.isOn)
                {
                    Tog.isOn = false;
                    Tog.interactable = true;
                }
            }
        }

        MagnifyingGlass.SetActive(false);
        DrawWaveLineController.SetToolState(ToolsState.None);
    }
    /// <summary>
    /// 保存波导线
    /// </summary>
    public void SaveBodaxian()
    {
        if (NameInputField.text != string.Empty)
        {
            if (!IsModify)
            {
                if (!BodaxianList.ExistsName(NameInputField.text))
                {
                    BodaxianList.Add(new BodaxianData(NameInputField.text, DrawInit.GetPointsPositions(), TextureController.UserTexture.SelectTexture, 
                        int.Parse(WidthInputField.text), DrawInit.Lines[0].Up, DrawInit.IsClosed, Canvas3D.transform));
                }
                else
                {
                    UguiMessageBox.Show("提示", "名称已存在");
                    return;
                }
            }
            else
            {
                for (int i = 0; i < BodaxianList.Count; i++)
                {
                    if (BodaxianList[i].Name == BodaxianName)
                    {
                        BodaxianList[i] = new BodaxianData(BodaxianName, DrawInit.GetPointsPositions(), BodaxianList[i].LineTexture, int.Parse(WidthInputField.text), BodaxianList[i].Up, DrawInit.IsClosed, BodaxianList[i].Canvas3D);
                        SaveComplete();
                        break;
                    }
                }
            }

            SaveComplete();
        }
        else
        {
            UguiMessageBox.Show("提示", "名称不能为空");

        }
    }

    private void SaveComplete()
    {
        NameInputField.text = string.Empty;

        DrawInit.MainCamera.fieldOfView = MainFov;
        if (ModeStaticClass.ModeClass.IsPanoramic)
        {
            DrawInit.MainCamera.GetComponent<CameraOrbit>().MinFieldofview = 50;
            DrawInit.MainCamera.GetComponent<CameraOrbit>().MaxFieldofview = 90;
        }

        for (int i = 0; i < DrawInit.Points.Count; i++)
        {
            Destroy(DrawInit.Points[i].PointGO);
        }
        for (int i = 0; i < DrawInit.Lines.Count; i++)
        {
            Destroy(DrawInit.Lines[i].LineGO);
        }

        DrawInit.Points.Clear();
        DrawInit.Lines.Clear();

        Destroy(DrawInit);
        SaveWindows.SetActive(false);
        BodaxianUI.SetActive(false);
        WindowsUI.SetActive(true);

        UIController.UIObject.QuanjingBtn.isOn = true;
    }
    /// <summary>
    /// 保存取消
    /// </summary>
    public void Save_Cancel()
    {
        EditWindows.SetActive(true);
        SaveWindows.SetActive(false);
    }
    /// <summary>
    /// 推出编辑
    /// </summary>
    public void QuitEdit()
    {
        UguiMessageBox.Show("提示", "您确定要退出自定义波导线功能吗？", UguiMessageButtonStyle.OkAndCancel, (UBtn) =>
        {
            if (UBtn == UguiMessageButton.OK)
            {
                SetStateNone();

                EditWindows.SetActive(false);


                if (!IsModify)
                {
                    SaveComplete();
                }
                else
                {
                    for (int i = 0; i < BodaxianList.Count; i++)
                    {
                        if (BodaxianList[i].Name == BodaxianName)
                        {
                            BodaxianList[i] = new BodaxianData(BodaxianName, DrawInit.GetPointsPositions(), BodaxianList[i].LineTexture, BodaxianList[i].Height, BodaxianList[i].Up, DrawInit.IsClosed, BodaxianList[i].Canvas3D);
                            SaveComplete();
                            break;
                        }
                    }
                }
            }
        });
    }
    #endregion

    #region 波导线列表
    /// <summary>
    /// 显示列表
    /// </summary>
    public void ShowBodaxianListWindows()
    {
        Windows.gameObject.SetActive(false);
        BodaxianListWindows.SetActive(true);
        GlobalClass.ClearList(BodaxianUIList);
        for (int i = 0; i < BodaxianList.Count; i++)
        {
            GameObject UI = Instantiate(Resources.Load("Item")) as GameObject;
            UI.name = BodaxianList[i].Name;
            UI.transform.Find("Name").GetComponent<Text>().text = BodaxianList[i].Name;
            UI.transform.Find("Delete").GetComponent<UIEvent>().OnClick += DeleteBodaxian;
            UI.transform.Find("Edit").GetComponent<UIEvent>().OnClick += EditBodaxian;

            UI.transform.SetParent(BodaxianUIList, false);
        }

    }
    /// <summary>
    /// 关闭列表
    /// </summary>
    public void CloseBodaxianListWindows()
    {
        Windows.gameObject.SetActive(true);
        BodaxianListWindows.SetActive(false);
    }
    /// <summary>
    /// 删除波导线
    /// </summary>
    public void DeleteBodaxian(GameObject Item)
    {
        for (int i = 0; i < BodaxianList.Count; i++)
        {
            if (BodaxianList[i].Name == Item.name)
            {
                BodaxianList[i].DeleteBodaxian();
                BodaxianList.RemoveAt(i);
                break;
            }
        }
        Destroy(Item);
    }

    /// <summary>
    /// 编辑波导线
    /// </summary>
    /// <param name="Item"></param>
    public void EditBodaxian(GameObject Item)
    {
        BodaxianListWindows.SetActive(false);
        CreatBodaxianSumbit();
        for (int i = 0; i < BodaxianList.Count; i++)
        {
            if (BodaxianList[i].Name == Item.name)
            {
                BodaxianList[i].EditBodaxian();
                DrawInit.Reset(BodaxianList[i].Points, BodaxianList[i].Up, BodaxianList[i].IsClose);
                break;
            }
        }
        BodaxianName = Item.name;
        IsModify = true;

    }
    #endregion
    /// <summary>
    /// 更改材质
    /// </summary>
    /// <param name="Tex"></param>
    public void ChangeTexture(GameObject target,Texture2D Tex)
    {
        for (int i = 0; i < BodaxianList.Count; i++)
        {
            if(BodaxianList[i].Name == target.name)
            {
                BodaxianList[i].ChangeTexture(Tex);
                break;
            }
        }
    }
}


public class BodaxianData
{
    /// <summary>
    /// 点集合
    /// </summary>
    public List<Vector3> Points;
    /// <summary>
    /// 线集合
    /// </summary>
    List<LineData2> BodaxianLines;
    /// <summary>
    /// 名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 波导线材质
    /// </summary>
    public Texture2D LineTexture;
    /// <summary>
    /// 波导线3D父物体
    /// </summary>
    public Transform Canvas3D;
    /// <summary>
    /// 波导线宽度
    /// </summary>
    public float Height;
    /// <summary>
    /// 是否闭合
    /// </summary>
    public bool IsClose;
    /// <summary>
    /// 方向向量
    /// </summary>
    public Vector3 Up;
    /// <summary>
    /// 波导线GameObject
    /// </summary>
    GameObject BodaxianGO;

    public BodaxianData(string _name, List<Vector3> _points, Texture2D _texture, float _height, Vector3 _up, bool _isclose, Transform _canvas3D)
    {
        Name = _name;
        Points = _points;
        LineTexture = _texture;
        Height = _height;
        IsClose = _isclose;
        Canvas3D = _canvas3D;
        Up = _up;
        CreatBodaxian();
    }
    /// <summary>
    /// 创建波导线
    /// </summary>
    public void CreatBodaxian()
    {
        BodaxianGO = new GameObject(Name);
        BodaxianGO.layer = LayerMask.NameToLayer("House");
        BodaxianGO.tag = "bodaxian";
        BodaxianGO.transform.SetParent(Canvas3D);
        BodaxianLines = new List<LineData2>();

        Material mat = new Material(Shader.Find("MyShader/Zhuan"));
        mat.color = Color.white;
        mat.mainTexture = LineTexture;
        float x = (1000) / (float)LineTexture.width;
        float y = (1000) / (float)LineTexture.height;
        mat.mainTextureScale = new Vector2(x, y);
        for (int i = 0; i < Points.Count; i++)
        {
            if (i == Points.Count - 1)
            {
                if (IsClose)
                {
                    BodaxianLines.Add(new LineData2(Points[i], Points[0], mat, Height / 1000, BodaxianGO.transform, Up));
                    BodaxianLines[i].LineGO.layer = LayerMask.NameToLayer("House");
                    BodaxianLines[i].LineGO.tag = "bodaxian";
                    LineCorner(BodaxianLines, Points[i]);
                    LineCorner(BodaxianLines, Points[0]);
                }
            }
            else
            {
                BodaxianLines.Add(new LineData2(Points[i], Points[i + 1], mat, Height/1000, BodaxianGO.transform, Up));
                BodaxianLines[i].LineGO.layer = LayerMask.NameToLayer("House");
                BodaxianLines[i].LineGO.tag = "bodaxian";
                LineCorner(BodaxianLines, Points[i]);
            }
        }

        BodaxianLines.Clear();
        //合并线框
        MeshFilter[] filters = BodaxianGO.GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[filters.Length];
        for (int i = 0; i < filters.Length; i++)
        {
            combine[i].mesh = filters[i].sharedMesh;
            combine[i].transform = filters[i].transform.localToWorldMatrix;
            UnityEngine.Object.Destroy((filters[i]).gameObject);
        }
        MeshFilter filter = BodaxianGO.GetComponent<MeshFilter>();
        if (filter == null)
        {
            filter = BodaxianGO.AddComponent<MeshFilter>();
        }

        filter.mesh = new Mesh();
        BodaxianGO.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true);

        BodaxianGO.gameObject.SetActive(true);

        MeshRenderer Render = BodaxianGO.GetComponent<MeshRenderer>();
        if (Render == null)
        {
            Render = BodaxianGO.AddComponent<MeshRenderer>();
        }
        Render.material = mat;

        BodaxianGO.AddComponent<MeshCollider>();
    }
    /// <summary>
    /// 删除波导线
    /// </summary>
    public void DeleteBodaxian()
    {
        UnityEngine.Object.Destroy(BodaxianGO);
    }
    /// <summary>
    /// 编辑波导线
    /// </summary>
    public void EditBodaxian()
    {
        UnityEngine.Object.Destroy(BodaxianGO);
    }
    /// <summary>
    /// 更改材质
    /// </summary>
    /// <param name="Tex"></param>
    public void ChangeTexture(Texture2D Tex)
    {
        LineTexture = Tex;
        Material mat = BodaxianGO.GetComponent<MeshRenderer>().material;
        mat.mainTexture = LineTexture;
        float x = (1000) / (float)LineTexture.width;
        float y = (1000) / (float)LineTexture.height;
        mat.mainTextureScale = new Vector2(x, y);
    }



    /// <summary>
    /// 边角处理
    /// </summary>
    /// <param name="tempLines"></param>
    /// <param name="point"></param>
    private void LineCorner(List<LineData2> tempLines, Vector3 point)
    {
        GameObject go = new GameObject();
        go.transform.up = Up;
        Transform planeTransform = go.transform;
        List<LineData2> lines = new List<LineData2>();
        for (int i = 0; i < tempLines.Count; i++)
        {
            if (tempLines[i].EndPoint == point)
            {
                tempLines[i].IsReverse = true;
                lines.Add(tempLines[i]);
            }
            else if (tempLines[i].StartPoint == point)
            {
                tempLines[i].IsReverse = false;
                lines.Add(tempLines[i]);
            }
        }
        if (lines.Count == 2)
        {
            LineData2 r = lines[0];
            LineData2 l = lines[1];
            if (!lines[0].IsReverse)
            {
                r = lines[1];
                l = lines[0];
            }
            Vector3 pr0 = planeTransform.InverseTransformPoint(r.GetPointWorldSpace(r.p0));
            Vector3 pr3 = planeTransform.InverseTransformPoint(r.GetPointWorldSpace(r.p3));
            Vector3 pl0 = planeTransform.InverseTransformPoint(l.GetPointWorldSpace(l.p0));
            Vector3 pl3 = planeTransform.InverseTransformPoint(l.GetPointWorldSpace(l.p3));
            Vector3 interPoint;
            if (LineData.IntersectionPoint(pr0, pr3, pl0, pl3, out interPoint))
            {
                r.p3 = r.GetPointLocalSpace(planeTransform.TransformPoint(interPoint));
                l.p0 = l.GetPointLocalSpace(planeTransform.TransformPoint(interPoint));
            }
            else
            {
                r.ResetPosition("P3");
                l.ResetPosition("P0");
            }
            r.ChangeVertices();
            l.ChangeVertices();
        }

        UnityEngine.Object.Destroy(go);
    }

    /// <summary>
    /// 获取XML字符串
    /// </summary>
    /// <param name="Index"></param>
    /// <returns></returns>
    public string GetXMLString(int Index)
    {
        string xmlstr = "<xml type='bodaxian' points='List' texturename='bodaxian" + Index + ".jpg' bodaxianname='" + Name + "' height='" + Height + "' up='" + Up.ToString("0.000000") + "' isclose='" + IsClose + "' productname='"+ LineTexture.name + "'/>";
        string tempList = Points[0].ToString("0.000000");
        for (int i = 1; i < Points.Count; i++)
        {
            tempList += "*" + Points[i].ToString("0.000000");
        }
        xmlstr = xmlstr.Replace("List", tempList);

        return xmlstr;
    }

    /// <summary>
    /// 获取XML数据
    /// </summary>
    /// <param name="Node"></param>
    /// <returns></returns>
    public static BodaxianData GetBodaxianData(XmlNode Node, Texture2D Tex)
    {
        string _name = Node.Attributes["bodaxianname"].Value;
        float _height = float.Parse(Node.Attributes["height"].Value);
        Vector3 _up = GlobalClass.StringToVector3(Node.Attributes["up"].Value);
        bool _isclose = bool.Parse(Node.Attributes["isclose"].Value);
        List<Vector3> _points = new List<Vector3>();
        string[] points = Node.Attributes["points"].Value.Split('*');
        for (int i = 0; i < points.Length; i++)
        {
            _points.Add(GlobalClass.StringToVector3(points[i])); 
        }
        return new BodaxianData(_name, _points, Tex, _height, _up, _isclose, BodaxianController.Init.Canvas3D.transform);
    }



}
