/*
 * Switches a breadcrumb button's background between left, middle and right end sprites.
 * NavigationMenu.AddNavigation chooses the sprite from the button's position in the trail.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class NavigationBase : MonoBehaviour
{

    public Sprite Middle;
    public Sprite Left;
    public Sprite Right;
    public Image BackGround;

    public enum NavigationType
    {
        Left, Middle, Right
    }

    public void SetType(NavigationType Type)
    {
        switch (Type)
        {
            case NavigationType.Left:
                BackGround.sprite = Left;
                break;
            case NavigationType.Middle:
                BackGround.sprite = Middle;
                break;
            case NavigationType.Right:
                BackGround.sprite = Right;
                break;
        }
    }
}
