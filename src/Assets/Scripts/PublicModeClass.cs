/*
 * Registers itself as the static UserMode instance in Awake and gives three cameras their own
 * render textures, sized by screen height, so they draw into textures instead of the screen.
 */
using UnityEngine;

//工具类Mono
public class PublicModeClass : MonoBehaviour {

    public Transform CombinationCamera;
    public Transform ZhuanjiaoCamera;
    public Transform BodaxianCamera;
    public Transform ConventionCamera;
    public Transform IrregularCamera;
    public Transform PinhuaObject;
    public Camera PinhuaCamera;

    public static PublicModeClass UserMode;

    void Awake() {
        UserMode = this;
        // Sizes scale with Screen.height / 768. At 1536 the rate is 2, giving 200x200, 800x600 and
        // 700x700 textures with antialiasing 4. At 768 or below, antialiasing is 2, and FloorToInt
        // rounds down, so 600 gives 78x78.
        float ScreenRate = Screen.height / 768f;
        
        int antiAliasing = 2;
        if (ScreenRate > 1) {
            antiAliasing = 4;
        }
        RenderTexture ZhuanjiaoRenderTexture = new RenderTexture(Mathf.FloorToInt(100 * ScreenRate), Mathf.FloorToInt(100 * ScreenRate), 24, RenderTextureFormat.ARGB32);
        ZhuanjiaoRenderTexture.antiAliasing = antiAliasing;
        ZhuanjiaoRenderTexture.filterMode = FilterMode.Trilinear;
        ZhuanjiaoCamera.GetComponent<Camera>().targetTexture = ZhuanjiaoRenderTexture;

        RenderTexture BodaxianRenderTexture = new RenderTexture(Mathf.FloorToInt(400 * ScreenRate), Mathf.FloorToInt(300 * ScreenRate), 24, RenderTextureFormat.ARGB32);
        BodaxianRenderTexture.antiAliasing = antiAliasing;
        BodaxianRenderTexture.filterMode = FilterMode.Trilinear;
        BodaxianCamera.GetComponent<Camera>().targetTexture = BodaxianRenderTexture;

        RenderTexture PinhuaRenderTexture = new RenderTexture(Mathf.FloorToInt(350 * ScreenRate), Mathf.FloorToInt(350 * ScreenRate), 24, RenderTextureFormat.ARGB32);
        PinhuaRenderTexture.antiAliasing = antiAliasing;
        PinhuaRenderTexture.filterMode = FilterMode.Trilinear;
        PinhuaCamera.targetTexture = PinhuaRenderTexture;
    }





}
