using UnityEngine;
using UnityEngine.SceneManagement;

namespace WELLELOR
{
    /// <summary>
    /// 软件启动: 更新检查结束后由AppUpdate激活, 进入主界面
    /// </summary>
    public class AppStart : MonoBehaviour
    {
        public string SceneName = "WELLELORMain";

        void Start()
        {
            SceneManager.LoadScene(SceneName);
        }
    }
}
