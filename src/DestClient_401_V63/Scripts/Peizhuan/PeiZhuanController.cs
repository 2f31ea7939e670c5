/*
 * Runs a filterable, searchable scene list with three tabs, each with its own set of filter lists.
 * Start builds toggles from GlobalClass.SceneTypeNodes, sorts each into a list by its parentid,
 * and records name-to-id pairs that keyword search uses later. Each filter handler stores the
 * chosen toggle's name in a string field and calls LoadSceneList. LoadSceneList queries DataHelper
 * with every current filter, keeps rows by LoadState and by area bucket, and hands the resulting
 * SceneData list to SPage. The SetType flag is raised while code switches toggles, so handlers
 * skip their own reload and one load runs at the end. Text and QR input first try a keyword match
 * against the dictionaries, then fall back to a text query, and AddDown queues downloads for every
 * scene on a worker thread.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading;
using System.Xml;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PeiZhuanController : MonoBehaviour
{

	/// <summary>
	/// Receives each built SceneData list through SetItems, and its Type is set to the load state
	/// that produced the list.
	/// </summary>
	public ScenePage SPage;

	/// <summary>
	/// Slid in and out by ShowFilterPanel and HideFilterPanel, with FilterBlocker shown only while
	/// the panel is open.
	/// </summary>
	public RectTransform FilterPanel;
	public GameObject FilterBlocker;
	/// <summary>
	/// True while a slide tween runs, so a second show or hide request in that time is ignored
	/// rather than queued.
	/// </summary>
	bool AnimPlay = false;

    [Header("空间分类列表")]
    public RectTransform FunctionList;
    public RectTransform SpaceStyleList;
	public RectTransform ProductCateList;
	public RectTransform StateList;

	[Header("户型分类列表")]
	public RectTransform HuXingList;
	public RectTransform HXStyleList;
	public RectTransform HXStateList;

    [Header("楼盘分类列表")]
    public RectTransform CityList;
    public RectTransform HouseList;
    public RectTransform HouseStateList;

    /// <summary>
    /// Shared by all three tabs; every tab reset turns its first child on.
    /// </summary>
    public RectTransform AreaList;

	[Header("排序按钮列表")]
	public RectTransform ExtraList;

    public Toggle VRToggle;
    /// <summary>
    /// Passed to the query as the VR flag, set only by VRChange and cleared by a tab switch.
    /// </summary>
    bool IsVR = false;

	public TabsController Tabs;

	[Header("搜索属性")]
	public InputField SelectTextBox;
	/// <summary>
	/// Last text searched, compared in SelectScene so the same input does not trigger a second
	/// query.
	/// </summary>
	string SelectText = string.Empty;

	public static AssetBundle SceneTemp;

	/// <summary>
	/// Current filter state, where "all" means no restriction for that filter. Sort is "New",
	/// "AreaDown", "AreaUp" or a sort toggle's name, AreaClemp is an area-bucket toggle name, and
	/// LoadState is "AllScene", "DownLoad" or "Favorites". On tabs 1 and 2, LoadSceneList
	/// overwrites ProductCate with a key built from City and House.
	/// </summary>
	string FunctionSpace = "all", SpaceStyle = "all", ProductCate = "all", HuXing = "all", HXStyle = "all", House = "all", City = "all", Sort = "New", AreaClemp = "all", LoadState = "AllScene";

	/// <summary>
	/// Raised around programmatic toggle changes; handlers that check it store their value but skip
	/// LoadSceneList.
	/// </summary>
	bool SetType = false;


	[Header("VIP按钮")]
	public Toggle VIPToggle;
	public Toggle HXVIPToggle;
	public Toggle CityVIPToggle;

    /// <summary>
    /// Passed as the last query argument. It starts true and is then taken from the active tab's
    /// VIP toggle, and those toggles are hidden unless the role is "5".
    /// </summary>
    bool VIPShow = true;


    public GameObject AreaPanel;

    public GameObject StylePanel;
    public RectTransform StyleList;

	public GameObject StyleButton;

	public GameObject HelpButton;

	/// <summary>
	/// Map a type's display name to its id for KeywordPress. When two nodes share a name, the first
	/// id is kept.
	/// </summary>
	Dictionary<string, string> FunctionDictionary = new Dictionary<string, string>();
	Dictionary<string, string> SpaceDictionary = new Dictionary<string, string>();
	Dictionary<string, string> ProductDictionary = new Dictionary<string, string>();

	Dictionary<string, string> HuXingDictionary = new Dictionary<string, string>();
	Dictionary<string, string> HXStyleDictionary = new Dictionary<string, string>();

	Dictionary<string, string> CityDictionary = new Dictionary<string, string>();
	Dictionary<string, string> HouseDictionary = new Dictionary<string, string>();


	// Use this for initialization
	void Start ()
	{
		// LoadSceneType runs synchronously and ends with a first LoadSceneList, so that load does
		// not wait for the product data coroutine started below.
		LoadSceneType();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
        StartCoroutine(LoadProductData());
		if (UserDataHelper.Role != "5")
		{
			VIPToggle.gameObject.SetActive(false);
			HXVIPToggle.gameObject.SetActive(false);
			CityVIPToggle.gameObject.SetActive(false);
		}
	}
    IEnumerator LoadProductData()
    {
        // Product data loads only when either global is still null. SetProductMenuAndContent runs
        // on a worker thread while the waiting box is shown, and the box closes when it finishes.
        if (GlobalClass.Products == null || GlobalClass.ProductMenuNodes == null)
        {
            UguiWaitingBox.Show("初始化数据...");
            yield return new WaitForThreadedTask(() =>
            {
                GlobalClass.SetProductMenuAndContent();
            }, System.Threading.ThreadPriority.Normal);

            UguiWaitingBox.Close();
        }
    }
    void LoadSceneType()
	{
		// Scene types are fetched once and then reused from GlobalClass by this screen and by
		// City_ValueChange.
		if (GlobalClass.SceneTypeNodes == null)
		{
			GlobalClass.GetSceneType();
		}

		GameObject TypeBaseMono = Resources.Load ("Peizhuan/TypeBase") as GameObject;

        // The "all" entry is created before any node, so it is child 0 of HouseList, which
        // Tabs_ValueChange turns on for tab 2. It starts non-interactable because it starts
        // selected.
        GameObject TempGO = Instantiate(TypeBaseMono) as GameObject;
        TempGO.name = "all";
        TempGO.transform.Find("Label").GetComponent<Text>().text = "全部";
        TempGO.GetComponent<Toggle>().isOn = true;
        TempGO.GetComponent<Toggle>().interactable = false;

        TempGO.GetComponent<Toggle>().group = HouseList.GetComponent<ToggleGroup>();
        TempGO.GetComponent<ToggleValueChange>().ValueChange += HouseChange;
        TempGO.transform.SetParent(HouseList, false);

        // Each node is routed by parentid: "0" to FunctionList, "1" to SpaceStyleList, "2" to
        // ProductCateList, "5" to HuXingList, "6" to HXStyleList and "7" to CityList. Any other
        // value goes to HouseList, so a node with parentid "3" lands in HouseList.
        for (int Ai = 0; Ai < GlobalClass.SceneTypeNodes.Count; Ai++)
		{
			XmlNode Node = GlobalClass.SceneTypeNodes[Ai];
			GameObject TempG = Instantiate (TypeBaseMono) as GameObject;
			// The toggle's GameObject name is the node id, and the handlers read Tog.name as the
			// filter value they store.
			TempG.name = Node.Attributes ["id"].Value;
			TempG.transform.Find ("Label").GetComponent<Text> ().text = Node.Attributes ["name"].Value;
			TempG.GetComponent<Toggle> ().isOn = false;
			TempG.GetComponent<Toggle> ().interactable = true;
            switch (Node.Attributes["parentid"].Value)
            {
                case "0":
                    TempG.GetComponent<Toggle>().group = FunctionList.GetComponent<ToggleGroup>();
                    TempG.GetComponent<ToggleValueChange>().ValueChange += FunctionSpaceChange;
                    TempG.transform.SetParent(FunctionList, false);
                    // The toggle is created even when the name is a duplicate; only the dictionary
                    // entry is skipped, keeping the first id for that name.
                    if (!FunctionDictionary.ContainsKey(Node.Attributes["name"].Value))
                    {
                        FunctionDictionary.Add(Node.Attributes["name"].Value, Node.Attributes["id"].Value);
                    }
                    break;
                case "1":
                    TempG.GetComponent<Toggle>().group = SpaceStyleList.GetComponent<ToggleGroup>();
                    TempG.GetComponent<ToggleValueChange>().ValueChange += SpaceStyleChange;
                    TempG.transform.SetParent(SpaceStyleList, false);
                    if (!SpaceDictionary.ContainsKey(Node.Attributes["name"].Value))
                    {
                        SpaceDictionary.Add(Node.Attributes["name"].Value, Node.Attributes["id"].Value);
                    }
                    break;
                case "2":
                    TempG.GetComponent<Toggle>().group = ProductCateList.GetComponent<ToggleGroup>();
                    TempG.GetComponent<ToggleValueChange>().ValueChange += ProductCateChange;
                    TempG.transform.SetParent(ProductCateList, false);
                    if (!ProductDictionary.ContainsKey(Node.Attributes["name"].Value))
                    {
                        ProductDictionary.Add(Node.Attributes["name"].Value, Node.Attributes["id"].Value);
                    }
                    break;

                case "5":
                    TempG.GetComponent<Toggle>().group = HuXingList.GetComponent<ToggleGroup>();
                    // HuXingList toggles reuse FunctionSpaceChange, so on tab 1 they set the same
                    // FunctionSpace field that the query receives first.
                    TempG.GetComponent<ToggleValueChange>().ValueChange += FunctionSpaceChange;
                    TempG.transform.SetParent(HuXingList, false);
                    if (!HuXingDictionary.ContainsKey(Node.Attributes["name"].Value))
                    {
                        HuXingDictionary.Add(Node.Attributes["name"].Value, Node.Attributes["id"].Value);
                    }
                    break;
                case "6":
                    TempG.GetComponent<Toggle>().group = HXStyleList.GetComponent<ToggleGroup>();
                    // HXStyleList toggles reuse SpaceStyleChange, so they set SpaceStyle and also
                    // try to mirror the choice into StyleList.
                    TempG.GetComponent<ToggleValueChange>().ValueChange += SpaceStyleChange;
                    TempG.transform.SetParent(HXStyleList, false);
                    if (!HXStyleDictionary.ContainsKey(Node.Attributes["name"].Value))
                    {
                        HXStyleDictionary.Add(Node.Attributes["name"].Value, Node.Attributes["id"].Value);
                    }
                    break;


                case "7":
                    TempG.GetComponent<Toggle>().group = CityList.GetComponent<ToggleGroup>();
                    TempG.GetComponent<ToggleValueChange>().ValueChange += City_ValueChange;
                    TempG.transform.SetParent(CityList, false);
                    if (!CityDictionary.ContainsKey(Node.Attributes["name"].Value))
                    {
                        CityDictionary.Add(Node.Attributes["name"].Value, Node.Attributes["id"].Value);
                    }
                    break;

                // City_ValueChange later matches these nodes' parentid against the chosen city
                // toggle's name, which is the city's id.
                default:
                    TempG.GetComponent<Toggle>().group = HouseList.GetComponent<ToggleGroup>();
                    TempG.GetComponent<ToggleValueChange>().ValueChange += HouseChange;
                    TempG.transform.SetParent(HouseList, false);
                    if (!HouseDictionary.ContainsKey(Node.Attributes["name"].Value))
                    {
                        HouseDictionary.Add(Node.Attributes["name"].Value, Node.Attributes["id"].Value);
                    }
                    break;
            }
		}
		Debug.Log("s:" + SpaceStyleList.childCount);
		// Builds StyleList as a copy of SpaceStyleList, copying name, label, isOn and
		// interactable. SpaceStyleChange and StyleChange keep the two lists in step by toggle
		// name.
		for (int Ai = 0; Ai < SpaceStyleList.childCount; Ai++)
		{
			GameObject TempSpace = Instantiate (Resources.Load ("Peizhuan/TypeBase")) as GameObject;
			TempSpace.name = SpaceStyleList.GetChild (Ai).name;
			TempSpace.transform.Find ("Label").GetComponent<Text> ().text = SpaceStyleList.GetChild (Ai).Find ("Label").GetComponent<Text> ().text;
			TempSpace.GetComponent<Toggle> ().isOn = SpaceStyleList.GetChild (Ai).GetComponent<Toggle> ().isOn;
			TempSpace.GetComponent<Toggle> ().interactable = SpaceStyleList.GetChild (Ai).GetComponent<Toggle> ().interactable;
			TempSpace.GetComponent<Toggle> ().group = StyleList.GetComponent<ToggleGroup> ();
			TempSpace.GetComponent<ToggleValueChange> ().ValueChange += StyleChange;
			TempSpace.transform.SetParent (StyleList, false);
		}

        LoadSceneList();
	}

    public void City_ValueChange(Toggle Tog)
    {
        // A selected city cannot be clicked off; it only turns off when another toggle in the
        // group is chosen.
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            City = Tog.name;
            // The house list is rebuilt for the chosen city, and House drops back to "all" to
            // match the new "all" entry.
            GlobalClass.ClearList(HouseList);
            GameObject TypeBaseMono = Resources.Load("Peizhuan/TypeBase") as GameObject;

            GameObject TempGO = Instantiate(TypeBaseMono) as GameObject;
            TempGO.name = "all";
            TempGO.transform.Find("Label").GetComponent<Text>().text = "全部";
            TempGO.GetComponent<Toggle>().isOn = true;
            TempGO.GetComponent<Toggle>().interactable = false;

            House = "all";

            TempGO.GetComponent<Toggle>().group = HouseList.GetComponent<ToggleGroup>();
            TempGO.GetComponent<ToggleValueChange>().ValueChange += HouseChange;
            TempGO.transform.SetParent(HouseList, false);

            for (int Ai = 0; Ai < GlobalClass.SceneTypeNodes.Count; Ai++)
            {
                XmlNode Node = GlobalClass.SceneTypeNodes[Ai];

                bool Needset = false;

                // For the "all" city, the nodes kept are those whose parentid is none of the six
                // category codes, which is the same set LoadSceneType placed in HouseList.
                if (Tog.name == "all")
                {
                    switch (Node.Attributes["parentid"].Value)
                    {
                        case "0":
                            break;
                        case "1":
                            break;
                        case "2":
                            break;
                        case "5":
                            break;
                        case "6":
                            break;
                        case "7":
                            break;
                        default:
                            Needset = true;
                            break;
                    }
                }
                else
                {
                    // For a specific city, only nodes whose parentid equals the city toggle's name
                    // (the city id) are kept.
                    if (Tog.name == Node.Attributes["parentid"].Value)
                    {
                        Needset = true;
                    }
                }
                

                if (Needset)
                {
                    GameObject TempG = Instantiate(TypeBaseMono) as GameObject;
                    TempG.name = Node.Attributes["id"].Value;
                    TempG.transform.Find("Label").GetComponent<Text>().text = Node.Attributes["name"].Value;
                    TempG.GetComponent<Toggle>().isOn = false;
                    TempG.GetComponent<Toggle>().interactable = true;
                    TempG.GetComponent<Toggle>().group = HouseList.GetComponent<ToggleGroup>();
                    TempG.GetComponent<ToggleValueChange>().ValueChange += HouseChange;
                    TempG.transform.SetParent(HouseList, false);
                }
            }
            // Layout is resized after the rebuild, then the list reloads directly without checking
            // SetType.
            ListSwitch.AdjustSize(HouseList);
            LoadSceneList();
        }

    }


    /// <summary>
    /// 用户选择菜单选项
    /// </summary>
    public void Tabs_ValueChange()
	{
		// SetType stays raised for the whole reset, so the toggles switched on below only store
		// values and the single LoadSceneList at the end does the loading.
		SetType = true;
		switch (Tabs.Index)
		{
			case 0:
				StyleButton.SetActive(true);

				// Every tab starts from the same defaults: no category filter, "New" order, all
				// scenes and VR off.
				FunctionSpace = SpaceStyle = ProductCate = "all";
				Sort = "New";
				LoadState = "AllScene";
				IsVR = false;

				// Each tab keeps its own VIP toggle, and its current state becomes the VIP filter
				// for this tab.
				VIPShow = VIPToggle.isOn;

				VRToggle.isOn = false;

				// Child 0 of each list is treated as the default entry and turned on.
				StateList.GetChild(0).GetComponent<Toggle>().isOn = true;
				FunctionList.GetChild(0).GetComponent<Toggle>().isOn = true;
				SpaceStyleList.GetChild(0).GetComponent<Toggle>().isOn = true;
				ProductCateList.GetChild(0).GetComponent<Toggle>().isOn = true;
				AreaList.GetChild(0).GetComponent<Toggle>().isOn = true;

				SelectTextBox.placeholder.GetComponent<Text>().text = "请输入您想要搜索的场景";
				// StyleList is rebuilt from this tab's style list, SpaceStyleList here and
				// HXStyleList for tab 1. Tab 2 hides StyleButton and leaves StyleList untouched.
				GlobalClass.ClearList(StyleList);
				for (int Ai = 0; Ai < SpaceStyleList.childCount; Ai++)
				{
					GameObject TempSpace = Instantiate(Resources.Load("Peizhuan/TypeBase")) as GameObject;
					TempSpace.name = SpaceStyleList.GetChild(Ai).name;
					TempSpace.transform.Find("Label").GetComponent<Text>().text = SpaceStyleList.GetChild(Ai).Find("Label").GetComponent<Text>().text;
					TempSpace.GetComponent<Toggle>().isOn = SpaceStyleList.GetChild(Ai).GetComponent<Toggle>().isOn;
					TempSpace.GetComponent<Toggle>().interactable = SpaceStyleList.GetChild(Ai).GetComponent<Toggle>().interactable;
					TempSpace.GetComponent<Toggle>().group = StyleList.GetComponent<ToggleGroup>();
					TempSpace.GetComponent<ToggleValueChange>().ValueChange += StyleChange;
					TempSpace.transform.SetParent(StyleList, false);
				}
				break;
			case 1:
				StyleButton.SetActive(true);

				FunctionSpace = SpaceStyle = ProductCate = "all";
				Sort = "New";
				LoadState = "AllScene";
				IsVR = false;

				VIPShow = HXVIPToggle.isOn;
				// City and House are reset here, so LoadSceneList builds the key "all" for
				// ProductCate on this tab.
				City = House = "all";

				HXStateList.GetChild(0).GetComponent<Toggle>().isOn = true;
				HuXingList.GetChild(0).GetComponent<Toggle>().isOn = true;
				HXStyleList.GetChild(0).GetComponent<Toggle>().isOn = true;
				AreaList.GetChild(0).GetComponent<Toggle>().isOn = true;
				SelectTextBox.placeholder.GetComponent<Text>().text = "请输入您想要搜索的户型";
				GlobalClass.ClearList(StyleList);
				for (int Ai = 0; Ai < HXStyleList.childCount; Ai++)
				{
					GameObject TempSpace = Instantiate(Resources.Load("Peizhuan/TypeBase")) as GameObject;
					TempSpace.name = HXStyleList.GetChild(Ai).name;
					TempSpace.transform.Find("Label").GetComponent<Text>().text = HXStyleList.GetChild(Ai).Find("Label").GetComponent<Text>().text;
					TempSpace.GetComponent<Toggle>().isOn = HXStyleList.GetChild(Ai).GetComponent<Toggle>().isOn;
					TempSpace.GetComponent<Toggle>().interactable = HXStyleList.GetChild(Ai).GetComponent<Toggle>().interactable;
					TempSpace.GetComponent<Toggle>().group = StyleList.GetComponent<ToggleGroup>();
					TempSpace.GetComponent<ToggleValueChange>().ValueChange += StyleChange;
					TempSpace.transform.SetParent(StyleList, false);
				}
				break;
			case 2:
				StyleButton.SetActive(false);

				FunctionSpace = SpaceStyle = ProductCate = "all";
				Sort = "New";
				LoadState = "AllScene";
				IsVR = false;

				VIPShow = CityVIPToggle.isOn;

				CityList.GetChild(0).GetComponent<Toggle>().isOn = true;
				HouseList.GetChild(0).GetComponent<Toggle>().isOn = true;
				AreaList.GetChild(0).GetComponent<Toggle>().isOn = true;
				SelectTextBox.placeholder.GetComponent<Text>().text = "请输入您想要搜索的户型";
				break;
		}
		LoadSceneList();
		SetType = false;
	}

    public void VIP_ChangeValue(Toggle Tog)
    {
        // Reloads immediately without checking SetType.
        VIPShow = Tog.isOn;
        LoadSceneList();
    }


    public void ShowFilterPanel()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        FilterPanel.gameObject.SetActive(true);
        FilterBlocker.SetActive(true);
        // Slides the panel to x = 45 minus its width, so a 600-wide panel ends at -555. The panel
        // is activated first so the slide can be seen.
        FilterPanel.DOAnchorPosX(-FilterPanel.sizeDelta.x+45 , 0.3f).OnComplete(() =>
            {
                AnimPlay = false;
            });
    }

    public void HideFilterPanel()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        // Slides back to x = 45, and the panel and blocker are deactivated only when the tween
        // completes, so the slide stays visible.
        FilterPanel.DOAnchorPosX(45, 0.3f).OnComplete(() =>
            {
                AnimPlay = false;
                FilterBlocker.SetActive(false);
                FilterPanel.gameObject.SetActive(false);
            });
    }


	public void SelectScene(InputField InputText)
	{
		// Acts only when the text differs from the last search. Clearing the box reloads the
		// filtered list, and any other text goes through SelectSceneList.
		if (InputText.text != SelectText)
		{
			SelectText = InputText.text;
			if (SelectText == string.Empty)
			{
				LoadSceneList();
			}
			else
			{
				SelectSceneList(SelectText);
			}
		}
	}

    private void SelectSceneList(string text)
    {
        SelectText = text;

        // A keyword match has already filled SPage, so the text query is skipped.
        if (KeywordPress(text, Tabs.Index))
        {
            return;
        }


        ArrayList Scenedata = new ArrayList();
        { 
            // Tab 0 queries with state type "0", while tabs 1 and 2 query with "1", the same rule
            // LoadSceneList uses.
            string StateType = "0";
            if (Tabs.Index == 1 || Tabs.Index == 2)
            {
                StateType = "1";
            }
            // The text query takes only the text, Sort and the state type. The category, VR and
            // VIP filters are not passed, although AddSceneInformation still applies the area
            // bucket.
            DataTable Table = DataHelper.SelectSceneByText(text, Sort, StateType);
            switch (LoadState)
            {
                case "AllScene":
                    if (StateType == "0")
                    {
                        VRToggle.gameObject.SetActive(true);
                    }
                    for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
                    {
                        AddSceneInformation(Scenedata, Table.Rows[Ai]);
                    }

                    break;
                case "DownLoad":
                    if (StateType == "0")
                    {
                        VRToggle.gameObject.SetActive(true);
                    }
                    for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
                    {
						if (System.IO.File.Exists (GlobalClass.GetApp_FilePath () + "/" + Table.Rows[Ai]["scene_path"].ToString()))
						{
							AddSceneInformation (Scenedata, Table.Rows [Ai]);
						}
                    }


                    break;
                    case "Favorites":
                    if(StateType == "0")
                    {
                        // SetType is raised while VR is turned off so VRChange does not start a
                        // second load in the middle of this one.
                        SetType = true;
                        VRToggle.isOn = false;
                        VRToggle.gameObject.SetActive(false);
                        SetType = false;
                    }
                    for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
                    {
                        if (SceneFavorites.Init.FavoritesScenes.ContainsKey(Table.Rows[Ai]["id"].ToString()))
						{
							AddSceneInformation (Scenedata, Table.Rows [Ai]);
						}
                    }
                    break;
            }
        }
        // Unlike LoadSceneList, the search box text is left as typed here.
        SPage.Type = LoadState;
        SPage.SetItems(Scenedata);
    }

    /// <summary>
    /// Returns true only when at least one dictionary name occurs in the text; in that case it has
    /// already built the list and sent it to SPage. Matching is by substring, and in each
    /// dictionary the first matching key in enumeration order wins.
    /// </summary>
    private bool KeywordPress(string InputText, int Index)
    {
        bool IsActive = false;
        if (Index == 0)
        {
            {
                string F = "all";
                string Sp = "all";
                string Pc = "all";


                foreach (string FunctionName in FunctionDictionary.Keys)
                {
                    if (InputText.Contains(FunctionName))
                    {
                        F = FunctionDictionary[FunctionName];
                        break;
                    }
                }
                foreach (string SpaceName in SpaceDictionary.Keys)
                {
                    if (InputText.Contains(SpaceName))
                    {
                        Sp = SpaceDictionary[SpaceName];
                        break;
                    }
                }
                foreach (string ProductName in ProductDictionary.Keys)
                {
                    if (InputText.Contains(ProductName))
                    {
                        Pc = ProductDictionary[ProductName];
                        break;
                    }
                }

                Debug.Log(F + ":" + Sp + ":" + Pc);

                // For example, text containing one function name and nothing else gives F as that
                // name's id and "all" for the rest. The query then uses VR off, "New" order, state
                // type "0" and VIP true, whatever the current toggles are.
                if (F != "all" || Sp != "all" || Pc != "all")
                {
                    ArrayList Scenedata = new ArrayList();
                    DataTable Table = DataHelper.SelectSceneByTypeAndStyle(F, Sp, Pc, false, "New", "0", true);
                    for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
                    {
                        AddSceneInformation(Scenedata, Table.Rows[Ai]);
                    }
                    Debug.Log(Table.Rows.Count);
                    // Type is always "AllScene" here, even if another load state was selected.
                    SPage.Type = "AllScene";
                    SPage.SetItems(Scenedata);
                    IsActive = true;
                }
            }
        }
        else if(Index == 1)
        {

            {
                string HX = "all";
                string HXS = "all";
                foreach (string HuXingName in HuXingDictionary.Keys)
                {
                    if (InputText.Contains(HuXingName))
                    {
                        HX = HuXingDictionary[HuXingName];
                        break;
                    }
                }
                foreach (string HuXingStyleName in HXStyleDictionary.Keys)
                {
                    if (InputText.Contains(HuXingStyleName))
                    {
                        HXS = HXStyleDictionary[HuXingStyleName];
                        break;
                    }
                }
                if (HX != "all" || HXS != "all")
                {
                    ArrayList Scenedata = new ArrayList();
                    // Tab 1 keyword results pass "all" in the product argument and search with
                    // state type "1".
                    DataTable Table = DataHelper.SelectSceneByTypeAndStyle(HX, HXS, "all", false, "New", "1", true);
                    for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
                    {
                        AddSceneInformation(Scenedata, Table.Rows[Ai]);
                    }
                    Debug.Log(Table.Rows.Count);
                    SPage.Type = "AllScene";
                    SPage.SetItems(Scenedata);
                    IsActive = true;
                }
            }
        }
        else if (Index == 2)
        {
            {
                string C = "all";
                string H = "all";


                foreach (string CityName in CityDictionary.Keys)
                {
                    if (InputText.Contains(CityName))
                    {
                        C = CityDictionary[CityName];
                        break;
                    }
                }
                foreach (string HouseName in HouseDictionary.Keys)
                {
                    if (InputText.Contains(HouseName))
                    {
                        H = HouseDictionary[HouseName];
                        break;
                    }
                }

                if (C != "all" || H != "all")
                {
                    // The key is built like LoadSceneList's ProductCate key. City id "3" with no
                    // house gives "3-", house id "15" with no city gives "-15", and both give
                    // "3-15".
                    string Brand = string.Empty;
                    if (C == "all")
                    {
                        Brand = "-" + H;
                    }
                    else
                    {
                        if (H == "all")
                        {
                            Brand = C + "-";
                        }
                        else
                        {
                            Brand = C + "-" + H;
                        }
                    }

                    ArrayList Scenedata = new ArrayList();
                    DataTable Table = DataHelper.SelectSceneByTypeAndStyle("all", "all", Brand, false, "New", "1", true);
                    for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
                    {
                        AddSceneInformation(Scenedata, Table.Rows[Ai]);
                    }
                    Debug.Log(Table.Rows.Count);
                    SPage.Type = "AllScene";
                    SPage.SetItems(Scenedata);
                    IsActive = true;
                }
            }
        }
        return IsActive;
    }


	#region 顶部筛选菜单方法
	/// <summary>
	/// 显示面积段落选择
	/// </summary>
	public void ShowAreaPanel()
	{
		AreaPanel.SetActive(true);
	}

	/// <summary>
	/// 隐藏 面积段落选择
	/// </summary>
	public void HideAreaPanel()
	{
		AreaPanel.SetActive(false);
	}

	/// <summary>
	/// 用户选择 面积排序
	/// </summary>
	public void AreaSort()
	{
		// Cycles New, AreaDown, AreaUp and back to New. A Sort set by SortChange to any other name
		// is left unchanged, but the list still reloads.
		if (Sort == "New")
		{
			Sort = "AreaDown";
		}
		else if (Sort == "AreaDown")
		{
			Sort = "AreaUp";
		}
		else if (Sort == "AreaUp")
		{
			Sort = "New";
		}

		LoadSceneList();
	}

	/// <summary>
	/// 用户选择 特定面积段落
	/// </summary>
	public void AreaChangeCleam(Toggle Tog)
	{
		Debug.Log(Tog.name + ":" + Tog.isOn);
		// A selected bucket cannot be clicked off by the user. The bucket code stored below is
		// interpreted in AddSceneInformation.
		Tog.interactable = !Tog.isOn;
		if (Tog.isOn)
		{
			AreaClemp = Tog.name;
			LoadSceneList();
		}
	}

	/// <summary>
	/// 显示样式列表
	/// </summary>
	public void ShowStylePanel()
	{
		StylePanel.SetActive(true);
	}
	/// <summary>
	/// 隐藏 样式列表
	/// </summary>
	public void HideStylePanel()
	{
		StylePanel.SetActive(false);
	}

	/// <summary>
	/// 用户选择 VR开关
	/// </summary>
	/// <param name="Tog"></param>
	public void VRChange(Toggle Tog)
	{
        if (Tog.isOn)
        {
            // The toggle's normal color is black when VR is on and grey (100/255 ≈ 0.39 per
            // channel) when it is off.
            Tog.GetComponent<ColorAnim>().NormalColor = Color.black;
        }
        else
        {
            Tog.GetComponent<ColorAnim>().NormalColor = new Color(100f / 255f, 100f / 255f, 100f / 255f, 1);
        }
		IsVR = Tog.isOn;
		// Skipped when SetType is raised, for example while Tabs_ValueChange or a Favorites load
		// switches VR off.
		if (!SetType)
		{
			LoadSceneList();
		}
	}

	/// <summary>
	/// 用户选择新排序方法
	/// </summary>
	/// <param name="Tog"></param>
	public void SortChange(Toggle Tog)
	{
		if (Tog.isOn)
		{
			// While on, the sort toggle cannot be clicked off, and it becomes interactable again
			// only when another toggle takes its place.
			Tog.interactable = false;
			Sort = Tog.name;

			if (!SetType)
			{
				LoadSceneList();
			}
		}
		else
		{
			Tog.interactable = true;
		}
	}

	/// <summary>
	/// 查看帮助
	/// </summary>
	public void Help_Click()
	{
		HelpController.HelpShow("PeizhuanHelp");
	}

	/// <summary>
	/// 用户选择功能场所
	/// </summary>
	public void FunctionSpaceChange(Toggle Tog)
	{
		if (Tog.isOn)
		{
			Tog.interactable = false;
			// On tab 1 the HuXingList toggles also arrive here, so this field holds either a
			// function id or a HuXing id depending on the tab.
			FunctionSpace = Tog.name;
			if (!SetType)
			{
				LoadSceneList();
			}
		}
		else
		{
			Tog.interactable = true;
		}
	}

	/// <summary>
	/// 用户选择空间
	/// </summary>
	public void SpaceStyleChange(Toggle Tog)
	{
		if (Tog.isOn)
		{
			Tog.interactable = false;
			SpaceStyle = Tog.name;
			// Turns on the matching StyleList toggle with SetType raised, so StyleChange does not
			// mirror back or reload.
			if (StyleList.Find(Tog.name) != null)
			{
				SetType = true;
				StyleList.Find(Tog.name).GetComponent<Toggle>().isOn = true;
				SetType = false;
			}
			// Turns off the first other selected StyleList toggle it finds, then stops, so at most
			// one toggle is cleared.
			for (int Ai = 0; Ai < StyleList.childCount; Ai++)
			{
				Toggle TempToggle = StyleList.GetChild(Ai).GetComponent<Toggle>();
				if (TempToggle.isOn)
				{
					if (TempToggle.name != Tog.name)
					{
						TempToggle.isOn = false;
						break;
					}
				}
			}
			// SetType can still be raised here when this runs inside Tabs_ValueChange, and in that
			// case only the stored value changes.
			if (!SetType)
			{
				LoadSceneList();
			}
		}
		else
		{
			Tog.interactable = true;
		}
	}

	/// <summary>
	/// 用户选择样式
	/// </summary>
	public void StyleChange(Toggle Tog)
	{
		if (Tog.isOn)
		{
			Tog.interactable = false;
			SpaceStyle = Tog.name;
			// The choice is mirrored into SpaceStyleList on tab 0 and into HXStyleList on tab 1,
			// and tab 2 has no mirror. The steps are the same as SpaceStyleChange's, in the
			// opposite direction.
			switch (Tabs.Index)
			{
				case 0:
					if (SpaceStyleList.Find(Tog.name) != null)
					{
						SetType = true;
						SpaceStyleList.Find(Tog.name).GetComponent<Toggle>().isOn = true;
						SetType = false;
					}
					for (int Ai = 0; Ai < SpaceStyleList.childCount; Ai++)
					{
						Toggle TempToggle = SpaceStyleList.GetChild(Ai).GetComponent<Toggle>();
						if (TempToggle.isOn)
						{
							if (TempToggle.name != Tog.name)
							{
								TempToggle.isOn = false;
								break;
							}
						}
					}
					break;
				case 1:
					if (HXStyleList.Find(Tog.name) != null)
					{
						SetType = true;
						HXStyleList.Find(Tog.name).GetComponent<Toggle>().isOn = true;
						SetType = false;
					}
					for (int Ai = 0; Ai < HXStyleList.childCount; Ai++)
					{
						Toggle TempToggle = HXStyleList.GetChild(Ai).GetComponent<Toggle>();
						if (TempToggle.isOn)
						{
							if (TempToggle.name != Tog.name)
							{
								TempToggle.isOn = false;
								break;
							}
						}
					}
					break;
			}

			if (!SetType)
			{
				LoadSceneList();
			}
		}
		else
		{
			Tog.interactable = true;
		}
	}

	/// <summary>
	/// 用户选择 出产品种
	/// </summary>
	public void ProductCateChange(Toggle Tog)
	{
		if (Tog.isOn)
		{
			Tog.interactable = false;
			// Used as the query's product argument only on tab 0; on tabs 1 and 2 LoadSceneList
			// replaces it with the City-House key.
			ProductCate = Tog.name;
			if (!SetType)
			{
				LoadSceneList();
			}
		}
		else
		{
			Tog.interactable = true;
		}
	}
    /// <summary>
	/// 用户选择楼盘
	/// </summary>
	private void HouseChange(Toggle Tog)
    {
        // Attached only in code to HouseList toggles, and it stores the house id used to build
        // that key.
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            House = Tog.name;
            if (!SetType)
            {
                LoadSceneList();
            }
        }
    }
	#endregion

	/// <summary>
	/// 用户选择场景多状态加载
	/// </summary>
	public void LoadStateChange(Toggle Tog)
	{
		if (Tog.isOn)
		{
			Tog.interactable = false;
			// LoadSceneList recognises only "AllScene", "DownLoad" and "Favorites"; any other
			// toggle name produces an empty list.
			LoadState = Tog.name;
			if (!SetType)
			{
				LoadSceneList();
			}
		}
		else
		{
			Tog.interactable = true;
		}
	}
	/// <summary>
	/// 加载场景
	/// </summary>
	private void LoadSceneList()
	{
		// The search box is cleared because the list shown is now the filtered one. SelectText is
		// not reset here.
		SelectTextBox.text = string.Empty;
		string StateType = "0";
		if (Tabs.Index == 1 || Tabs.Index == 2)
		{
			StateType = "1";

			// City "all" with house "15" gives "-15", city "3" with house "all" gives "3-", both
			// set give "3-15", and both "all" gives "all".
			if (City == "all")
			{
				if (House == "all")
				{
					ProductCate = "all";
				}
				else
				{
					ProductCate ="-" + House;
				}
			}
			else
			{
				if (House == "all")
				{
					ProductCate = City + "-";
				}
				else
				{
					ProductCate = City + "-" + House;
				}
			}
		}
		ArrayList Scenedata = new ArrayList();
		DataTable Table;
		// Every filter field is passed here. IsVR may be true on tab 1 or 2 even though the VR
		// toggle is only managed on tab 0.
		Table = DataHelper.SelectSceneByTypeAndStyle(FunctionSpace, SpaceStyle, ProductCate, IsVR, Sort, StateType, VIPShow);
		switch (LoadState)
		{
			case "AllScene":
				if (StateType == "0")
				{
					VRToggle.gameObject.SetActive(true);
				}
				for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
				{
					AddSceneInformation(Scenedata, Table.Rows[Ai]);
				}
				break;
			case "DownLoad":
				if (StateType == "0")
				{
					VRToggle.gameObject.SetActive(true);
				}
				for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
				{
					// Keeps only rows whose scene_path file exists under the app file path.
					if (System.IO.File.Exists(GlobalClass.GetApp_FilePath() + "/" + Table.Rows[Ai]["scene_path"].ToString()))
					{
						AddSceneInformation(Scenedata, Table.Rows[Ai]);
					}
				}
				break;
			case "Favorites":
				if (StateType == "0")
				{
                    SetType = true;
                    VRToggle.isOn = false;
					VRToggle.gameObject.SetActive(false);
                    SetType = false;
				}
				for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
				{
                    // Keeps only rows whose id is a key in the favorites dictionary.
                    if (SceneFavorites.Init.FavoritesScenes.ContainsKey(Table.Rows[Ai]["id"].ToString()))
					{
                        AddSceneInformation(Scenedata, Table.Rows[Ai]);

					}
				}
				break;

		}

		// Type is set before SetItems so SPage has the load state when it receives the items.
		SPage.Type = LoadState;
		SPage.SetItems(Scenedata);
	}

	/// <summary>
	/// Appends one SceneData built from the row, unless the area bucket in AreaClemp rejects it.
	/// scene_layout always goes through int.Parse, and scene_area does when a bucket is set, so a
	/// non-numeric value throws a FormatException.
	/// </summary>
	private void AddSceneInformation(ArrayList TempList, DataRow Row)
	{
		string SceneID = Row["id"].ToString();
		string SceneNo = Row["scene_number"].ToString();
		string SceneImage = Row["scene_image"].ToString();
		string ScenePath = Row["scene_path"].ToString();
		string SceneType = Row["scene_istour"].ToString();
		string SceneText = Row["scene_text"].ToString();
		string SceneArea = Row["scene_area"].ToString();
		string Scenevip = Row["scene_vip"].ToString();
		int SceneLayout = int.Parse(Row["scene_layout"].ToString());
		string SceneVersion = Row["scene_version"].ToString();
	
		// Bucket "6" keeps areas of 100 and up. Any other code n keeps areas from (n-1)*20 up to
		// but not including n*20, so "3" keeps 40 to 59 and rejects 60, and codes 1 to 5 plus 6
		// cover every area from 0 upward.
		switch (AreaClemp)
		{
			case "all":
				break;
			case "6":
				if (int.Parse(SceneArea) < 100)
				{
					return;
				}
				break;
			default:
				int AreaInt = int.Parse(SceneArea);
				int AreaClempcode = int.Parse(AreaClemp);
				if (AreaInt < (AreaClempcode -1) * 20 || AreaInt >= AreaClempcode * 20)
				{
					return;
				}
				break;
		}

		// The SceneData constructor takes Scenevip before SceneText, which differs from the order
		// the columns are read above.
		TempList.Add (new SceneData (SceneID, SceneNo, SceneImage, ScenePath, SceneType, SceneArea, Scenevip, SceneText, SceneLayout, SceneVersion));
	}


	#region 菜单按钮方法
	/// <summary>
	/// 显示下载清单
	/// </summary>
	public void ShowDownList()
	{
		DownSceneController.Init.ShowDownSceneList();
	}

	/// <summary>
	/// 显示计算器
	/// </summary>
	public void ShowJSQ()
	{
		JSQView.Show();
	}
	
	/// <summary>
	/// 显示二维码扫描
	/// </summary>
	public void QRShow()
	{
		// If the scanned text has a sceneid parameter, its value is searched; otherwise the whole
		// text is. This calls SelectSceneList directly, skipping SelectScene's unchanged-text
		// check.
		QRViewer.Show((Result) =>
			{
				string SceneId = GlobalClass.GetUrlParameter(Result, "sceneid");
				if (SceneId == string.Empty)
				{
					SceneId = Result;
				}
				SelectTextBox.text = SceneId;
				SelectSceneList(SceneId);
			});
	}
	#endregion

    /// <summary>
    /// 打开语音识别
    /// </summary>
    /// <param name="CallBackField"></param>
    public void ASR(InputField CallBackField)
    {
        // Passes the field that the speech result should be written into.
        ASRController.Show(CallBackField);
    }

	/// <summary>
	/// 下载排序后的全部全景图
	/// </summary>
	public void AllDownLoad()
	{
		StartCoroutine(AddDown());
	}

	System.Collections.IEnumerator AddDown()
	{
		// Both paths are read on the main thread before the worker starts, and only these copies
		// are used inside it.
		string AppFilePath = GlobalClass.GetApp_FilePath();
		string ScenePath = GlobalClass.GetScene_Path();
		UguiWaitingBox.Show("处理中...");
		// Lets one frame pass after showing the waiting box, before the threaded work begins.
		yield return null;

		yield return new WaitForThreadedTask(() =>
			{
				// Works on every scene in Sort order, not only the filtered list on screen.
				DataTable Table = DataHelper.GetAllScene(Sort);
				if (Table.Rows.Count > 0)
				{
					for (int Ai = 0; Ai < Table.Rows.Count; Ai++)
					{
						string SceneID = Table.Rows[Ai]["id"].ToString();
						string SceneNo = Table.Rows[Ai]["scene_number"].ToString();
						string SceneVersion = Table.Rows[Ai]["scene_version"].ToString();
						string Layout = Table.Rows[Ai]["scene_layout"].ToString();
						string FilePath = AppFilePath + "/" + Table.Rows[Ai]["scene_path"].ToString();
						// Layout "0" is skipped when the file exists and its version matches.
						// Layout "1" is skipped when the file exists and its threaded download is
						// complete. Everything else with these two layouts is queued, and other
						// layout values are ignored.
						switch (Layout)
						{
							case "0":
							
								if (System.IO.File.Exists(FilePath) && SceneItem.EqualsVersion(SceneVersion, FilePath))
								{
									//本地已有该文件,并且是最新版本
									continue;
								}
								else
								{
									DownSceneController.Init.AddThreadDown(SceneID, SceneNo);
								}
								break;

							case "1":

								if (System.IO.File.Exists(FilePath) && SceneItem.GetFileThreadDownComplete(SceneID, ScenePath))
								{
									//本地已有该文件
									continue;
								}
								else
								{
									DownSceneController.Init.AddThreadHXDown(SceneID, SceneNo);
								}
								break;

						}

					}
				}
			}, System.Threading.ThreadPriority.Normal);


		// Runs after the worker finishes. Downloading starts for the queued items, SPage refreshes
		// item states, and the box closes.
		Debug.Log("ok");
		DownSceneController.Init.DownLoad();
		SPage.UpdateItemState();
		UguiWaitingBox.Close();
	}


	public void DrawHome_Click()
	{
		// The plan id is cleared and the current scene name is recorded before DrawHome is loaded
		// additively, which keeps this scene loaded underneath.
		DrawHome.UIController.PlanId = string.Empty;
		GlobalClass.HideSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        UnityEngine.SceneManagement.SceneManager.LoadScene("DrawHome", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
}
