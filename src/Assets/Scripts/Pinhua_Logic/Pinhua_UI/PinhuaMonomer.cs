/*
 * Scales a thin mesh to a chosen diameter and keeps its textured materials tiled in step with that
 * size. Awake reassigns each material's shader by name. Start applies the stored diameter as
 * scale. The Diameter setter, ChangeTexture and GetTextures work on materials whose shader is
 * "Unlit/Texture", or on a material given by its index.
 */
using UnityEngine;
using System.Collections.Generic;

public class PinhuaMonomer : MonoBehaviour {

	public float Diameter {
		get {
			return _diameter;
		}
		set {
			
			// Setting Diameter scales x and y to the value, keeps z at Thickness and retiles every
			// textured material. For example, value 2, a mesh 0.5 units wide and a 500-pixel
			// texture give 2 × 0.5 × 1000 / 500 = 2 repeats.
			_diameter = value;
			gameObject.transform.localScale = new Vector3 (_diameter, _diameter, Thickness);
			Mesh _mesh = GetComponent<MeshFilter> ().mesh;
			
			for (int i = 0; i < GetComponent<MeshRenderer> ().materials.Length; i++) {
				
				if (GetComponent<MeshRenderer> ().materials [i].shader.name == "Unlit/Texture") {
					
					if (GetComponent<MeshRenderer> ().materials [i].mainTexture != null) {
						
						GetComponent<MeshRenderer> ().materials [i].mainTextureScale = new Vector2 (value * _mesh.bounds.size.x * 1000 / GetComponent<MeshRenderer> ().materials [i].mainTexture.width, value * _mesh.bounds.size.x * 1000 / GetComponent<MeshRenderer> ().materials [i].mainTexture.height);
						
					}
				}
			}
		}
	}
	
	private float _diameter = 1;
	
	private float Thickness = 0.01f;
	
	
	void Awake () {
		Material[] _materials = transform.GetComponent<MeshRenderer> ().materials;
		for (int i = 0; i < _materials.Length; i++) {
			// A material with an empty shader name gets Unlit/Color if its name contains "line" or
			// "color", and Unlit/Texture otherwise; any other material has its shader looked up
			// again by its own name.
			if (string.IsNullOrEmpty (_materials [i].shader.name)) {
				if (_materials [i].name.ToLower ().Contains ("line") || _materials [i].name.ToLower ().Contains ("color")) {
					_materials [i].shader = Shader.Find ("Unlit/Color");
				} else {
					_materials [i].shader = Shader.Find ("Unlit/Texture");
				}
			} else {
				_materials [i].shader = Shader.Find (_materials [i].shader.name);
			}
		}
	}

	// Use this for initialization
	void Start () {
		gameObject.transform.localScale = new Vector3 (_diameter, _diameter, Thickness);
	}


	public void ChangeTexture (int index, Texture2D Tex) {
		Mesh _mesh = GetComponent<MeshFilter> ().mesh;
		GetComponent<MeshRenderer> ().materials [index].mainTexture = Tex;
		GetComponent<MeshRenderer> ().materials [index].mainTextureScale = new Vector2 (Diameter * _mesh.bounds.size.x * 1000 / GetComponent<MeshRenderer> ().materials [index].mainTexture.width, Diameter * _mesh.bounds.size.y * 1000 / GetComponent<MeshRenderer> ().materials [index].mainTexture.height);	
	}

	/// <summary>
	/// The returned textures and the indices in indexs share one order, so an index can be passed
	/// back to ChangeTexture.
	/// </summary>
	public List<Texture2D> GetTextures (out List<int> indexs) {
		List<Texture2D> TempList = new List<Texture2D> ();
		indexs = new List<int> ();
		for (int i = 0; i < transform.GetComponent<MeshRenderer> ().materials.Length; i++) {
			if (transform.GetComponent<MeshRenderer> ().materials [i].shader.name == "Unlit/Texture") {
				TempList.Add (transform.GetComponent<MeshRenderer> ().materials [i].mainTexture as Texture2D);
				indexs.Add (i);
			}
		}
		return TempList;
	}

}
