/*
 * Shows one tab panel at a time. ChangeTab, wired to each toggle, activates the panel in Tabs
 * whose name equals the toggle's name and hides the rest. It records that panel's position in
 * Index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WELLELOR
{
    public class TabsController : MonoBehaviour
    {
        public GameObject[] Tabs;

        public int Index = 0;

        public UnityEvent TabValueChange;

        void Start()
        {
            // Turns on the child toggle at Index, so the toggles must be this object's children in
            // tab order.
            transform.GetChild(Index).GetComponent<Toggle>().isOn = true;
        }

        public void ChangeTab(Toggle Tog)
        {
            if (Tog.isOn)
            {
                // Stays -1 when no panel name matches.
                Index = -1;
                // A selected toggle cannot be clicked again until it is turned off.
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
}
