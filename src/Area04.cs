/*
 * Holds a single-piece area whose only child is a white AreaCenter that fills the whole width and
 * height. Start creates the child at this layer's height and sizes it, and DrawMesh re-runs
 * UpdateRect. GetXMLString writes the child's texture as a JPG and returns one self-closing XML
 * element that carries the area's transform, its sizes and the child's material settings.
 * Reduction reads that element back, restoring transform and sizes first and then the material
 * once the saved JPG has loaded.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
public class Area04 : AreaBase
{
    /// <summary>
    /// Created in Start; until then GetCenterObject returns null.
    /// </summary>
    private GameObject Center;

    /// <summary>
    /// 获取中心区域对象
    /// </summary>
    /// <returns></returns>
    public GameObject GetCenterObject()
    {
        return Center;
    }

    // Use this for initialization
    void Start()
    {
        // The name includes the layer number. It is also the JPG file name and the only entry in
        // ModeNames.
        Center = new GameObject("Center" + Layer.ToString());
        Center.transform.SetParent(transform, false);
        Center.AddComponent<AreaCenter>().DefaultColor = Color.white;
        Center.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);
        UpdateRect();
    }

    public override void SetModeNames()
    {
        ModeNames.Clear();
        ModeNames.Add("Center" + Layer.ToString());
    }

    //更新区域
    void UpdateRect()
    {
        // Unlike the bordered areas, the centre takes the full size with nothing subtracted.
        Center.GetComponent<AreaCenter>().Size = new Vector2(Width, Height);

        // A fixed floor: 50 times 0.002 gives a minimum of 0.1 by 0.1.
        MinSize = Vector2.one * 50 * 0.002f;
    }

    public override void DrawMesh()
    {
        UpdateRect();
    }

    public override string GetXMLString(string filepath)
    {
        // Stays empty if encoding throws or returns no bytes, so the caller then gets an empty
        // string.
        string xmlstr = string.Empty;
        GameObject child = Center;
        AreaCenter area = Center.GetComponent<AreaCenter>();
        Material material = child.GetComponent<MeshRenderer>().material;
        // The cast expects the main texture to be a Texture2D, which EncodeToJPG requires.
        Texture2D map = (Texture2D)material.mainTexture;
        Vector2 tiling = new Vector2(material.mainTextureScale.x, material.mainTextureScale.y);
        Vector2 offset = new Vector2(material.mainTextureOffset.x, material.mainTextureOffset.y);
        float angle = material.GetFloat("_Angle");
        try
        {
            byte[] bytes = map.EncodeToJPG(90);

            if (bytes.Length > 0)
            {
                File.WriteAllBytes(filepath + "/" + child.name + ".jpg", bytes);
                // All attributes sit on one element with no children. modename is this object's
                // name, and scale is rounded to three decimals, not four as in the multi-part
                // areas.
                xmlstr += "\n<xml modename='" + this.name + "' position='" + transform.localPosition.ToString("0.0000") +
                    "' rotation='" + transform.localRotation.eulerAngles.ToString("0.0000") + "' scale='" + transform.localScale.ToString("0.000") + "' type='area' texturename='" + child.name + ".jpg" +
                    "' productname='" + map.name + "' tiling='" + tiling.ToString("0.000") + "' offset='" + offset.ToString("0.000") +
                    "' angle='" + angle.ToString("0.000") + "' color='" + material.color.ToString("0.000") +
                    "' zf='" + child.GetComponent<AreaEntity>().ZF.ToString() + "' zhuanfeng='" + material.GetVector("_ZhuanFeng").ToString("0.000") + "' openzf='" + material.GetFloat("_OpenZF") +
                    "' width='" + Width.ToString("0.000") + "' height='" + Height.ToString("0.000") + "' layout='" + Layer.ToString() + "' single='" + area.Single.ToString() +
                    "' zfscale='" + child.GetComponent<AreaEntity>().ZFScale.ToString("0.00") +
                    "' defaultTextureScale='" + child.GetComponent<AreaEntity>().DefaultTextureScale.ToString("0.000") + "'/>";
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        return xmlstr;
    }

    public override System.Collections.IEnumerator Reduction(XmlNode node, string filepath)
    {
        // Yielding one frame first lets Start create Center, which the lines below use directly.
        yield return null;
        this.transform.localPosition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
        this.transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
        this.transform.localScale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
        string texturename = node.Attributes["texturename"].Value;
        string texturepath = filepath + "/" + texturename;
        Width = float.Parse(node.Attributes["width"].Value);
        Height = float.Parse(node.Attributes["height"].Value);
        Layer = int.Parse(node.Attributes["layout"].Value);
        (Center.GetComponent<AreaEntity>()).DefaultTextureScale = GlobalClass.StringToVector2(node.Attributes["defaultTextureScale"].Value);
        (Center.GetComponent<AreaEntity>()).ZFScale = GlobalClass.StringToVector2(node.Attributes["zfscale"].Value);
        (Center.GetComponent<AreaCenter>()).Single = bool.Parse(node.Attributes["single"].Value);
        // Transform, sizes, layer, scales and the single flag are applied before the texture load,
        // so they stay set even if the load fails.
        WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(texturepath));
        // Waits until the file read finishes before touching the material.
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            Material material = Center.GetComponent<MeshRenderer>().material;
            material.mainTexture = ImageTool.ApplyTextureOfMips(LoadTexture.texture);
            material.mainTexture.name = node.Attributes["productname"].Value;
            material.mainTextureOffset = GlobalClass.StringToVector2(node.Attributes["offset"].Value);
            material.mainTextureScale = GlobalClass.StringToVector2(node.Attributes["tiling"].Value);
            material.color = GlobalClass.StringToColor(node.Attributes["color"].Value);
            material.SetFloat("_Angle", float.Parse(node.Attributes["angle"].Value));
            material.SetVector("_ZhuanFeng", GlobalClass.StringToVector4(node.Attributes["zhuanfeng"].Value));
            // ZF is applied to the material through ZFController and kept on the entity for the
            // next save.
            ZFController.Init.SetZhuanFeng(material, ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value));
            (Center.GetComponent<AreaEntity>()).ZF = ZhuanFeng.StringToZhuanFeng(node.Attributes["zf"].Value);
            material.SetFloat("_OpenZF", float.Parse(node.Attributes["openzf"].Value));
        }
    }
}
