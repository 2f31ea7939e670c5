using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 功能界面菜单: 打开主界面选中的功能(Resources "Function/功能名")
/// </summary>
public class FunctionMenu : MonoBehaviour
{
    public static string OpenMemu = string.Empty;

    public RectTransform MenuList;
    public RectTransform ContentPanel;
    GameObject ShowContentObject;

    void Start()
    {
        Transform Tog = MenuList.Find(OpenMemu);
        if (Tog == null)
        {
            Tog = MenuList.GetChild(0);
        }
        Tog.GetComponent<Toggle>().isOn = true;
    }

    public void Menu_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            OpenMemu = Tog.name;
            if (ShowContentObject != null)
            {
                Destroy(ShowContentObject);
            }
            Object Prefab = Resources.Load("Function/" + Tog.name);
            if (Prefab != null)
            {
                ShowContentObject = Instantiate(Prefab) as GameObject;
                ShowContentObject.name = Tog.name;
                ShowContentObject.transform.SetParent(ContentPanel, false);
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void Back()
    {
        SceneManager.LoadScene("Main");
    }
}
