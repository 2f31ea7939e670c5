/*
 * Builds a rectangular area from two nested frame rings around a filled center, keeps their sizes
 * in step, and saves or restores them. Start creates the three children, and UpdateRect sizes each
 * one from Width, Height and the two ring widths. GetXMLString writes each child's texture as a
 * JPG and returns an XML fragment, and the Reduction coroutine restores the area from that
 * fragment, finding children by their saved names. The width setters and DrawMesh reach the
 * children through UpdateRect, so Start must run before them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;


public class Area02 : AreaBase {

	GameObject R0;
	GameObject R1;
	GameObject Center;
	/// <summary>
	/// Ring widths are in thousandths of a unit, and a setter redraws only on a real change.
	/// </summary>
	private int r0width=100;
	public int R0Width{
		get{
			return r0width;
		}
		set{
			if (r0width != value) {
				r0width = value;
				UpdateRect ();
			}
		}
	}
	private int r1width=100;
	public int R1Width{
		get{
			return r1width;
		}
		set{
			if (r1width != value) {
				r1width = value;
				UpdateRect ();
			}
		}
	}
	void Start () {
		// All children share the local height LayerValue*Layer, and their names end in the Layer
		// number, which links them to saved elements.
		R0 = new GameObject ("R0"+Layer.ToString());
		R0.transform.SetParent (transform,false);
		R0.transform.localPosition = new Vector3 (0, LayerValue*Layer, 0);
		R0.AddComponent<AreaRect> ().DefaultColor=Color.blue;

		R1 = new GameObject ("R1"+Layer.ToString());
		R1.transform.SetParent (transform,false);
		R1.transform.localPosition = new Vector3 (0, LayerValue*Layer, 0);
		R1.AddComponent<AreaRect> ().DefaultColor=Color.yellow;

		Center = new GameObject ("Center"+Layer.ToString());
		Center.transform.SetParent (transform,false);
		Center.transform.localPosition = new Vector3 (0, LayerValue*Layer, 0);
		Center.AddComponent<AreaCenter> ().DefaultColor=Color.white;
		UpdateRect ();
	}
	public override void SetModeNames ()
	{
		ModeNames.Clear ();
		ModeNames.Add ("R0"+Layer.ToString());
		ModeNames.Add ("R1"+Layer.ToString());
		ModeNames.Add ("Center"+Layer.ToString());

	}
	/// <summary>
	/// Each inner part loses twice the outer bands from its size. With Width = Height = 1 and both
	/// widths at 100, R0 is 1 × 1 with a 0.1 band, R1 is 0.8 × 0.8 with a 0.1 band, and Center is
	/// 0.6 × 0.6.
	/// </summary>
	void UpdateRect(){
		
		R0.GetComponent<AreaRect> ().Width = R0Width * 0.001f;
		R0.GetComponent<AreaRect> ().Size = new Vector2 (Width,Height);

		R1.GetComponent<AreaRect> ().Width = R1Width * 0.001f;
		R1.GetComponent<AreaRect> ().Size = new Vector2 (Width - R0Width*0.002f,Height - R0Width*0.002f);

		Center.GetComponent<AreaCenter> ().Size = new Vector2 (Width - (R0Width+R1Width)*0.002f,Height - (R0Width+R1Width)*0.002f);
		// With the defaults this is (100 + 100) × 2 × 0.001 = 0.4 per axis, where Center reaches
		// zero size.
		MinSize =Vector2.one*(r0width+r1width)*2*0.001f;
	}
	public override void DrawMesh(){
		UpdateRect ();
	}
	/// <summary>
	/// Builds a root element with the area's transform, size and ring widths, then one self-closing
	/// element per child, after saving that child's texture as filepath/&lt;child name&gt;.jpg.
	/// </summary>
	public override string GetXMLString (string filepath)
	{
		GameObject[] gs=new GameObject[]{R0,R1,Center};
		string modestr = "\n<xml " +
			"modename='" + name + "' " +
			"position='" + transform.localPosition.ToString ("0.0000") + "' " +
			"rotation='" + transform.localRotation.eulerAngles.ToString ("0.0000") + "' " +
			"scale='" + transform.localScale.ToString ("0.0000") + "' " +
			"type='area' " +
			"layout='" + Layer.ToString () + "' " +
			"width='" + Width.ToString ("0.000") + "' " +
			"height='" + Height.ToString ("0.000") + "' " +
			"r0width='" + R0Width.ToString () + "' " +
			"r1width='" + R1Width.ToString () + "'>";
		for (int i=0;i<gs.Length;i++) {
			GameObject obj = gs [i];
			Material Mat = obj.GetComponent<MeshRenderer> ().material;

			Texture2D tex = (Texture2D)Mat.mainTexture;
			Vector2 tiling = new Vector2 (Mat.mainTextureScale.x, Mat.mainTextureScale.y);
			Vector2 offset = new Vector2 (Mat.mainTextureOffset.x, Mat.mainTextureOffset.y);
			float angle = Mat.GetFloat ("_Angle");
			// A failure while encoding or writing one child's texture is logged, and that child's
			// element is dropped while the others are still written; an empty encoding also adds
			// nothing.
			try
			{ 
				byte[] bytes;
					bytes = tex.EncodeToJPG (90);
					if(bytes.Length>0){
					File.WriteAllBytes (filepath+"/"+obj.name+".jpg",bytes);
					modestr += "\n<xml " +
					"modename='" + obj.name + "' " +
					"texturename='" + obj.name + ".jpg' " +
					"productname='"+ tex.name + "' "+
					"tiling='" + tiling.ToString ("0.000") + "' " +
					"offset='" + offset.ToString ("0.000") + "' " +
					"angle='" + angle.ToString ("0.0000") + "' " +
					"color='" + Mat.color.ToString ("0.000") + "' " +
					"zf='" + obj.GetComponent<AreaEntity> ().ZF.ToString () + "' " +
					"zfscale='" + obj.GetComponent<AreaEntity> ().ZFScale.ToString ("0.00") + "' " +
					"defaultTextureScale='" + obj.GetComponent<AreaEntity> ().DefaultTextureScale.ToString ("0.000") + "' " +
					"zhuanfeng='" + Mat.GetVector ("_ZhuanFeng").ToString ("0.000") + "' " +
					"openzf='" + Mat.GetFloat ("_OpenZF")+"'";
					// Only Center carries the single flag.
					if(obj.name.Contains("Center")){
						AreaCenter ac=obj.GetComponent<AreaCenter>();
						modestr+=" single='"+ac.Single.ToString()+"'/>";
					}else{
						modestr+="/>";
					}
				}
			} catch (System.Exception ex) {
				Debug.Log (ex.Message);
			}
		}
		modestr += "</xml>";
		return modestr;
	}
	
	public override System.Collections.IEnumerator Reduction (XmlNode node, string filepath)
	{
		XmlNodeList nodes=  node.ChildNodes;
		 
		// Gives one frame before the setters below run UpdateRect, which needs the children that
		// Start makes.
		yield return null;
		transform.localPosition= GlobalClass.StringToVector3(node.Attributes ["position"].Value);
		transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes ["rotation"].Value));
		transform.localScale = GlobalClass.StringToVector3(node.Attributes ["scale"].Value);
		Width=float.Parse(node.Attributes ["width"].Value);
		Height=float.Parse(node.Attributes ["height"].Value);
		Layer=int.Parse(node.Attributes ["layout"].Value);
		R0Width = int.Parse (node.Attributes ["r0width"].Value);
		R1Width = int.Parse (node.Attributes ["r1width"].Value);
		foreach (XmlNode cnode in nodes) { 
			// Saved elements whose modename matches no current child are skipped.
			Transform child = transform.Find (cnode.Attributes ["modename"].Value);
			GameObject temp = child != null ? child.gameObject : null; 
			if (temp != null) {
				temp.GetComponent<AreaEntity>().DefaultTextureScale=GlobalClass.StringToVector2(cnode.Attributes ["defaultTextureScale"].Value);
				temp.GetComponent<AreaEntity>().ZFScale=GlobalClass.StringToVector2(cnode.Attributes ["zfscale"].Value);
				if(temp.name.Contains("Center")){
					temp.GetComponent<AreaCenter>().Single=bool.Parse(cnode.Attributes ["single"].Value);
				}

				string texturename = cnode.Attributes ["texturename"].Value;
				string texturepath = filepath + "/" + texturename;
				// Each texture is loaded from its file URL in turn, suspending until it arrives.
				WWW LoadTexture = new WWW ("file://" + GlobalClass.EscapeURL (texturepath));
				yield return LoadTexture;
				// On a load error the material stays as it is, though the scales and single flag
				// above are already set.
				if (string.IsNullOrEmpty (LoadTexture.error)) {

					Material Mat= temp.GetComponent<MeshRenderer> ().material;
					Mat.mainTexture = ImageTool.ApplyTextureOfMips (LoadTexture.texture);
					Mat.mainTexture.name=cnode.Attributes ["productname"].Value;

					Mat.mainTextureOffset=GlobalClass.StringToVector2(cnode.Attributes ["offset"].Value);
					Mat.mainTextureScale=GlobalClass.StringToVector2(cnode.Attributes ["tiling"].Value); 
					Mat.color = GlobalClass.StringToColor(cnode.Attributes ["color"].Value); 
					Mat.SetFloat ("_Angle", float.Parse(cnode.Attributes ["angle"].Value));  
					Mat.SetVector ("_ZhuanFeng", GlobalClass.StringToVector4(cnode.Attributes ["zhuanfeng"].Value));  
					ZFController.Init.SetZhuanFeng(Mat,ZhuanFeng.StringToZhuanFeng(cnode.Attributes ["zf"].Value));
					temp.GetComponent<AreaEntity> ().ZF = ZhuanFeng.StringToZhuanFeng(cnode.Attributes ["zf"].Value);
					Mat.SetFloat ("_OpenZF", float.Parse(cnode.Attributes ["openzf"].Value)); 
				}
			}
		}
	}

}
