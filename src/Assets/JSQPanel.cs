/*
 * Works out how many floor or wall tiles a room needs and what they cost, reading sizes from UI
 * input fields and writing the results back into UI text. A toggle handler switches between the
 * wall and floor panels, clearing the other panel's inputs and setting type. The floor and wall
 * submit methods check each required field in turn, and show a message box naming the first empty
 * or out-of-range value. Otherwise they divide the area to cover by one tile's area, round up to
 * whole tiles, and multiply the count by the unit price when a price is given. Dropdown handlers
 * fill tile size fields from strings of the form height*width.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Mono.Data.Sqlite;

public class JSQController : MonoBehaviour {

    public GameObject WallPanel;
    public GameObject FloorPanel;
	#region 地面参数
	public InputField floorHeight;
	public InputField floorWidth;		//数据规范 长宽范围1-100米
	public InputField floorzhuanHeight;
	public InputField floorzhuanWidth;	//数据规范 长宽范围0-1500毫米
	public InputField floorzhuanPrice;	//售价
	public Text floorComboxText;		//下拉框的text文本
	public Text floorSumText;		//砖块总数
	public Text floorTotal;		//地砖总价格
	#endregion

	#region 墙面参数
	public InputField houseLong;
	public InputField houseWidth;
	public InputField houseHeight;
	public InputField doorWidth;
	public InputField doorHeight;
	public InputField doorSum;
	public InputField windowWidth;
	public InputField windowHeight;
	public InputField windowSum;
	public InputField wallzhuanHeight;
	public InputField wallzhuanWidth;
	public InputField wallzhuanPrice;
	public Text wallSumText;		//砖块总数
	public Text wallTotal;		//墙砖总价格
	#endregion


	public int type; //默认为墙砖

	/// <summary>
	/// Static handle to the instance, assigned in Awake, so the last controller to wake is the one
	/// other code reaches.
	/// </summary>
	public static JSQController UserJSQ;
	void Awake(){
		UserJSQ = this;
	}

    /// <summary>
    /// Handles both panel toggles; the toggle name picks the branch, so names other than WallBtn or
    /// FloorBtn only lock or unlock the toggle.
    /// </summary>
    public void Type_ValueChange(Toggle Tog)
    {
        if (Tog.isOn == true)
        {
            // An active toggle is made non-interactable so clicking it again cannot turn it off;
            // it becomes clickable again when the other toggle turns it off.
            Tog.interactable = false;
            switch (Tog.name)
            {
                case "WallBtn":
			// Showing the wall panel clears every floor input and result first, so stale floor
			// figures never remain when the user comes back.
			FloorRigest ();
			WallPanel.SetActive (true);
			FloorPanel.SetActive (false);
			// 0 means wall and 1 means floor; 0 is also the int default, which matches the field's
			// comment.
			type = 0;
                    break;
                case "FloorBtn":
			WallRigest ();
                    WallPanel.SetActive(false);
                    FloorPanel.SetActive(true);
			type = 1;
                    break;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }
	/// <summary>
	/// 计算地砖个数
	/// </summary>
	public void FloorSumbit(){
		// Fields are checked in order room length, room width, tile length, tile width, and only
		// the first empty one is reported.
		if (floorHeight.text != string.Empty) {
			if (floorWidth.text != string.Empty) {
				if (floorzhuanHeight.text != string.Empty) {
					if (floorzhuanWidth.text != string.Empty) {
						float height = float.Parse (floorHeight.text);
						float width = float.Parse (floorWidth.text);
						float zHeight = float.Parse (floorzhuanHeight.text);
						float zWidth = float.Parse (floorzhuanWidth.text);
						// Room sides are in metres and must be above 0 and at most 100; tile sides
						// are in millimetres and must be above 0 and at most 1500.
						if (height > 0 && height <= 100 && width > 0 && width <= 100) {
							if (zHeight > 0 && zHeight <= 1500 && zWidth > 0 && zWidth <= 1500) {
								// Tile sides are turned into metres before dividing; for a 5 by 4
								// m floor and 600*600 tiles, 20 / 0.36 gives about 55.56 tiles.
								float sum = height * width / (zHeight / 1000 * (zWidth / 1000));
								// A fractional part rounds the count up to a whole tile, so 55.56
								// becomes 56; an exact count is left as it is.
								if (sum % 1 > 0) {
									sum = Mathf.Ceil (sum);
								}
								floorSumText.text = sum.ToString ("0");
								//计算得出地砖的总金额
								if (floorzhuanPrice.text != string.Empty) {
									float zPrice = float.Parse (floorzhuanPrice.text);
									// The price uses the count as written to the text field, so it
									// always multiplies a whole number; 56 tiles at 12.5 gives
									// 700.0.
									float total = long.Parse(floorSumText.text)*zPrice;
									floorTotal.text = total.ToString("0.0");
								}
							} else {
								UguiMessageBox.Show ("提示", "砖的长和宽范围在0-1500之间", UguiMessageButtonStyle.Ok);
							}
						} else {
							UguiMessageBox.Show ("提示", "房间的长和宽范围在0-100之间", UguiMessageButtonStyle.Ok);
						}
					} else {
						UguiMessageBox.Show ("提示", "请输入地砖宽度", UguiMessageButtonStyle.Ok);
					}
				} else {
					UguiMessageBox.Show ("提示", "请输入地砖长度", UguiMessageButtonStyle.Ok);
				}
			} else {
				UguiMessageBox.Show ("提示", "请输入房间宽度", UguiMessageButtonStyle.Ok);
			}
		} else {
			UguiMessageBox.Show ("提示", "请输入房间长度", UguiMessageButtonStyle.Ok);		
		}
		
	}

	/// <summary>
	/// Expects size to hold a '*' with tile length before it and width after it; an empty string
	/// leaves both fields unchanged.
	/// </summary>
	public void FloorCombox_Click(string size){
		if (size != string.Empty) {
			string[] b = size.Split ('*');
			floorzhuanHeight.text= b [0];
			floorzhuanWidth.text = b [1];
		}
	}

	/// <summary>
	/// 一键清除按钮（地面部分）
	/// </summary>
	public void FloorRigest(){
		floorWidth.text =String.Empty;
		floorHeight.text =String.Empty;
		floorzhuanHeight.text =String.Empty;
		floorzhuanWidth.text =String.Empty;
		floorzhuanPrice.text =String.Empty;
		floorComboxText.text =String.Empty;		//下拉框的text文本
		floorSumText.text =String.Empty;		//砖块总数
		floorTotal.text =String.Empty;		//地砖总价格
	}
	/// <summary>
	/// 计算墙砖个数
	/// </summary>
	public void WallSumbit(){
		// Room length, width and height and both tile sides are required; door and window fields
		// are optional.
		if (houseLong.text != string.Empty) {//房间长度
			if (houseWidth.text != string.Empty) {//房间宽度
				if (houseHeight.text != string.Empty) {//墙体总高
					if (wallzhuanHeight.text != string.Empty) {
						if (wallzhuanWidth.text != string.Empty) {
							float hLong = float.Parse (houseLong.text);
							float hWidth = float.Parse (houseWidth.text);
							float hHeight = float.Parse (houseHeight.text);
							float wzHeight = float.Parse (wallzhuanHeight.text);
							float wzWidth = float.Parse (wallzhuanWidth.text);
							float dwArea = 0; //用来存储当前的门窗面积
							if (hLong > 0 && hLong <= 100 && hWidth > 0 && hWidth <= 100 && hHeight > 0 && hHeight <= 100) {
								if (wzHeight > 0 && wzHeight <= 1500 && wzWidth > 0 && wzWidth <= 1500) {
									// Doors count only when all three door fields are filled, and
									// their area is assigned, so dwArea starts from this value or
									// from 0.
									if (doorHeight.text != string.Empty && doorWidth.text != string.Empty && doorSum.text != string.Empty) {
										float dHeight = float.Parse (doorHeight.text);
										float dWidth = float.Parse (doorWidth.text);
										float dSum = float.Parse (doorSum.text);
										dwArea = dHeight * dWidth * dSum;
									}
									// Window area is added on top of any door area, again only
									// when all three window fields are filled.
									if (windowHeight.text != string.Empty && windowWidth.text != string.Empty && windowSum.text != string.Empty) {
										float wdHeight = float.Parse (windowHeight.text);
										float wdWidth = float.Parse (windowWidth.text);
										float wdSum = float.Parse (windowSum.text);
										dwArea += wdHeight * wdWidth * wdSum;
									}

									// Wall area is the room perimeter times the wall height; a 5
									// by 4 m room 3 m high gives (5 + 4) * 2 * 3 = 54.
									float dwallArea = (hLong + hWidth) * 2 * hHeight;
									if (dwArea < dwallArea) {
										// With a 1.8 door area and 3.6 window area, 48.6 m²
										// remain; 400*400 tiles cover 0.16 each, giving 303.75,
										// rounded up below to 304.
										float sum = (dwallArea - dwArea) / (wzHeight / 1000 * wzWidth / 1000);
										if (sum % 1 > 0) {
											sum = Mathf.Ceil (sum);
										}
										wallSumText.text = sum.ToString ("0");
										//计算得出墙砖的总金额
										if (wallzhuanPrice.text != string.Empty) {
											float zPrice = float.Parse (wallzhuanPrice.text);
											float total = zPrice * long.Parse (wallSumText.text);
											wallTotal.text = total.ToString ("0.0");
										}
									} else {
										UguiMessageBox.Show ("提示", "门窗的总面积大于墙砖总面积", UguiMessageButtonStyle.Ok);
									}
								} else {
									UguiMessageBox.Show ("提示", "砖的长和宽范围在0-1500之间", UguiMessageButtonStyle.Ok);
								}
							} else {
								UguiMessageBox.Show ("提示", "房间的长,宽,高,范围在0-100之间", UguiMessageButtonStyle.Ok);
							}
						} else {
							UguiMessageBox.Show ("提示", "请输入墙砖宽度", UguiMessageButtonStyle.Ok);
						}
					} else {
						UguiMessageBox.Show ("提示", "请输入墙砖长度", UguiMessageButtonStyle.Ok);
					}
				} else {
					UguiMessageBox.Show ("提示", "请输入墙面高度", UguiMessageButtonStyle.Ok);
				}
			} else {
				UguiMessageBox.Show ("提示", "请输入房间宽度", UguiMessageButtonStyle.Ok);
			}
		} else {
			UguiMessageBox.Show ("提示", "请输入房间长度", UguiMessageButtonStyle.Ok);
		}

	}
	/// <summary>
	/// 墙砖尺寸下拉框
	/// </summary>
	/// <param name="DP">墙砖尺寸下拉框</param>
	public void WallCombox_Click(Dropdown DP){
		string[] c = DP.captionText.text.Split('*');
		wallzhuanHeight.text = c [0];
		wallzhuanWidth.text = c [1];
	}

	/// <summary>
	/// 一键清除按钮（墙面部分）
	/// </summary>
	public void WallRigest(){
		
		// Clears every wall input and both results; the toggle handler calls this when the user
		// switches to the floor panel.
		houseLong.text =String.Empty;
		houseWidth.text =String.Empty;
		houseHeight.text =String.Empty;
		doorWidth.text =String.Empty;
		doorHeight.text =String.Empty;
		doorSum.text =String.Empty;
		windowWidth.text =String.Empty;
		windowHeight.text =String.Empty;
		windowSum.text =String.Empty;
		wallzhuanHeight.text =String.Empty;
		wallzhuanWidth.text =String.Empty;
		wallzhuanPrice.text =String.Empty;
		wallSumText.text =String.Empty;
		wallTotal.text =String.Empty;
	}
}
