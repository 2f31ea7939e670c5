/*
 * Builds a flat rectangular frame of band thickness Width on the XZ plane and keeps the mesh,
 * collider and shader parameters in step with it. Start only creates the material and sets the
 * layer and tag. The mesh is built by DrawMesh when Width or Size is assigned a different value,
 * so no geometry exists until one of them changes. SetMainTextureScale stores inherited scale
 * fields and writes the same packed vector DrawMesh writes.
 */
using UnityEngine;

public class AreaBDX : AreaEntity
{
    private float width = 200f;
    private Vector2 _size = Vector2.one;
    /// <summary>
    /// Four quads of two triangles each, one per band, each wound 0,1,2 then 2,3,0 over its own
    /// block of four vertices.
    /// </summary>
    private int[] m_triangles = new int[]{ 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4, 8, 9, 10, 10, 11, 8, 12, 13, 14, 14, 15, 12 };
    public float Width
    {
        get
        {
            return width;
        }
        set
        {
            if (width != value)
            {
                width = value;
                DrawMesh();
            }
        }
    }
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
                DrawMesh();
            }
        }
    }
    void Start()
    {
        Material material = new Material(Shader.Find("MyShader/AreaZhuan"));
        material.color = this.DefaultColor;
        material.name = "R1";
        material.SetFloat("_OpenZF", 0);
        GetComponent<MeshRenderer>().material = material;
        gameObject.layer = LayerMask.NameToLayer("House");
        gameObject.tag = "area";
    }

    void DrawMesh()
    {
        // Vertices 0–3 are the left band, 4–7 the top, 8–11 the right and 12–15 the bottom. The
        // four Width-by-Width corner squares get no triangles. For Size (1000, 800) and Width 200,
        // the left band spans x −500 to −300 and z −200 to 200, and the top band spans x −300 to
        // 300 and z 200 to 400.
        Vector3[] m_vertices = new Vector3[16];
        float m_width = Width;
        m_vertices[0] = new Vector3(-Size.x * 0.5f, 0, Size.y * 0.5f - m_width);
        m_vertices[1] = new Vector3(-(Size.x * 0.5f - m_width), 0, Size.y * 0.5f - m_width);
        m_vertices[2] = new Vector3(-(Size.x * 0.5f - m_width), 0, -(Size.y * 0.5f - m_width));
        m_vertices[3] = new Vector3(-Size.x * 0.5f, 0, -(Size.y * 0.5f - m_width));
        m_vertices[4] = new Vector3(-(Size.x * 0.5f - m_width), 0, Size.y * 0.5f);
        m_vertices[5] = new Vector3(Size.x * 0.5f - m_width, 0, Size.y * 0.5f);
        m_vertices[6] = new Vector3(Size.x * 0.5f - m_width, 0, Size.y * 0.5f - m_width);
        m_vertices[7] = new Vector3(-(Size.x * 0.5f - m_width), 0, Size.y * 0.5f - m_width);
        m_vertices[8] = new Vector3(Size.x * 0.5f - m_width, 0, Size.y * 0.5f - m_width);
        m_vertices[9] = new Vector3(Size.x * 0.5f, 0, Size.y * 0.5f - m_width);
        m_vertices[10] = new Vector3(Size.x * 0.5f, 0, -(Size.y * 0.5f - m_width));
        m_vertices[11] = new Vector3(Size.x * 0.5f - m_width, 0, -(Size.y * 0.5f - m_width));
        m_vertices[12] = new Vector3(-(Size.x * 0.5f - m_width), 0, -(Size.y * 0.5f - m_width));
        m_vertices[13] = new Vector3(Size.x * 0.5f - m_width, 0, -(Size.y * 0.5f - m_width));
        m_vertices[14] = new Vector3(Size.x * 0.5f - m_width, 0, -Size.y * 0.5f);
        m_vertices[15] = new Vector3(-(Size.x * 0.5f - m_width), 0, -Size.y * 0.5f);

        Mesh mesh = new Mesh();
        // UVs are in world units, so the texture repeats with band length: the side bands run 0 to
        // Size.y − 2·Width and the top and bottom bands run 0 to Size.x − 2·Width, each band 0 to
        // Width across.
        Vector2[] m_uv = new Vector2[]{ new Vector2(Size.y - m_width * 2f, m_width), new Vector2(Size.y - m_width * 2f, 0), Vector2.zero, new Vector2(0, m_width), new Vector2(0, m_width), new Vector2(Size.x - m_width * 2f, m_width), new Vector2(Size.x - m_width * 2f, 0), Vector2.zero, Vector2.zero, new Vector2(0, m_width), new Vector2(Size.y - m_width * 2f, m_width), new Vector2(Size.y - m_width * 2f, 0), new Vector2(Size.x - m_width * 2f, 0), Vector2.zero, new Vector2(0, m_width), new Vector2(Size.x - m_width * 2f, m_width) };
        mesh.Clear();
        mesh.vertices = m_vertices;
        mesh.uv = m_uv;
        mesh.triangles = m_triangles;
        mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = mesh;
        GetComponent<MeshCollider>().sharedMesh = mesh;
        // The x and y components hold the combined texture scale and z and w hold the full outer
        // size.
        GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(DefaultTextureScale.x * ZFScale.x, DefaultTextureScale.y * ZFScale.y, Size.x, Size.y));
    }

    public override void SetMainTextureScale(Vector2 scale, float OpenZF, Vector2 zfScale)
    {
        // Each component is 1000 divided by the matching scale component, so a scale of (500, 250)
        // gives (2, 4).
        DefaultTextureScale = new Vector2(1000 / scale.x, 1000 / scale.y);
        ZFScale = zfScale;
        GetComponent<MeshRenderer>().material.SetFloat("_OpenZF", 0);
        GetComponent<MeshRenderer>().material.SetVector("_ZhuanFeng", new Vector4(DefaultTextureScale.x * ZFScale.x, DefaultTextureScale.y * ZFScale.y, Size.x, Size.y));
    }
}
