using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Swaps the renderer material's colour between normal and highlight on mouse events. Unity sends
/// these events only to objects with a Collider.
/// </summary>
public class SelectableGO : MonoBehaviour
{
    //The MeshRenderer
    public MeshRenderer render;
    //The MeshRenderer material
    Material material;
    //The color of the Renderer when it is in the "normal" state
    public Color NormalColor = Color.white;
    //The color of the Renderer when in the highlighted state
    public Color HighLightColor = Color.white;

    public bool Enable = true;

    // Use this for initialization
    void Start()
    {
        if (render != null)
        {
            // Renderer.material gives this renderer its own material copy, so colour changes do
            // not reach other users of the shared material.
            material = render.material;
        }
    }

    public void SetNormalColor(Color color){
        NormalColor=color;
        // Needs render or an earlier Reset call. Otherwise material stays null and the assignment
        // below throws.
        if(material==null&&render!=null){
            material = render.material;
        }
        material.color=NormalColor;
    }

    public void Reset(MeshRenderer MRenderer)
    {
       render = MRenderer;
       material=MRenderer.material;
    }
    

    void OnMouseDown()
    {
        // While Enable is false, the current colour is left as it is.
        if (material != null&&Enable)
        {
            material.color = HighLightColor;
        }
    }

    void OnMouseEnter()
    {
        if (material != null && Enable)
        {
            material.color = HighLightColor;
        }
    }

    void OnMouseExit()
    {
        if (material != null && Enable)
        {
            material.color = NormalColor;
        }
    }

    void OnMouseUp()
    {
        if (material != null && Enable)
        {
            material.color = NormalColor;
        }
    }
}
