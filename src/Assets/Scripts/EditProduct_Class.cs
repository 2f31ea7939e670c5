/*
 * A Unity UI controller that edits a product catalogue kept in two XML files: one of menu
 * categories and one of products, both under a root "note" element whose "index" attribute is the
 * next id to hand out. Start reads both files into the in-memory lists MenuDataList and Products,
 * builds one toggle per menu in the left scroll list, and subscribes to the delete/change/edit
 * events of the two grid views. Every edit reloads the XML file, changes the node, saves it, and
 * then updates the matching list entry and UI object. Several methods find that entry by the
 * node's position, so each list must stay in the same order as its XML file and as the MenuList
 * children. Adding or editing a product writes three JPEG files to the product folder and stores
 * their names in the product node.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using UnityEngine.UI;
using System.Collections.Generic;

public class EditProduct : MonoBehaviour {

	/// <summary>
	/// Full path of the menu XML file, set in Start before any load or edit uses it.
	/// </summary>
	string ProductMenuXmlPath;
	/// <summary>
	/// Full path of the product XML file, set in Start alongside the menu path.
	/// </summary>
	string ProductXmlPath;
	[Header("左侧菜单滑动空间")]
	public ToggleGroup MenuToggleGroup;
	public ScrollRect SR;
	public RectTransform MenuList;

	[Header("菜单编辑面板")]
	public GameObject EditMenuPanel;
	public EditMenuGridView MenuGridView;
	public InputField MenuNameInputField;
	public Dropdown MenuTypeDropdown;
	public Toggle ProdiyToggle;

	[Header("产品编辑面板")]
	public GameObject EditProductPanel;
	/// <summary>
	/// The menu whose products are on show, set by ShowEditProduct; ShowCreatProduct and AddProduct
	/// read its Type, Id and Name for new products.
	/// </summary>
	private ProductMenuData SelectMenuData;
	public Text MenuNameText;
	public Text TypeText;
	public Text ProdiyText;
	[Header("创建产品")]
	public GameObject CreatProductPanel;
	public CutImageMask CutMask;
	public TransformImageMask TransMask;
	public InputField Width;
	public InputField Height;
	public InputField ProductName;
	public Dropdown ProductType;
	public Image ShowImage;
	public GameObject OpneCutBtn;
	public GameObject CutPanel;
	public GameObject TransBtn;
	public GameObject TransPanel;
	public Text SizeText;

	[Header("产品列表")]
	public GameObject ProductPanel;
	public EditProductGridView ProductGridView;

	public Text NavigationText;

	/// <summary>
	/// One entry per menu node, in file order, matching the children of MenuList one-to-one;
	/// DeleteProductMenu and ChangeProductMenu index into both by XML position.
	/// </summary>
	List<ProductMenuData> MenuDataList = new List<ProductMenuData>();
	/// <summary>
	/// One entry per product node, in file order; DeleteProduct and DeleteProductsByMenuId remove
	/// entries by the XML node index, so this order must not change.
	/// </summary>
	List<EditProductData> Products = new List<EditProductData>();

	/// <summary>
	/// Set by Awake to the first instance only; later instances leave it unchanged.
	/// </summary>
	public static EditProduct Init;

	/// <summary>
	/// 显示编辑产品应用
	/// </summary>
	/// <param name="Parent"></param>
	public static void ShowEditProduct(RectTransform Parent)
	{
		// Loads the "EditProduct" prefab from Resources and parents it without keeping world
		// position, so it takes the parent's layout.
		GameObject EditProduct = Instantiate(Resources.Load("EditProduct")) as GameObject;	
		EditProduct.name = "EditProduct";
		EditProduct.transform.SetParent (Parent, false);
	}

	/// <summary>
	/// Cached result of the last IsDefault call; AddProduct sets it to false after any successful
	/// save.
	/// </summary>
	public static bool IsAllDefault = true;

	/// <summary>
	/// 判断是否产品数据是否为默认
	/// </summary>
	/// <returns></returns>
	public static bool IsDefault()
	{
		// Reads the product file fresh from disk each call, so the result reflects saved data
		// rather than the Products list.
		string ProductFile = GlobalClass.GetXml_Path() + "/products_content.xml";;
		XmlDocument xml = new XmlDocument();
		xml.Load (ProductFile);
		XmlNodeList nodeList = xml.SelectNodes("note/xml");
		// Returns false at the first node with no "type" attribute or with type "0"; an empty
		// product list therefore counts as all default and returns true.
		for (int i = 0; i < nodeList.Count; i++) 
		{
			XmlNode Node = nodeList [i];
			if (Node.Attributes ["type"] == null) 
			{
				IsAllDefault = false;
				return false;
			}
			else 
			{
				if (Node.Attributes["type"].Value == "0") 
				{
					IsAllDefault = false;
					return false;
				}
			}
		}
		IsAllDefault = true;
		return true;
	}

	void Awake()
	{
		// A second instance leaves Init pointing at the first one.
		if (Init == null)
		{
			Init = this;
		}
	}

	public void Close()
	{
		Destroy (this.gameObject);
	}

	/// <summary>
	/// The paths must be set before the two loads, and the grid handlers are attached after loading
	/// so the first ShowEditMenu can work on filled lists.
	/// </summary>
	void Start () 
	{
		//获取分类XML地址
		ProductMenuXmlPath = GlobalClass.GetXml_Path() + "/products_menu.xml";
		//获取产品XML地址
		ProductXmlPath = GlobalClass.GetXml_Path() + "/products_content.xml";

		//加载用户菜单文件
		LoadUserProductMenu();
		
		//加载用户产品文件
		LoadProducts();

		MenuGridView.DeleteItem += DeleteProductMenu;
		MenuGridView.ChangeItem += ChangeProductMenu;
		ProductGridView.DeleteItem += DeleteProduct;
		ProductGridView.EditItem += EditItemProduct;
		//隐藏
		OpneCutBtn.SetActive(false);
		TransBtn.SetActive(false);
		CutPanel.SetActive(false);
		TransPanel.SetActive (false);
		//隐藏产品编辑面板
		EditProductPanel.SetActive(false);;
		//显示菜单面板
		ShowEditMenu();
	}

	/// <summary> 
	/// 加载用户产品菜单设置
	/// </summary>
	public void LoadUserProductMenu()
	{
		// Both the data list and the toggle objects are rebuilt, which keeps their indices
		// aligned.
		MenuDataList.Clear ();
		GlobalClass.ClearList(MenuList);
		//判断xml是否存在，不存在执行创建操作
		if (!File.Exists(ProductMenuXmlPath))
		{
			// A missing file is created with an empty root and index 0, so the load below never
			// fails for that reason.
			string xmltxt= "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
			File.WriteAllText(ProductMenuXmlPath, xmltxt);
		}
		//加载XML转载到list
		XmlDocument xml = new XmlDocument();
		xml.Load(ProductMenuXmlPath);   
		// Loaded once and instantiated for each node.
		Object MenuBase = Resources.Load ("MenuBase"); 
		XmlNodeList nodeList =xml.SelectNodes("note/xml");
		for (int i = 0; i < nodeList.Count; i++)
		{
			XmlNode xl = nodeList [i];
			// Every menu node must carry all five attributes; a missing one makes its .Value
			// access throw.
			string MenuId = xl.Attributes ["tid"].Value;
			string MenuName = xl.Attributes ["title"].Value;
			string MenuParentId = xl.Attributes ["parentid"].Value;
			string prodiy = xl.Attributes ["prodiy"].Value;
			string type = xl.Attributes ["protype"].Value;

			MenuDataList.Add (new ProductMenuData (MenuId, MenuName, MenuParentId, prodiy, type));

			GameObject MenuItemObj = Instantiate(MenuBase) as GameObject;
			// The toggle is named after the menu id, so MenuChangeValue can pass the name to
			// ShowEditProduct as the id to look up.
			MenuItemObj.name = MenuId;
			MenuItemObj.transform.Find("Text").GetComponent<Text> ().text = MenuName;

			MenuItemObj.transform.SetParent(MenuList, false);
			MenuItemObj.GetComponent<Toggle>().group = MenuToggleGroup;
			MenuItemObj.GetComponent<UIEvent> ().OnToggleValueChange += MenuChangeValue;
		}
	}

	/// <summary>
	/// 加载用户产品文件
	/// </summary>
	private void LoadProducts()
	{
		// Only the data list is rebuilt here; the product grid is filled later per menu in
		// ShowEditProduct.
		Products.Clear ();
		if (!File.Exists(ProductXmlPath))
		{
			string xmltxt= "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
			File.WriteAllText(ProductXmlPath, xmltxt);
		}
		//加载XML转载到list
		XmlDocument xml = new XmlDocument();
		xml.Load(ProductXmlPath);
		XmlNodeList nodeList =xml.SelectNodes("note/xml");
		for (int i = 0; i < nodeList.Count; i++)
		{
			XmlNode xl = nodeList [i];
			// Each product node must carry all nine attributes read below, or loading throws.
			string ProductId = xl.Attributes ["cid"].Value;
			string ProductName = xl.Attributes ["title"].Value;
			string ParentId = xl.Attributes ["parentid"].Value;
			string type = xl.Attributes ["protype"].Value;
			string src = xl.Attributes ["src"].Value;
			string puthumb = xl.Attributes ["puthumb"].Value;
			string bigthumb = xl.Attributes ["bigthumb"].Value;
			string size = xl.Attributes ["size"].Value;
			string parentName = xl.Attributes ["ptitle"].Value;

			Products.Add (new EditProductData (ProductId, ProductName, src, puthumb, bigthumb, type, ParentId, parentName,size));
		}
	}

	private void ShowEditMenu()
	{
		NavigationText.text = "--  分类管理";
		EditMenuPanel.SetActive (true);
		// Clears the product grid and hands the full menu list to the menu grid view.
		ProductGridView.ClearGridView ();
		EditProductPanel.SetActive(false);
		MenuGridView.Items = MenuDataList;
	}

	/// <summary> 
	/// 菜单导航栏响应事件
	/// </summary>
	/// <param name="Tog"></param>
	public void MenuChangeValue(Toggle Tog)
	{
		// The toggle that is on is made non-interactable, so clicking it again cannot turn it off;
		// it becomes clickable again once another toggle in the group takes over.
		if (!Tog.isOn) 
		{
			Tog.interactable = true;
		} 
		else 
		{
			Tog.interactable = false;
		}

		// The reserved name "EditMenuToggle" opens menu management; any other toggle name is
		// treated as a menu id.
		if (Tog.isOn) {
			if (Tog.name == "EditMenuToggle")
				ShowEditMenu ();
			else
				ShowEditProduct (Tog.name);
		}
	}

	IEnumerator UpdateSR()
	{
		//等待1帧
		yield return null;
		// Runs one frame after a menu is added, so the layout already contains the new item; in a
		// ScrollRect a vertical position of 0 is the bottom, where the new item sits.
		SR.verticalNormalizedPosition = 0f;
	}

	/// <summary>
	/// 添加产品菜单
	/// </summary>
	public void AddProudctMenu()
	{
		if (MenuNameInputField.text != string.Empty)
		{
			if (!ExistsMenuName(MenuNameInputField.text))
			{
				XmlDocument xml = new XmlDocument();
				xml.Load(ProductMenuXmlPath);   
				XmlNode xn = xml.SelectSingleNode("note");
				// The root's index attribute is the next free menu id; the value 6 is skipped, so
				// with index "6" the menu gets id "7" and the stored index becomes "8", while
				// index "3" gives id "3" and index "4".
				int Index = int.Parse(xn.Attributes["index"].Value);
				Index = Index == 6 ? Index+1 : Index;
				//xml标签名
				string MenuId = Index.ToString();
				string MenuNmae = MenuNameInputField.text;
				string ParentId = "6";
				// The toggle being on is stored as "0", which ShowEditProduct displays as shown in
				// the DIY scene.
				string Prodiy = ProdiyToggle.isOn ? "0" : "1";
				string TypeValue = GetTypeValue(MenuTypeDropdown.captionText.text);
				XmlElement xl = xml.CreateElement("xml");  
				xl.SetAttribute("tid", MenuId);
				xl.SetAttribute("title", MenuNmae);
				xl.SetAttribute("parentid", ParentId);
				xl.SetAttribute("prodiy", Prodiy);
				xl.SetAttribute("protype", TypeValue);
				xl.SetAttribute("proputie", "");
				//添加节点
				xn.AppendChild(xl);
				// The counter moves past the id just used so the next menu gets a fresh one.
				Index++;
				xn.Attributes ["index"].Value = Index.ToString();
				//保存
				xml.Save (ProductMenuXmlPath);

				MenuDataList.Add(new ProductMenuData(MenuId, MenuNmae, ParentId, Prodiy, TypeValue));
				// The same values go into three places (the list, the grid view and a new toggle
				// below) so that all stay in step with the saved file.
				MenuGridView.AddItem(new ProductMenuData(MenuId, MenuNmae, ParentId, Prodiy,TypeValue));

				//添加到列表视图
				Object MenuBase = Resources.Load ("MenuBase"); 
				GameObject MenuItemObj = Instantiate (MenuBase) as GameObject;
				MenuItemObj.name = MenuId;
				MenuItemObj.transform.Find ("Text").GetComponent<Text> ().text = MenuNmae;
				MenuItemObj.transform.SetParent (MenuList, false);
				MenuItemObj.GetComponent<Toggle> ().group = MenuToggleGroup;
				MenuItemObj.GetComponent<UIEvent> ().OnToggleValueChange += MenuChangeValue;

				// Started by name, which requires UpdateSR to stay a coroutine on this
				// MonoBehaviour.
				StartCoroutine ("UpdateSR");
			} 
			else 
			{
				UguiMessageBox.Show ("提示","分类名称已经存在");
			}
		}
		else 
		{
			UguiMessageBox.Show ("提示","请输入分类名称");
		}
	}

	/// <summary>
	/// 删除菜单
	/// </summary>
	/// <param name="Id"></param>
	public bool DeleteProductMenu(string Id)
	{
		try {
			XmlDocument xml = new XmlDocument ();
			xml.Load (ProductMenuXmlPath);   
			XmlNode xn = xml.SelectSingleNode ("note");


			XmlNodeList xnl = xn.ChildNodes;
			// The loop position i is used for the XML child, the MenuDataList entry and the
			// MenuList child alike, which relies on all three being in the same order.
			for (int i = 0; i < xnl.Count; i++) {
				XmlNode xe = (XmlNode)xnl [i];

				if (xe.Attributes ["tid"].Value == Id) {
					// The menu's products are removed first; if that fails, the menu node is kept
					// and false is returned without saving.
					bool IsOk = DeleteProductsByMenuId (Id);
					if (IsOk) {
						xn.RemoveChild (xe);
						MenuDataList.RemoveAt (i);
						Destroy (MenuList.GetChild(i).gameObject);
					} else {
						return false;
					}
					break;
				}
			}
			xml.Save (ProductMenuXmlPath);
			return true;
		} catch {
			return false;
		}
	}
	/// <summary>
	/// 删除菜单下面的产品
	/// </summary>
	/// <returns><c>true</c>, if products by menu identifier was deleted, <c>false</c> otherwise.</returns>
	/// <param name="ParentId">ParentId.</param>
	private bool DeleteProductsByMenuId(string ParentId)
	{
		try {
			XmlDocument xml = new XmlDocument ();
			xml.Load (ProductXmlPath);   
			XmlNode xn = xml.SelectSingleNode ("note");

			XmlNodeList xnl = xml.SelectNodes("note/xml");
			// The loop runs backwards so that removing Products[i] leaves the indices of the
			// entries not yet visited valid.
			for (int i = xnl.Count-1; i >= 0; i--)
			{
				XmlNode xl = xnl [i];

				if (xl.Attributes ["parentid"].Value == ParentId) 
				{
					// File deletion errors are swallowed, so the XML node and list entry are
					// removed even when an image cannot be deleted.
					try
					{
						//删除源图片
						File.Delete(GlobalClass.GetProduct_Path() + "/"+ xl.Attributes["src"].Value);
						File.Delete(GlobalClass.GetProduct_Path() + "/"+ xl.Attributes["puthumb"].Value);
						File.Delete(GlobalClass.GetProduct_Path() + "/"+ xl.Attributes["bigthumb"].Value);
					}catch{}

					Products.RemoveAt(i);
					xn.RemoveChild (xl);
				}
			}
			xml.Save (ProductXmlPath);
			return true;
		} catch {
			return false;
		}
	}

	/// <summary>
	/// 修改菜单
	/// </summary>
	/// <param name="pmdata"></param>
	/// <returns></returns>
	public bool ChangeProductMenu(ProductMenuData pmdata)
	{
		// When no menu has the given id, the unchanged file is still saved and true is returned.
		try {
			XmlDocument xml = new XmlDocument ();
			xml.Load (ProductMenuXmlPath);   
			XmlNode xn = xml.SelectSingleNode ("note");

			XmlNodeList xnl = xn.ChildNodes;
			for (int i = 0; i < xnl.Count; i++) {
				XmlNode xe = (XmlNode)xnl [i];

				// On a match, the XML attributes, the in-memory entry at the same index and the
				// toggle label at the same child index are all updated, and the loop stops at the
				// first match.
				if (xe.Attributes ["tid"].Value == pmdata.Id) {
					//更新菜单XML
					xe.Attributes ["title"].Value = pmdata.Name;
					xe.Attributes ["prodiy"].Value = pmdata.Prodiy;
					xe.Attributes ["parentid"].Value = pmdata.ParentId;
					xe.Attributes ["protype"].Value = pmdata.Type;
					//更新内存
					MenuDataList[i] = pmdata;
					//更新菜单导航
					MenuList.GetChild(i).Find("Text").GetComponent<Text>().text = pmdata.Name;
					break;
				}
			}
			xml.Save (ProductMenuXmlPath);
			return true;
		} catch {
			return false;
		}
	}

	/// <summary>
	/// 判断菜单名称是否已经存在
	/// </summary>
	/// <returns><c>true</c>, if menu name was existsed, <c>false</c> otherwise.</returns>
	/// <param name="MenuName">Menu name.</param>
	private bool ExistsMenuName(string MenuName)
	{
		// Compares names exactly and case-sensitively against the in-memory list, not the file.
		for (int i = 0; i < MenuDataList.Count; i++) 
		{
			if (MenuDataList [i].Name == MenuName)
				return true;
		}
		return false;
	}

	public static string GetTypeValue(string TypeText)
	{
		// Maps dropdown caption text to the stored type value; any caption other than the two
		// listed, including the generic one, becomes "public".
		string Type = "public";
		switch (TypeText) 
		{
		case "背景墙":
			Type = "beijingqiang";
			break;
		case "腰线":
			Type = "yaoxian";
			break;
		}
		return Type;
	}

	public static string GetTextType(string Value)
	{
		// The reverse of GetTypeValue: "beijingqiang" and "yaoxian" map back to their captions,
		// and any other value, including "public", maps to the generic caption.
		string TypeText = "通用类型";
		switch (Value) 
		{
		case "beijingqiang":
			TypeText = "背景墙";
			break;
		case "yaoxian":
			TypeText = "腰线";
			break;
		}
		return TypeText;
	}

	public static int GetTypeDropdownValue(List<Dropdown.OptionData> options,string Value)
	{
		// Returns the index of the first option whose text matches exactly, or -1 when none does.
		for (int i = 0; i < options.Count; i++) 
		{
			if (options[i].text == Value)
				return i;
		}
		return -1;
	}

	private void ShowEditProduct(string MenuId)
	{
		NavigationText.text = "--  产品管理";

		//如果存在创建产品界面
		if (CreatProductPanel.activeSelf)
			HideCreatProduct ();

		// The rest of the method runs only when the returned entry's Id equals the requested id.
		ProductMenuData menu = SearchTool.SearchData<ProductMenuData> (MenuDataList, MenuId);
		if (menu.Id == MenuId) 
		{
			SelectMenuData = menu;

			//清除菜单视图
			MenuGridView.ClearGridView();

			MenuNameText.text = menu.Name;
			TypeText.text = GetTextType (menu.Type);
			// Prodiy "0" means shown in the DIY scene; any other value is displayed as not shown.
			ProdiyText.text = menu.Prodiy == "0"?"DIY场景显示":"DIY场景不显示";

			EditMenuPanel.SetActive (false);
			CreatProductPanel.SetActive (false);
			EditProductPanel.SetActive (true);
			ProductPanel.SetActive (true);

			// Filters products by ParentId, keeping their order in Products.
			List<EditProductData> templist = new List<EditProductData> ();
			for (int i = 0; i < Products.Count; i++) 
			{
				if (Products [i].ParentId == menu.Id)
					templist.Add (Products [i]);
			}
			ProductGridView.Items = templist;
		}
	}

	/// <summary>
	/// 初始化创建产品界面
	/// </summary>
	public void ShowCreatProduct()
	{
		// OldId starts out null, which also differs from string.Empty, so the first call clears
		// the form as well; afterwards OldId is empty, which AddProduct reads as create mode.
		NavigationText.text = "--  添加产品";
		//隐藏选择图框
		if (OldId != string.Empty) 
		{
			// Clearing OldId leaves edit mode, and dropping the texture and sprite lets
			// UnloadUnusedAssets free the previous image.
			OldId = OldName = OldSize = OldType = string.Empty;
			OldTexture = null;
			ShowImage.sprite = null;
			ShowImage.gameObject.SetActive (false);
			SizeText.text = string.Empty;
			OpneCutBtn.SetActive (false);
			TransBtn.SetActive (false);
			Width.text = string.Empty;
			Height.text = string.Empty;
			ProductName.text = string.Empty;
			Resources.UnloadUnusedAssets ();
		}

		ProductPanel.SetActive (false);
		CreatProductPanel.SetActive (true);
		// Preselects the product type dropdown from the current menu's type by going value, then
		// caption, then option index.
		ProductType.value = GetTypeDropdownValue(ProductType.options,GetTextType(SelectMenuData.Type));
	}

	/// <summary>
	/// 隐藏创建产品界面
	/// </summary>
	public void HideCreatProduct()
	{
		// Resets every create/edit field, including OldId, so the next AddProduct treats the form
		// as a new product unless EditItemProduct sets it again.
		ProductPanel.SetActive(true);
		CreatProductPanel.SetActive(false);
		CutMask.OriginalImage.texture = null;
		TransPanel.SetActive (false);
		TransMask.OriginalImage.texture = null;
		SizeText.text = string.Empty;
		ShowImage.sprite = null;
		ShowImage.gameObject.SetActive (false);
		Height.text = Width.text =  ProductName.text = OldId = OldName = OldSize = OldType = string.Empty;
		OldTexture = null;
		OpneCutBtn.SetActive (false);
		TransBtn.SetActive (false);
		Width.text = string.Empty;
		Height.text = string.Empty;
		ProductName.text = string.Empty;
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// 打开图片选择器
	/// </summary>
	/// <param name="Btn"></param>
	public void OpenImage(GameObject Btn)
	{
		// The picker calls back with the chosen texture, which becomes the preview and enables the
		// cut and transform buttons.
		ImageViewer.GetImageForPhoto (delegate(Texture2D Tex) {

			SetShowImageSprite(Tex);

		}, Btn);
	}

	/// <summary>
	/// 设置图片
	/// </summary>
	/// <param name="Tex"></param>
	private void SetShowImageSprite(Texture2D Tex)
	{
		ShowImage.sprite = ImageTool.CreatSprite(Tex);
		ShowImage.gameObject.SetActive (true);
		OpneCutBtn.SetActive (true);
		TransBtn.SetActive (true);
		// The size label shows the pixel size of the sprite's texture, e.g. "尺寸：800x600".
		SizeText.text = "尺寸：" + ShowImage.sprite.texture.width  + "x" +  ShowImage.sprite.texture.height;
	}

	/// <summary>
	/// 开启切图
	/// </summary>
	public void OpenCut()
	{
		CutPanel.SetActive(true);
		// The panel is opened before the image is handed over; if the mask rejects the image size,
		// the panel is closed again and a message is shown.
		if (!CutMask.SetOriginalImage (ShowImage.sprite.texture))
		{
			//恢复
			CutPanel.SetActive(false);
			UguiMessageBox.Show("提示", "图片尺寸不满足切割需求");
		}
	}

	public void SaveCut()
	{
		// The cut result replaces the preview, then the mask's copy is cleared and unused assets
		// are unloaded.
		SetShowImageSprite (CutMask.GetCutTex ());
		CancelCut ();
		Resources.UnloadUnusedAssets ();
	}

	public void CancelCut()
	{
		CutPanel.SetActive(false);
		CutMask.OriginalImage.texture = null;
	}

	public void OpenTrans()
	{
		TransPanel.SetActive (true);
		// Works like OpenCut; the transform mask is given the current preview texture, with false
		// as its second argument.
		if (!TransMask.SetOriginalImage (ShowImage.sprite.texture,false))
		{
			//恢复
			TransPanel.SetActive(false);
			UguiMessageBox.Show("提示", "图片尺寸不满足变换需求");
		}
	}

	public void SaveTrans()
	{
		// The mask's own image texture is taken as the result; a texture that is not a Texture2D
		// gives null here.
		Texture2D Tex = TransMask.OriginalImage.texture as Texture2D;
		SetShowImageSprite (Tex);
		CancelTrans ();
		Resources.UnloadUnusedAssets ();
	}

	public void CancelTrans()
	{
		TransPanel.SetActive (false);
		TransMask.OriginalImage.texture = null;
	}
		
	/// <summary>
	/// 保存新添加的产品数据
	/// </summary>
	public void AddProduct()
	{
		// Inputs are checked in order (name, then width, then height), and only the first missing
		// one is reported; width and height must also parse as integers further on.
		if (ProductName.text != string.Empty) 
		{
			if (Width.text != string.Empty) 
			{
				if (Height.text != string.Empty)
				{
					//判断是否为创建
					if (OldId == string.Empty)
					{
						//判断产品名称是否已经存在
						for (int i = 0; i < Products.Count; i++) 
						{
							// The duplicate check runs only when creating, against all products in
							// every menu; editing does not check for a clash with other products.
							if (Products [i].Name == this.ProductName.text) 
							{
								UguiMessageBox.Show ("提示", "产品编号已经存在");
								return;
							}
						}

						int Wint = int.Parse (Width.text);
						int Hint = int.Parse (Height.text);
						Texture2D OriginalTex = ShowImage.sprite.texture;

						// File names are a random number from 0 to 999 followed by a
						// second-resolution timestamp, e.g. "4220240101120000.jpg"; the two
						// derived images add the prefixes "0" and "1".
						string SrcName = Random.Range(0,1000) + System.DateTime.Now.ToString
							("yyyyMMddHHmmss") + ".jpg";
						string PutThumb = "0" + SrcName;
						string BigThumb = "1" + SrcName;

						// The main image is scaled to exactly the entered width by height in
						// pixels.
						Texture2D SrcTex = ImageTool.ZoomTextureByTexture (OriginalTex, Wint, Hint, false, false);
						File.WriteAllBytes (GlobalClass.GetProduct_Path() + "/"+SrcName, SrcTex.EncodeToJPG (100));
						//缩略图
						float zoomsize = Mathf.Max ((Wint) / 336f, (Hint) / 336f);
						Texture2D PutThumbTex = ImageTool.ZoomTextureByTexture (OriginalTex, Mathf.FloorToInt (Wint / zoomsize), Mathf.FloorToInt (Hint / zoomsize), false, false);
						File.WriteAllBytes (GlobalClass.GetProduct_Path() + "/"+PutThumb, PutThumbTex.EncodeToJPG (100));
						//大图
						float zoombigsize = Mathf.Max ((Wint) / 1024f, (Hint) / 1024f);
						if (zoombigsize > 1) 
						{
							Texture2D BigThumbTex = ImageTool.ZoomTextureByTexture (OriginalTex, Mathf.FloorToInt (OriginalTex.width / zoombigsize), Mathf.FloorToInt (OriginalTex.height / zoombigsize), false, false);
							File.WriteAllBytes (GlobalClass.GetProduct_Path () + "/"+BigThumb, BigThumbTex.EncodeToJPG (100));
						} else {
							File.WriteAllBytes (GlobalClass.GetProduct_Path () + "/"+BigThumb, OriginalTex.EncodeToJPG (100));
						}

						XmlDocument xml = new XmlDocument();
						xml.Load(ProductXmlPath);   
						XmlNode xn = xml.SelectSingleNode("note");
						// The product root's index attribute supplies the new id and is raised by
						// one after use.
						int Index = int.Parse(xn.Attributes["index"].Value);

						string ProductId = Index.ToString();
						string ProductName = this.ProductName.text;
						// The "src" attribute stores the 336-wide thumbnail ("0" prefix) and
						// "puthumb" stores the width-by-height image, which EditItemProduct later
						// loads as the preview.
						string Src = PutThumb;
						string puthumb = SrcName;
						string bigthumb = BigThumb;
						string ParentId = SelectMenuData.Id; 
						string ParentName = SelectMenuData.Name;
						// Size is stored as "<width>X<height>mm", e.g. "600X300mm", the format
						// EditItemProduct splits apart.
						string ProductSize = Wint.ToString() + "X" + Hint.ToString() + "mm";
						string ProductType = GetTypeValue(this.ProductType.captionText.text);

						//xml标签名
						XmlElement xl = xml.CreateElement("xml");  
						xl.SetAttribute("cid", ProductId);
						xl.SetAttribute("title", ProductName);
						xl.SetAttribute("src", Src);
						xl.SetAttribute("puthumb", puthumb);
						xl.SetAttribute("bigthumb", bigthumb);
						xl.SetAttribute("parentid", ParentId);
						xl.SetAttribute("ptitle", ParentName);
						xl.SetAttribute("protype", ProductType);
						xl.SetAttribute("size", ProductSize);

						//添加节点
						xn.AppendChild(xl);
						Index++;
						// Saving happens before the list and grid are updated, so the file already
						// holds the new node when the UI shows it.
						xn.Attributes ["index"].Value = Index.ToString();
						//保存
						xml.Save (ProductXmlPath);

						EditProductData data = new EditProductData (ProductId, ProductName,
							Src, puthumb, bigthumb, ProductType, ParentId, ParentName, ProductSize);

						Products.Add (data);
						HideCreatProduct ();
						ProductGridView.AddItem(data);

						// A newly created node has no "type" attribute, which already makes
						// IsDefault return false.
						IsAllDefault = false;

					} 
					else 
					{
						int Wint = int.Parse (Width.text);
						int Hint = int.Parse (Height.text);
						Texture2D OriginalTex = ShowImage.sprite.texture;
						// Builds the same size string as creation, so it can be compared directly
						// with OldSize.
						string NewSize = Wint.ToString () + "X" + Hint.ToString () + "mm";
						string ProductType = GetTypeValue(this.ProductType.captionText.text);
						string ProductName = this.ProductName.text;

						// When name, type, size and preview texture are all unchanged, the form
						// simply closes without writing files; the texture test compares object
						// identity with the one loaded in EditItemProduct.
						if (ProductName == OldName 
							&& ProductType == OldType 
							&& OriginalTex == OldTexture 
							&& NewSize == OldSize) 
						{
							HideCreatProduct ();
						}
						else 
						{
							// On any change, fresh image files are generated in the same way as on
							// creation before the old files are deleted.
							string SrcName = Random.Range(0,1000) + System.DateTime.Now.ToString
								("yyyyMMddHHmmss") + ".jpg";
							string PutThumb = "0" + SrcName;
							string BigThumb = "1" + SrcName;

							Texture2D SrcTex = ImageTool.ZoomTextureByTexture (OriginalTex, Wint, Hint, false, false);
							File.WriteAllBytes (GlobalClass.GetProduct_Path() + "/"+SrcName, SrcTex.EncodeToJPG (100));
							//缩略图
							float zoomsize = Mathf.Max ((Wint) / 336f, (Hint) / 336f);
							Texture2D PutThumbTex = ImageTool.ZoomTextureByTexture (OriginalTex, Mathf.FloorToInt (Wint / zoomsize), Mathf.FloorToInt (Hint / zoomsize), false, false);
							File.WriteAllBytes (GlobalClass.GetProduct_Path() + "/"+PutThumb, PutThumbTex.EncodeToJPG (100));
							//大图
							float zoombigsize = Mathf.Max ((Wint) / 1024f, (Hint) / 1024f);
							if (zoombigsize > 1) 
							{
								Texture2D BigThumbTex = ImageTool.ZoomTextureByTexture (OriginalTex, Mathf.FloorToInt (OriginalTex.width / zoombigsize), Mathf.FloorToInt (OriginalTex.height / zoombigsize), false, false);
								File.WriteAllBytes (GlobalClass.GetProduct_Path () + "/"+BigThumb, BigThumbTex.EncodeToJPG (100));
							} else {
								File.WriteAllBytes (GlobalClass.GetProduct_Path () + "/"+BigThumb, OriginalTex.EncodeToJPG (100));
							}

							XmlDocument xml = new XmlDocument ();
							xml.Load (ProductXmlPath);   
							XmlNode xn = xml.SelectSingleNode ("note");

							XmlNodeList xnl = xn.ChildNodes;

							for (int i = 0; i < xnl.Count; i++) 
							{
								XmlNode xe = (XmlNode)xnl [i];

								// Finds the node by OldId; the parent menu attributes are left as
								// they are, while the in-memory entry takes its parent from
								// SelectMenuData.
								if (xe.Attributes ["cid"].Value == OldId) 
								{
									try
									{
										//删除源图片
										File.Delete(GlobalClass.GetProduct_Path() + "/"+ xe.Attributes["src"].Value);
										File.Delete(GlobalClass.GetProduct_Path() + "/"+ xe.Attributes["puthumb"].Value);
										File.Delete(GlobalClass.GetProduct_Path() + "/"+ xe.Attributes["bigthumb"].Value);
									}catch{}

									//修改
									string EditId = OldId;
									string EditSrc = PutThumb;
									string EditPuthumb = SrcName;
									string EditBigthumb = BigThumb;
									string EditParentId = SelectMenuData.Id; 
									string EditParentName = SelectMenuData.Name;

									xe.Attributes ["title"].Value = ProductName;
									xe.Attributes ["src"].Value = EditSrc;
									xe.Attributes ["puthumb"].Value = EditPuthumb;
									xe.Attributes ["bigthumb"].Value = EditBigthumb;
									xe.Attributes ["protype"].Value = ProductType;
									xe.Attributes ["size"].Value = NewSize;
									// An existing "type" attribute is set to "0" so that IsDefault
									// afterwards reports the catalogue as not default.
									if (xe.Attributes ["type"] != null)
										xe.Attributes ["type"].Value = "0";

									EditProductData data = new EditProductData (EditId, ProductName,
										EditSrc, EditPuthumb, EditBigthumb, ProductType, EditParentId, EditParentName,NewSize);

									// The in-memory entry is replaced by id rather than by
									// position.
									for (int j = 0; j < Products.Count; j++) 
									{
										if (Products [j].Id == data.Id) 
										{
											Products [j] = data;
											break;
										}
									}

									HideCreatProduct ();
									ProductGridView.UpdateItem (data);

									break;
								}
							}

							//保存
							xml.Save (ProductXmlPath);

							// The file is saved even when no node matched OldId, leaving only the
							// newly written image files behind.
							IsAllDefault = false;
						}
					}
				}
				else 
				{
					UguiMessageBox.Show ("提示","请输入产品高度");
				}
			}
			else 
			{
				UguiMessageBox.Show ("提示","请输入产品宽度");
			}
		}
		else 
		{
			UguiMessageBox.Show ("提示","请输入产品编号");
		}
	}

	/// <summary>
	/// 删除产品
	/// </summary>
	/// <param name="ProductId">Product identifier.</param>
	public bool DeleteProduct(string ProductId)
	{
		XmlDocument xml = new XmlDocument();
		xml.Load(ProductXmlPath);   
		XmlNode xn = xml.SelectSingleNode("note");
		XmlNodeList xnl = xml.SelectNodes("note/xml");
		for (int i = 0; i < xnl.Count; i++) {
			XmlNode xe = (XmlNode)xnl [i];

			// On a match, the images are deleted with errors ignored, Products loses the entry at
			// the same XML index, and the file is saved; false is returned only when no node has
			// this cid.
			if (xe.Attributes["cid"].Value == ProductId) 
			{
				try
				{
					//删除源图片
					File.Delete(GlobalClass.GetProduct_Path() + "/"+ xe.Attributes["src"].Value);
					File.Delete(GlobalClass.GetProduct_Path() + "/"+ xe.Attributes["puthumb"].Value);
					File.Delete(GlobalClass.GetProduct_Path() + "/"+ xe.Attributes["bigthumb"].Value);
				}catch{}

				//从XML删除
				Products.RemoveAt (i);
				xn.RemoveChild (xe);
				xml.Save (ProductXmlPath);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Empty or null means create mode; set by EditItemProduct to the product being edited and
	/// cleared by HideCreatProduct and ShowCreatProduct.
	/// </summary>
	private string OldId;//旧ID用于标识修改
	/// <summary>
	/// The preview loaded for editing, compared by identity in AddProduct to detect a changed
	/// image.
	/// </summary>
	private Texture2D OldTexture;
	private string OldName;
	private string OldType;
	private string OldSize;
	/// <summary>
	/// 修改产品
	/// </summary>
	/// <param name="ProductId">Product identifier.</param>
	public void EditItemProduct(string ProductId)
	{
		NavigationText.text = "--  修改产品信息";
		XmlDocument xml = new XmlDocument();
		xml.Load(ProductXmlPath);   
		XmlNode xn = xml.SelectSingleNode("note");
		XmlNodeList xnl = xml.SelectNodes("note/xml");
		// The loop does not stop at a match and goes on through the remaining nodes.
		for (int i = 0; i < xnl.Count; i++) {
			XmlNode xe = (XmlNode)xnl [i];

			if (xe.Attributes["cid"].Value == ProductId) 
			{
				//获取图片
				string TexPath = GlobalClass.GetProduct_Path () + "/"+ xe.Attributes ["puthumb"].Value;
				// These saved values are the baseline AddProduct compares against to decide
				// whether anything changed.
				OldId = ProductId;
				// The preview is loaded from the "puthumb" file, which holds the width-by-height
				// image written by AddProduct.
				OldTexture  = ImageTool.LoadTexture2DByPath (TexPath,false);
				OldName = xe.Attributes["title"].Value;
				OldType = xe.Attributes ["protype"].Value;
				OldSize = xe.Attributes["size"].Value;
				CreatProductPanel.SetActive (true);
				try{
				ProductType.value = GetTypeDropdownValue(ProductType.options,GetTextType(OldType));
				ProductName.text = OldName;
				// "600X300mm" gives Width "600" and Height "300"; a size without an "X" throws and
				// is caught, leaving the later fields as they were.
				Width.text = OldSize.Split ('X') [0];
				Height.text = OldSize.Replace ("mm", string.Empty).Split ('X') [1];
				}
				catch
				{
				}
				// Also enables the cut and transform buttons and shows the size label for the
				// loaded image.
				SetShowImageSprite (OldTexture);
			}
		}
	}
}
