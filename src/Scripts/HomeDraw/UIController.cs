using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DrawHome
{
    /// <summary>
    /// 户型绘制界面
    /// </summary>
    public class UIController : MonoBehaviour
    {
        public static UIController Init;

        /// <summary>
        /// 要恢复的户型方案ID(空为新建)
        /// </summary>
        public static string PlanId = string.Empty;

        public GameObject UI;

        private void Awake()
        {
            Init = this;
        }

        IEnumerator Start()
        {
            SetHideScene(false);
            yield return null;   //等待DrawController初始化
            if (!string.IsNullOrEmpty(PlanId))
            {
                DrawController.Init.RestorePlan(PlanId);
            }
        }

        /// <summary>
        /// 截图前隐藏/显示界面
        /// </summary>
        public void UISetActive(bool state)
        {
            UI.SetActive(state);
        }

        /// <summary>
        /// 返回打开户型绘制之前的场景
        /// </summary>
        public void Back_Click()
        {
            if (SetHideScene(true))
            {
                SceneManager.UnloadScene(gameObject.scene);
            }
            else
            {
                SceneManager.LoadScene("PeiZhuan");
            }
        }

        //停显或恢复打开本场景前的场景
        bool SetHideScene(bool active)
        {
            Scene scene = SceneManager.GetSceneByName(GlobalClass.HideSceneName);
            if (!scene.IsValid() || scene == gameObject.scene) return false;
            foreach (GameObject go in scene.GetRootGameObjects())
            {
                go.SetActive(active);
            }
            SceneManager.SetActiveScene(active ? scene : gameObject.scene);
            return true;
        }
    }
}
