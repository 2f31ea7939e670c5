/*
 * Reads a barcode from a scanner gun that types into an input field like a keyboard and ends with
 * Enter. Show creates the canvas with the callback. After one frame the window slides in and
 * StartScanQR focuses the field. The first non-empty submit is passed to the callback and closes
 * the window. Close clears the scan state and slides out before destroying.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScanningGunViewer : MonoBehaviour {

    public AudioSource AS;
    [NonSerialized]
    public bool ScanQRState;


    [NonSerialized]
    public bool StartInput;
    [NonSerialized]
    public string InputResultText = string.Empty;
    string inputTemp = string.Empty;
    bool Stop;
    public RectTransform Windows;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(IStart());
    }
    IEnumerator IStart()
    {
        yield return null;
        //加载
        Windows.DOAnchorPosY(0, 0.3f).OnComplete(() =>
         {

             StartScanQR();

         });
    }
    UnityAction<string> CallBack;
    public static void Show(UnityAction<string> _callback)
    {
        GameObject Prefab = Instantiate(Resources.Load("SGViewerCanvas")) as GameObject;
        Prefab.name = "SGViewerCanvas";
        Prefab.GetComponent<ScanningGunViewer>().CallBack = _callback;
    }


    public void StartScanQR()
    {
        Stop = false;
        StartInput = true;
        InputResultText = string.Empty;
        //扫码枪按键盘输入到输入框, 以回车结束
        InputField GunInput = Windows.GetComponentInChildren<InputField>();
        // Ignored once StartInput is cleared, so an end-edit fired while closing does not call
        // back twice.
        GunInput.onEndEdit.AddListener((string Text) =>
        {
            if (StartInput && Text != string.Empty)
            {
                InputResultText = Text;
                if (CallBack != null)
                {
                    CallBack(InputResultText);
                }
                Close();
            }
        });
        GunInput.ActivateInputField();
    }
    bool IsWrite;
    float FrameTime;
    private void Update()
    {

    }

    /// <summary>
    /// 重置扫描参数
    /// </summary>
    void StopScanQR()
    {
        Stop = true;
        StartInput = false;
        InputResultText = string.Empty;

        // Frees assets no longer referenced once scanning stops.
        Resources.UnloadUnusedAssets();
    }

    public void Close()
    {
        StopScanQR();
        StartCoroutine(IClose());
    }
    IEnumerator IClose()
    {
        // Waits one frame before the slide-out, then destroys the canvas when the 0.3 second tween
        // ends.
        yield return null;
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

}
