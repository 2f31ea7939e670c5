/*
 * Draws one rectangular frame band as a flat mesh in the XZ plane, with outer size Size and band
 * thickness Width, and redraws it whenever either value changes. The band's texture scaling is
 * pushed to the material's _ZhuanFeng vector.
 */
using UnityEngine;

public class AreaRect : AreaEntity {
	
	/// <summary>
	/// Four sides of two triangles each, each side joining two outer corners (0–3) to the matching
	/// inner corners (4–7).
	/// </summary>
	int[] m_triangles = new int[] { 0, 1, 4, 1, 5, 4, 1, 2, 5, 2, 6, 5, 2, 3, 6, 3, 7, 6, 3, 0, 7, 0, 4, 7 };

	Vector2 _size=Vector2.one;
	public Vector2 Size{
		get{
			return _size;
		}
		set{
			if (_size != value)
			{
				_size = value;
				DrawMesh();
			}
		}
	}
	float _width = 0.1f;
	public float Width{
		get{
			return _width;
		}
		set{
			if(_width!=value){
				_width=value;
				DrawMesh();
			}
		}
	}
	public Vector3[] m_vertices = new Vector3[8];
	void Start () {
		Material Mat=new Material (Shader.Find ("MyShader/AreaZhuan"));
		Mat.color=DefaultColor;
		Mat.name="AreaRect";
		Mat.SetFloat ("_Area",1);
		GetComponent<MeshRenderer> ().material=Mat;
		gameObject.layer = LayerMask.NameToLayer ("House");
		gameObject.tag = "area";
		DrawMesh ();
	}
	void DrawMesh(){
		// Outer corners run clockwise from the back left; the inner corners are inset by Width.
		// For example, Size 1 × 1 with Width 0.05 puts the inner corners at ±0.45.
		m_vertices [0] = new Vector3 (-Size.x*0.5f, 0, Size.y*0.5f);
		m_vertices [1] = new Vector3 (Size.x*0.5f, 0, Size.y*0.5f);
		m_vertices [2] = new Vector3 (Size.x*0.5f, 0, -Size.y*0.5f);
		m_vertices [3] = new Vector3 (-Size.x*0.5f, 0, -Size.y*0.5f);
		m_vertices [4] = new Vector3 (-Size.x*0.5f+Width, 0, Size.y*0.5f-Width);
		m_vertices [5] = new Vector3 (Size.x*0.5f-Width, 0, Size.y*0.5f-Width);
		m_vertices [6] = new Vector3 (Size.x*0.5f-Width, 0, -Size.y*0.5f+Width);
		m_vertices [7] = new Vector3 (-Size.x*0.5f+Width, 0, -Size.y*0.5f+Width);
		Mesh mesh = new Mesh ();
		// UVs equal the vertex position plus half the size, so the texture tiles in mesh units
		// instead of stretching across the band.
		Vector2[] uvs= new Vector2[]{
			new Vector2(0,Size.y),
			new Vector2(Size.x,Size.y),
			new Vector2(Size.x,0),
			new Vector2(0,0),
			new Vector2(Width,Size.y-Width),
			new Vector2(Size.x-Width,Size.y-Width),
			new Vector2(Size.x-Width,Width),
			new Vector2(Width,Width)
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
	/// For example, a scale of (500, 250) gives a DefaultTextureScale of (2, 4); a zero component
	/// gives infinity.
	/// </summary>
	public override void SetMainTextureScale(Vector2 scale,float OpenZF,Vector2 zfScale){
		DefaultTextureScale=new Vector2(1000 / scale.x,1000 / scale.y);
		ZFScale=zfScale;
		GetComponent<MeshRenderer> ().material.SetFloat ("_OpenZF",OpenZF);
		GetComponent<MeshRenderer>().material.SetVector ("_ZhuanFeng",new Vector4(DefaultTextureScale.x*zfScale.x,DefaultTextureScale.y*zfScale.y, Size.x, Size.y));
	}
}
