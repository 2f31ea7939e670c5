using UnityEngine;

namespace DrawHome
{
    public class DWTools
    {
        /// <summary>
        /// 为墙下的门窗设置角度
        /// </summary>
        /// <param name="LineTR"></param>
        public static void AngleDWSName(Transform LineTR)
        {
            for (int i = 0; i < LineTR.childCount; i++)
            {
                Transform DW = LineTR.GetChild(i);
                if (DW.name.Contains("Door") || DW.name.Contains("Window"))
                {
                    AngleDWName(DW);
                }
            }
        }
        /// <summary>
        /// 为门窗设置角度
        /// </summary>
        /// <param name="DW"></param>
        public static void AngleDWName(Transform DW)
        {
            string type = DW.name.Split('-')[0];
            Transform LineTR = DW.parent;
            Transform Name = DW.Find("Name");
            switch (type)
            {
                case "Door1":
                    if (DW.localScale.x < 0)
                    {
                        Name.localScale = new Vector3(Mathf.Abs(Name.localScale.x) * -1, Name.localScale.y, Name.localScale.z);
                    }
                    else
                    {
                        Name.localScale = new Vector3(Mathf.Abs(Name.localScale.x), Name.localScale.y, Name.localScale.z);
                    }
                    Name.eulerAngles = LineTR.Find("OutsideText").eulerAngles;
                    break;
                default:
                    Name.eulerAngles = LineTR.Find("OutsideText").eulerAngles;
                    break;
            }
        }
        /// <summary>
        /// 编辑门窗状态
        /// </summary>
        /// <param name="DW"></param>
        public static void ChangeDWState(Transform DW)
        {
            Transform LineTR = DW.parent;
            if (DW.name.Contains("Door1"))
            {
                if (DW.localScale.x == 1 && DW.localRotation.eulerAngles.y == 0)
                {
                    DW.localScale = new Vector3(-1, 1, 1);
                }
                else if (DW.localScale.x == -1 && DW.localRotation.eulerAngles.y == 0)
                {
                    DW.localRotation = Quaternion.Euler(0, 180, 0);
                }
                else if (DW.localScale.x == -1 && DW.localRotation.eulerAngles.y == 180)
                {
                    DW.localScale = Vector3.one;
                }
                else if (DW.localScale.x == 1 && DW.localRotation.eulerAngles.y == 180)
                {
                    DW.localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
            else if (DW.name.Contains("Door2"))
            {
                if (DW.transform.localScale.x == 1 && DW.localRotation.eulerAngles.y == 0)
                {
                    DW.localRotation = Quaternion.Euler(0, 180, 0);
                }
                else if (DW.localScale.x == 1 && DW.localRotation.eulerAngles.y == 180)
                {
                    DW.localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
            AngleDWName(DW);
        }
    }
}
