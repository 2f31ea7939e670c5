/*
 * Plain data holders for orders, paving templates, colors, products and their accessories,
 * favorites, menu nodes, cases, effects, videos, scenes, plans and VR records, each filled through
 * a constructor that assigns every field. Most are structs, so assignment copies the fields, while
 * the arrays, lists and Unity object references inside them stay shared between copies.
 * ProductData and PeiJian keep raw relative image paths private and expose full paths through
 * properties that prepend a base directory from GlobalClass each time they are read. ProductData
 * also turns its stored price text into a display price using SettingController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;

//订单数据
public struct OrderData
{
    /// <summary>
    /// Identifier of the order, and the only value ToString returns.
    /// </summary>
    public string OrderId;
    /// <summary>
    /// 订单单号
    /// </summary>
    public string OrderNumber;
    /// <summary>
    /// 订单创建时间
    /// </summary>
    public string OrderTime;
    /// <summary>
    /// 订单总价
    /// </summary>
    public string OrderTotal;
    /// <summary>
    /// 订单支付方式
    /// </summary>
    public string OrderPay;
    /// <summary>
    /// 订单状态
    /// </summary>
    public string OrderState;
    /// <summary>
    /// 订单来源方式（0手机端，1pad端，2备用）
    /// </summary>
    public string OrderWay;
    /// <summary>
    /// 订单备注信息（可空）
    /// </summary>
    public string OrderNote;

    /// <summary>
    /// Small and large order image paths are stored exactly as given, with no base directory added,
    /// unlike the path properties of ProductData.
    /// </summary>
    public string OrderMinImage;

    public string OrderBigImage;

    /// <summary>
    /// Customer name, phone and address are plain text copied from the constructor; no format is
    /// checked.
    /// </summary>
    public string CustomerName;

    public string CustomerPhone;

    public string CustomerAddress;
    /// <summary>
    /// Arguments map one to one onto the fields in declaration order, and every field is assigned.
    /// </summary>
    public OrderData(string _id,string _number,string _time,string _total,string _pay,string _state,string _way,string _note,string _minimage,string _bigimage,string _cname,string _cphone,string _caddress)
    {
        OrderId = _id;
        OrderNumber = _number;
        OrderTime = _time;
        OrderTotal = _total;
        OrderPay = _pay;
        OrderState = _state;
        OrderWay = _way;
        OrderNote = _note;
        OrderMinImage = _minimage;
        OrderBigImage = _bigimage;
        CustomerName = _cname;
        CustomerPhone = _cphone;
        CustomerAddress = _caddress;
    }
    /// <summary>
    /// String conversion yields only the id, not the other fields.
    /// </summary>
    public override string ToString()
    {
        return OrderId;
    }
}

//定制铺装模型数据
public struct PavingTemplateData
{
    /// <summary>
    /// Name, image path and type of a paving template, all kept as text; ToString gives Mode_Name.
    /// </summary>
    public string Mode_Name;
    public string Mode_Ipath;
    public string Mode_Type;
    public PavingTemplateData(string mode_name,string mode_ipath,string mode_type)
    {
        Mode_Name = mode_name;
        Mode_Ipath = mode_ipath;
        Mode_Type = mode_type;
    }
    public override string ToString()
    {
        return Mode_Name;
    }
}

//铺装颜色数据
public class PColorData
{
    /// <summary>
    /// 颜色类型
    /// </summary>
    public string Id;
    /// <summary>
    /// 颜色名称
    /// </summary>
    public string ColorName;
}

//碰花数据
public struct PinhuaData
{
    /// <summary>
    /// Texture and scene object are Unity references, so copies of this struct point at the same
    /// texture and GameObject.
    /// </summary>
    public Texture2D Image;
    public GameObject PinhuaObject;
    public PinhuaData(Texture2D _image,GameObject _pinhuaObject)
    {
        Image = _image;
        PinhuaObject = _pinhuaObject;
    }
}

//方案数据
public struct PlanData
{
    /// <summary>
    /// Plan_Path and Plan_Time are stored as raw text; ToString gives Plan_Id.
    /// </summary>
    public string Plan_Id;
    public string Plan_Name;
    public string Scene_Number;
    public string Plan_Path;
    public string Plan_Time;
    public PlanData(string plan_id, string plan_name, string scene_number, string plan_path, string plan_time)
    {
        Plan_Id = plan_id;
        Plan_Name = plan_name;
        Scene_Number = scene_number;
        Plan_Path = plan_path;
        Plan_Time = plan_time;
    }
    public override string ToString()
    {
        return Plan_Id;
    }
}

//产品数据
public struct ProductData
{
    /// <summary>
    /// 产品Id
    /// </summary>
    public string Id;
    /// <summary>
    /// 产品所属目录Id
    /// </summary>
    public string ParentId;
    /// <summary>
    /// 产品类型(灯具/家具/定制)
    /// </summary>
    public string Type;
    /// <summary>
    /// 产品条形码
    /// </summary>
    public string Number;
    /// <summary>
    /// 产品英文名称
    /// </summary>
    public string USName;
    /// <summary>
    /// 产品中文名称
    /// </summary>
    public string ZHName;
    /// <summary>
    /// 产品小效果图地址
    /// </summary>
    public string MinXGPath { 
        // Always prefixes the general product directory, whatever ParentId is, unlike MinPath,
        // PavPath and BigPath.
        get {
            string headpath = GlobalClass.GetProduct_Path();
            return headpath + "/" + _minxgpath;
        }
    }
    /// <summary>
    /// Relative path set only by the constructor and read only through MinXGPath.
    /// </summary>
    string _minxgpath;

    /// <summary>
    /// 产品小图地址
    /// </summary>
    public string MinPath
    {
        get
        {
            string headpath;
            // The base directory depends on ParentId: a value equal to GlobalClass.UserProductPid
            // selects the user product directory, the literal "Dir" selects the directory import
            // path, and anything else selects the general product directory.
            if (this.ParentId == GlobalClass.UserProductPid)
                headpath = GlobalClass.GetUserProduct_Path();  //产品库里的路径有前缀，产品方案库里的路径有前缀
            else if(this.ParentId=="Dir")
                headpath = GlobalClass.GetUser_DirImportPath();
            else
                headpath=GlobalClass.GetProduct_Path();
            // Base and relative path are joined with a single slash, so an empty relative path
            // yields the base directory followed by a slash.
            return headpath + "/" + _minpath;
        }
    }

    /// <summary>
    /// Relative small-image path, exposed only through MinPath.
    /// </summary>
    string _minpath;
    /// <summary>
    /// 产品铺装图地址
    /// </summary>
    public string PavPath { 
        get {
            string headpath;
            // Same three-way base directory choice as MinPath, applied to the paving image path.
            if (this.ParentId == GlobalClass.UserProductPid)
                headpath = GlobalClass.GetUserProduct_Path();  //产品库里的路径有前缀，产品方案库里的路径有前缀
            else if (this.ParentId == "Dir")
                headpath = GlobalClass.GetUser_DirImportPath();
            else
                headpath = GlobalClass.GetProduct_Path();
            return headpath + "/" + _pavpath;
        }
    }
    string _pavpath;
    /// <summary>
    /// 产品大尺寸址路
    /// </summary>
    public string BigPath
    {
        get {
            string headpath;
            if (this.ParentId == GlobalClass.UserProductPid)
                headpath = GlobalClass.GetUserProduct_Path();  //产品库里的路径有前缀，产品方案库里的路径有前缀
            else if (this.ParentId == "Dir")
                headpath = GlobalClass.GetUser_DirImportPath();
            else
                headpath = GlobalClass.GetProduct_Path();
            // An empty _bigpath falls back to the paving image: _bigpath "" and _pavpath "a.png"
            // give headpath + "/a.png". The check compares against string.Empty only, so a null
            // _bigpath is not replaced and concatenates as empty.
            string bigpath = (_bigpath == string.Empty? _pavpath:_bigpath);
            return headpath + "/" + bigpath;
        }
    }

    string _bigpath;

    /// <summary>
    /// 产品大小
    /// </summary>
    public string Size;
    /// <summary>
    /// 产品颜色
    /// </summary>
    public string Color;
    /// <summary>
    /// 产品材质
    /// </summary>
    public string Material;
    /// <summary>
    /// 产品数量
    /// </summary>
    public string Fnum;
    /// <summary>
    /// 产品标题1
    /// </summary>
    public string Ptitle;
    /// <summary>
    /// 产品标题2
    /// </summary>
    public string PPtitle;
    /// <summary>
    /// 产品价格
    /// </summary>
    public string Price;
    /// <summary>
    /// 显示价格类型
    /// </summary>
    public string PriceType;

    /// <summary>
    /// Price is text and must parse as a float; float.Parse throws on anything else, including the
    /// empty string GetEmpty stores, and it reads the decimal separator of the current culture.
    /// </summary>
    public float GetDisplayPrice()
    {
        float a = float.Parse(Price);
        // When SettingController.Type is "1" the price is scaled by SettingController.Multiple,
        // which must also parse: Price "100" with Multiple "1.5" gives 150. Any other Type returns
        // the parsed price unchanged.
        if (SettingController.Type == "1")    //换算清单报价开启，转换价格
            a = (float)(a * float.Parse(SettingController.Multiple));
        return a;
    }

    //Json版本的转换
    public static double GetDisplayPrice(double price)
    {
        // Double version for prices already parsed from JSON, with the same rule: 80 with Multiple
        // "0.9" gives 72. The input comes back unchanged when Type is not "1".
        if (SettingController.Type == "1")    //换算清单报价开启，转换价格
            price = (price * double.Parse(SettingController.Multiple));
        return price;
    }

    /// <summary>
    /// 产品介绍标题
    /// </summary>
    public string IntroduceTitle;
    /// <summary>
    /// 产品详细介绍
    /// </summary>
    public string Introduce;
    /// <summary>
    /// 产品所属场景类型
    /// </summary>
    public string[] Scene;
    /// <summary>
    /// 产品效果图片
    /// </summary>
    public string[] Effect;
    /// <summary>
    /// 产品案例图片
    /// </summary>
    public string[] Case;
    /// <summary>
    /// 产品效果视频
    /// </summary>
    public string[] Video;
    /// <summary>
    /// 铺装模型
    /// </summary>
    public string PutieModel;
    /// <summary>
    /// 产品小效果
    /// </summary>
    public List<string> Xiaoguo;
    /// <summary>
    /// 产品配件对象集合
    /// </summary>
    public List<PeiJian> Peijian;

    /// <summary>
    /// Path arguments go into the private backing fields, so only the composed properties expose
    /// them. The argument order (zhname before usname, number after them, price before pricetype
    /// before the titles) differs from the field declaration order, so callers must follow the
    /// parameter list.
    /// </summary>
    public ProductData(string id,string parentid, string type, string zhname,string usname,string number, string minxgpath, string minpath, string pavpath, string bigpath,string size, string color,
                        string material, string fnum, string price, string pricetype, string ptitle,string pptitle, string introducetitle, string introduce, string putiemodel, string[] scene,
                        string[] effect, string[] cases, string[] video, List<string> xiaoguo, List<PeiJian> peijian)
    {
        Id = id;
        ParentId = parentid;
        Type = type;
        ZHName = zhname;
        USName = usname;
        Number = number;
        _minxgpath = minxgpath;
        _minpath = minpath;
        _pavpath = pavpath;
        _bigpath = bigpath;
        Size = size;
        Color = color;
        Material = material;
        Fnum = fnum;
        Price = price;
        PriceType = pricetype;
        Ptitle = ptitle;
        PPtitle = pptitle;
        IntroduceTitle = introducetitle;
        Introduce = introduce;
        PutieModel = putiemodel;
        // Arrays and lists are stored by reference, so the struct shares them with the caller and
        // with its own copies.
        Scene = scene;
        Effect = effect;
        Case = cases;
        Video = video;
        Xiaoguo = xiaoguo;
        Peijian = peijian;
    }
    public override string ToString()
    {
        return Id;
    }
    /// <summary>
    /// Every string is empty and every array and list is null, so callers must null-check Scene,
    /// Effect, Case, Video, Xiaoguo and Peijian. Reading BigPath on this value gives a base
    /// directory plus a trailing slash.
    /// </summary>
    public static ProductData GetEmpty()
    {
        return new ProductData(string.Empty, string.Empty, string.Empty,string.Empty,string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,string.Empty, string.Empty, string.Empty, string.Empty, null,
                        null, null, null, null, null);
    }
}

/// <summary>
/// Accessory entry held in ProductData.Peijian; being a class, list entries are shared references
/// rather than copies.
/// </summary>
public class PeiJian
{
    /// <summary>
    /// 图片地址
    /// </summary>
    string _image;
    /// <summary>
    /// 配件图片全地址
    /// </summary>
    public string Image { get {
            // Always the general product directory, regardless of the owning product's ParentId.
            string headpath = GlobalClass.GetProduct_Path();
            return headpath + "/" + _image; } }
    /// <summary>
    /// 配件名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 配件尺寸
    /// </summary>
    public string Size;

    public PeiJian(string image, string name, string size)
    {
        _image = image;
        Name = name;
        Size = size;
    }
    public override string ToString()
    {
        return Name;
    }
}

//产品收藏数据
public struct ProductFavoriteData
{
    /// <summary>
    /// 数据Id
    /// </summary>
    public string Id;
    /// <summary>
    /// 产品Id
    /// </summary>
    public string Product_Id;
    /// <summary>
    /// 产品Id构造
    /// </summary>
    /// <param name="fid"></param>
    /// <param name="pid"></param>
    public ProductFavoriteData(string fid, string pid)
    {
        // fid becomes the favorite record's own Id and pid the referenced product's Id.
        Id = fid;
        Product_Id = pid;
    }
}

/// <summary>
/// Menu tree node linked to its parent through ParentId; ToString gives Id.
/// </summary>
public struct ProductMenuData
{
    /// <summary>
    /// 菜单Id
    /// </summary>
    public string Id;
    //<summary>
    // 菜单名称
    //</summary>
    public string Name;
    /// <summary>
    /// 父级Id
    /// </summary>
    public string ParentId;
    public string Prodiy;
    /// <summary>
    /// 菜单节点类型
    /// </summary>
    public string Type;
    public ProductMenuData(string _id, string _name, string _parentid, string _prodiy, string _type)
    {
        Id = _id;
        Name = _name;
        ParentId = _parentid;
        Prodiy = _prodiy;
        Type = _type;
    }
    public override string ToString()
    {
        return Id;
    }

    /// <summary>
    /// Static factory with every field empty; a struct cannot be null, so detect this value by
    /// comparing a field such as Id with string.Empty.
    /// </summary>
    public static ProductMenuData GetEmpty()
    {
        return new ProductMenuData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }
}

/// <summary>
/// Case entry with a thumbnail path in Image and a list of large images shared by reference.
/// </summary>
public struct CaseData
{
    public string Id;

    public string Name;
    //Image图片文件
    public string Image;

    public List<string> BigImages;

    public CaseData(string _id,string _name, string _image,List<string> _bigimages)
    {
        Id = _id;
        Name = _name;
        Image = _image;
        BigImages = _bigimages;
    }
}

/// <summary>
/// Same shape as CaseData: id, name, thumbnail and a shared list of large images.
/// </summary>
public struct EffectData
{
    public string Id;
    public string Name;
    //Image图片文件
    public string Image;
    public List<string> BigImages;
    public EffectData(string _id,string _name, string _image,List<string> _bigimages)
    {
        Id = _id;
        Name = _name;
        Image = _image;
        BigImages = _bigimages;
    }
}

/// <summary>
/// A class rather than a struct, so instances are passed by reference and changes to ProductIds or
/// VRImages are seen through every holder.
/// </summary>
public class SceneAtData
{
    public string Id;
    public string[] ProductIds;
    public string Title;
    public string Type;

    public string ImagePath;

    public string Host;
    public string[] VRImages;
    public SceneAtData(string _id, string[] _productids, string _title,string _type, string _imagepath, string _host, string[] _vrimages)
    {
        Id = _id;
        ProductIds = _productids;
        Title = _title;
        Type = _type;
        ImagePath = _imagepath;
        Host = _host;
        VRImages = _vrimages;
    }
}

/// <summary>
/// Video entry that pairs a thumbnail path with a video file path, both as text.
/// </summary>
public struct VideoData
{
    public string Id;
    public string Name;
    //Image图片文件
    public string Image;
    public string VideoFile;
    public VideoData(string _id,string _name, string _image,string _videofile)
    {
        Id = _id;
        Name = _name;
        Image = _image;
        VideoFile = _videofile;
    }
}

//数据类型
public struct SceneData
{
    /// <summary>
    /// 条码
    /// </summary>
    public string Scene_Number;

    /// <summary>
    /// 修图路径
    /// </summary>
    public string Scene_Image;

    /// <summary>
    /// 文件地址
    /// </summary>
    public string Scene_Path;

    /// <summary>
    /// 数据Id
    /// </summary>
    public string Scene_ID;

    /// <summary>
    /// 是否开启720度
    /// </summary>
    public string Istour;

    /// <summary>
    /// 场景面积
    /// </summary>
    public string Area;

    /// <summary>
    /// 场景权限
    /// </summary>
    public string VIP;
    /// <summary>
    /// 优惠券文本
    /// </summary>
    public string Scene_Text;
    /// <summary>
    /// 场景类型（挡潮浪前还是挡潮浪后）
    /// </summary>
    public int Type;
    /// <summary>
    /// 场景版本
    /// </summary>
    public string Version;
    /// <summary>
    /// Full constructor; Type is the only numeric field, while Istour, Area, VIP and Version stay
    /// as text.
    /// </summary>
    public SceneData(string id, string number, string image, string path, string istour, string area, string vip,string text,int type,string version)
    {
        Scene_ID = id;
        Scene_Number = number;
        Scene_Image = image;
        Scene_Path = path;
        Istour = istour;
        Area = area;
        VIP = vip;
        Scene_Text = text;
        Type = type;
        Version = version;
    }
    /// <summary>
    /// Shorter constructor for callers without text, type or version: Scene_Text and Version become
    /// empty strings and Type becomes 0.
    /// </summary>
    public SceneData(string id, string number, string image, string path, string istour, string area, string vip)
    {
        Scene_ID = id;
        Scene_Number = number;
        Scene_Image = image;
        Scene_Path = path;
        Istour = istour;
        Area = area;
        VIP = vip;
        Scene_Text = string.Empty;
        Type = 0;
        Version = string.Empty;
    }
    /// <summary>
    /// Instance method, so it needs an existing value, yet it ignores that value and returns a new
    /// one with every string empty and Type 0.
    /// </summary>
    public SceneData GetEmpty()
    {
        return new SceneData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }
    /// <summary>
    /// String conversion yields only Scene_ID.
    /// </summary>
    public override string ToString()
    {
        return Scene_ID;
    }

}

//vr数据
public struct UserVRData
{
    /// <summary>
    /// Id, scene number, creation time, image, URL and type are all stored as text; ToString gives
    /// Id.
    /// </summary>
    public string Id;
    public string SceneNumber;
    public string CreatTime;
    public string Image;
    public string Url;
    public string Type;
    public UserVRData(string _id,string _scenenumber,string _creattime,string _image,string _url,string _type)
    {
        Id = _id;
        SceneNumber = _scenenumber;
        CreatTime = _creattime;
        Image = _image;
        Url = _url;
        Type = _type;
    }
    public override string ToString()
    {
        return Id;
    }
}
