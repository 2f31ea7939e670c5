/*
 * Keeps the display full-screen at one fixed size. Start takes the last entry of
 * Screen.resolutions, or the current size if that list is empty. Update then reapplies the size
 * whenever the window drifts from it.
 */
using UnityEngine;
public class ScreenSize:MonoBehaviour
{
    Vector2Int ScreenDefSize = new Vector2Int(1920,1080);
    private void Awake()
    {
        // Survives scene loads, so the size check keeps running for the whole session.
        DontDestroyOnLoad(this.gameObject);
    }
    void Start()
    {
        var resolutions = Screen.resolutions;
        if(resolutions != null && resolutions.Length > 0)
        {
            var lastRes =  resolutions[resolutions.Length - 1];
            Screen.SetResolution(lastRes.width, lastRes.height, true);
            ScreenDefSize = new Vector2Int(lastRes.width , lastRes.height);
        }else
        {
            ScreenDefSize = new Vector2Int(Screen.width, Screen.height);
        }

        SetScreen();
    }

    void Update()
    {
        SetScreen();
    }

    void SetScreen()
    {
        if(Screen.width != ScreenDefSize.x || Screen.height != ScreenDefSize.y)
        {
            Screen.SetResolution(ScreenDefSize.x, ScreenDefSize.y, true);
        }
    }
}
