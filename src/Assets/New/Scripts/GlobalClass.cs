/*
 * A serializable record of one model's paving settings: model name, main texture bytes and name,
 * texture scale and offset strings, local scale, ZF values and colour strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System;
using ICSharpCode.SharpZipLib.Zip;
using Mono.Data.Sqlite;

[Serializable]
public class PavingStruct {
    public string ModeName;
    public byte[] MainTexture;
    public string MainTextureName;
    public string MainTextureScale;
    public string MainTextureOffset;
    public string ModeLocalScale;
    public string PavingPropertie;
    public float ZFWidth;
    public float ZFType;
    public float TypeWidth;
    public float TypeDirection;
    public string ZhuanFeng;
    public string ZFColor;
    public string Color;
    public float OpenZF;
}
