using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 判断鼠标/触摸点是否在UI上
/// </summary>
public class IPointerOverUI
{
    static IPointerOverUI _instance;

    public static IPointerOverUI Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IPointerOverUI();
            }
            return _instance;
        }
    }

    public bool IsPointerOverUIObject()
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }
}
