using UnityEngine;
using UnityEngine.UI;

namespace WELLELOR
{
    /// <summary>
    /// 设置-数据同步: 显示本地数据版本和下载进度, 补全缺失的文件
    /// </summary>
    public class DownloadUI : MonoBehaviour
    {
        public Text VersionText;
        public Slider FileProgress;
        public Text FileNameText;
        public Slider DownLoadProgress;
        public Text MessageText;
        public Button DownBtn;

        public void Show()
        {
            string version;
            VersionText.text = FileDownload.Init.GetLocalVersion(out version) ? "数据版本：" + version : "尚未同步数据";
            FileDownload.Init.SetUI(FileProgress, FileNameText, DownLoadProgress, MessageText, DownComplete);
            DownBtn.interactable = !FileDownload.Init.IsDownStart;
            if (!FileDownload.Init.IsDownStart)
            {
                MessageText.text = "本地文件：" + FileDownload.Init.GetLoaclFiles().Count + "个";
            }
        }

        /// <summary>
        /// 按本地文件列表重新下载缺失的文件
        /// </summary>
        public void Down_Click()
        {
            string version;
            if (FileDownload.Init.IsDownStart)
            {
                UguiNoticeBox.Show("正在下载中");
                return;
            }
            if (!FileDownload.Init.GetLocalVersion(out version))
            {
                UguiMessageBox.Show("提示", "尚未获取到文件列表，请检查网络后稍候再试");
                return;
            }
            DownBtn.interactable = false;
            FileDownload.Init.DownFile(false, DownComplete);
        }

        void DownComplete()
        {
            if (this == null)
            {
                return;
            }
            Show();
            UguiNoticeBox.Show("数据同步完成");
        }
    }
}
