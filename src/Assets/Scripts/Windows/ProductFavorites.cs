/*
 * Opens the favorites window from the "FavoritesCanvas" prefab and slides its panel to y 0 over
 * 0.3 seconds. Only after the slide finishes does it give the stored Items to the
 * ProductFavoritesPage. Close slides the panel to y 700 and destroys the whole canvas when that
 * tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnEvent;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography.X509Certificates;

public class ProductFavorites : MonoBehaviour
{
    public RectTransform Windows;
    public ArrayList Items;
    public ProductFavoritesPage PFPage;
    public static void Show(ArrayList items)
    {
        GameObject cavans = Instantiate(Resources.Load("FavoritesCanvas")) as GameObject;
        cavans.transform.localScale = new Vector3(1, 1, 1);
        // Items is assigned after Instantiate returns, which is still before Start runs, so IStart
        // sees it.
        cavans.GetComponent<ProductFavorites>().Items = items;
    }

    void Start()
    {
        StartCoroutine(IStart());
    }

    IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f).OnComplete(delegate
        {
           PFPage.SetItems(Items);
        });
    }

    public void Close()
    {
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(delegate
        {
            Destroy(gameObject);
        });
    }
}
