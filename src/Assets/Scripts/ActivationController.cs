using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WELLELOR
{
    /// <summary>
    /// 智慧屏激活: 手机扫码登录账号绑定本机, 绑定的账号即智慧屏名称
    /// </summary>
    public class ActivationController : MonoBehaviour
    {
        public RawImage QRImage;
        public Text StateText;
        public UnityEvent Activated;

        public static string DevName
        {
            get
            {
                string name = PlayerPrefs.GetString("DevName");
                return name == string.Empty ? "未激活" : name;
            }
        }

        //验证绑定硬件
        public void ValidationBindingHardware()
        {
            StopAllCoroutines();
            string url = GlobalClass.NetworkUrl + "/app/index.php/yaocode/?uuid=" + GlobalClass.DevId + "&brandid=" + GlobalClass.Brand;
            QRImage.texture = QRTool.CreatQRTextureForString(url);
            StateText.text = "请使用手机扫描二维码，登录账号激活本机";
            StartCoroutine(ValidationHardware());
        }

        IEnumerator ValidationHardware()
        {
            yield return new WaitForSeconds(5);
            WWWForm message = new WWWForm();
            message.AddField("a", "uPcYaoCodeT");
            message.AddField("brandid", GlobalClass.Brand);
            message.AddField("uuid", GlobalClass.DevId);
            WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
            yield return NetworkObject;
            if (!string.IsNullOrEmpty(NetworkObject.error))
            {
                StateText.text = "服务器失联了，正在重试";
                yield return StartCoroutine(ValidationHardware());
                yield break;
            }
            string[] Results = NetworkObject.text.Split('*');
            switch (Results[0])
            {
                case "1":
                    PlayerPrefs.SetString("DevName", Results[1]);
                    PlayerPrefs.Save();
                    StateText.text = "激活成功";
                    if (Activated != null)
                    {
                        Activated.Invoke();
                    }
                    break;
                case "-2":
                    yield return StartCoroutine(ValidationHardware());
                    break;
                default:
                    UguiMessageBox.Show("提示", Results.Length > 1 ? Results[1] : NetworkObject.text);
                    break;
            }
        }
    }
}
