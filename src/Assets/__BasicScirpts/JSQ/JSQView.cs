/*
 * A tile calculator window for wall and floor tiles, filled through an on-screen keypad. One
 * JSQInputField at a time holds focus through SetSelectInputField, and Keyboard_Click sends the
 * pressed key object's name to it; whenever no field has focus, the keypad is dimmed and ignores
 * clicks. WallSumbit and FloorSumbit check that inputs are present and in range and report the
 * first problem in a message box. Otherwise they write a rounded-up tile count and, when a price
 * is filled in, a total cost. Close slides the window out and destroys it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class JSQView : MonoBehaviour {

    JSQInputField SelectInputField;
    public CanvasGroup KeyboardGroup;
    public RectTransform JSQWindow;
    /// <summary>
    /// Only the first instance's Awake sets this; later instances do not replace it.
    /// </summary>
    public static JSQView Init;

	[Header("墙砖计算参数")]
	public JSQInputField houseLong;
	public JSQInputField houseWidth;
	public JSQInputField houseHeight;
	public JSQInputField doorWidth;
	public JSQInputField doorHeight;
	public JSQInputField doorSum;
	public JSQInputField windowWidth;
	public JSQInputField windowHeight;
	public JSQInputField windowSum;
	public JSQInputField wallzhuanHeight;
	public JSQInputField wallzhuanWidth;
    public JSQInputField wallzhuanPrice;
    public Dropdown wallDropdown;
	public Text wallSumText;
    public Text wallTotal;

    [Header("地砖计算参数")]
    public JSQInputField floorLong;
    public JSQInputField floorWidth;
    public JSQInputField floorzhuanHeight;
    public JSQInputField floorzhuanWidth;
    public JSQInputField floorzhuanPrice;
    public Dropdown floorDropdown;
    public Text floorSumText;
    public Text floorTotal;

    public static void Show()
    {
        Instantiate(Resources.Load("JSQViewCanvas"));
    }



    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

	// Use this for initialization
	void Start () {
		StartCoroutine(IStart());
	}

	/// <summary>
	/// Waits one frame, then dims the keypad, turns off its clicks and slides the window to y=0
	/// over 0.3 s.
	/// </summary>
	IEnumerator IStart()
	{
		yield return null;
        KeyboardGroup.alpha = 0.5f;
        KeyboardGroup.blocksRaycasts = false;
        JSQWindow.DOAnchorPosY(0, 0.3f);
	}

	public void Close()
	{
        JSQWindow.DOAnchorPosY(700, 0.3f)
            .OnComplete(()=>
            {
                Destroy(gameObject);
            });
	}

    public void Keyboard_Click(GameObject GO)
    {
        if (SelectInputField!=null)
        {
            // The key's GameObject name is the character that gets typed.
            SelectInputField.InputChar(GO.name);
        }
    }

	//墙砖计算统计
	public void WallSumbit()
	{
		// Checks the required fields in order: room length, width and height, then tile height and
		// width. It shows one message for the first empty field; the door, window and price fields
		// are optional.
		if (houseLong.Text!=string.Empty)
		{
			if (houseWidth.Text!=string.Empty)
			{
				if (houseHeight.Text!=string.Empty)
				{
					if (wallzhuanHeight.Text!=string.Empty)
					{
						if (wallzhuanWidth.Text!=string.Empty)
						{
							float _long = float.Parse(houseLong.Text);
							float _width = float.Parse(houseWidth.Text);
							float Height = float.Parse(houseHeight.Text);
							float _zhuanh = float.Parse(wallzhuanHeight.Text);
							float _zhuanW = float.Parse(wallzhuanWidth.Text);
							float doorarea = 0;
							// Room sides must be in (0, 100] and tile sides in (0, 2000]. Tile
							// sides are divided by 1000 before their area is used.
							if (_long>0&&_long<=100
								&&_width>0&&_width<=100
								&&Height>0&&Height<=100)
							{
								if (_zhuanh>0&&_zhuanh<=2000
									&&_zhuanW>0&&_zhuanW<=2000)
								{
									//墙计算
									if (doorHeight.Text!=string.Empty
										&&doorWidth.Text!=string.Empty&&doorSum.Text!=string.Empty)
									{
										// Doors count only when height, width and count are all
										// filled, and the same holds for windows; a group left
										// incomplete adds nothing.
										float _doorH = float.Parse(doorHeight.Text);
										float _doorW = float.Parse(doorWidth.Text);
										float doorsumNum = float.Parse(doorSum.Text);
										doorarea = _doorH * _doorW * doorsumNum;
									}
									if (windowHeight.Text!=string.Empty
										&&windowWidth.Text!=string.Empty&&windowSum.Text!=string.Empty)
									{
										float _windowH = float.Parse(windowHeight.Text);
										float _windowW = float.Parse(windowWidth.Text);
										float windowsumNum = float.Parse(windowSum.Text);
										doorarea += _windowH * _windowW * windowsumNum;
									}
									// Worked example: a 4 × 3 × 2.5 room gives (4+3)·2·2.5 = 35. A
									// 2 × 0.9 door and two 1.5 × 1.2 windows remove 5.4, leaving
									// 29.6. Tiles of 300 × 600 cover 0.18 each, so 29.6 / 0.18 ≈
									// 164.4, which is raised to 165.
									float Square = (_long + _width) * 2f * Height;
									if (doorarea<Square)
									{
										float wzSum = (Square - doorarea) / (_zhuanh/1000 * _zhuanW/1000);
										// Any fractional part rounds the count up to a whole tile.
										if (wzSum%1f>0)
										{
											wzSum = Mathf.Ceil(wzSum);
										}
										wallSumText.text = wzSum.ToString("0");
                                        if(wallzhuanPrice.Text!=string.Empty)//wall价格不填写时不运算
                                        {
                                            float wzPrice = float.Parse(wallzhuanPrice.Text);
                                            // The cost uses the rounded count read back from the
                                            // text; for example, 165 tiles at 12 each give 1980.0.
                                            float sum = wzPrice * long.Parse(wallSumText.text);
                                            wallTotal.text = sum.ToString("0.0");
                                        }
                                    }
                                    else
									{
										UguiMessageBox.Show("提示","门窗的总面积大于墙砖总面积");
									}
								}
								else
								{
									UguiMessageBox.Show("提示", "砖的长和宽范围在0-2000之间");
								}
							}
							else
							{
								UguiMessageBox.Show("提示", "房间的长,宽,高,范围在0-100之间");
							}
						}	
						else
						{
							UguiMessageBox.Show("提示", "请输入墙砖宽度");
						}
					}
					else
					{
						UguiMessageBox.Show("提示", "请输入墙砖长度");
					}
				}
				else
				{
					UguiMessageBox.Show("提示", "请输入墙面高度");
				}
			}
			else
			{
				UguiMessageBox.Show("提示", "请输入房间宽度");
			}
		}
		else
		{
			UguiMessageBox.Show("提示", "请输入房间长度");
		}
	}
    /// <summary>
    /// The dropdown caption must hold two sizes joined by '*'. The first goes to tile height and
    /// the second to tile width.
    /// </summary>
    public void WallCombox_Click(Dropdown DP)
    {
        string[] WTexts = DP.captionText.text.Split('*');
        wallzhuanHeight.Text = WTexts[0];
        wallzhuanWidth.Text = WTexts[1];
    }
    //墙砖归零
    public void WallRigest()
    {
        // Clears every wall input and result and resets the dropdown to its first option.
        houseLong.Text = string.Empty;
        houseWidth.Text = string.Empty;
        houseHeight.Text = string.Empty;
        doorWidth.Text = string.Empty;
        doorHeight.Text = string.Empty;
        doorSum.Text = string.Empty;
        windowWidth.Text = string.Empty;
        windowHeight.Text = string.Empty;
        windowSum.Text = string.Empty;
        wallzhuanHeight.Text = string.Empty;
        wallzhuanWidth.Text = string.Empty;
        wallzhuanPrice.Text = string.Empty;
        wallSumText.text = string.Empty;
        wallTotal.text = string.Empty;
        wallDropdown.value = 0;
    }
    //地砖统计
    public void FloorSumbit()
    {
		if (floorLong.Text!=string.Empty)
		{
			if (floorWidth.Text!=string.Empty)
			{
				if (floorzhuanHeight.Text!=string.Empty)
				{
					if (floorzhuanWidth.Text!=string.Empty)
					{
						float fLong = float.Parse(floorLong.Text);
						float fWidth = float.Parse(floorWidth.Text);
						float zHeight = float.Parse(floorzhuanHeight.Text);
						float zWidth = float.Parse(floorzhuanWidth.Text);
						if (fLong>0&&fLong<=100
							&&fWidth>0&&fWidth<=100)
						{
							if (zHeight>0&&zHeight<=2000
								&&zWidth>0&&zWidth<=2000)
							{
								// Worked example: a 5 × 4 floor with 600 × 600 tiles gives 20 /
								// 0.36 ≈ 55.6, which is raised to 56. At 30 each, the total is
								// 1680.0.
								float sum = (fLong * fWidth) / ((zHeight/1000) * (zWidth/1000));
								if (sum%1f>0)
								{
									sum = Mathf.Ceil(sum);
								}
								floorSumText.text = sum.ToString("0");
                                if(floorzhuanPrice.Text != string.Empty)//floor价格不填写时不运算
                                {
                                    float fzPrice = float.Parse(floorzhuanPrice.Text);
                                    float totalPrice = long.Parse(floorSumText.text) * fzPrice;
                                    floorTotal.text = totalPrice.ToString("0.0");
                                }
							}
							else
							{
								UguiMessageBox.Show("提示", "砖的长和宽范围在0-2000之间");
							}
						}
						else
						{
							UguiMessageBox.Show("提示", "房间的长和宽范围在0-100之间");
						}
					}	
					else
					{
						UguiMessageBox.Show("提示", "请输入地砖宽度");
					}
				}
				else
				{
					UguiMessageBox.Show("提示", "请输入地砖长度");
				}
			}
			else
			{
				UguiMessageBox.Show("提示", "请输入房间宽度");
			}
		}
		else
		{
			UguiMessageBox.Show("提示", "请输入房间长度");
		}
    }
    /// <summary>
    /// Uses the same caption format as WallCombox_Click.
    /// </summary>
    public void FloorCombox_Click(Dropdown DP)
    {
        string[] WTexts = DP.captionText.text.Split('*');
        floorzhuanHeight.Text = WTexts[0];
        floorzhuanWidth.Text = WTexts[1];
    }

    //地砖归零
    public void FloorRigest()
    {
        floorWidth.Text = string.Empty;
        floorLong.Text = string.Empty;
        floorzhuanHeight.Text = string.Empty;
        floorzhuanWidth.Text = string.Empty;
        floorzhuanPrice.Text = string.Empty;
        floorDropdown.value = 0;
        floorSumText.text = string.Empty;
        floorTotal.text = string.Empty;
    }
    

    /// <summary>
    /// 焦点变更
    /// </summary>
    /// <param name="inputField"></param>
    public bool SetSelectInputField(JSQInputField inputField)
    {
        //输入框焦点
        if (SelectInputField!=null)
        {
            // Reselecting the focused field returns false and leaves focus unchanged; otherwise
            // the old field loses focus first.
            if (inputField!= SelectInputField)
            {
                SelectInputField.MissFocus();
                SelectInputField = inputField;
            }
            else
            {
                return false;
            }
        }
        else
        {
            SelectInputField = inputField;
        }

        //全局变成亮色
        KeyboardGroup.alpha = 1f;
        // From here on the keypad is fully opaque and takes clicks until ClearInputFocus runs.
        KeyboardGroup.blocksRaycasts = true;
        return true;
    }

    /// <summary>
    /// 焦点失去
    /// </summary>
    public void ClearInputFocus()
    {
        if (SelectInputField!=null)
        {
            SelectInputField.MissFocus();
            SelectInputField = null;
            KeyboardGroup.alpha = 0.5f;
            KeyboardGroup.blocksRaycasts = false;
        }
    }

    //切换子菜单
    public void Tab_Change()
    {
        // Clears both forms and drops focus, so a tab switch starts with empty fields.
        WallRigest();
        FloorRigest();
        ClearInputFocus();
    }

}
