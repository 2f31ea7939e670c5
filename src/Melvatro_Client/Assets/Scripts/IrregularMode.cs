/*
 * Sets up the materials of the child Zhuan mesh and reports a size to
 * IrregularController.UserIrregular. Awake re-resolves shaders by the same rule as the other mode
 * scripts. When IsGetProductSize is set, it derives width and height from the first material's
 * texture, then pushes Width and Height and calls UpdateRenderTexture. SetTexture repeats that
 * derivation when texture 0 changes, and the color and texture queries find materials by shader
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

public class IrregularMode : MonoBehaviour
{
    public int width, height;
    //是否需要获取产品尺寸
    public bool IsGetProductSize;
    //缩放
    public Vector2 Scale = new Vector2(1, 1);
    private void Awake()
    {
        Material[] Mats = transform.Find("Zhuan").GetComponent<MeshRenderer>().materials;
        for (int i = 0; i < Mats.Length; i++)
        {
            if (string.IsNullOrEmpty(Mats[i].shader.name))
            {
                if (Mats[i].name.ToLower().Contains("zf"))
                {
                    Mats[i].shader = Shader.Find("Unlit/Color");
                }
                else
                {
                    Mats[i].shader = Shader.Find("Unlit/Texture");
                }
            }
            else
            {
                Mats[i].shader = Shader.Find(Mats[i].shader.name);
            }

        }

        if (IsGetProductSize)
        {
            // The size is texture pixels times Scale divided by ImageTool.IrregularScale, floored;
            // e.g. 1024 px with Scale.x 1 and a scale of 2 gives width 512. The first material
            // must have a main texture here.
            width = Mathf.FloorToInt(Mats[0].mainTexture.width * Scale.x / ImageTool.IrregularScale());
            height = Mathf.FloorToInt(Mats[0].mainTexture.height * Scale.y / ImageTool.IrregularScale());
            IrregularController.UserIrregular.SizeScaleValue = ImageTool.IrregularScale();
        }

        IrregularController.UserIrregular.Width = width;
        IrregularController.UserIrregular.Height = height;
        IrregularController.UserIrregular.UpdateRenderTexture();
    }

    public void SetTexture(Texture tex, int index)
    {
        // Only index 0 changes the size; any other index just swaps its texture.
        transform.Find("Zhuan").GetComponent<MeshRenderer>().materials[index].mainTexture = tex;
        if (IsGetProductSize && index == 0)
        {
            width = Mathf.FloorToInt(tex.width * Scale.x / ImageTool.IrregularScale());
            height = Mathf.FloorToInt(tex.height * Scale.y / ImageTool.IrregularScale());
            IrregularController.UserIrregular.Width = width;
            IrregularController.UserIrregular.Height = height;
            IrregularController.UserIrregular.SizeScaleValue = ImageTool.IrregularScale();
            IrregularController.UserIrregular.UpdateRenderTexture();
        }
    }

    public void SetZhuanFengColor(Color clr)
    {
        Material[] Mats = transform.Find("Zhuan").GetComponent<MeshRenderer>().materials;
        for (int i = 0; i < Mats.Length; i++)
        {
            if (Mats[i].shader.name == "Unlit/Color")
            {
                Mats[i].color = clr;
                // Stops at the first Unlit/Color material, so only one material is recolored.
                break;
            }
        }
    }

    /// <summary>
    /// 获取全部贴图
    /// </summary>
    /// <returns></returns>
    public List<Texture2D> GetTextures(out List<int> indexs)
    {
        // Collects the textures of Unlit/Texture materials, with their material indexes in indexs
        // in matching order, so each pair can be passed back to SetTexture. A main texture that is
        // not a Texture2D is added as null.
        List<Texture2D> Texs = new List<Texture2D>();
         indexs = new List<int>();
        Material[] Mats = transform.Find("Zhuan").GetComponent<MeshRenderer>().materials;
        for (int i = 0; i < Mats.Length; i++)
        {
            if (Mats[i].shader.name == "Unlit/Texture")
            {
                Texs.Add(Mats[i].mainTexture as Texture2D);
                indexs.Add(i);
            }
        }
        return Texs;
    }
}
