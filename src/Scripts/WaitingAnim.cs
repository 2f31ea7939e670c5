/*
 * Turns this object 30 degrees around Vector3.back each time `speed` seconds have passed, so it
 * spins in steps, at most one step per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UGUI;

namespace WELLELOR
{
    /// <summary>
    /// 等待动画
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class WaitingAnim : MonoBehaviour
    {
        float timer;
        float Angle = 30f;
        public float speed = 0.05f;//旋转速度
        void Update()
        {
            timer += Time.deltaTime;
            if (timer >= speed)
            {
                // Resetting to zero drops any overshoot rather than carrying it into the next
                // step.
                timer = 0;
                GetComponent<RectTransform>().Rotate(Vector3.back, Angle);
            }
        }
    }
}
