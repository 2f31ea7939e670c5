/*
 * Sets this layout element's preferred height to another Text's height plus 10 units.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
public class TypeSize : MonoBehaviour
{

    public Text SizeRect;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(IStart());
    }


    IEnumerator IStart()
    {
        // Waits one frame before reading that height.
        yield return null;
        GetComponent<LayoutElement>().preferredHeight = SizeRect.preferredHeight + 10;

    }

}
