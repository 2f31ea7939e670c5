/*
 * A popup that slides Windows to y 0 one frame after it starts, and only then activates the
 * DIYMode object. CloseWindows slides it to y 700, runs the optional callback once the tween ends,
 * and then destroys the popup.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.Events;
using DG.Tweening;

public class DIYModeView : MonoBehaviour
{
    public RectTransform Windows;

    private UnityAction CallBack;

    public GameObject DIYMode;

    public static void Show(UnityAction callback)
    {
        GameObject uiAddCanvas = Instantiate(Resources.Load("DIYModeViewCanvas")) as GameObject;
        uiAddCanvas.GetComponent<DIYModeView>().CallBack = callback;
    }

    void Start()
    {
        StartCoroutine(IStart());
    }

    IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0f, 0.3f).OnComplete(() => 
        {
            DIYMode .SetActive(true);
        });
    }

    public void CloseWindows()
    {
        Windows.DOAnchorPosY(700f, 0.3f).OnComplete(() => 
        {
            if(CallBack!=null)
            {
                CallBack();
            }
            Destroy(gameObject);
        });
    }

}
