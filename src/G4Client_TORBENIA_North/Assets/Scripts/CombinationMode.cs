/*
 * Re-resolves the shader of every material on this object's MeshRenderer at Awake. Materials with
 * an empty shader name get Unlit/Color when their name contains zf and Unlit/Texture otherwise;
 * the rest get the shader found under their current name.
 */
using UnityEngine;

public class CombinationMode : MonoBehaviour
{
    public int Width = 800, Height = 800;

    private void Awake()
    {
        //添加Shader
        Material[] mats = transform.GetComponent<MeshRenderer>().materials;
        for (int j = 0; j < mats.Length; j++)
        {
            if (string.IsNullOrEmpty(mats[j].shader.name))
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
            else
            {
                mats[j].shader = Shader.Find(mats[j].shader.name);
            }
        }
    }
}
