/*
 * Shows a country-code picker loaded from the "CoutryCodeCanvas" resource and writes the chosen
 * entry into a caller's Text. OpenCoutryCode creates the canvas and hands it the target Text and
 * the display mode before Start runs. Start slides the window in, each code button calls
 * Code_Click, and Close slides the window out and destroys the whole canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CoutryCodeController : MonoBehaviour
{
    public RectTransform Windows;
    /// <summary>
    /// Stays null when the canvas is created without OpenCoutryCode; Code_Click then does nothing
    /// and the picker stays open.
    /// </summary>
    Text ContryCodeText;
    /// <summary>
    /// True writes the whole button label; false keeps only its second space-separated word.
    /// </summary>
    bool IsShowCoutry = true;
    public static void OpenCoutryCode(Text CoutryCodeText, bool IsShowCoutry)
    {
        GameObject Prefab = Instantiate(Resources.Load("CoutryCodeCanvas")) as GameObject;
        Prefab.name = "CoutryCodeCanvas";
        Prefab.GetComponent<CoutryCodeController>().ContryCodeText = CoutryCodeText;
        Prefab.GetComponent<CoutryCodeController>().IsShowCoutry = IsShowCoutry;
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(IStart());

    }

    /// <summary>
    /// Waits one frame so the window's layout is in place before the slide-in tween starts.
    /// </summary>
    IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f);
    }

    public void Code_Click(Button Btn)
    {

        if (ContryCodeText!=null)
        {
            if (IsShowCoutry)
            {
                ContryCodeText.text = Btn.transform.Find("Text").GetComponent<Text>().text;
            }
            else
            {
                // Expects a label with at least one space; for "China +86" this writes "+86".
                ContryCodeText.text = Btn.transform.Find("Text").GetComponent<Text>().text.Split(' ')[1];
            }
            Close();
        }
    }

    public void Close()
    {
        // The canvas is destroyed only when the 0.3 second slide-out ends, so the window animates
        // away before it disappears.
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
