/*
 * Draws one flat rectangle of a given Size, centred on the object on the XZ plane, and switches
 * its texturing between a single stretched copy and world-unit tiling. DefaultUV is rebuilt from
 * the size before each size-driven redraw, and Start builds it once and draws the first mesh. The
 * Single setter and SetMainTextureScale change only the UVs or material and leave the vertices
 * alone. Both branch on _Single so the shader's _Single flag, _ZhuanFeng vector and main texture
 * scale follow the current mode.
 */
using UnityEngine;

public class AreaCenter : AreaEntity
{
    private bool _Single;
    private Vector2[] DefaultUV;
    private int[] m_triangles = new int[]{ 0, 1, 2, 2, 3, 0 };
    private Vector2 _size = Vector2.one;
    /// <summary>
    /// UVs from 0 to 1 across the quad, so the texture appears once whatever the Size.
    /// </summary>
    private Vector2[] SingleUV = new Vector2[]{ new Vector2(0, 1), Vector2.one, new Vector2(1, 0), Vector2.zero };
    /// <summary>
    /// Corner 0 is at (−x, +z), and the corners go clockwise seen from above to corner 3 at (−x,
    /// −z). Together with the triangle order, this makes the quad face upward.
    /// </summary>
    public Vector3[] m_vertices = new Vector3[4];
    public Vector2 Size
    {
        get
        {
            return _size;
        }
        set
        {
            if (_size != value)
            {
                _size = value;
                // Each UV equals that corner's offset from the (−x, −z) corner. A Size of (3, 2)
                // spans u 0–3 and v 0–2, so the texture tiles three by two times before
                // mainTextureScale is applied.
                DefaultUV = new Vector2[]{ new Vector2(0, _size.y), _size, new Vector2(_size.x, 0), Vector2.zero };
                DrawMesh();
            }
        }
    }
    public bool Single
    {
        get
        {
            return _Single;
        }
        set
        {
            if (_Single != value)
            {
                _Single = value;
                Material material = GetComponent<MeshRenderer>().material;
                if (_Single)
                {
                    // Only the UVs change here. The existing mesh keeps its vertices and is
                    // assigned to the collider again after the edit.
                    Mesh mesh = GetComponent<MeshFilter>().mesh;
                    mesh.uv = SingleUV;
                    GetComponent<MeshCollider>().sharedMesh = mesh;
                    // A single stretched copy needs unit tiling, so the stored DefaultTextureScale
                    // is bypassed until Single is cleared.
                    GetComponent<MeshRenderer>().material.mainTextureScale = Vector2.one;
                    GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 1);
                    GetComponent<MeshRenderer>().material.SetFloat("_Single", 1);
                    GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(1f, 1f, Size.x, Size.y));
                }
                else
                {
                    Mesh mesh = GetComponent<MeshFilter>().mesh;
                    mesh.uv = DefaultUV;
                    GetComponent<MeshCollider>().sharedMesh = mesh;
                    // Clearing Single restores the tiling stored by SetMainTextureScale.
                    GetComponent<MeshRenderer>().material.mainTextureScale = DefaultTextureScale;
                    GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 1);
                    GetComponent<MeshRenderer>().material.SetFloat("_Single", 0);
                    GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(DefaultTextureScale.x * ZFScale.x, DefaultTextureScale.y * ZFScale.y, Size.x, Size.y));
                }
            }
        }
    }

    void Start()
    {
        // DrawMesh reads DefaultUV, and Size may never be assigned, so it is built here from the
        // current size, which defaults to one by one.
        DefaultUV = new Vector2[]{ new Vector2(0, _size.y), _size, new Vector2(_size.x, 0), Vector2.zero };
        Material material = new Material(Shader.Find("MyShader/AreaZhuan"));
        material.color = this.DefaultColor;
        material.name = "AreaCenter";
        GetComponent<MeshRenderer>().material = material;
        gameObject.layer = LayerMask.NameToLayer("House");
        gameObject.tag = "area";
        DrawMesh();
    }

    void DrawMesh()
    {
        m_vertices[0] = new Vector3(-Size.x * 0.5f, 0, Size.y * 0.5f);
        m_vertices[1] = new Vector3(Size.x * 0.5f, 0, Size.y * 0.5f);
        m_vertices[2] = new Vector3(Size.x * 0.5f, 0, -Size.y * 0.5f);
        m_vertices[3] = new Vector3(-Size.x * 0.5f, 0, -Size.y * 0.5f);
        Mesh mesh = new Mesh();
        mesh.Clear();
        mesh.vertices = m_vertices;
        // DrawMesh sets _Single and _ZhuanFeng but not mainTextureScale. Only the Single setter
        // and SetMainTextureScale change mainTextureScale.
        if (_Single)
        {
            mesh.uv = SingleUV;
            GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(1f, 1f, Size.x, Size.y));
            GetComponent<MeshRenderer>().material.SetFloat("_Single", 1f);
        }
        else
        {
            mesh.uv = DefaultUV;
            GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(DefaultTextureScale.x * ZFScale.x, DefaultTextureScale.y * ZFScale.y, Size.x, Size.y));
            GetComponent<MeshRenderer>().material.SetFloat("_Single", 0f);
        }
        mesh.triangles = m_triangles;
        mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = mesh;
        GetComponent<MeshCollider>().sharedMesh = mesh;
    }

    public override void SetMainTextureScale(Vector2 scale, float OpenZF, Vector2 zfScale)
    {
        // The caller's OpenZF value goes straight to the shader.
        GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", OpenZF);
        ZFScale = zfScale;
        // Each component is 1000 divided by the matching scale component, so (500, 250) gives (2,
        // 4). The stored value is used now or later by the Single setter and DrawMesh.
        DefaultTextureScale = new Vector2(1000 / scale.x, 1000 / scale.y);
        if (_Single)
        {
            GetComponent<MeshRenderer>().material.mainTextureScale = Vector2.one;
            GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(1f, 1f, Size.x, Size.y));
            GetComponent<MeshRenderer>().material.SetFloat("_Single", 1f);
        }
        else
        {
            GetComponent<MeshRenderer>().material.mainTextureScale = DefaultTextureScale;
            GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(DefaultTextureScale.x * ZFScale.x, DefaultTextureScale.y * ZFScale.y, Size.x, Size.y));
            GetComponent<MeshRenderer>().material.SetFloat("_Single", 0f);
        }
    }
}
