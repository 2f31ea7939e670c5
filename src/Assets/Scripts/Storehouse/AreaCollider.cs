/*
 * Shows a flat rectangle of a given Size that starts as fully transparent red. On PlayAnim it
 * blinks through a DOTween alpha sequence and then fades out again. Start assigns the material and
 * builds the first mesh, and later Size changes rebuild it.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshCollider))]
public class AreaCollider : MonoBehaviour
{
    private Sequence sequence;
    private Vector2 _size = Vector2.one;
    private Material m_material;
    /// <summary>
    /// Alpha 0 keeps the area invisible until PlayAnim runs.
    /// </summary>
    private Color DefaultColor = new Color(1, 0, 0, 0);
    private readonly int[] m_triangles = new int[]{0,1,2,2,3,0};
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
                DrawMesh();
            }
        }
    }
    void Start()
    {
        Material material = new Material(Shader.Find("MyShader/AreaCollider"));
        material.color = DefaultColor;
        GetComponent<MeshRenderer>().material = material;
        // Caches the renderer's material so PlayAnim fades the material the renderer draws.
        // PlayAnim therefore needs Start to have run first.
        m_material = GetComponent<MeshRenderer>().material;
        DrawMesh();
    }

    private void DrawMesh()
    {
        m_vertices[0] = new Vector3(-Size.x * 0.5f, 0, Size.y * 0.5f);
        m_vertices[1] = new Vector3(Size.x * 0.5f, 0, Size.y * 0.5f);
        m_vertices[2] = new Vector3(Size.x * 0.5f, 0, -Size.y * 0.5f);
        m_vertices[3] = new Vector3(-Size.x * 0.5f, 0, -Size.y * 0.5f);
        Mesh mesh = new Mesh();
        Vector2[] m_uv = new Vector2[]{ new Vector2(0, Size.y), Size, new Vector2(Size.x, 0), Vector2.zero };
        mesh.Clear();
        mesh.vertices = m_vertices;
        mesh.uv = m_uv;
        mesh.triangles = m_triangles;
        mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = mesh;
        GetComponent<MeshCollider>().sharedMesh = mesh;
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    public void PlayAnim()
    {
        sequence = DOTween.Sequence();
        // When the area is already partly visible, it first fades to zero over 0.2 seconds so
        // every run starts from invisible.
        if (m_material.color.a > 0)
        {
            sequence.Append(m_material.DOFade(0f, 0.2f));
        }
        // Three rises to 0.9 alternate with two drops to 0.3, followed by a fade to 0, each taking
        // 0.5 seconds. The run lasts 3 seconds, or 3.2 with the leading fade.
        sequence.Append(m_material.DOFade(0.9f, 0.5f));
        sequence.Append(m_material.DOFade(0.3f, 0.5f));
        sequence.Append(m_material.DOFade(0.9f, 0.5f));
        sequence.Append(m_material.DOFade(0.3f, 0.5f));
        sequence.Append(m_material.DOFade(0.9f, 0.5f));
        sequence.Append(m_material.DOFade(0f, 0.5f));
        sequence.Play();
    }
}
