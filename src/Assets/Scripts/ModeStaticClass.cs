/*
 * Defines ZhuanFeng, a five-integer record with a comma-separated text form, and ModeStaticClass,
 * the per-scene singleton that sets up a freshly loaded scene. Start unloads the scene named in
 * GlobalClass.UnLoadSceneName and registers itself as ModeClass, destroying itself if another
 * instance is already registered. It then activates the open scene, hides the roots of the scene
 * named in HideSceneName, and reassigns shaders, either from the ShaderNames list or by walking
 * the sibling objects. It then instantiates the PublicMode prefab and either a VR controller or a
 * role-dependent canvas, and finally maps location markers to panoramic positions. Other code
 * reaches the scene through ModeClass, for example through LocationObject, IsPanoramic and
 * GetGameObject.
 */
using Dest.Math;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// 转缝存储结构体
/// </summary>
public struct ZhuanFeng
{
    public int ZFWidth;
    public int ZFType;
    public int TypeWidth;
    public int TypeDirection;
    public int ColorIndex;
    public ZhuanFeng(int _zfwidth, int _zftype, int _typewidth, int _typedirection, int _colorindex)
    {
        this.ZFWidth = _zfwidth;
        this.ZFType = _zftype;
        this.TypeWidth = _typewidth;
        this.TypeDirection = _typedirection;
        this.ColorIndex = _colorindex;
    }
    /// <summary>
    /// The field order is the one StringToZhuanFeng reads back. For example, (3,1,0,2,5) becomes
    /// "3,1,0,2,5".
    /// </summary>
    public override string ToString()
    {
        return this.ZFWidth.ToString() + "," + this.ZFType.ToString() + "," + this.TypeWidth.ToString() + "," + this.TypeDirection.ToString() + "," + this.ColorIndex.ToString();
    }
    /// <summary>
    /// A null or empty string gives all zeros. So does any parse error or having fewer than five
    /// fields, because the exception is swallowed before zf is replaced, so no partial values are
    /// kept. Fields after the fifth are ignored.
    /// </summary>
    public static ZhuanFeng StringToZhuanFeng(string ZFString)
    {
        ZhuanFeng zf = new ZhuanFeng(0, 0, 0, 0, 0);
        if (!string.IsNullOrEmpty(ZFString))
        {
            string[] strings = ZFString.Split(',');
            try
            {
                zf = new ZhuanFeng(int.Parse(strings[0]), int.Parse(strings[1]), int.Parse(strings[2]), int.Parse(strings[3]), int.Parse(strings[4]));
            }
            catch
            {

            }
        }
        return zf;

    }
}

/// <summary>
/// 模型静态控制脚本
/// </summary>
public class ModeStaticClass : MonoBehaviour
{
    public static ModeStaticClass ModeClass;           //静态标识
    public GameObject LocationObject;                  //场景标识对象
    [Header("记录模型使用的shader名称")]
    public ModeShaders[] ShaderNames;                //模型shader
    [Header("平面场景阴影")]
    public RawImage Shadow;                             //阴影Image
    [Header("平面场景地面反射")]
    public RawImage Reflection;                         //地面反射
    [Header("平面场景墙面反射")]
    public RawImage WallReflection;                     //墙面反射
    [Header("720场景阴影")]
    public GameObject ShadowGO;                         //阴影Image
    [Header("720场景地板反射")]
    public GameObject FloorReflectionGO;                  //地面反射
    [Header("720场景墙面反射")]
    public GameObject WallReflectionGO;                  //墙面反射
    [Header("场景漫游焦点")]
    public GameObject[] MoveFocusList = new GameObject[0];//漫游焦点列表
    [Header("720场景地面反射强度")]
    public float ReflectionDepth = 0.5f;                //地面反射强度
    [Header("720场景墙面反射强度")]
    public float WallReflectionDepth = 0.5f;            //墙面反射强度
    [Header("是否启用阴影")]
    public bool IsEnableShadow = true;                      //是否启用阴影
    [Header("是否是全景场景（勾选为全景，不勾选不是全景）")]
    public bool IsPanoramic;                                //是否是全景场景
    [Header("是否是配石宝场景（勾选为配石宝场景，不勾选不是配石宝场景）")]
    public bool IsPSB;                                      //是否是配石宝场景
    public CameraOrbit CameraOrbitController;           //属于此场景的相机镜头对象
    public Transform ModeParent;                        //家具的数据载体
    public Dictionary<string, ZhuanFeng> HaveZhuanFeng = new Dictionary<string, ZhuanFeng>();//记录场景包含转缝
    /// <summary>
    /// Rebuilt on every Start by FocusPositionToPanoramic. It is left empty unless the scene is
    /// panoramic with an inside-rotating camera.
    /// </summary>
    public Dictionary<string, Vector2> FocusToPanoramic;   //记录焦点位置与全景漫游位置的对应关系
    /// <summary>
    /// 焦点被点击事件
    /// </summary>
    public delegate void FocusClickEventHandler(Button Btn);
    public event FocusClickEventHandler Focus_Click;
    /// <summary>
    /// Forwards the click to subscribers. With none subscribed, it does nothing.
    /// </summary>
    public void FocusBtnClick(Button Btn)
    {
        if (Focus_Click != null)
        {
            Focus_Click(Btn);
        }
    }
    /// <summary>
    /// 获取场景模型中名称为GOName的物体
    /// </summary>
    /// <param name="GOName"></param>
    /// <returns></returns>
    public GameObject GetGameObject(string GOName)
    {
        Transform Target = ModeParent.transform.Find(GOName);
        if (Target != null)
        {
            return Target.gameObject;
        }
        else
        {
            Transform[] Childs = ModeParent.GetComponentsInChildren<Transform>();
            for (int i = 0; i < Childs.Length; i++)
            {
                if (Childs[i].name == GOName)
                {
                    return Childs[i].gameObject;
                }
            }
            return null;
        }
        
    }

    /// <summary>
    /// 初始化工作
    /// </summary>
    void Start()
    {
        // These values override whatever was set in the Inspector.
        ReflectionDepth = 0.05f;
        WallReflectionDepth = 0.2f;

        // Every shader pass and GetGameObject work on the siblings under this parent.
        ModeParent = this.transform.parent;

        //场景加载完毕后关闭加载画面
        UguiWaitingBox.Close();

        //清除已经加载的场景
        ClearScene();

        //设置场景静态实例
        if (ModeClass == null)
        {
            ModeClass = this;
        }
        else
        {
            //和已有的静态变量冲突，则删除
            Destroy(this.gameObject);
            // A duplicate skips the rest of Start, so no canvas or prefab is created twice.
            return;
        }
        //隐藏之前的场景
        HideOldScene();

        //如果没有记录模型Shader则默认以Mode节点下所有的模型为转缝模型
        if (ShaderNames == null || ShaderNames.Length == 0)
        {
            StartMode();
        }
        else
        {
            //如果有shader记录信息则依据记录的shader类型设置模型shader
            SetModeShader();
        }

        //加载商城流程控制器
        GameObject.Instantiate(Resources.Load("PublicMode"));


        //根据场景不同加载不同的canvas
        if (IsPanoramic && CameraOrbitController != null && CameraOrbitController.RotationType == CameraRotationType.Inside && GlobalClass.IsEnableVR())
        {
            //VR场景
            GameObject VRShow = GameObject.Instantiate(Resources.Load("VRShowController")) as GameObject;
            //VRController重新实例化Canvas避免UI出问题
            VRShow.GetComponent<VRShowController>().UI = GameObject.Instantiate(Resources.Load("Canvas")) as GameObject;
            VRShow.GetComponent<VRShowController>().MainCamera = CameraOrbitController.gameObject;
            UIController.UIObject.VRButton.SetActive(true);
            UIController.UIObject.VRButton.GetComponent<ButtonClick>().ButtonOnClick += VRShow.GetComponent<VRShowController>().ShowVR;
        }
        else
        {
            //普通场景
            if (UserDataHelper.Role=="1")
            {
                GameObject.Instantiate(Resources.Load("Canvas1"));
            }
            else
            {
                GameObject.Instantiate(Resources.Load("Canvas"));
            }
            //如果不支持VR则隐藏投屏按钮
            UIController.UIObject.VRButton.SetActive(false);
        }
        //记录场景中定位响应演示的全景位置
        FocusPositionToPanoramic();
    }
    /// <summary>
    /// 将焦点位置转换为全景模式下的位置，并记录焦点与全景漫游位置的对应关系
    /// </summary>
    private void FocusPositionToPanoramic()
    {
        FocusToPanoramic = new Dictionary<string, Vector2>();
        if (IsPanoramic && CameraOrbitController != null && CameraOrbitController.RotationType == CameraRotationType.Inside)
        {
            for (int i = 0; i < LocationObject.transform.childCount; i++)
            {
                Transform Temp = LocationObject.transform.GetChild(i);
                try
                {
                    //全景模式记录焦点对应的漫游位置
                    if (!FocusToPanoramic.ContainsKey(Temp.name))
                    {
                        Vector2 Screenposition = FocusPosition.PositionToPanoramic(Temp.position, CameraOrbitController.gameObject);
                        Debug.Log(Temp.name + ":" + Temp.position + ":" + CameraOrbitController.gameObject.transform.position);
                        FocusToPanoramic.Add(Temp.name, Screenposition);
                    }
                }
                catch
                {

                }
            }
        }
    }

    /// <summary>
    /// 清除已经加载的全部场景
    /// </summary>
    private void ClearScene()
    {
        //将第一次加载的场景名称记录，在之后加载之中进行清除
        //当加载判断要移除的场景名不为空时将场景移除，待停显场景加载完成前将上一个场景移除
        if (SceneManager.GetSceneByName(GlobalClass.UnLoadSceneName).isLoaded)
        {
            Debug.Log(GlobalClass.UnLoadSceneName);
            SceneManager.UnloadScene(GlobalClass.UnLoadSceneName);
            GlobalClass.UnLoadSceneName = string.Empty;
        }
    }

    /// <summary>
    /// 隐藏之前的场景
    /// </summary>
    private void HideOldScene()
    {
        //如果存在之前的场景则将之前的停显
        if (GlobalClass.OpenSceneName != string.Empty)
        {
            try
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(GlobalClass.OpenSceneName));
                //当有待停显的场景存在时，将其下的物体全部停显
                Scene HideScene = SceneManager.GetSceneByName(GlobalClass.HideSceneName);
                if (HideScene.IsValid())
                {
                    GameObject[] RootGO = HideScene.GetRootGameObjects();
                    foreach (GameObject Temp in RootGO)
                    {
                        Temp.SetActive(false);
                    }
                }
            }
            catch
            {

            }
        }
    }
    /// <summary>
    /// 设置模型的shader
    /// </summary>
    public void SetModeShader()
    {
        for (int i = 0; i < ShaderNames.Length; i++)
        {
            ModeShaders StaticMode = ShaderNames[i];
            GameObject RendererTarget = StaticMode.Mode;
            if (RendererTarget.GetComponent<MeshRenderer>() != null)
            {
                Material Target = RendererTarget.GetComponent<MeshRenderer>().material;
                Target.shader = Shader.Find(StaticMode.ShaderName);
            }
            else if (RendererTarget.GetComponent<RawImage>() != null)
            {
                RendererTarget.GetComponent<RawImage>().material.shader = Shader.Find(StaticMode.ShaderName);
            }
        }

        //转缝模型控制
        Transform Target1 = this.transform.parent ;
        for (int i = 0; i < Target1.childCount; i++)
        {
            GameObject Target2 = Target1.GetChild(i).gameObject;
            if (Target2.layer == LayerMask.NameToLayer("House"))
            {
                if (CameraOrbitController == null)
                {
                    Target2.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                }
                else
                {
                    if (CameraOrbitController.RotationType == CameraRotationType.Inside)
                    {
                        //设置模型转缝效果
                        Target2.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                    }
                    else
                    {
                        //设置模型转缝效果
                        Target2.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/ZhuanDiffuse");
                    }
                }
                Material Target3 = Target2.GetComponent<MeshRenderer>().material;
                Target3.SetFloat("_OpenZF", 0);
            }
        }

        //设置天空盒
        RenderSettings.skybox.shader = Shader.Find("Skybox/Procedural");
    }

    /// <summary>
    /// 开始处理场景shader
    /// </summary>
    public void StartMode()
    {
        //全景反射平面设置
        if (IsPanoramic)
        {
            Transform Target = LocationObject.transform.parent.parent;
            for (int i = 0; i < Target.childCount; i++)
            {
                GameObject TargetGo = Target.GetChild(i).gameObject;
                if (TargetGo.GetComponent<MeshRenderer>() != null)
                {
                    if (TargetGo == FloorReflectionGO || TargetGo == WallReflectionGO)
                    {
                        Target.GetChild(i).GetComponent<MeshRenderer>().material.shader = Shader.Find("Sprites/Default");
                    }
                    else
                    {
                        Target.GetChild(i).GetComponent<MeshRenderer>().material.shader = Shader.Find("Unlit/Transparent");
                    }

                }
            }
        }

        //设置天空盒
        RenderSettings.skybox.shader = Shader.Find("Skybox/Procedural");

        //设置转缝模型shader
        Transform Target1 = this.transform.parent ;
        for (int i = 0; i < Target1.childCount; i++)
        {
            GameObject Target2 = Target1.GetChild(i).gameObject;
            if (Target2.layer == LayerMask.NameToLayer("House") && Target2.GetComponent<MeshRenderer>() != null)
            {
                if (CameraOrbitController == null)
                {
                    //设置模型转缝效果
                    Target2.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                }
                else
                {
                    if (CameraOrbitController.RotationType == CameraRotationType.Inside)
                    {
                        //设置模型转缝效果
                        Target2.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/Zhuan");
                    }
                    else
                    {
                        //设置模型转缝效果
                        Target2.GetComponent<MeshRenderer>().material.shader = Shader.Find("MyShader/ZhuanDiffuse");
                    }
                }
                Target2.GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
            }
            else
            {
                SetShader(Target1.GetChild(i));
            }
        }

        // Destroy takes effect at the end of the frame, so childCount and the indexes stay stable
        // while this loop removes the ZhuanFeng-layer objects.
        for(int i =0; i < Target1.childCount; i++)
        {
            GameObject Target2 = Target1.GetChild(i).gameObject;
            if (Target2.layer == LayerMask.NameToLayer("ZhuanFeng"))
            {
                Destroy(Target2);
            }
        }
    }

    /// <summary>
    /// 设置Shader
    /// </summary>
    /// <param name="Target"></param>
    private void SetShader(Transform Target)
    {
        if (Target.GetComponent<MeshRenderer>() != null)
        {
            Material[] Target1 = Target.GetComponent<MeshRenderer>().materials;
            for (int i = 0; i < Target1.Length; i++)
            {
                Target1[i].shader = Shader.Find(Target1[i].shader.name);
            }
        }
        for (int i = 0; i < Target.childCount; i++)
        {
            SetShader(Target.GetChild(i));
        }
    }

    /// <summary>
    /// Drops the references to the scene's shadow and reflection objects when this component is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        Shadow = null;
        Reflection = null;
        FloorReflectionGO = null;
        WallReflectionGO = null;
        ShadowGO = null;
    }
}
