/*
 * Lays out a tiled panel built from child objects: a center piece, four edge strips and four
 * corner squares. Each part is scaled, positioned and texture-tiled from the public width, height,
 * border width and three textures. Initialize must run first, because it finds the children by
 * name, assigns their shaders, pushes ZF through ZFController and then calls SetTexture and
 * CalculationOfposition. After that, Update compares the children with the fields every frame and
 * reruns the layout when the size, angle, border width or a texture has changed.
 */
using UnityEngine;

public class PinhuaChildPosition : MonoBehaviour {
	
	public Transform leftup, rightup, leftbottom, rightbottom, centen, centenup, centenbottom, centenleft, centenright, centenzf;
	
	/// <summary>
	/// Size of the center piece along local x and z. The border lies outside it, so the panel spans
	/// w + 2 × BodaxianWidth by h + 2 × BodaxianWidth.
	/// </summary>
	public float w,h;
	
	public Texture2D Zhuanjiao;
	public Texture2D Bodaxian;
	public Texture2D Huapian;
	
	public float BodaxianWidth = 0.15f;
	
	public bool IsDaZhuanCut = false;
	
	public float Angle = 0;
	
	public ZhuanFeng ZF = new ZhuanFeng (0, 0, 0, 0, 0);
	
	
	/// <summary>
	/// 初始化花片
	/// </summary>
	public void Initialize () {
		leftup = transform.Find ("leftup");
		rightup = transform.Find ("rightup");
		leftbottom = transform.Find ("leftbottom");
		rightbottom = transform.Find ("rightbottom");
		centen = transform.Find ("centen");
		
		centenup = transform.Find ("centenup");
		centenbottom = transform.Find ("centenbottom");
		centenleft = transform.Find ("centenleft");
		centenright = transform.Find ("centenright");
		centenzf = transform.Find ("centenzf");
		
		// Unity defers Destroy to the end of the frame, so centenzf still counts as a child and is
		// visited by the loop below.
		if (centenzf != null) {
			Destroy (centenzf.gameObject);
		}

		
		centen.localScale = new Vector3 (w, 0.01f, h);
		// Only the center child gets MyShader/PHZhuan with _OpenZF set to 1. Every other child has
		// its shader looked up again by name, or gets Unlit/Texture if the name is empty. Each
		// child must have a MeshRenderer.
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild (i).name == "centen") {
				transform.GetChild (i).GetComponent<MeshRenderer> ().material.shader = Shader.Find ("MyShader/PHZhuan");
				transform.GetChild (i).GetComponent<MeshRenderer> ().material.SetFloat ("_OpenZF", 1);
			} else {
				if (string.IsNullOrEmpty (transform.GetChild (i).GetComponent<MeshRenderer> ().material.shader.name)) {
					transform.GetChild (i).GetComponent<MeshRenderer> ().material.shader = Shader.Find ("Unlit/Texture");
				} else {
					transform.GetChild (i).GetComponent<MeshRenderer> ().material.shader = Shader.Find (transform.GetChild (i).GetComponent<MeshRenderer> ().material.shader.name);
				}
			}
		}

		ZFController.Init.SetZhuanFeng (centen.gameObject, ZF);
		
		SetTexture ();
		
		CalculationOfposition ();
		
	}
	
	/// <summary>
	/// 参数传入刀转割簸
	/// </summary>
	/// <param name="_isDaZhuanCut">If set to <c>true</c> is Da zhuan cut.</param>
	public void SetDaZhuanCut (bool _isDaZhuanCut) {
		IsDaZhuanCut = _isDaZhuanCut;
		CalculationOfposition ();
	}
	
	/// <summary>
	/// 对花片的大小方位角度进行设置
	/// </summary>
	private void CalculationOfposition () {
		centen.localScale = new Vector3 (w, 0.01f, h);
		
		float texSx,texSy;
		
		// Corners are tiled only when IsDaZhuanCut is set. For example, BodaxianWidth 0.15 and a
		// 300-pixel Zhuanjiao give 0.15 × 1000 / 300 = 0.5, times ImageTool.PinhuaScale().
		// Otherwise the corner image is stretched once over the square.
		if (IsDaZhuanCut) {
			texSx = (BodaxianWidth * 1000.0f) / Zhuanjiao.width * ImageTool.PinhuaScale ();
			texSy = (BodaxianWidth * 1000.0f) / Zhuanjiao.height * ImageTool.PinhuaScale ();                         
		} else {
			texSx = 1;
			texSy = 1;
		}
		//左上角转角
		leftup.localScale = new Vector3 (BodaxianWidth, leftup.localScale.y, BodaxianWidth); 
		leftup.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);
		// Each corner sits half its own size plus half the center size from the middle. For
		// example, with w = 1 and BodaxianWidth 0.15, leftup's x is -(0.15 + 1) / 2 = -0.575.
		leftup.localPosition = new Vector3 (-(leftup.localScale.x + centen.localScale.x) / 2, 
		                                    0f, 
		                                    (leftup.localScale.z + centen.localScale.z) / 2);
		//右上角转角
		rightup.localScale = new Vector3 (BodaxianWidth, rightup.localScale.y, BodaxianWidth);
		rightup.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);
		rightup.localPosition = new Vector3 ((rightup.localScale.x + centen.localScale.x) / 2,
		                                     0f, 
		                                     (rightup.localScale.z + centen.localScale.z) / 2);
		//左下角转角
		leftbottom.localScale = new Vector3 (BodaxianWidth, leftbottom.localScale.y, BodaxianWidth);
		leftbottom.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);
		leftbottom.localPosition = new Vector3 (-(leftbottom.localScale.x + centen.localScale.x) / 2,
		                                        0f,
		                                        -(leftbottom.localScale.z + centen.localScale.z) / 2);
		//右下角转角
		rightbottom.localScale = new Vector3 (BodaxianWidth, rightbottom.localScale.y, BodaxianWidth);
		rightbottom.GetComponent<MeshRenderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);
		rightbottom.localPosition = new Vector3 ((rightbottom.localScale.x + centen.localScale.x) / 2,
		                                         0f,
		                                         -(rightbottom.localScale.z + centen.localScale.z) / 2);

		//中间大花片
		centen.localPosition = new Vector3 (0, 0, 0);
		//假如贴图是默认贴图，则设置花片的长宽为2.5m×2.5m;否则，平铺花片的比例为（1米）/花片像素·贴图比例
		if (Huapian.name.Contains ("Default")) {
			texSx = 1.25f;
			texSy = 1.25f;
		} else {
			
			// A 1000-pixel texture gives one repeat per unit before PinhuaScale is applied.
			texSx = ((1000f) / Huapian.width) * ImageTool.PinhuaScale ();
			texSy = ((1000f) / Huapian.height) * ImageTool.PinhuaScale ();
		}
		centen.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);

		centen.GetComponent<MeshRenderer> ().material.SetFloat ("_Angle", Angle);
		// _ZhuanFeng passes the center tiling together with w and h to the shader. Update reads
		// _Angle back from the material to detect a change of Angle.
		centen.GetComponent<MeshRenderer> ().material.SetVector ("_ZhuanFeng", new Vector4 (texSx, texSy, w, h));

		//花片边部分
		centenup.localScale = new Vector3 (centen.localScale.x, centenup.localScale.y, BodaxianWidth);
		centenup.localPosition = new Vector3 (0, 0, (centenup.localScale.z + centen.localScale.z) / 2);
		//设置无割簸时的纹理平铺
		if (IsDaZhuanCut) {
			//1,1米上的图片数量,按贴图宽度而定，1.25米对应图片宽度值
			if (Bodaxian.name.Contains ("Default")) {
				texSx = centenup.localScale.x / 0.8f;
				texSy = (BodaxianWidth * 1000f) / Bodaxian.height * ImageTool.PinhuaScale ();
			} else {
				// Along a strip the tiling is length × 1000 / texture width × PinhuaScale. A
				// default texture instead repeats once per 0.8 units, so a 1.6-unit strip shows 2
				// copies. Across the strip the texture is tiled only with IsDaZhuanCut and is
				// otherwise stretched once.
				texSx = centenup.localScale.x * 1000 / (Bodaxian.width) * ImageTool.PinhuaScale ();
				texSy = (BodaxianWidth * 1000f) / Bodaxian.height * ImageTool.PinhuaScale ();
			}
			
		} else {
			if (Bodaxian.name.Contains ("Default")) {
				texSx = centenup.localScale.x / 0.8f;
				texSy = 1;
			} else {
				texSx = centenup.localScale.x * 1000 / (Bodaxian.width) * ImageTool.PinhuaScale ();
				texSy = 1;
			}
			
		}
		centenup.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);
		//花片下边
		centenbottom.localScale = new Vector3 (centen.localScale.x, centenbottom.localScale.y, BodaxianWidth);
		centenbottom.localPosition = new Vector3 (0, 0, -(centenbottom.localScale.z + centen.localScale.z) / 2);
		// The bottom strip reuses the top strip's tiling, and the right strip reuses the left's,
		// because each pair has the same length.
		centenbottom.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);

		//花片左边
		centenleft.localScale = new Vector3 (centen.localScale.z, centenleft.localScale.y, BodaxianWidth);
		centenleft.localPosition = new Vector3 (-(centenleft.localScale.z + centen.localScale.x) / 2, 0, 0);
		//设置无割簸时的纹理平铺
		if (IsDaZhuanCut) {
			//1,1米上的图片数量,按贴图宽度而定，1.25米对应图片宽度值
			if (Bodaxian.name.Contains ("Default")) {
				texSx = centenleft.localScale.x / 0.8f;
				texSy = (BodaxianWidth * 1000f) / Bodaxian.height * ImageTool.PinhuaScale ();
			} else {
				texSx = centenleft.localScale.x * 1000 / (Bodaxian.width) * ImageTool.PinhuaScale ();
				texSy = (BodaxianWidth * 1000f) / Bodaxian.height * ImageTool.PinhuaScale ();
			}
		} else {
			if (Bodaxian.name.Contains ("Default")) {
				texSx = centenleft.localScale.x / 0.8f;
				texSy = 1;
			} else {
				texSx = centenleft.localScale.x * 1000 / (Bodaxian.width) * ImageTool.PinhuaScale ();
				texSy = 1;
			}
			
		}
		centenleft.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);


		//花片右边
		centenright.localScale = new Vector3 (centen.localScale.z, centenright.localScale.y, BodaxianWidth);
		centenright.localPosition = new Vector3 ((centenright.localScale.z + centen.localScale.x) / 2, 0, 0);
		centenright.GetComponent<Renderer> ().material.mainTextureScale = new Vector2 (texSx, texSy);
		// The collider covers the center plus one corner width on each side, taken from leftup's
		// scale.
		GetComponent<BoxCollider> ().size = new Vector3 (centen.localScale.x + leftup.localScale.x * 2, 0.01f, centen.localScale.z + leftup.localScale.z * 2);
	}

	private void SetTexture () {
		// Repeat wrapping lets tiling values above 1 repeat the strip and center images;
		// Zhuanjiao's wrap mode is not changed.
		Bodaxian.wrapMode = TextureWrapMode.Repeat;
		Huapian.wrapMode = TextureWrapMode.Repeat;
		leftup.GetComponent<Renderer> ().material.mainTexture = Zhuanjiao;
		rightup.GetComponent<Renderer> ().material.mainTexture = Zhuanjiao;
		leftbottom.GetComponent<Renderer> ().material.mainTexture = Zhuanjiao;
		rightbottom.GetComponent<Renderer> ().material.mainTexture = Zhuanjiao;
		centenup.GetComponent<Renderer> ().material.mainTexture = Bodaxian;
		centenbottom.GetComponent<Renderer> ().material.mainTexture = Bodaxian;
		centenleft.GetComponent<Renderer> ().material.mainTexture = Bodaxian;
		centenright.GetComponent<Renderer> ().material.mainTexture = Bodaxian;

		centen.GetComponent<Renderer> ().material.mainTexture = Huapian;
	}

	/// <summary>
	/// 获取选中的转凤参数
	/// </summary>
	private void SetZhuanFeng () {
		Material _material = centen.GetComponent<MeshRenderer> ().material;
		ZF = ZFController.Init.SetZhuanFeng (_material);
	}
	// Update is called once per frame
	void Update () {

		if (centen != null) {
			// The layout is rerun when the center scale differs from w or h, _Angle differs from
			// Angle, or the corner size differs from BodaxianWidth.
			if (centen.transform.localScale.x != w || centen.transform.localScale.z != h || centen.GetComponent<MeshRenderer> ().material.GetFloat ("_Angle") != Angle || leftup.localScale.x != BodaxianWidth) {
				CalculationOfposition ();
			}
			// A new center texture first saves the ZF parameters from the current material, then
			// reassigns all textures and retiles.
			if (centen.GetComponent<MeshRenderer> ().material.mainTexture != Huapian) {
				SetZhuanFeng ();
				SetTexture ();
				CalculationOfposition ();
			} 
			if (leftup.GetComponent<Renderer> ().material.mainTexture != Zhuanjiao || centenup.GetComponent<Renderer> ().material.mainTexture != Bodaxian) {
				SetTexture ();
				CalculationOfposition ();
			}
		}
	}
}
