/*
 * Builds and saves a three-part area: a blue AreaZJ strip (R0), a yellow AreaBDX strip (R1) and a
 * white AreaCenter fill, all parented here at the same layer height. Start creates the three
 * children and sizes them. The RWidth setter and DrawMesh re-run UpdateRect, so both strips share
 * one width while the centre and the minimum size follow it. GetXMLString writes each child's
 * texture as a JPG and nests one element per child inside an element for the area. The Reduction
 * coroutine reads that back, restoring the area first and each child's material once its JPG has
 * loaded.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
public class Area05 : AreaBase
{
    private GameObject Center;
    private GameObject R0;
    private GameObject R1;
    /// <summary>
    /// Strip width in thousandths of a unit; the default 200 gives strips 0.2 wide.
    /// </summary>
    private int rwidth = 200;

    public int RWidth
    {
        get { return rwidth; }
        set
        {
            // Only a change triggers UpdateRect. That call reaches R0, R1 and Center, so Start
            // must have run first.
            if (rwidth != value)
            {
                rwidth = value;
                UpdateRect();
            }
        }
    }
    void Start()
    {
        // Each name joins a fixed prefix with the layer. The names become JPG file names and the
        // lookup keys in Reduction, and they match SetModeNames.
        R0 = new GameObject("R0" + Layer.ToString());
        R0.transform.SetParent(transform, false);
        R0.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);
        R0.AddComponent<AreaZJ>().DefaultColor = Color.blue;
        R1 = new GameObject("R1" + Layer.ToString());
        R1.transform.SetParent(transform, false);
        R1.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);
        // R1 shares R0's position, width and outer size; only its component type and colour
        // differ.
        R1.AddComponent<AreaBDX>().DefaultColor = Color.yellow;
        Center = new GameObject("Center" + Layer.ToString());
        Center.transform.SetParent(transform, false);
        Center.transform.localPosition = new Vector3(0, LayerValue * Layer, 0);
        Center.AddComponent<AreaCenter>().DefaultColor = Color.white;
        UpdateRect();
    }

    public override void SetModeNames()
    {
        ModeNames.Clear();
        // Listed with the same names and in the same order as Start creates the children.
        ModeNames.Add("R0" + Layer.ToString());
        ModeNames.Add("R1" + Layer.ToString());
        ModeNames.Add("Center" + Layer.ToString());
    }

    //更新区域
    void UpdateRect()
    {
        //单层区域

        R0.GetComponent<AreaZJ>().Width = RWidth * 0.001f;
        // Both strips get the full outer size; their width is RWidth scaled by 0.001.
        R0.GetComponent<AreaZJ>().Size = new Vector2(Width, Height);

        R1.GetComponent<AreaBDX>().Width = RWidth * 0.001f;
        R1.GetComponent<AreaBDX>().Size = new Vector2(Width, Height);

        // The centre loses one strip width on each side: Width 3, Height 2 and RWidth 200 give 2.6
        // by 1.6.
        Center.GetComponent<AreaCenter>().Size = new Vector2(Width - RWidth * 0.002f, Height - RWidth * 0.002f);

        // The minimum size is two strip widths, 0.4 by 0.4 for the default 200.
        MinSize = Vector2.one * RWidth * 0.002f;
    }

    public override void DrawMesh()
    {
        UpdateRect();
    }

    public override string GetXMLString(string filepath)
    {
        GameObject[] gos = new GameObject[] { R0, R1, Center };
        // Laid out as in Area03 except that the width attribute is named rwidth, which is the name
        // Reduction reads.
        string xmlstr = "\n<xml modename='" + this.name + "' position='" + transform.localPosition.ToString("0.0000") +
                "' rotation='" + transform.localRotation.eulerAngles.ToString("0.0000") + "' scale='" + transform.localScale.ToString("0.0000") +
                "' type='area' layout='" + Layer.ToString() + "' width='" + Width.ToString("0.000") + "' height='" + Height.ToString("0.000") +
                "' rwidth='" + RWidth.ToString() + "'>";
        for (int i = 0; i < gos.Length; i++)
        {
            GameObject child = gos[i];
            Material material = child.GetComponent<MeshRenderer>().material;
            Texture2D map = (Texture2D)material.mainTexture;
            Vector2 tiling = new Vector2(material.mainTextureScale.x, material.mainTextureScale.y);
            Vector2 offset = new Vector2(material.mainTextureOffset.x, material.mainTextureOffset.y);
            float angle = material.GetFloat("_Angle");
            try
            {
                // Each child is encoded and saved inside its own try, so a failure is logged and
                // only that child's element is missing.
                byte[] bytes = map.EncodeToJPG(90);
                if (bytes.Length > 0)
                {
                    // The file name is the child name plus .jpg, the same value written next as
                    // texturename.
                    File.WriteAllBytes(filepath + "/" + child.name + ".jpg", bytes);
                    xmlstr += "\n<xml modename='" + child.name + "' texturename='" + child.name + ".jpg"
                    + "' productname='" + map.name + "' tiling='" + tiling.ToString("0.000") + "' offset='" + offset.ToString("0.000") +
                    "' angle='" + angle.ToString("0.0000") + "' color='" + material.color.ToString("0.000") +
                    "' zf='" + child.GetComponent<AreaEntity>().ZF.ToString() + "' zfscale='" + child.GetComponent<AreaEntity>().ZFScale.ToString("0.00") +
                    "' defaultTextureScale='" + child.GetComponent<AreaEntity>().DefaultTextureScale.ToString("0.000") +
                    "' zhuanfeng='" + material.GetVector("_ZhuanFeng").ToString("0.000") + "' openzf='" + material.GetFloat("_OpenZF") + "'";

                    // Only the centre gets the single attribute, and Reduction reads it under the
                    // same name test.
                    if (child.name.Contains("Center"))
                    {
                        AreaCenter area = child.GetComponent<AreaCenter>();
                        xmlstr += " single='" + area.Single.ToString() + "'/>";
                    }
                    else
                    {
                        xmlstr += "/>";
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        // Closes the area element opened before the loop.
        xmlstr += "</xml>";
        return xmlstr;
    }

    public override System.Collections.IEnumerator Reduction(XmlNode node, string filepath)
    {
        XmlNodeList nodes = node.ChildNodes;
        // A one-frame yield lets Start build the children that the RWidth setter and Find need.
        yield return null;
        this.transform.localPosition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
        this.transform.localRotation = Quaternion.Euler(GlobalClass.StringToVector3(node.Attributes["rotation"].Value));
        this.transform.localScale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
        Width = float.Parse(node.Attributes["width"].Value);
        Height = float.Parse(node.Attributes["height"].Value);
        Layer = int.Parse(node.Attributes["layout"].Value);
        // Set after Width and Height, so the UpdateRect it triggers uses the restored outer size.
        RWidth = int.Parse(node.Attributes["rwidth"].Value);
        foreach (XmlNode cnode in nodes)
        {
            // Each child element's modename is a child name saved by GetXMLString.
            GameObject temp = this.transform.Find(cnode.Attributes["modename"].Value).gameObject;
            if (temp != null)
            {
                (temp.GetComponent<AreaEntity>()).DefaultTextureScale = GlobalClass.StringToVector2(cnode.Attributes["defaultTextureScale"].Value);
                (temp.GetComponent<AreaEntity>()).ZFScale = GlobalClass.StringToVector2(cnode.Attributes["zfscale"].Value);

                if (temp.name.Contains("Center"))
                    (temp.GetComponent<AreaCenter>()).Single = bool.Parse(cnode.Attributes["single"].Value);

                string texturename = cnode.Attributes["texturename"].Value;
                string texturepath = filepath + "/" + texturename;
                WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(texturepath));
                // Textures are read one child at a time; the coroutine resumes only after each
                // read finishes.
                yield return LoadTexture;
                // If the read fails the material is left unchanged, but the scales and single flag
                // set above remain.
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    Material material = temp.GetComponent<MeshRenderer>().material;
                    material.mainTexture = ImageTool.ApplyTextureOfMips(LoadTexture.texture);
                    material.mainTexture.name = cnode.Attributes["productname"].Value;
                    material.mainTextureOffset = GlobalClass.StringToVector2(cnode.Attributes["offset"].Value);
                    material.mainTextureScale = GlobalClass.StringToVector2(cnode.Attributes["tiling"].Value);
                    material.color = GlobalClass.StringToColor(cnode.Attributes["color"].Value);
                    material.SetFloat("_Angle", float.Parse(cnode.Attributes["angle"].Value));
                    material.SetVector("_ZhuanFeng", GlobalClass.StringToVector4(cnode.Attributes["zhuanfeng"].Value));
                    // ZF is pushed to the material through ZFController and stored on the entity,
                    // so the next save writes it.
                    ZFController.Init.SetZhuanFeng(material, ZhuanFeng.StringToZhuanFeng(cnode.Attributes["zf"].Value));
                    (temp.GetComponent<AreaEntity>()).ZF = ZhuanFeng.StringToZhuanFeng(cnode.Attributes["zf"].Value);
                    material.SetFloat("_OpenZF", float.Parse(cnode.Attributes["openzf"].Value));
                }
            }
        }
    }
}


/// <summary>
/// A plain pair of integers; the constructor only sets both fields.
/// </summary>
public struct Vector2Int
{
    public int x;
    public int y;
    public Vector2Int(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
}
