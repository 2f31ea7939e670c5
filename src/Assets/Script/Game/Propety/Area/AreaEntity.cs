/*
 * Holds colour and texture-scale settings for a mesh object that requires a renderer, filter and
 * collider.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshCollider))]
public class AreaEntity : MonoBehaviour
{
    [NonSerialized]
    public Vector2 DefaultTextureScale=Vector2.zero;
    public ZhuanFeng ZF;
    public Vector2 ZFScale = Vector2.one;
    
    public Color DefaultColor;

    /// <summary>
    /// A material without a main texture takes DefaultColor; a textured one is set to white.
    /// </summary>
    public void ResetColor()
    {
        Material mat = GetComponent<MeshRenderer>().material;
        if (mat.mainTexture == null)
        {
            mat.color = DefaultColor;
        }
        else
        {
            mat.color = Color.white;
        }
    }

    public virtual void SetMainTextureScale(Vector2 scale,float OpenZF,Vector2 ZFScale)
    {

    }
}
