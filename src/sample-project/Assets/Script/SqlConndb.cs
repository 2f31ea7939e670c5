/*
 * Stores scenes, user accounts, the remembered login and a schema version in a local SQLite file
 * under GlobalClass.persistentDataPath/Data, using SQL built by string concatenation with quotes
 * doubled by EscapeSql. A DataHelper instance opens one connection in its constructor, and an
 * IsCloseConn flag on its methods decides whether each call closes it. The static helpers
 * ExecuteNonQuery and SelectDataBase open a fresh connection per call. CreateAllSceneDataBase
 * creates the file and tables and rebuilds them when the stored version differs.
 */
using UnityEngine;
using System.IO;
using System;
using System.Security.Cryptography;
using UnityEngine.UI;
using DG.Tweening;
using System.Data;
using Mono.Data.Sqlite;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Owns SqlConn; once Close or a call with IsCloseConn true has run, SqlConn is disposed, so
/// further work needs a new DataHelper.
/// </summary>
public class DataHelper
{
    /// <summary>
    /// Built from Strcn as it stands when the instance is created, so a later SetConnString does
    /// not affect existing instances.
    /// </summary>
    public SqliteConnection SqlConn = new SqliteConnection(Strcn);
    public DataHelper()
    {
        // Every instance holds an open connection from construction until it is closed; a failed
        // open throws out of the constructor.
        SqlConn.Open();
    }

    /// <summary>
    /// Computed when the class is first used; SetConnString rebuilds it from the current
    /// persistentDataPath.
    /// </summary>
    public static string Strcn = "data source=" + GlobalClass.persistentDataPath + "/Data/Data.db";

    /// <summary>
    /// Called at the start of CreateAllSceneDataBase so the file created there and the connections
    /// opened afterwards use the same path.
    /// </summary>
    public static void SetConnString()
    {
        Strcn = "data source=" + GlobalClass.persistentDataPath + "/Data/Data.db";
    }

    /// <summary>
    /// Closes and disposes SqlConn, for paths where no IsCloseConn call has already done so.
    /// </summary>
    public void Close()
    {
        SqlConn.Close();
        SqlConn.Dispose();
    }


    #region 基本方法

    //转义SQL字符串中的单引号
    static string EscapeSql(string value)
    {
        // Doubles each single quote so the value stays inside its quoted literal, e.g. it's
        // becomes it''s. Null comes back as null, which string concatenation turns into an empty
        // literal ''.
        return value == null ? null : value.Replace("'", "''");
    }

    //创建查询
    public DataTable ExecuteDataBase(string sql, bool IsCloseConn = true)
    {
        try
        {
            // Runs on the instance connection and copies the whole result into a DataTable, with
            // columns named after the result columns and all rows read, so the reader can be
            // closed before returning.
            SqliteCommand command = new SqliteCommand(sql, SqlConn);
            SqliteDataReader reader = command.ExecuteReader();
            DataTable dt = new DataTable();
            for (int i = 0; i < reader.FieldCount; ++i)
                dt.Columns.Add(reader.GetName(i));
            while (reader.Read())
            {
                DataRow temp = dt.NewRow();
                for (int i = 0; i < reader.FieldCount; ++i)
                    temp[i] = reader.GetValue(i);
                dt.Rows.Add(temp);
            }

            command.Dispose();
            reader.Close();

            // IsCloseConn true closes and disposes the shared connection, ending this instance's
            // use; false leaves it open for more calls.
            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }
            return dt;
        }
        catch
        {
            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }
            // Any failure, including an SQL error, returns null instead of throwing, so callers
            // have to check for null before reading Rows.
            return null;
        }
    }

    //初始化增删查改操作
    public bool ExecuteNonQueryInit(string strsq, bool IsCloseConn = true)
    {
        // Executes one command string, which may hold several semicolon-separated statements, as
        // CreateAllSceneDataBase passes. Returns true on success and false on any exception.
        try
        {
            SqliteCommand command = new SqliteCommand(strsq, SqlConn);
            command.ExecuteNonQuery();

            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }
            return true;

        }
        catch
        {
            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }
            return false;
        }
    }

    #endregion

    #region 场景

    //[插入场景数据]
    public bool InsertScene(
           string ID,
           string Scene_Number,
           string Scene_Image,
       string Scene_Version,
       string Scene_Text,
            string Function_Space,
            string Space_Style,
            string Product_Cate,
            string Scene_Url,
            string Scene_Path,
            string Scene_Istour,
            string Scene_ClickSum,
            string Scene_Area,
           string Scene_VIP,
            string Scene_Layout            
         )
    {
        // An id that already exists is skipped and still reported as true, so inserting the same
        // id twice keeps the first row, including its click count.
        if (!ExistsScene(ID))
        {
            string strsq = "insert into scenelist (id,scene_number,scene_image,scene_version,scene_text,function_space,space_style,product_cate,scene_url,scene_path,scene_istour,scene_clicksum,scene_area,scene_vip,scene_layout) values ('" + EscapeSql(ID) + "','" + EscapeSql(Scene_Number) + "','" + EscapeSql(Scene_Image) + "','" + EscapeSql(Scene_Version) + "','" + EscapeSql(Scene_Text) + "','" + EscapeSql(Function_Space) + "','" + EscapeSql(Space_Style) + "','" + EscapeSql(Product_Cate) + "','" + EscapeSql(Scene_Url) + "','" + EscapeSql(Scene_Path) + "','" + EscapeSql(Scene_Istour) + "','" + EscapeSql(Scene_ClickSum) + "','" + EscapeSql(Scene_Area) + "','" + EscapeSql(Scene_VIP) + "','" + EscapeSql(Scene_Layout) + "')";
            // IsCloseConn false keeps the connection open so many inserts can share it; the caller
            // closes the instance afterwards.
            return ExecuteNonQueryInit(strsq, false);
        }
        else
            return true;
    }

    //查询是否存在该场景
    public bool ExistsScene(string SceneId)
    {
        // Only checks whether a first row exists; uses the open instance connection and leaves it
        // open.
        string strsq = "select id from scenelist where id='" + EscapeSql(SceneId) + "'";
        SqliteCommand command = new SqliteCommand(strsq, SqlConn);
        SqliteDataReader reader = command.ExecuteReader();
        if (reader.Read())
        {
            reader.Close();
            return true;
        }
        reader.Close();
        return false;
    }

    //更新点击率
    public bool UpdateSceneClick(string ID, string ClickSum)
    {
        // Overwrites the stored count with the given text instead of adding to it; AddSceneClick
        // is the incrementing variant.
        string strsq = "update scenelist set scene_clicksum='" + EscapeSql(ClickSum) + "' where id='" + EscapeSql(ID) + "'";
        return ExecuteNonQueryInit(strsq, false);
    }

    #endregion

    #region 用户
    //查询是否有这个用户名
    bool ExistsUserName(string UserName)
    {
        // Private check on the open connection, used by the static user methods to choose between
        // insert, update or read.
        string strsq = "select id from userbrand where user_name='" + EscapeSql(UserName) + "'";
        SqliteCommand command = new SqliteCommand(strsq, SqlConn);
        SqliteDataReader reader = command.ExecuteReader();
        if (reader.Read())
        {
            reader.Close();
            return true;
        }
        reader.Close();
        return false;
    }

    public static bool SetUserInformation(string User_Name, string Password, string Brand_Id, string Brand_Name, string Permissions, string Exptime, string Role, string Identity,string IdentityName, string Offlinenum)
    {
        DataHelper sq = new DataHelper();
        // The insert is built first and replaced by an update keyed on user_name when the user
        // already exists, so each user name keeps a single row.
        string strsq = "insert into userbrand (user_name,password,brand_id,brand_name,permissions,exptime,role,identity,identityname,offlinenum) values ('" + EscapeSql(User_Name) + "','" + EscapeSql(Password) + "','" + EscapeSql(Brand_Id) + "','" + EscapeSql(Brand_Name) + "','" + EscapeSql(Permissions) + "','" + EscapeSql(Exptime) + "','" + EscapeSql(Role) + "','" + EscapeSql(Identity) + "','" + EscapeSql(IdentityName) + "','" + EscapeSql(Offlinenum) + "')";
        if (sq.ExistsUserName(User_Name))
        {
            strsq = "update userbrand set password='" + EscapeSql(Password) + "', brand_id='" + EscapeSql(Brand_Id) + "',brand_name='" + EscapeSql(Brand_Name) + "',permissions='" + EscapeSql(Permissions) + "',exptime='" + EscapeSql(Exptime) + "',role='" + EscapeSql(Role) + "',identity='" + EscapeSql(Identity) + "',identityname='" + EscapeSql(IdentityName) + "', offlinenum='" + EscapeSql(Offlinenum) + "' where user_name='" + EscapeSql(User_Name) + "'";
        }
        // The default IsCloseConn closes the connection opened at the start of this method.
        return sq.ExecuteNonQueryInit(strsq);
    }

    public static string GetRole(string User_Name)
    {
        DataHelper sq = new DataHelper();
        // Each branch closes the connection once: ExecuteDataBase closes it by default after the
        // read, and Close covers the not-found path, which returns an empty string.
        if (sq.ExistsUserName(User_Name))
        {
            string strsq = "select role from userbrand where user_name='" + EscapeSql(User_Name) + "'";
            return sq.ExecuteDataBase(strsq).Rows[0][0].ToString();
        }
        sq.Close();
        return string.Empty;
    }

    public static string GetPermissions(string User_Name)
    {
        DataHelper sq = new DataHelper();
        // Same pattern as GetRole, reading the permissions column instead.
        if (sq.ExistsUserName(User_Name))
        {
            string strsq = "select permissions from userbrand where user_name='" + EscapeSql(User_Name) + "'";
            return sq.ExecuteDataBase(strsq).Rows[0][0].ToString();
        }
        sq.Close();
        return string.Empty;
    }

    public static string GetExptime(string User_Name)
    {
        DataHelper sq = new DataHelper();
        if (sq.ExistsUserName(User_Name))
        {
            string strsq = "select exptime from userbrand where user_name='" + EscapeSql(User_Name) + "'";
            // Unlike GetRole and GetPermissions, a failed read here returns an empty string
            // instead of throwing.
            try
            {
                return sq.ExecuteDataBase(strsq).Rows[0][0].ToString();
            }
            catch
            {
                sq.Close();
                return string.Empty;
            }
        }
        sq.Close();
        return string.Empty;
    }

    public static string[] GetUserInformation(string User_Name)
    {
        // The nine selected columns fix the order of the returned array: password, brand_id,
        // brand_name, permissions, exptime, role, identity, identityname, offlinenum.
        string strsq = "select password,brand_id,brand_name,permissions,exptime,role,identity,identityname,offlinenum from userbrand where user_name='" + EscapeSql(User_Name) + "'";
        DataTable dt = SelectDataBase(strsq);
        // Only the first row is read; the result is null when the query failed or no row matched.
        if (dt != null && dt.Rows.Count > 0)
        {
            string[] data = new string[dt.Columns.Count];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                data[i] = dt.Rows[0][i].ToString();
            }
            return data;
        }
        else
            return null;
    }

    /// <summary>
    /// Updates only an existing user row, so an unknown user name changes nothing; the bool result
    /// of ExecuteNonQuery is discarded.
    /// </summary>
    public static void SetOfflineNum(string User_Name, string Num)
    {
        string strsq = "update userbrand set offlinenum='" + EscapeSql(Num) + "' where user_name='" + EscapeSql(User_Name) + "'";
        DataHelper.ExecuteNonQuery(strsq);
    }

    public static string[] GetLoginUser()
    {
        // Reads the single remembered login in row id 1, which CreateAllSceneDataBase seeds with
        // empty values.
        string strsq = "select * from userlogin where id=1";
        DataTable dt = SelectDataBase(strsq);
        if(dt.Rows.Count>0)
        {
            // In the userlogin schema column 0 is id, so columns 1 and 2 are user_name and
            // password.
            return new string[] { dt.Rows[0][1].ToString(), dt.Rows[0][2].ToString() };
        }
        else
        {
            // No row gives two empty strings, so callers get a two-element array here too.
            return new string[] { string.Empty, string.Empty };
        }
    }

    public static void SetLoginUser(string User_Name, string Password)
    {
        // Updates row id 1 in place; without the seeded row the update matches nothing.
        string strsq = "update userlogin set user_name='" + EscapeSql(User_Name) + "',password='" + EscapeSql(Password) + "' where id=1";
        DataHelper.ExecuteNonQuery(strsq);
    }
    #endregion

    #region 方法
    //查询场景
    public static DataTable SelectSceneBySceneNumber(string Number)
    {
        // Exact match on the scene number across all layouts; returns null when the query fails.
        string strsq = "select * from scenelist where scene_number='" + EscapeSql(Number) + "'";
        return SelectDataBase(strsq);
    }

    public static DataTable SelectSceneBySceneId(string id)
    {
        string strsq = "select * from scenelist where id='" + EscapeSql(id) + "'";
        return SelectDataBase(strsq);
    }

    //筛选获取场景数据
    public static DataTable SelectSceneByTypeAndStyle(string function_space, string space_style, string product_cate, bool Is720, string Sort, string Layout,bool VIPShow)
    {
        // The WHERE clause is assembled step by step: "all" skips a filter, and each later piece
        // starts with where or and depending on whether anything came before it.
        string selectwhere = string.Empty;

        if (function_space != "all")
        {
            //功能空间在string.split数组中的都查出来
            selectwhere += "where function_space like'%" + EscapeSql(function_space) + "%' ";
        }

        if (space_style != "all")
        {
            if (selectwhere != string.Empty)
                selectwhere += "and space_style='" + EscapeSql(space_style) + "' ";
            else
                selectwhere += "where space_style='" + EscapeSql(space_style) + "' ";
        }

        // Product category also matches as a substring, while space style must match exactly.
        if (product_cate != "all")
        {
            if (selectwhere != string.Empty)
                selectwhere += "and product_cate like '%" + EscapeSql(product_cate) + "%' ";
            else
                selectwhere += "where product_cate like '%" + EscapeSql(product_cate) + "%' ";
        }

        if (Is720)
        {
            if (selectwhere == string.Empty)
                selectwhere = "where scene_istour='1'";
            else
                selectwhere += "and scene_istour='1'";
        }
        //0挡潮浪前
        if (selectwhere == string.Empty)
            selectwhere = "where scene_layout='" + EscapeSql(Layout) + "'";
        else
            selectwhere += " and scene_layout='" + EscapeSql(Layout) + "'";
        // The layout filter above is always applied; VIPShow false also limits results to rows
        // whose scene_vip is '0'.
        if(!VIPShow)
        {
            if (selectwhere == string.Empty)
                selectwhere = "where scene_vip='0'";
            else
                selectwhere += " and scene_vip='0'";
        }

        // Defaults to highest id first; AreaUp sorts by area descending, AreaDown ascending and
        // Popularity by click count ascending. Any other value keeps the default.
        string sortwhere="id desc";
        switch(Sort)
        {
            case "AreaUp":
                sortwhere = "scene_area desc";
                break;
            case "AreaDown":
                sortwhere = "scene_area";
                break;
            case "Popularity":
                sortwhere = "scene_clicksum";
                break;
        }
        // Example: function_space "all", space_style "3", product_cate "all", Is720 true, Layout
        // "0", VIPShow false and Sort "AreaUp" give select * from scenelist where space_style='3'
        // and scene_istour='1' and scene_layout='0' and scene_vip='0' order by scene_area desc.
        string strsq = "select * from scenelist " + selectwhere + " order by " + sortwhere;
        Debug.Log(strsq);

        return SelectDataBase(strsq);
    }

    public static DataTable SelectSceneByText(string text, string sort, string layout)
    {
        // Sort picks the column (Area, Popularity, otherwise id) and the order is always
        // descending; the text may appear anywhere in scene_number, within one layout.
        string sortwhere = "id";
        switch (sort)
        {
            case "Area":
                sortwhere = "scene_area";
                break;
            case "Popularity":
                sortwhere = "scene_clicksum";
                break;
        }
        string strsq = "select * from scenelist where scene_number like '%" + EscapeSql(text) + "%' and scene_layout='" + EscapeSql(layout) + "' order by " + sortwhere + " desc";
        return SelectDataBase(strsq);
    }

    //条形码转换标识id
    public static string SceneNumberToId(string number)
    {
        // Only layout '0' rows are searched and the first match's id is returned; no match or a
        // failed query gives an empty string.
        string strsq = "select id from scenelist where scene_number='"+EscapeSql(number)+"' and scene_layout='0'";
        DataTable dt = SelectDataBase(strsq);
        if (dt == null || dt.Rows.Count == 0)
            return string.Empty;
        return dt.Rows[0][0].ToString();
    }

    public static DataTable GetSceneClick()
    {
        // Id and click count of every scene, or null when the query fails.
        string strsq = "select id,scene_clicksum from scenelist";
        return SelectDataBase(strsq);
    }

    public static bool AddSceneClick(string ID)
    {
        // SQLite computes the new count from the stored one, so no value is read into C# first.
        string strsq = "update scenelist set scene_clicksum=scene_clicksum+1 where id='" + EscapeSql(ID) + "'";
        return ExecuteNonQuery(strsq);
    }

    public static bool DeleteAllScene()
    {
        // Removes every scene row but keeps the table itself.
        string strsq = "delete from scenelist";
        return ExecuteNonQuery(strsq);
    }
    //获取场景类型
    public static string[] GetSceneStyleAndType(string SceneNumber)
    {
        string strsq = "select space_style,function_space from scenelist where scene_number='"+EscapeSql(SceneNumber)+"'";
        DataTable data= SelectDataBase(strsq);
        // Index 0 receives the style name and index 1 the function-space name. Each stays null
        // when no matching node is found, and both stay null unless exactly one scene row matched.
        string[] typename = new string[2];
        if (data!=null&&data.Rows.Count==1)
        {
            string style = data.Rows[0][0].ToString();
            // For a stored value such as "5,7", only "5" is looked up.
            string type= data.Rows[0][1].ToString().Split(',')[0];//功能空间，多个选一个
            // Scene type nodes are loaded through GlobalClass.GetSceneType the first time they are
            // needed.
            if (GlobalClass.SceneTypeNodes == null)
                GlobalClass.GetSceneType();
            foreach (System.Xml.XmlNode item in GlobalClass.SceneTypeNodes)
            {
                // Nodes with parentid "1" are matched as styles and nodes with parentid "0" as
                // function spaces, each by its id attribute.
                if (item.Attributes["id"].Value == style && item.Attributes["parentid"].Value == "1")
                {
                    typename[0] = item.Attributes["name"].Value;
                }
                if (item.Attributes["id"].Value == type && item.Attributes["parentid"].Value == "0")
                {
                    typename[1] = item.Attributes["name"].Value;
                }
                // The scan stops as soon as both names are found.
                if (!string.IsNullOrEmpty(typename[0])&&!string.IsNullOrEmpty(typename[1]))
                {
                    break;
                }
            }
        }
        return typename;
    }

    public static string GetSceneStyle(string SceneNumber)
    {
        string strsq = "select space_style from scenelist where scene_number='" + EscapeSql(SceneNumber) + "'";
        DataTable data = SelectDataBase(strsq);
        // Same lookup for the style alone, but with no early break, so the last matching parentid
        // "1" node wins; no unique row or an empty style gives an empty string.
        if (data.Rows.Count == 1)
        {
            string style = data.Rows[0][0].ToString();
            if (style != string.Empty)
            {
                string typename = string.Empty;
                if(GlobalClass.SceneTypeNodes==null)
                    GlobalClass.GetSceneType();
                foreach (System.Xml.XmlNode item in GlobalClass.SceneTypeNodes)
                {
                    if (item.Attributes["id"].Value == style && item.Attributes["parentid"].Value == "1")
                    {
                        typename = item.Attributes["name"].Value;
                    }
                }
                return typename;
            }
            else
                return string.Empty;
        }
        else
            return string.Empty;
    }

    public static DataTable GetAllScene(string Sort)
    {
        // Returns only the columns needed to list scenes, always in descending order of the chosen
        // column.
        string sortwhere = "id";
        switch (Sort)
        {
            case "Area":
                sortwhere = "scene_area";
                break;
            case "Popularity":
                sortwhere = "scene_clicksum";
                break;
        }
        string strsq = "select id,scene_number,scene_version,scene_path,scene_layout from scenelist order by " + sortwhere + " desc";
        return SelectDataBase(strsq);
    }
    #endregion

    #region 数据库操作

    //创建数据库
    /*场景：id，number，path，istour，layout,v，ml，style，cate
     * 用户：id，username，password，brandid，role，permissions，exptime*/
    public static void CreateAllSceneDataBase()
    {
        // Refreshes Strcn first so the file created below and the DataHelper opened afterwards use
        // the same path.
        SetConnString();
        // Schema version written into dbversion; any stored value other than this one triggers a
        // full rebuild.
        string verison = "2.2";
        // Each table script starts with DROP TABLE IF EXISTS, so running it removes every existing
        // row of that table.
        string createlist = "DROP TABLE IF EXISTS [scenelist];" +//删除旧表
            "CREATE TABLE [scenelist]\r\n                                   " +//创建新表
            "([id] [varcher](20) NOT NULL," +
            "[scene_number] [text] NOT NULL, " +
            "[scene_image] [text] NOT NULL ,\r\n                                   [scene_version] [text] NOT NULL, " +
            "[scene_text] [text] NOT NULL, " +
            "[function_space] [text],\r\n                                   [space_style] [text],[product_cate] [text],[scene_url] [text] Not Null," +
            "[scene_path] [text] NOT NULL," +
            "[scene_istour] [vercher](2) NOT NULL," +
            "[scene_layout][vercher](2) NOT NULL," +
            "[scene_clicksum][int](10),\r\n                                   " +
            "[scene_area][varcher](20)," +
            "[scene_vip][varcher](1)" +
            ")";
        string createuser = "DROP TABLE IF EXISTS [userbrand];" +
            "CREATE TABLE [userbrand]\r\n                                   " +
            "([id] INTEGER PRIMARY KEY," +
            "[user_name] [text] NOT NULL," +
            "[password][vercher](32) NOT NULL, " +
            "[brand_id] [varcher](20) NOT NULL," +
            "[brand_name] [text] NOT NULL," +
            "[permissions] [text] NOT NULL," +
            "[exptime][text]," +
            "[role][vercher](1) NOT NULL," +
            "[identity][vercher](1) NOT NULL," +
            "[identityname][text],"+
            "[offlinenum][vercher](2) NOT NULL" +
            ")";
        string createlogin = "DROP TABLE IF EXISTS [userlogin];" +
            "CREATE TABLE [userlogin] " +
            "([id] INTEGER PRIMARY KEY," +
            "[user_name][text]," +
            "[password][text])";
        string createversion = "DROP TABLE IF EXISTS [dbversion];"+
            "CREATE TABLE [dbversion]\r\n                                   " +
            "([id] INTEGER PRIMARY KEY," +
            "[version] [text] NOT NULL)";
        try
        {
            // The Data directory has to exist before SqliteConnection.CreateFile can create the
            // file inside it.
            if (!Directory.Exists(GlobalClass.persistentDataPath + "/Data"))
            {
                Directory.CreateDirectory(GlobalClass.persistentDataPath + "/Data");
            }
            string ConnStr = GlobalClass.persistentDataPath + "/Data/Data.db";//创建数据库
            if (!File.Exists(ConnStr))//不存在则创建
            {
                SqliteConnection.CreateFile(ConnStr);
                SqliteConnectionStringBuilder conn = new SqliteConnectionStringBuilder();
                conn.DataSource = ConnStr;
                DataHelper sq = new DataHelper();
                // One command creates dbversion with its version row, then scenelist, userbrand
                // and userlogin, and adds the first userlogin row, id 1 in an empty table, which
                // GetLoginUser and SetLoginUser rely on.
                string createany = createversion+";insert into dbversion (version) values ('"+verison+"');" + createlist + ";" + createuser + ";" + createlogin + ";insert into userlogin (user_name,password) values ('','')";
                sq.ExecuteNonQueryInit(createany);
            }
            else
            {
                DataHelper sq = new DataHelper();
                // IsCloseConn false keeps the connection open so the rebuild below can reuse it; a
                // missing table or row reads as an empty string and also triggers the rebuild.
                string versions = sq.GetDBVersion(false);
                if(versions!=verison)
                {
                    string createany = createversion + ";insert into dbversion (version) values ('" + verison + "');" + createlist + ";" + createuser + ";" + createlogin + ";insert into userlogin (user_name,password) values ('','')";
                    // The rebuild drops all four tables, so stored scenes, users and the
                    // remembered login are lost; only the version row and the empty login row come
                    // back.
                    sq.ExecuteNonQueryInit(createany); 
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and shown in a message box, and the method returns without
            // retrying.
            Debug.Log(ex.ToString());
            UguiMessageBox.Show("提示", ex.Message, UguiMessageButtonStyle.Ok);
            return;
        }
    }

    public string GetDBVersion(bool IsCloseConn)
    {
        string getlist = "select version from dbversion where id=1";
        try
        {
            // Any failure, including a null table from ExecuteDataBase or no row with id 1, lands
            // in the catch and gives an empty string.
            string data = ExecuteDataBase(getlist, IsCloseConn).Rows[0][0].ToString();
            return data;
        }
        catch
        {
            return string.Empty;
        }
    }

    //执行增删改
    public static bool ExecuteNonQuery(string strsq)
    {
        // Opens its own short-lived connection for each call, separate from any DataHelper
        // instance, so no instance needs to be created.
        SqliteConnection SqlConn = new SqliteConnection(Strcn);
        try
        {
            SqlConn.Open();

            SqliteCommand command = new SqliteCommand(strsq, SqlConn);
            command.ExecuteNonQuery();

            SqlConn.Close();
            return true;

        }
        catch (System.Exception ex)
        {
            // Failures return false, and the exception is not logged.
            SqlConn.Close();
            return false;
        }
    }

    //查询
    public static DataTable SelectDataBase(string sql)
    {
        // Same copy-to-DataTable logic as ExecuteDataBase, but on a fresh connection that is
        // closed and disposed before returning; a failure gives null.
        SqliteConnection SqlConn = new SqliteConnection(Strcn);
        try
        {
            SqlConn.Open();

            SqliteCommand command = new SqliteCommand(sql, SqlConn);
            SqliteDataReader reader = command.ExecuteReader();
            DataTable dt = new DataTable();
            for (int i = 0; i < reader.FieldCount; ++i)
                dt.Columns.Add(reader.GetName(i));
            while (reader.Read())
            {
                DataRow temp = dt.NewRow();
                for (int i = 0; i < reader.FieldCount; ++i)
                    temp[i] = reader.GetValue(i);
                dt.Rows.Add(temp);
            }

            command.Dispose();
            reader.Close();

            SqlConn.Close();
            SqlConn.Dispose();
            return dt;
        }
        catch (System.Exception ex)
        {
            SqlConn.Close();
            SqlConn.Dispose();
            return null;
        }
    }

    #endregion
}
