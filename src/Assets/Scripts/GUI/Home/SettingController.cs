/*
 * Keeps two per-user settings, type and multiple, in static strings and persists them in an XML
 * file encrypted with DES under a key from the lower-cased user name. Initialize must run first,
 * because it sets FilePath and loads any saved values. Start then shows the values in the panel,
 * and Save writes the panel's choices back.
 */
using UnityEngine;
using DrawHome;

using MYUI;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System.Xml;

public class SettingController : MonoBehaviour
{
    public static string FilePath;
    public static string Type = "0";
    public static string Multiple = "1";

    MyInputField MultipleInputField;

    List<Toggle> Types;

    /// <summary>
    /// When no settings file exists, Type and Multiple keep their defaults of "0" and "1".
    /// </summary>
    public static void Initialize()
    {
        FilePath = GlobalClass.GetPath(GlobalClass.GetUser_FilePath() + "/" + UserDataHelper.User_Name) + "/Setting";

        if (File.Exists(FilePath))
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(DESTool.DecryptDES(File.ReadAllText(FilePath), DESTool.GetKey(UserDataHelper.User_Name.ToLower())));

            XmlNode rootnode = doc.SelectSingleNode("setting");
            Type = rootnode.Attributes["type"].Value;
            Multiple = rootnode.Attributes["multiple"].Value;
        }
    }

    /// <summary>
    /// The first toggle that is on sets Type. If neither is on, Type keeps its previous value.
    /// </summary>
    public void Save()
    {
        foreach(Toggle temp in Types)
        {
            if(temp.isOn)
            {
                Type = temp.name;
                break;
            }
        }
        Multiple = MultipleInputField.text;

        // The values are joined into the XML string without escaping, so a quote in Multiple would
        // end the attribute early.
        string xmlstr = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><setting type='" + Type + "' multiple='" + Multiple + "'/>";

        File.WriteAllText(FilePath, DESTool.EncryptDES(xmlstr, DESTool.GetKey(UserDataHelper.User_Name.ToLower())));
        UguiNoticeBox.Show("设置成功");
    }

	// Use this for initialization
	void Start ()
    {
        MultipleInputField = transform.Find("Panel/MultipleInputField").GetComponent<MyInputField>();
        // Each toggle's object name is the type value it stands for, "0" or "1".
        Types = new List<Toggle>() { transform.Find("Panel/0").GetComponent<Toggle>(), transform.Find("Panel/1").GetComponent<Toggle>() };
        foreach(Toggle temp in Types)
        {
            if(temp.name==Type)
            {
                temp.isOn = true;
            }
            else
            {
                temp.isOn = false;
            }
        }
        MultipleInputField.text = Multiple;
	}
}
