/*
 * Swaps this object's Image sprite for bg.jpg from the kiosk files folder when that file exists,
 * and keeps the existing sprite otherwise.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace WELLELOR
{
    public class BGImage : MonoBehaviour
    {
        private void Awake()
        {
            string imagePath = GlobalClass.GetKiosk_FilePath() + "/bg.jpg";
            if (File.Exists(imagePath))
            {
                GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(imagePath, true);
            }
        }


    }
}
