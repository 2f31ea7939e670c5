/*
 * Shows the tab whose GameObject name matches the Toggle just switched on, hides all other tabs,
 * stores its position in Index (-1 when none match) and raises TabValueChange.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TabsController : MonoBehaviour
{
    public GameObject[] Tabs;
    public int Index = 0;
    public UnityEvent TabValueChange;

    /// <summary>
    /// 方法需要放到Toggle控件中
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeTab(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Index = -1;
            // The chosen toggle is locked so clicking cannot switch it off; it is unlocked when
            // turned off some other way.
            Tog.interactable = false;
            for (int i = 0; i < Tabs.Length; i++)
            {
                if (Tabs[i].name == Tog.name)
                {
                    Index = i;
                    Tabs[i].SetActive(true);
                }
                else
                {
                    Tabs[i].SetActive(false);
                }
            }
            if (TabValueChange != null)
            {
                TabValueChange.Invoke();
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }
}
