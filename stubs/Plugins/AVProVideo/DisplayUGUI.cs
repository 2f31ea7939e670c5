// Stand-in for RenderHeads' AVPro Video DisplayUGUI: the UI graphic that shows a MediaPlayer's frames (nothing is drawn here).
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    public class DisplayUGUI : Graphic
    {
        public MediaPlayer _mediaPlayer;
    }
}
