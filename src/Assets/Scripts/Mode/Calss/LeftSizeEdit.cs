using UnityEngine;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;

#endif
[ExecuteInEditMode]
public class LeftSizeEdit : MonoBehaviour{


}
