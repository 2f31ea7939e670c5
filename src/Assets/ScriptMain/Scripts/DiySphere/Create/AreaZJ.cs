/*
 * Draws four square pads, each with side Width, in the corners of a Size rectangle as one flat
 * mesh. Changing Width or Size rebuilds the mesh and updates the material's _ZhuanFeng vector, and
 * _OpenZF is kept at 0.
 */
using UnityEngine;

public class AreaZJ : AreaEntity {

	/// <summary>
	/// Two triangles per corner square, four vertices each.
	/// </summary>
	int[] m_triangles = new int[] { 
		0, 1, 2, 2, 3,0,
		4, 5, 6, 6, 7,4,
		8, 9, 10, 10, 11,8,
		12,13,14,14,15,12
	};
	float width=200;
	public float Width{
		get{
			return width;
		}
		set{
			if(width!=value){
				width=value;
				DrawMesh();
			}
		}
	}
	private Vector2 _size=Vector2.one;
	public Vector2 Size{
		get{
			return _size;
		}
		set{
			if(_size!=value){
				_size=value;
				DrawMesh();
			}
		}
	}
	
	/// <summary>
	/// Unlike AreaRect, Start does not draw, so no mesh appears until Width or Size is set to a new
	/// value.
	/// </summary>
	void Start () {
		Material Mat=new Material (Shader.Find ("MyShader/AreaZhuan"));
		Mat.color=DefaultColor;
		Mat.name="R0";
		Mat.SetFloat ("_OpenZF",0);
		GetComponent<MeshRenderer> ().material=Mat;
		gameObject.layer = LayerMask.NameToLayer ("House");
		gameObject.tag = "area";
	}
	void DrawMesh(){
		
		// The vertex groups are top left 0–3, top right 4–7, bottom right 8–11 and bottom left
		// 12–15. For example, with Size (2, 2) and Width 0.5, the top-left square spans x −1 to
		// −0.5 and z 0.5 to 1.
		Vector3[] m_vertices = new Vector3[16];
		float diff = Width;
		m_vertices [0] = new Vector3 (-Size.x*0.5f, 0, Size.y*0.5f);
		m_vertices [1] = new Vector3 (-(Size.x*0.5f-diff), 0, Size.y*0.5f);
		m_vertices [2] = new Vector3 (-(Size.x*0.5f-diff), 0, Size.y*0.5f-diff);
		m_vertices [3] = new Vector3 (-Size.x*0.5f, 0, Size.y*0.5f-diff);
		m_vertices [4] = new Vector3 (Size.x*0.5f-diff, 0, Size.y*0.5f);
		m_vertices [5] = new Vector3 (Size.x*0.5f, 0, Size.y*0.5f);
		m_vertices [6] = new Vector3 (Size.x*0.5f, 0, Size.y*0.5f-diff);
		m_vertices [7] = new Vector3 (Size.x*0.5f-diff, 0, Size.y*0.5f-diff);
		m_vertices [8] = new Vector3 (Size.x*0.5f-diff, 0, -(Size.y*0.5f-diff));
		m_vertices [9] = new Vector3 (Size.x*0.5f, 0, -(Size.y*0.5f-diff));
		m_vertices [10] = new Vector3 (Size.x*0.5f, 0, -Size.y*0.5f);
		m_vertices [11] = new Vector3 (Size.x*0.5f-diff, 0, -Size.y*0.5f);
		m_vertices [12] = new Vector3 (-Size.x*0.5f, 0, -(Size.y*0.5f-diff));
		m_vertices [13] = new Vector3 (-(Size.x*0.5f-diff), 0, -(Size.y*0.5f-diff));
		m_vertices [14] = new Vector3 (-(Size.x*0.5f-diff), 0, -Size.y*0.5f);
		m_vertices [15] = new Vector3 (-Size.x*0.5f, 0, -Size.y*0.5f);
		Mesh mesh = new Mesh ();
		// Each square maps to UVs 0 to diff on both axes, with the corner order turned differently
		// per square.
		Vector2[] uvs= new Vector2[]{
			new Vector2 (diff, diff),
			new Vector2 (diff, 0),
			new Vector2 (0, 0),
			new Vector2 (0, diff),
			new Vector2 (0, diff),
			new Vector2 (diff, diff),
			new Vector2 (diff, 0),
			new Vector2 (0, 0),
			new Vector2 (0, 0),
			new Vector2 (0, diff),
			new Vector2 (diff, diff),
			new Vector2 (diff, 0),
			new Vector2 (diff, 0),
			new Vector2 (0, 0),
			new Vector2 (0, diff),
			new Vector2 (diff, diff)
		};
		mesh.Clear ();
		mesh.vertices=m_vertices;
		mesh.uv=uvs;
		mesh.triangles = m_triangles;
		mesh.RecalculateNormals();
		GetComponent<MeshFilter>().mesh= mesh;
		GetComponent<MeshCollider>().sharedMesh =mesh;
		GetComponent<MeshRenderer>().material.SetVector ("_ZhuanFeng",new Vector4(DefaultTextureScale.x*ZFScale.x,DefaultTextureScale.y*ZFScale.y, Size.x, Size.y));
	}
	/// <summary>
	/// _OpenZF is always set to 0 here, whatever OpenZF is passed; the texture scale becomes 1000
	/// divided by each component of scale.
	/// </summary>
	public override void SetMainTextureScale(Vector2 scale,float OpenZF,Vector2 zfScale){
		DefaultTextureScale=new Vector2(1000 / scale.x,1000 / scale.y);
		ZFScale=zfScale;
		GetComponent<MeshRenderer> ().material.SetFloat ("_OpenZF",0);
		GetComponent<MeshRenderer>().material.SetVector ("_ZhuanFeng",new Vector4(DefaultTextureScale.x*zfScale.x,DefaultTextureScale.y*zfScale.y, Size.x, Size.y));
	}
	
}
