/*
 * Sizes a product object from the main texture of its child "Zhuan" material and lets the user
 * select, rotate and drag it over wall and floor surfaces. UpdateSize turns DefaultScale into
 * localScale and texture tiling, and it runs again whenever width, height, IsLockUV or IsZhuanFeng
 * changes. Update raycasts on mouse press, release and hold to count clicks and to move the
 * object. A release either runs Click right away or schedules it, and a second quick click sets
 * the static ModeBase. SetUp applies the same surface placement for a hit supplied by a caller,
 * and it shares OldhitNormal and OldHitPoint with the drag code.
 */
using System;
using UnityEngine;
public class DragMode : MonoBehaviour
{
	Ray ray; 
	RaycastHit hit; 
	bool IsMove;
	float TempTime;
	private bool isZhuanFeng = true;
	[System.NonSerialized]
	public int ZFIndex;
	[System.NonSerialized]
	public int ZFColorIndex;
	/// <summary>
	/// Taken off both dimensions when IsZhuanFeng is false. Start raises it to 0.0015 when the
	/// scene is not panoramic.
	/// </summary>
	private float CutWidth = 0.0005f;
	public string ChamferId;
	/// <summary>
	/// Holds the instance that was double-clicked last.
	/// </summary>
	public static DragMode ModeBase;
	/// <summary>
	/// Target size, where 1000 texture pixels make one unit: x is width, z is height and y is kept
	/// as the thickness.
	/// </summary>
	public Vector3 DefaultScale;	
	private Vector3 OldhitNormal;
	/// <summary>
	/// Extra rotation about the local up axis, in 45-degree steps from Click. It is added on top of
	/// the surface alignment whenever the object snaps to a new normal.
	/// </summary>
	public float Angle;
	private bool _isLockUV;
	public bool IsLockUV
	{
		get {return _isLockUV;}
		set{
			_isLockUV = value;
			UpdateSize();
		}
	}

	public bool IsLockPosition = false;
	public bool IsZhuanFeng
	{
		get{
			return isZhuanFeng;
		}
		set{
			isZhuanFeng = value;
			UpdateSize();
		}
	}
	public bool IsLoadPlan = false;
	// Use this for initialization
	void Start ()
	{
        if (!ModeStaticClass.ModeClass.IsPanoramic)
        {
            CutWidth = 0.0015f;
        }
		// An unset scale comes from the texture, so a 600x300 pixel texture gives (0.6, 1, 0.3).
		if(DefaultScale == Vector3.zero)
		{
			DefaultScale = new Vector3(GetMainTextureWidth(),1f,GetMainTextureHeight());
		}
		UpdateSize();

		IsLoadPlan = false;
        // The name must be "Product" followed by an integer, or int.Parse throws. The Zhuan child
        // is raised by 0.00005 per number, so Product3 sits 0.00015 higher than its parent.
        int num = int.Parse(this.name.Replace("Product", string.Empty));
		transform.Find("Zhuan").transform.position += Vector3.up * 0.00005f*num;
	}

	public void SetWidth(float Width)
	{
		DefaultScale = new Vector3(Width,DefaultScale.y,DefaultScale.z);
		UpdateSize();
	}

	public float ResetWidth()
	{
		float Width = GetMainTextureWidth();
		DefaultScale.x = Width;
		UpdateSize();
		return Width;
	}

	public float ResetHeight()
	{
	    float Height = GetMainTextureHeight();
		DefaultScale.z = Height;
		UpdateSize();
		return Height;
	}

	public void SetHeight(float Height)
	{
		DefaultScale = new Vector3(DefaultScale.x,DefaultScale.y,Height);
		UpdateSize();
	}

	public void UpdateSize()
	{	
		// With IsZhuanFeng off, _OpenZF is 0 and the object shrinks by the GetZhuanFengSize value
		// plus CutWidth. Both results are rounded to three decimals through string formatting.
		if(!isZhuanFeng)
		{
			float Size = GetZhuanFengSize();
			Material ZhuanMat = transform.Find("Zhuan").GetComponent<MeshRenderer>().material;
			ZhuanMat.SetFloat("_OpenZF",0f);
			if(!IsLockUV)
			{
				// Tiling is DefaultScale divided by the texture size, so the default size tiles
				// once and a doubled width repeats twice across. A locked UV keeps tiling at 1 and
				// stretches the texture instead.
				ZhuanMat.mainTextureScale = new Vector2(DefaultScale.x/GetMainTextureWidth(),DefaultScale.z/GetMainTextureHeight());
			}
			else
			{
				ZhuanMat.mainTextureScale = Vector2.one;
			}
			float Width = float.Parse((DefaultScale.x - Size-CutWidth).ToString("0.000"));
			// Height takes off Size scaled by height/width. For a 1024x512 texture with ZFIndex 2,
			// Size is 0.008 and height loses 0.004 plus CutWidth.
			float Height = float.Parse((DefaultScale.z - Size*GetMainTextureWScaleH()-CutWidth).ToString("0.000"));
			transform.localScale = new Vector3(Width,DefaultScale.y,Height);
		}
		else
		{			
			Material ZhuanMat = transform.Find("Zhuan").GetComponent<MeshRenderer>().material;
			// With IsZhuanFeng on, the _ZhuanFeng texture gets the same tiling as the main
			// texture, and the object takes DefaultScale with no shrink.
			ZhuanMat.SetFloat("_OpenZF",1f);
			if(!_isLockUV)
			{
				ZhuanMat.mainTextureScale = new Vector2(DefaultScale.x/GetMainTextureWidth(),DefaultScale.z/GetMainTextureHeight());
				ZhuanMat.SetTextureScale("_ZhuanFeng",new Vector2(DefaultScale.x/GetMainTextureWidth(),DefaultScale.z/GetMainTextureHeight()));
			}
			else
			{
				ZhuanMat.mainTextureScale = Vector2.one;
				ZhuanMat.SetTextureScale("_ZhuanFeng",Vector2.one);
			}
			transform.localScale = DefaultScale;
		}
	}

	private float GetMainTextureWScaleH()
	{
		// Casts to float before dividing, so 512/1024 gives 0.5 and not integer 0.
		return (float) transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.height / transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.width;
	}

	private float GetMainTextureWidth()
	{
		return transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.width/1000f;
	}

	private float GetMainTextureHeight()
	{
		return transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.height/1000f;
	}

	/// <summary>
	/// ZFIndex 1 to 5 maps to 0.002, 0.004, 0.006, 0.01 and 0.015, scaled by texture width/512. Any
	/// other index gives 0. For example, index 3 on a 1024-wide texture gives 0.012.
	/// </summary>
	private float GetZhuanFengSize()
	{
		float size = 0;
		switch(ZFIndex)
		{
		case 1:
                size = 0.002f * transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.width / 512f;
			break;
		case 2:
                size = 0.004f * transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.width / 512f;
			break;
            case 3:
                size = 0.006f * transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.width / 512f;
			break;
            case 4:
                size = 0.01f * transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.width / 512f;
			break;
            case 5:
                size = 0.015f * transform.Find("Zhuan").GetComponent<MeshRenderer>().material.mainTexture.width / 512f;
			break;
		}

		return size;
	}

	void Double_Click()
	{
		ModeBase = this;
	}

	void Update()
	{
		// Mouse input is ignored while the pointer is over UI.
		if(!IPointerOverUI.Instance.IsPointerOverUIObject())
		{
			if (Input.GetMouseButtonDown(0))								
			{		
				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if(Physics.Raycast(ray, out hit,100,1<<LayerMask.NameToLayer("Pinhua")))
				{
					// Only this product's own collider counts: it must be tagged "huapian" and its
					// parent must carry this object's name. TempTime marks the first press of a
					// click sequence.
					if(hit.collider.tag == "huapian" && hit.collider.transform.parent.name == this.name)
					{
						transform.Find("Zhuan").GetComponent<MeshRenderer>().material.color = GlobalClass.SelectModeColor;
						if(ClickCount == 0)
						{
							TempTime = Time.time;
						}
						
						ClickCount++;
						if(TextureController.UserTexture.IsMove)
						{
							if(IsLockPosition)
							{
								// A locked product returns here before the House raycast below, so
								// it never starts moving.
								return;
							}
							UIController.UIObject.QuanjingBtn.isOn = false;
							IsMove = true;
						}


					}

				}

				if(Physics.Raycast(ray, out hit,100,1<<LayerMask.NameToLayer("House")))
				{
					// Stores the surface point under the press so the first drag frame moves by
					// the difference and not by a jump.
					OldHitPoint = hit.point;
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit,100,1<<LayerMask.NameToLayer("Pinhua")))//获取点击点坐标
				{

					if(hit.collider.tag == "huapian" && hit.collider.transform.parent.name == this.name)
					{												
						if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
						{
							if(Input.touchCount == 1)
							{
								// The first release within 0.3s of the first press schedules Click
								// 0.15s later. If a second press arrives meanwhile, ClickCount
								// becomes 2 and the delayed Click does nothing. A second release
								// still within 0.3s then triggers Double_Click and resets the
								// count. A longer hold runs Click at once.
								if((Time.time - TempTime) <= 0.3f)
								{
									if(ClickCount == 2)
									{
										Double_Click();
										ClickCount = 0;
									}
									Invoke("Click",0.15f);	
								}
								else
								{
									Click();
									ClickCount = 0;
								}
							}
							else
							{
								// A release with several touches on mobile drops the click
								// sequence.
								ClickCount = 0;
							}

						}
						else
						{
							if((Time.time - TempTime) <= 0.3f)
							{
								if(ClickCount == 2)
								{
									Double_Click();
									ClickCount = 0;
								}
								Invoke("Click",0.15f);	
							}
							else
							{
								Click();
								ClickCount = 0;
							}
						}
		
					}
					else
					{
						ClickCount = 0;
					}
				}
				else
				{
					ClickCount = 0;
				}
				// Any release ends dragging and restores the white tint, even away from this
				// product.
				IsMove = false;

				transform.Find("Zhuan").GetComponent<MeshRenderer>().material.color = Color.white;
			}

			if(Input.GetMouseButton(0) && IsMove)//拖动
			{
				if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				{
					if(Input.touchCount > 1)
					{
						// On mobile, dragging pauses while more than one finger is down.
						return;
					}
				}


				ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit,100,1<<LayerMask.NameToLayer("House")))
				{
					if(hit.collider.tag == "wall"||hit.collider.tag == "floor"||hit.collider.tag == "beijingqiang")
					{
						// A new surface normal means the cursor moved onto another face: the
						// object snaps to the hit, aligns its up axis to the normal, then turns by
						// GetAngle plus Angle. On the same face it only translates by the cursor's
						// movement, which keeps its offset from the cursor.
						if(OldhitNormal != hit.normal)
						{
							transform.position = hit.point;
							transform.up = hit.normal;		
							transform.rotation = transform.rotation * Quaternion.AngleAxis(GetAngle(hit.normal)+Angle,Vector3.up);
							OldhitNormal = hit.normal;
						}
						else
						{
							transform.position = transform.position + (hit.point - OldHitPoint);
						}

						OldHitPoint = hit.point;
					}
				}

			}
		}

	}

	private Vector3 OldHitPoint;
	private int ClickCount;
	private void Click()
	{
		// Acts only for a lone click. In rotate mode it adds 45 degrees, wraps 360 back to 0 and
		// turns the object to match.
		if(ClickCount == 1)
		{
			if(TextureController.UserTexture.IsRotate)
			{
				if(IsLockPosition)
				{
					return;
				}
				Angle += 45f;

				if(Angle == 360f)
				{
					Angle = 0f;
				}
				transform.Rotate(Vector3.up*45);
			}

			ClickCount = 0;
		}
	}
	/// <summary>
	/// Gives a yaw for a surface normal. For example, (-1,0,-1) gives 45, (1,0,-1) gives -45 and
	/// (-1,0,1) gives -45. A tilted normal with x or z at zero gives 0. An angle from forward of
	/// exactly 90 or 180 also gives 0, so (1,0,0) gives 0.
	/// </summary>
	private float GetAngle(Vector3 n)
	{
		if(n.x<0 && n.z <0 && n.y == 0) return Vector3.Angle(Vector3.forward,-n);
		if(n.x>0 && n.z < 0 && n.y == 0) return -Vector3.Angle(Vector3.forward,-n);
		if(n.x < 0 && n.z > 0 && n.y == 0) return -Vector3.Angle(Vector3.forward,n);
		if(n.y != 0 && n.x == 0 || n.y != 0 && n.z == 0) return 0;
		float angle = Vector3.Angle(Vector3.forward,n);
		if(angle == 90 || angle ==180 || angle == 270 || angle == 360)
		{
			return 0;
		}	
		return angle;
	   
	}

	/// <summary>
	/// Same placement as the drag branch in Update, for a hit found by the caller.
	/// </summary>
	public void SetUp(RaycastHit hit)
	{
		if(OldhitNormal != hit.normal)
		{
			transform.position = hit.point;
			transform.up = hit.normal;		
			transform.rotation = transform.rotation * Quaternion.AngleAxis(GetAngle(hit.normal)+Angle,Vector3.up);
			OldhitNormal = hit.normal;
		}
		else
		{
			transform.position = transform.position + (hit.point - OldHitPoint);
		}

		OldHitPoint = hit.point;
	}
}
