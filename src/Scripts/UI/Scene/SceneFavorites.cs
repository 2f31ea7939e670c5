/*
 * Keeps the set of favourited scene ids in memory and mirrors it in an XML file under the user
 * folder. Awake loads the file once, for the first instance, and creates an empty root if the file
 * is missing. FavoritesEdit changes the dictionary first and then calls AddElement or
 * DeleteElement. Each of those reloads, edits and saves the whole file. The dictionary exists only
 * after Awake has run, so FavoritesEdit must not be called earlier.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// 场景界面收藏部分
/// </summary>
public class SceneFavorites : MonoBehaviour
{
    /// <summary>
    /// 收藏场景的数据字典
    /// </summary>
    public Dictionary<string, string> FavoritesScenes;
    /// <summary>
    /// Set by the first instance to run Awake; any later instance leaves it unchanged and never
    /// loads its own dictionary.
    /// </summary>
    public static SceneFavorites Init;
    /// <summary>
    /// 获取收藏场景所在的xml文件
    /// </summary>
    /// <returns></returns>
    private string GetXmlPath()
    {
        return GlobalClass.GetUser_FilePath() + "/SceneCollection.xml";
    }
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            LoadFavoritesScenes();
        }
    }
    private void LoadFavoritesScenes()
    {
        string path = GetXmlPath();
        // Writing an empty note root on first run lets the Load and SelectSingleNode("note") calls
        // below succeed instead of failing.
        if (!File.Exists(path))
        {
            string xmlStr = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                "<note>" +
                                "</note>";
            File.WriteAllText(path, xmlStr);
        }
        XmlDocument doc = new XmlDocument();
        // With no resolver, no external DTDs or entities are fetched while the document loads.
        doc.XmlResolver = null;
        doc.Load(path);
        XmlNodeList ScenesList = doc.SelectSingleNode("note").ChildNodes;
        FavoritesScenes = new Dictionary<string, string>();
        for (int i = 0; i < ScenesList.Count; i++)
        {
            XmlNode node = ScenesList[i];
            // Every child of note must carry an id attribute. Duplicate ids in the file collapse
            // to one key, and values stay null because only the keys matter.
            if (!FavoritesScenes.ContainsKey(node.Attributes["id"].Value))
            {
                FavoritesScenes.Add(node.Attributes["id"].Value, null);
            }
        }
    }
    /// <summary>
    /// 收藏场景编辑
    /// </summary>
    public bool FavoritesEdit(string ScenId, bool Value)
    {
        // Returns true only when the set actually changed. Adding an id that is already present,
        // or removing an absent one, returns false and leaves the file untouched.
        if (Value)
        {
            if (!FavoritesScenes.ContainsKey(ScenId))
            {
                FavoritesScenes.Add(ScenId, null);
                AddElement(ScenId);
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (FavoritesScenes.ContainsKey(ScenId))
            {
                FavoritesScenes.Remove(ScenId);
                DeleteElement(ScenId);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// 添加新节点
    /// </summary>
    /// <param name="Id">场景的编号</param>
    public void AddElement(string Id)
    {
        string path = GetXmlPath();
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(path);
        XmlNode root = doc.SelectSingleNode("note");
        // Entries are written as elements named xml. The loader reads the id of any child,
        // whatever its element name.
        XmlElement newele = doc.CreateElement("xml");
        newele.SetAttribute("id", Id);
        root.AppendChild(newele);
        doc.Save(path);
    }
    /// <summary>
    /// 删除一个节点
    /// </summary>
    /// <param name="Id">场景的Id</param>
    public void DeleteElement(string Id)
    {
        string path = GetXmlPath();
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(path);
        XmlNode root = doc.SelectSingleNode("note");
        XmlNodeList CodeList = root.ChildNodes;
        // Scans from the end and removes only the last child whose id matches. Any earlier
        // duplicates of that id stay in the file.
        for (int i = CodeList.Count - 1; i >= 0; i--)
        {
            XmlNode node = CodeList[i];
            if (node.Attributes["id"].Value == Id)
            {
                root.RemoveChild(node);
                break;
            }
        }
        doc.Save(path);
    }
}
