/*
 * Holds the app's shared static state: base server addresses, the local folder layout, the device
 * identity, and catalog data loaded from XML. Path getters pass through GetPath, so reading a path
 * also creates its folder. Brand and user folders depend on UserDataHelper.Brand and User_Name.
 * Each loader reads one XML file through LoadNodes, builds a new collection, and assigns it to its
 * static field in a single step, so readers see either the old set or the new one. Parsing helpers
 * turn attribute strings into vectors, colors and URL pieces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Win32;
using UnityEngine;

namespace WELLELOR
{
    public class GlobalClass : MonoBehaviour
    {

        static string _persistentDataPath;
        public static string persistentDataPath
        {
            get
            {
                // Computed and cached on first read; the directory is created at that point.
                if (string.IsNullOrEmpty(_persistentDataPath))
                {
                    _persistentDataPath = Application.persistentDataPath + "/WELLELOR";
                    if (!Directory.Exists(_persistentDataPath))
                    {
                        Directory.CreateDirectory(_persistentDataPath);
                    }
                }
                return _persistentDataPath;
            }
        }

        static string _networkURL = null;

        static string _netURL;

        public static string NetworkUrl
        {
            get
            {
                // Null or empty falls back to the built-in address, so assigning an empty string
                // restores the default on the next read.
                if (string.IsNullOrEmpty(_networkURL))
                {
                    _networkURL = "http://vip.kiosk-portal.example";
                }
                return _networkURL;
            }
            set
            {
                _networkURL = value;
            }
        }

        public static string NetworkApi
        {
            get
            {
                // Built on every read, so changing NetworkUrl also moves every API call.
                return NetworkUrl + "/bluecfront/api";
            }
        }

        static string _appUpdateURL = null;

        public static string AppUpdateUrl
        {
            get
            {
                // Same fallback rule as NetworkUrl.
                if (string.IsNullOrEmpty(_appUpdateURL))
                {
                    _appUpdateURL = "http://updates.kiosk-portal.example";
                }
                return _appUpdateURL;
            }
            set
            {
                _appUpdateURL = value;
            }
        }

        /// <summary>
        /// Group id sent with update checks and heartbeats.
        /// </summary>
        public static string Brand = "72";

        public static string AppVersion
        {
            get
            {
                return Application.version;
            }
        }

        public static string AppXmlPath
        {
            get
            {
                return persistentDataPath + "/appList.xml";
            }
        }

        public static string AppXmlTempPath
        {
            get
            {
                // Reading this creates the Temp folder as a side effect.
                return GetPath(persistentDataPath + "/Temp") + "/appList.xml";
            }
        }

        public static string FileVersionPath
        {
            get
            {
                return persistentDataPath + "/fileVersion";
            }
        }

        public static string UserFileXmlPath
        {
            get
            {
                return GetUser_FilePath() + "/advList.xml";
            }
        }

        public static string UpdateAppPath
        {
            get
            {
                // Located under Application.dataPath rather than under persistent data.
                return GetPath(Application.dataPath + "/UpdateApp");
            }
        }

        public static string GetApp_FilePath()
        {
            string configPath = persistentDataPath + "/Files";
            return GetPath(configPath);
        }

        public static string GetKiosk_FilePath()
        {
            string configPath = persistentDataPath + "/KioskFiles";
            return GetPath(configPath);
        }

        public static string GetApp_XmlFilePath()
        {
            string configPath = persistentDataPath + "/KioskFiles/xml";
            return GetPath(configPath);
        }

        public static string GetApp_TempPath()
        {
            string configPath = persistentDataPath + "/Temp";
            return GetPath(configPath);
        }

        public static string GetUser_FilePath()
        {
            string configPath = persistentDataPath + "/User";
            return GetPath(configPath);
        }

        public static string GetPath(string path)
        {
            // Directory.CreateDirectory also creates any missing parent folders, so nested paths
            // work on a fresh install.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// 清空List下的Childer
        /// </summary>
        /// <param name="List"></param>
        public static void ClearList(RectTransform List)
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink inside
            // this loop and every child is reached.
            for (int i = 0; i < List.childCount; i++)
            {
                Destroy(List.GetChild(i).gameObject);
            }
            // Detaching empties the hierarchy at once, so layout code and childCount stop seeing
            // the children before the deferred destroys run.
            List.DetachChildren();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 获取安装地址
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string UpdateFile(string version)
        {
            string Path = string.Empty;
            // Example: version "2.0.1" gives persistentDataPath + "/" + productName + "2.0.1.apk".
            Path = persistentDataPath + "/" + Application.productName + version + ".apk";
            return Path;
        }

        static string _devId;
        /// <summary>
        /// 获取Mac地址 
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            // Picks the first Ethernet adapter with a hardware address whose registry connection
            // entry has a PnpInstanceID starting with "PCI". Returns an empty string when none
            // matches, and null if anything throws, for example when the registry cannot be read.
            string physicalAddress = string.Empty;
            try
            {
                string sysType = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\";
                NetworkInterface[] nice = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in nice)
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet && adapter.GetPhysicalAddress().ToString().Length != 0)
                    {
                        string fRegistryKey = sysType + adapter.Id + "\\Connection";
                        RegistryKey rk = Registry.LocalMachine.OpenSubKey(fRegistryKey, false);
                        if (rk != null)
                        {
                            string fPnpInstanceID = rk.GetValue("PnpInstanceID", string.Empty).ToString();
                            if (fPnpInstanceID.Length > 3 && fPnpInstanceID.Substring(0, 3) == "PCI")
                            {
                                physicalAddress = adapter.GetPhysicalAddress().ToString();
                                break;
                            }
                        }
                    }
                }
                return physicalAddress;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// MD5加密 
        /// </summary>
        /// <param name="EncryptString"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string EncryptString)
        {
            MD5 m = new MD5CryptoServiceProvider();
            string EncryptResult = string.Empty;
            // ASCII encoding turns non-ASCII characters into '?' before hashing; the hex string
            // has its dashes removed and is lowercased to 32 characters.
            EncryptResult = BitConverter.ToString(m.ComputeHash(Encoding.ASCII.GetBytes(EncryptString))).Replace("-", string.Empty);
            return EncryptResult.ToLower();
        }

        public static string getDevId()
        {
            string devId = string.Empty;
            // Unity's per-device identifier; DevId writes it to a file so later reads come from
            // that file.
            devId = SystemInfo.deviceUniqueIdentifier;
            return devId;
        }

        public static string DevId
        {
            get
            {
                // Cached in memory after the first successful read.
                if (!string.IsNullOrEmpty(_devId))
                {
                    return _devId;
                }
                string devId = string.Empty;
                string path = persistentDataPath + "/DeviceId";
                // A file with the older ".txt" name is renamed to the current name before reading.
                if (File.Exists(path + ".txt"))
                {
                    File.Move(path + ".txt", path);
                }
                if (File.Exists(path))
                {
                    devId = ParsingXML(path);
                }
                // A missing file or unreadable content produces a new id, written as a small XML
                // document that ParsingXML reads back on later runs.
                if (string.IsNullOrEmpty(devId))
                {
                    devId = getDevId();
                    string appId = "<?xml version =\"1.0\" encoding=\"UTF-8\"?><note devid='" + devId + "'/>";
                    File.WriteAllText(path, appId);
                }
                _devId = devId;
                return devId;
            }
        }

        static string ParsingXML(string FilePath)
        {
            // Any failure to load the file, find the "note" node or read its devid attribute
            // leaves the result empty, which makes DevId regenerate the id.
            string devId = string.Empty;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(FilePath);
                XmlNode root = doc.SelectSingleNode("note");
                devId = root.Attributes["devid"].Value.Trim();
            }
            catch
            {

            }
            if (devId == "                                ")
            {
                devId = string.Empty;
            }
            return devId;
        }

        #region 模式名称
        /// <summary>
        /// Folder-name parts for mode images; for example, GetHuapianImage_Path ends in
        /// "ModeImage/Combination-huapian".
        /// </summary>
        public const string IrregularMode = "Irregular";
        public const string CombinationMode = "Combination";
        public const string ConventionMode = "Convention";
        public const string PinhuaMode = "Pinhua";
        public const string CombinationMode_zjbdx = "zjbdx";
        public const string CombinationMode_huapian = "huapian";
        #endregion

        #region 运行数据
        /// <summary>
        /// Platform flag read by IsEnableVR; VR stays off while this is Windows.
        /// </summary>
        public static FileDownloaded.AppPlatform App_Type = FileDownloaded.AppPlatform.Windows;
        public static bool IsTouch;
        /// <summary>
        /// 下载地址替换："旧;新|旧;新"
        /// </summary>
        public static string DownURLReplace = string.Empty;
        public static float AnimSpeed = 0.3f;
        public static Color SelectModeColor = new Color(0.6f, 0.8f, 1f, 1f);

        public static string OpenSceneName = string.Empty;
        public static string UnLoadSceneName = string.Empty;
        public static string HideSceneName = string.Empty;

        /// <summary>
        /// 自定义产品的目录Id
        /// </summary>
        public static string UserProductPid = "User";

        /// <summary>
        /// Filled by ResetProductContent and keyed by product cid.
        /// </summary>
        public static Dictionary<string, ProductData> Products;
        public static XmlNodeList ProductMenuNodes;
        /// <summary>
        /// Filled alongside Products; keyed by the cid of a product that has child products.
        /// </summary>
        public static Dictionary<string, FuLiaoData> FLS;
        public static XmlNodeList SceneTypeNodes;
        public static Hashtable SceneClicks = new Hashtable();
        public static HXLayoutTable HXLayout = new HXLayoutTable();
        public static List<LayoutMoveData> LayoutMoves;
        public static Dictionary<string, SceneAtData> Scenes;
        public static Dictionary<string, EffectData> Effects;
        public static Dictionary<string, CaseData> Cases;
        public static Dictionary<string, VideoData> Videos;

        /// <summary>
        /// 户型Id → zips.xml 中的户型 scene 节点
        /// </summary>
        public class HXLayoutTable : Dictionary<string, XmlNode>
        {
            /// <summary>
            /// Alias of ContainsKey.
            /// </summary>
            public bool Contains(string id)
            {
                return ContainsKey(id);
            }
        }

        /// <summary>
        /// 退出登录时清空数据
        /// </summary>
        public static void ClearMemory()
        {
            Products = null;
            ProductMenuNodes = null;
            FLS = null;
            SceneTypeNodes = null;
            SceneClicks = new Hashtable();
            // HXLayout is reset to an empty table rather than null, because GetLayoutMove reads
            // HXLayout.Count to decide whether to reload.
            HXLayout = new HXLayoutTable();
            LayoutMoves = null;
            Scenes = null;
            Effects = null;
            Cases = null;
            Videos = null;
            OpenSceneName = string.Empty;
            UnLoadSceneName = string.Empty;
            HideSceneName = string.Empty;
            // Unloads released assets and collects right away so the dropped catalog data is freed
            // now.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
        #endregion

        #region 路径
        /// <summary>
        /// 缓存目录（Temp 下，清理缓存时先删它再删 Temp）
        /// </summary>
        public static string GetApp_Temp()
        {
            string configPath = GetApp_TempPath() + "/Cache";
            return GetPath(configPath);
        }

        public static string GetBrand_FilePath()
        {
            // Uses UserDataHelper.Brand, not GlobalClass.Brand, so switching brand moves every
            // folder built on this path.
            string configPath = GetApp_FilePath() + "/" + UserDataHelper.Brand;
            return GetPath(configPath);
        }

        public static string GetBrand_TempPath()
        {
            string configPath = GetApp_TempPath() + "/" + UserDataHelper.Brand;
            return GetPath(configPath);
        }

        public static string GetXml_Path()
        {
            return GetPath(GetBrand_FilePath() + "/xml");
        }

        public static string GetProduct_Path()
        {
            return GetPath(GetBrand_FilePath() + "/product");
        }

        public static string GetAssetBunlde_Path()
        {
            return GetPath(GetBrand_FilePath() + "/AssetBundle");
        }

        public static string GetConventionImage_Path()
        {
            return GetPath(GetBrand_FilePath() + "/ModeImage/" + ConventionMode);
        }

        public static string GetIrregularImage_Path()
        {
            return GetPath(GetBrand_FilePath() + "/ModeImage/" + IrregularMode);
        }

        public static string GetPinhuaImage_Path()
        {
            return GetPath(GetBrand_FilePath() + "/ModeImage/" + PinhuaMode);
        }

        public static string GetHuapianImage_Path()
        {
            return GetPath(GetBrand_FilePath() + "/ModeImage/" + CombinationMode + "-" + CombinationMode_huapian);
        }

        public static string GetZjbdxImage_Path()
        {
            return GetPath(GetBrand_FilePath() + "/ModeImage/" + CombinationMode + "-" + CombinationMode_zjbdx);
        }

        public static string GetScene_Path()
        {
            return GetPath(GetApp_FilePath() + "/scene");
        }

        public static string GetHelp_Path()
        {
            return GetPath(GetApp_FilePath() + "/help");
        }

        /// <summary>
        /// 用户产品（下载的 user/用户名/）
        /// </summary>
        public static string GetUserProduct_Path()
        {
            // Downloaded user products live under Files, while GetUserPath folders live under
            // User; both are split per user name.
            return GetPath(GetApp_FilePath() + "/user/" + UserDataHelper.User_Name);
        }

        static string GetUserPath(string folder)
        {
            return GetPath(GetUser_FilePath() + "/" + UserDataHelper.User_Name + "/" + folder);
        }

        public static string GetUserPlan_Path()
        {
            return GetUserPath("Plan");
        }

        public static string GetUser_VRPath()
        {
            return GetUserPath("VR");
        }

        public static string GetUser_CloudPath()
        {
            return GetUserPath("Cloud");
        }

        public static string GetUser_DirImportPath()
        {
            return GetUserPath("DirImport");
        }

        public static string GetZDYHP_Path()
        {
            return GetUserPath("ZDYHP");
        }

        public static string GetZJBDX_Path()
        {
            return GetUserPath("ZJBDX");
        }
        #endregion

        #region 数据加载
        static string Attr(XmlNode node, string name)
        {
            // Attributes is null for non-element nodes such as comments or text, so those nodes
            // also read as empty.
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? string.Empty : attribute.Value;
        }

        static string AttrOr(XmlNode node, string name, XmlNode other, string otherName)
        {
            string value = Attr(node, name);
            // A product without its own value inherits the menu's value; for example, a missing
            // ptitle takes the category title.
            return value == string.Empty && other != null ? Attr(other, otherName) : value;
        }

        static string[] SplitIds(string value)
        {
            // Empty input gives null rather than an empty array; "3,,5" gives ["3","5"].
            return value == string.Empty ? null : value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static List<string> ProductFiles(string names)
        {
            List<string> files = new List<string>();
            // A null from SplitIds yields no files.
            foreach (string name in SplitIds(names) ?? new string[0])
            {
                files.Add(GetProduct_Path() + "/" + name);
            }
            return files;
        }

        static XmlNodeList LoadNodes(string path, string xpath)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // A missing file yields an empty "note" document, so callers get an empty node list
            // instead of an error. A malformed file still throws from Load. XmlResolver null stops
            // external DTD and entity fetches.
            if (File.Exists(path))
                doc.Load(path);
            else
                doc.LoadXml("<note/>");
            return doc.SelectNodes(xpath);
        }

        /// <summary>
        /// 读取产品分类（xml/products_menu.xml）和产品
        /// </summary>
        public static void SetProductMenuAndContent()
        {
            // Menus must be loaded before products so products can take titles from their
            // categories. Calling ResetProductContent alone reuses the previous ProductMenuNodes.
            ProductMenuNodes = LoadNodes(GetXml_Path() + "/products_menu.xml", "note/xml");
            ResetProductContent();
        }

        /// <summary>
        /// 重新读取产品：品牌 xml/products_content.xml，用户产品，文件夹导入产品
        /// </summary>
        public static void ResetProductContent()
        {
            Dictionary<string, XmlNode> menus = new Dictionary<string, XmlNode>();
            if (ProductMenuNodes != null)
            {
                foreach (XmlNode menu in ProductMenuNodes)
                {
                    // Menu nodes are keyed by tid, and a repeated tid keeps the last node.
                    menus[Attr(menu, "tid")] = menu;
                }
            }
            Dictionary<string, ProductData> products = new Dictionary<string, ProductData>();
            Dictionary<string, string> colorNames = new Dictionary<string, string>();
            // Order matters. Brand products load first, then user products, then folder-imported
            // ones. AddProducts skips any cid already present, so the earliest source wins a
            // duplicate. User and imported products get fixed parent ids instead of their own
            // parentid.
            AddProducts(products, colorNames, menus, GetXml_Path() + "/products_content.xml", null);
            AddProducts(products, colorNames, menus, GetUserProduct_Path() + "/products_content.xml", UserProductPid);
            AddProducts(products, colorNames, menus, GetUser_DirImportPath() + "/products_content.xml", "Dir");
            // FLS is built from the new set before Products is replaced.
            FLS = GetFuLiao(products, colorNames);
            Products = products;
        }

        static void AddProducts(Dictionary<string, ProductData> products, Dictionary<string, string> colorNames, Dictionary<string, XmlNode> menus, string path, string parentId)
        {
            foreach (XmlNode node in LoadNodes(path, "note/xml"))
            {
                string id = Attr(node, "cid");
                // Products without a cid are dropped.
                if (id == string.Empty || products.ContainsKey(id))
                    continue;
                string pid = parentId ?? Attr(node, "parentid");
                // menu is the product's category, and series is that category's own parent, used
                // for the pptitle fallback.
                XmlNode menu = menus.ContainsKey(pid) ? menus[pid] : null;
                XmlNode series = menu != null && menus.ContainsKey(Attr(menu, "parentid")) ? menus[Attr(menu, "parentid")] : null;
                List<string> xiaoguo = new List<string>();
                List<PeiJian> peijian = new List<PeiJian>();
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.Name == "xiaoguo")
                        xiaoguo.Add(Attr(child, "src"));
                    else if (child.Name == "peijian")
                        peijian.Add(new PeiJian(Attr(child, "image"), Attr(child, "name"), Attr(child, "size")));
                }
                string price = Attr(node, "price");
                // Records a display name for a color code; a later product with the same code
                // overwrites it.
                if (Attr(node, "color") != string.Empty && Attr(node, "colorname") != string.Empty)
                    colorNames[Attr(node, "color")] = Attr(node, "colorname");
                // An absent price is stored as "0".
                products.Add(id, new ProductData(id, pid, Attr(node, "protype"), Attr(node, "title"), Attr(node, "ustitle"), Attr(node, "number"),
                    Attr(node, "minxg"), Attr(node, "src"), Attr(node, "puthumb"), Attr(node, "bigthumb"), Attr(node, "size"), Attr(node, "color"),
                    Attr(node, "material"), Attr(node, "fnum"), price == string.Empty ? "0" : price, Attr(node, "pricetype"),
                    AttrOr(node, "ptitle", menu, "title"), AttrOr(node, "pptitle", series, "title"), Attr(node, "introducetitle"), Attr(node, "introduce"),
                    AttrOr(node, "proputie", menu, "proputie"), SplitIds(Attr(node, "scene")), SplitIds(Attr(node, "effect")),
                    SplitIds(Attr(node, "case")), SplitIds(Attr(node, "video")), xiaoguo, peijian));
            }
        }

        /// <summary>
        /// 规格面料：产品 → 它和以它为 parentid 的产品的尺寸、颜色
        /// </summary>
        static Dictionary<string, FuLiaoData> GetFuLiao(Dictionary<string, ProductData> products, Dictionary<string, string> colorNames)
        {
            Dictionary<string, FuLiaoData> fls = new Dictionary<string, FuLiaoData>();
            Dictionary<string, List<string>> sizes = new Dictionary<string, List<string>>();
            // A product whose ParentId is another product's cid is grouped under that parent;
            // products whose parent is only a menu id are skipped. Example: A (size "S", color
            // "c1") with children B ("M", "c1") and C ("S", "c2") gives FLS["A"] with sizes S and
            // M and colors c1 and c2.
            foreach (ProductData data in products.Values)
            {
                if (!products.ContainsKey(data.ParentId))
                    continue;
                ProductData main = products[data.ParentId];
                // The parent itself is added once, when its first child is seen, so a product with
                // no children gets no entry.
                if (!fls.ContainsKey(main.Id))
                {
                    fls.Add(main.Id, new FuLiaoData { PColors = new List<PColorData>() });
                    sizes.Add(main.Id, new List<string>());
                    AddFuLiao(fls[main.Id], sizes[main.Id], main, colorNames);
                }
                AddFuLiao(fls[main.Id], sizes[main.Id], data, colorNames);
            }
            foreach (string id in sizes.Keys)
            {
                // Size lists are turned into arrays only after every child has been added.
                fls[id].Sizes = sizes[id].ToArray();
            }
            return fls;
        }

        static void AddFuLiao(FuLiaoData fl, List<string> sizes, ProductData data, Dictionary<string, string> colorNames)
        {
            // Empty sizes and colors are ignored, and duplicates are kept out.
            if (data.Size != string.Empty && !sizes.Contains(data.Size))
                sizes.Add(data.Size);
            string color = data.Color;
            // The color name falls back to the color code itself when no product supplied a
            // colorname.
            if (color != string.Empty && !fl.PColors.Exists(c => c.Id == color))
                fl.PColors.Add(new PColorData { Id = color, ColorName = colorNames.ContainsKey(color) ? colorNames[color] : color });
        }

        /// <summary>
        /// 场景分类（xml/scene_type.xml：id, parentid, name）
        /// </summary>
        public static void GetSceneType()
        {
            // Stored as raw nodes; readers take the attributes they need themselves.
            SceneTypeNodes = LoadNodes(GetXml_Path() + "/scene_type.xml", "note/xml");
        }

        /// <summary>
        /// 户型：zips.xml 中 layout='1' 的 scene 节点，子节点 xml(scene, title)
        /// </summary>
        public static void GetHXLayout()
        {
            HXLayoutTable table = new HXLayoutTable();
            foreach (XmlNode node in LoadNodes(GetBrand_FilePath() + "/zips.xml", "note/scene"))
            {
                // Keeps only scenes with layout="1"; the first node seen for an id wins.
                if (Attr(node, "layout") == "1" && !table.ContainsKey(Attr(node, "id")))
                    table.Add(Attr(node, "id"), node);
            }
            HXLayout = table;
        }

        /// <summary>
        /// 户型内移动点：户型子节点 xml(scene) 下的 move(scene, title, position)
        /// </summary>
        public static void GetLayoutMove()
        {
            // Loads HXLayout on demand, which covers the empty table left by ClearMemory.
            if (HXLayout.Count == 0)
                GetHXLayout();
            List<LayoutMoveData> moves = new List<LayoutMoveData>();
            foreach (XmlNode layout in HXLayout.Values)
            {
                // Two levels: each child of a layout node is a room, and each child of a room is a
                // move point.
                foreach (XmlNode room in layout.ChildNodes)
                {
                    List<LMoveData> list = new List<LMoveData>();
                    foreach (XmlNode move in room.ChildNodes)
                    {
                        // A missing or malformed position parses to zero components.
                        list.Add(new LMoveData(Attr(move, "title"), StringToVector3(Attr(move, "position")), Attr(move, "scene")));
                    }
                    moves.Add(new LayoutMoveData(Attr(room, "scene"), list));
                }
            }
            // The whole list is replaced on every call.
            LayoutMoves = moves;
        }

        /// <summary>
        /// 产品展厅（xml/scene_content.xml：id, title, type, image, products, host, vrimages）
        /// </summary>
        public static void SetSceneATContent()
        {
            Dictionary<string, SceneAtData> scenes = new Dictionary<string, SceneAtData>();
            foreach (XmlNode node in LoadNodes(GetXml_Path() + "/scene_content.xml", "note/xml"))
            {
                string id = Attr(node, "id");
                // The first node for an id wins. Missing products or vrimages lists become empty
                // arrays, so those fields are never null.
                if (!scenes.ContainsKey(id))
                    scenes.Add(id, new SceneAtData(id, SplitIds(Attr(node, "products")) ?? new string[0], Attr(node, "title"), Attr(node, "type"),
                        GetProduct_Path() + "/" + Attr(node, "image"), Attr(node, "host"), SplitIds(Attr(node, "vrimages")) ?? new string[0]));
            }
            Scenes = scenes;
        }

        /// <summary>
        /// 效果图（xml/effect_content.xml：id, title, image, images）
        /// </summary>
        public static void SetEffectContent()
        {
            Dictionary<string, EffectData> effects = new Dictionary<string, EffectData>();
            foreach (XmlNode node in LoadNodes(GetXml_Path() + "/effect_content.xml", "note/xml"))
            {
                string id = Attr(node, "id");
                // The image and images are resolved under the product folder; a missing image
                // attribute leaves the folder path with a trailing slash.
                if (!effects.ContainsKey(id))
                    effects.Add(id, new EffectData(id, Attr(node, "title"), GetProduct_Path() + "/" + Attr(node, "image"), ProductFiles(Attr(node, "images"))));
            }
            Effects = effects;
        }

        /// <summary>
        /// 案例（xml/case_content.xml：id, title, image, images）
        /// </summary>
        public static void SetCaseContent()
        {
            Dictionary<string, CaseData> cases = new Dictionary<string, CaseData>();
            foreach (XmlNode node in LoadNodes(GetXml_Path() + "/case_content.xml", "note/xml"))
            {
                string id = Attr(node, "id");
                // Same rules as effects: first id wins, and files resolve under the product
                // folder.
                if (!cases.ContainsKey(id))
                    cases.Add(id, new CaseData(id, Attr(node, "title"), GetProduct_Path() + "/" + Attr(node, "image"), ProductFiles(Attr(node, "images"))));
            }
            Cases = cases;
        }

        /// <summary>
        /// 视频（xml/video_content.xml：id, title, image, video）
        /// </summary>
        public static void SetVideoContent()
        {
            Dictionary<string, VideoData> videos = new Dictionary<string, VideoData>();
            foreach (XmlNode node in LoadNodes(GetXml_Path() + "/video_content.xml", "note/xml"))
            {
                string id = Attr(node, "id");
                if (!videos.ContainsKey(id))
                    videos.Add(id, new VideoData(id, Attr(node, "title"), GetProduct_Path() + "/" + Attr(node, "image"), GetProduct_Path() + "/" + Attr(node, "video")));
            }
            Videos = videos;
        }
        #endregion

        #region 工具
        static float[] ParseFloats(string value, int count)
        {
            float[] result = new float[count];
            // Removes "RGBA" and surrounding spaces and parentheses, then splits on commas;
            // missing or unparsable parts stay 0. Example: "(1.5, 2)" with count 3 gives [1.5, 2,
            // 0].
            string[] parts = (value ?? string.Empty).Replace("RGBA", string.Empty).Trim(' ', '(', ')').Split(',');
            for (int i = 0; i < count && i < parts.Length; i++)
            {
                // Invariant culture keeps '.' as the decimal mark whatever the device locale.
                float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]);
            }
            return result;
        }

        /// <summary>
        /// "(x, y)" → Vector2
        /// </summary>
        public static Vector2 StringToVector2(string value)
        {
            float[] f = ParseFloats(value, 2);
            return new Vector2(f[0], f[1]);
        }

        public static Vector3 StringToVector3(string value)
        {
            float[] f = ParseFloats(value, 3);
            return new Vector3(f[0], f[1], f[2]);
        }

        public static Vector4 StringToVector4(string value)
        {
            float[] f = ParseFloats(value, 4);
            return new Vector4(f[0], f[1], f[2], f[3]);
        }

        /// <summary>
        /// "RGBA(r, g, b, a)" → Color
        /// </summary>
        public static Color StringToColor(string value)
        {
            float[] f = ParseFloats(value, 4);
            // Alpha defaults to 1 when fewer than four parts are given, so "RGBA(1, 0, 0)" gives
            // opaque red.
            return new Color(f[0], f[1], f[2], value != null && value.Split(',').Length > 3 ? f[3] : 1f);
        }

        /// <summary>
        /// 本地路径转为可用于 "file://" 的地址
        /// </summary>
        public static string EscapeURL(string path)
        {
            // Backslashes become slashes, and each segment is escaped separately. The ':' is
            // restored so a drive letter survives. Example: "C:\My Files\a.jpg" gives
            // "C:/My%20Files/a.jpg".
            string[] parts = path.Replace("\\", "/").Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Uri.EscapeDataString(parts[i]).Replace("%3A", ":");
            }
            return string.Join("/", parts);
        }

        public static string GetUrlParameter(string url, string key)
        {
            int start = url == null ? -1 : url.IndexOf('?');
            if (start < 0)
                return string.Empty;
            // Reads after the first '?' and ends values at '#'. Keys match exactly and
            // case-sensitively, and the first match is returned unescaped. Example:
            // "a?x=1&y=2%20z#top" with key "y" gives "2 z"; a missing key gives an empty string.
            foreach (string pair in url.Substring(start + 1).Split('&', '#'))
            {
                int index = pair.IndexOf('=');
                if (index > 0 && pair.Substring(0, index) == key)
                    return Uri.UnescapeDataString(pair.Substring(index + 1));
            }
            return string.Empty;
        }

        /// <summary>
        /// 移动设备且有陀螺仪时可用VR
        /// </summary>
        public static bool IsEnableVR()
        {
            // Needs both a non-Windows platform flag and a gyroscope.
            return App_Type != FileDownloaded.AppPlatform.Windows && SystemInfo.supportsGyroscope;
        }

        public static Vector2 GetRectSize(RectTransform rect)
        {
            // rect.size is the actual local size, unlike sizeDelta, which is relative to the
            // anchors.
            return rect.rect.size;
        }

        /// <summary>
        /// 屏幕高度（画布单位）
        /// </summary>
        public static float GetScaleSceneHeight()
        {
            // Converts pixels to canvas units using the first Canvas found; a missing canvas or a
            // zero scale counts as 1. Example: 1080 pixels at scale 1.5 gives 720.
            Canvas canvas = FindObjectOfType<Canvas>();
            float scale = canvas != null && canvas.scaleFactor > 0f ? canvas.scaleFactor : 1f;
            return Screen.height / scale;
        }
        #endregion
    }
}
