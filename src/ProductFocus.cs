/*
 * Shows a labelled marker over each House-layer object among the siblings of the mode object and
 * keeps it aligned with the camera. Start records each object's world position by name and builds
 * markers from the "Prefabs/MoveFocus" resource. A coroutine then reprojects every position onto
 * the panel each frame, hiding markers that fall behind the camera.
 */
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProductFocus : MonoBehaviour
{
    #region Variables
    public RectTransform Panel;
    public Canvas UICanvas;
    /// <summary>
    /// Maps each object's name to its world position. The position is captured once in Start, so
    /// later moves of those objects are not followed.
    /// </summary>
    Dictionary<string, Vector3> Data = new Dictionary<string, Vector3>();
    #endregion

    #region Methods
    void Start()
    {
        Transform ModeTransform = ModeStaticClass.ModeClass.transform.parent;
        for (int i = 0; i < ModeTransform.childCount; i++)
        {
            GameObject Mode = ModeTransform.GetChild(i).gameObject;
            // Only House-layer objects are kept, and a repeated name keeps its first position.
            if (Mode.layer == LayerMask.NameToLayer("House") && !Data.ContainsKey(Mode.name))
                Data.Add(Mode.name, Mode.transform.position);
        }

        LoadMoveFocus();
    }

    void LoadMoveFocus()
    {
        Object Prefab = Resources.Load("Prefabs/MoveFocus");
        foreach (string key in Data.Keys)
        {
            GameObject NewFocus = Instantiate(Prefab) as GameObject;
            // The marker is named after its key so UpdateFocusPosition can find it with
            // Panel.Find.
            NewFocus.name = key;
            NewFocus.transform.Find("TextBG/Label").GetComponent<Text>().text = key;
            NewFocus.transform.SetParent(Panel, false);

            Vector2 LocalPos;
            Vector3 ScreenPos = ModeStaticClass.ModeClass.CameraOrbitController.GetComponent<Camera>().WorldToScreenPoint(Data[key]);
            // A negative z means the point is behind the camera, so the marker is hidden rather
            // than mirrored onto the screen.
            if (ScreenPos.z < 0)
                NewFocus.SetActive(false);
            else if (RectTransformUtility.ScreenPointToLocalPointInRectangle(Panel, ScreenPos, UICanvas.worldCamera, out LocalPos))
            {
                NewFocus.SetActive(true);
                NewFocus.GetComponent<RectTransform>().anchoredPosition = LocalPos;
            }
        }

        // The refresh loop starts only when there is something to track, and it runs until the
        // coroutine is stopped or the object is disabled.
        if (Data.Count > 0)
            StartCoroutine("IUpdateFocusPosition");
    }

    IEnumerator IUpdateFocusPosition()
    {
        while (true)
        {
            // Yields first, so the first refresh comes one frame after the markers are placed.
            yield return null;
            UpdateFocusPosition();
        }
    }

    void UpdateFocusPosition()
    {
        foreach (string key in Data.Keys)
        {
            Transform point = Panel.Find(key);
            // A marker that was removed is skipped instead of throwing.
            if(point)
            {
                Vector2 LocalPos;
                Vector3 ScreenPos = ModeStaticClass.ModeClass.CameraOrbitController.GetComponent<Camera>().WorldToScreenPoint(Data[key]);
                if (ScreenPos.z < 0)
                    point.gameObject.SetActive(false);
                else if (RectTransformUtility.ScreenPointToLocalPointInRectangle(Panel, ScreenPos, UICanvas.worldCamera, out LocalPos))
                {
                    point.gameObject.SetActive(true);
                    point.GetComponent<RectTransform>().anchoredPosition = LocalPos;
                }
            }
        }
    }
    #endregion
}
