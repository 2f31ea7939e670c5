using UnityEngine;

/// <summary>
/// 模型与其shader名
/// </summary>
[System.Serializable]
public class ModeShaders
{
    public GameObject Mode;
    public string ShaderName;
}
