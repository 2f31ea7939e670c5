using UnityEngine;
using UnityEngine.UI;
public class DownLoadState : MonoBehaviour
{
    RectTransform RT;
    Image image;
    // Start is called before the first frame update
    void Start()
    {
        RT=  GetComponent<RectTransform>();
        image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if(DownSceneController.Init.IsStartDown)
        {
            image.enabled = true;
            // Spins clockwise at 180 degrees per second regardless of frame rate; at 60 fps each
            // frame turns 3 degrees.
            RT.Rotate(new Vector3(0f, 0f, -180f * Time.deltaTime));
                }
        else
        {
            image.enabled = false;
        }
    }
}
