using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DrawHome
{
    public class UIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        private GameObject m_DraggingIcon;                         //使用者拖动的图标
        public Image Ico;                         //使用者拖动的图标
        private RectTransform m_DraggingPlane;                     //拖动到的那个面
        public bool dragOnSurfaces = true;

        /// <summary>
        /// 拖拽开始
        /// </summary>
        /// <param name="eventData"></param>
        public void OnBeginDrag(PointerEventData eventData)
        {
            //寻找最高层的Canvas画布
            var canvas = FindInParents<Canvas>(gameObject);
            if (canvas == null)
                return;

            // 生成随鼠标移动的拖动图标 
            m_DraggingIcon = Instantiate(Resources.Load("DragImage")) as GameObject;
            m_DraggingIcon.name = "icon";

            // 将这个图标作为Canvas画布的子物体
            m_DraggingIcon.transform.SetParent(canvas.transform, false);

            // 将这个图标置顶
            m_DraggingIcon.transform.SetAsLastSibling();

            //添加图片
            m_DraggingIcon.transform.GetComponent<Image>().sprite = Ico.sprite;


            // 确定拖动目标是在物体表面上面 还是在画布的平面上
            if (dragOnSurfaces) //如果要在物体表面上面
                m_DraggingPlane = transform as RectTransform;
            else               //如果要在画布平面上
                m_DraggingPlane = canvas.transform as RectTransform;

            SetDraggedPosition(eventData);
        }

        /// <summary>
        /// 设置图片的位置
        /// </summary>
        /// <param name="data"></param>
        private void SetDraggedPosition(PointerEventData data)
        {
            if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)//如果要在物体表面上面 并且 当前鼠标所在位置是在矩形上
                m_DraggingPlane = data.pointerEnter.transform as RectTransform;//更新目标的平面为鼠标当前所在的平面

            var rt = m_DraggingIcon.GetComponent<RectTransform>();//获取图标的矩形属性
            Vector3 globalMousePos;
            //该方法是根据传入的参数实际计算出鼠标当前所指向（矩形）的世界坐标globalMousePos
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
            {
                rt.position = globalMousePos;  //图标的位置设置成鼠标所指向的位置
                rt.rotation = m_DraggingPlane.rotation;//旋转角度：等于目标平面的角度
            }
        }


        /// <summary>
        /// 拖拽中
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrag(PointerEventData eventData)
        {
            if (m_DraggingIcon != null)
                SetDraggedPosition(eventData);
        }

        /// <summary>
        /// 拖拽结束
        /// </summary>
        /// <param name="eventData"></param>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (m_DraggingIcon != null)
            {
                Destroy(m_DraggingIcon);

                RaycastHit hit;            //点击检测
                Ray ray = CameraController.Init._MainCamera.ScreenPointToRay(Input.mousePosition);
                //发送一条射线碰撞Terrain 表示点击地面
                if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Terrain")))
                {
                    Vector3 point;
                    LineData LineInfo = AdsorbentLine(hit.point, out point);
                    if (LineInfo != null)
                    {
                        GameObject go = Instantiate(Resources.Load("DW/" + gameObject.name)) as GameObject;
                        go.transform.SetParent(LineInfo.LineGO.transform, false);
                        Vector3 localpoint = LineInfo.LineGO.transform.InverseTransformPoint(point);
                        go.transform.localPosition = new Vector3(localpoint.x, localpoint.y, 0);
                        go.name = gameObject.name + "-" + go.GetInstanceID();
                        DWTools.AngleDWName(go.transform);

                    }
                }
            }
        }
        #region 吸附
        private LineData AdsorbentLine(Vector3 focusPosition, out Vector3 FootOfPerpendicular)
        {
            LineData LineInfo = null;
            FootOfPerpendicular = focusPosition;
            for (int i = 0; i < DrawController.Init.Lines.Count; i++)
            {
                if (DrawController.Init.Lines[i].pointToLine(focusPosition) < 0.25f)
                {
                    FootOfPerpendicular = DrawController.Init.Lines[i].GetFootOfPerpendicular(focusPosition);
                    LineInfo = DrawController.Init.Lines[i];
                    Debug.Log(LineInfo.LineGO.name);
                    break;
                }
            }
            return LineInfo;
        }
        #endregion

        /// <summary>
        /// 寻找物体的画布
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="go"></param>
        /// <returns></returns>
        public static T FindInParents<T>(GameObject go) where T : Component
        {
            if (go == null) return null;

            var comp = go.GetComponent<T>();

            if (comp != null)
                return comp;

            Transform t = go.transform.parent;
            while (t != null && comp == null)
            {
                comp = t.gameObject.GetComponent<T>();
                t = t.parent;
            }
            return comp;
        }
    }
}
