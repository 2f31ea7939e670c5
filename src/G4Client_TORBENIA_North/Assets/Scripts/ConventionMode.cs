/*
 * Prepares and updates the materials of the Zhuan mesh. Awake assigns the shaders once:
 * MyShader/Zhuan with _OpenZF set to 1 when DynamicZF is on, otherwise Unlit/Color for materials
 * whose name contains zf and Unlit/Texture for the rest. SetTexture and SetZhuanfengcolor later
 * pick their target materials by those shader names, so they depend on Awake having run first.
 */
using UnityEngine;

public class ConventionMode : MonoBehaviour
{
    //材质宽高比例
    public float WidthScale, HeightScale;
    public GameObject Zhuan;
    //是否不能转分
    public bool NoZhuanFeng;
    //动态转分
    public bool DynamicZF;

    private void Awake()
    {
        //添加Shader
        Material[] mats = Zhuan.GetComponent<MeshRenderer>().materials;
        for (int j = 0; j < mats.Length; j++)
        {
            if (DynamicZF)
            {
                mats[j].shader = Shader.Find("MyShader/Zhuan");
                mats[j].SetFloat("_OpenZF", 1f);
            }
            else
            {
                if (mats[j].name.ToLower().Contains("zf"))
                {
                    mats[j].shader = Shader.Find("Unlit/Color");
                }
                else
                {
                    mats[j].shader = Shader.Find("Unlit/Texture");
                }
            }
        }
    }


    //设置纹理
    public void SetTexture(Texture Tex)
    {
        for (int i = 0; i < Zhuan.GetComponent<MeshRenderer>().materials.Length; i++)
        {
            if (DynamicZF)
            {
                if (Zhuan.GetComponent<MeshRenderer>().materials[i].shader.name == "MyShader/Zhuan")
                {
                    Zhuan.GetComponent<MeshRenderer>().materials[i].mainTexture = Tex;
                    // The vector packs 1, 1 and then the texture's pixel size, e.g. a 512x256
                    // texture gives (1, 1, 512, 256).
                    Zhuan.GetComponent<MeshRenderer>().materials[i].SetVector("_ZhuanFeng",new Vector4(1,1,Tex.width,Tex.height));

                    // This runs once for each matching material, so a mesh with several
                    // MyShader/Zhuan materials calls SetZhuanFeng several times.
                    ZFController.Init.SetZhuanFeng(Zhuan, true);
                }
            }
            else
            {
                if (Zhuan.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
                {
                    Zhuan.GetComponent<MeshRenderer>().materials[i].mainTexture = Tex;
                }
            }

        }
    }

    //设置色块材质的颜色
    public void SetZhuanfengcolor(Color clr)
    {
        // When NoZhuanFeng is set, colors are left unchanged; otherwise every Unlit/Color material
        // gets the same color.
        if (!NoZhuanFeng)
        {
            for (int i = 0; i < Zhuan.GetComponent<MeshRenderer>().materials.Length; i++)
            {
                if (Zhuan.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Color")
                {
                    Zhuan.GetComponent<MeshRenderer>().materials[i].color = clr;
                }
            }
        }
    }
}
