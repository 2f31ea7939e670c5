/*
 * Keeps the logged-in user's profile in static fields and reads and writes that user's SQLite file
 * at persistentDataPath/User/<User_Name>/Data/Data.db. Every query opens its own connection from
 * GetConnString and closes it before returning, so User_Name, and Brand for plan queries, are read
 * at call time. The two private helpers bind parameters and turn failures into false or null. The
 * plan and mode sections build parameterized statements on top of them. CreatUserSceneDataBase has
 * to run once per user first to create the folder, the file and the two tables.
 */
using System.Data;
using System;
using System.IO;
using UnityEngine;
using Mono.Data.Sqlite;
using ICSharpCode.SharpZipLib.Zip;

public class UserDataHelper
{
    public static DateTime ExpirationTime;//有效日期
    public static bool FaceOpen;//允许查看准人企业
    public static string Recommender;

    /// <summary>
    /// Picks the database folder, so changing it at runtime sends every later query to another
    /// user's file.
    /// </summary>
    public static string User_Name = "demo_user";
    public static readonly string AppBrand = "312";//企业品牌
    /// <summary>
    /// Every plan query is filtered by this value, so plans saved under one brand are invisible
    /// under another. Mode queries ignore it.
    /// </summary>
    public static string Brand = "312";//创建的项目品牌
    public static string Brand_Name = "示例品牌";
    public static string Permissions = "1111031";//权限：1模型导出 2报价007 3互动 4图库 5 3dmax 6超级图片     
    public static string Sex = "男";
    public static string PeopleName = "demo_person";
    public static string PhoneNumber = "00000000000";
    public static string Role = "4";
    public static string Identity = "2";
    public static string IdentityName = "经销商";
    public static string Loginway = "1";//用户登录方式

    /// <summary>
    /// 数据库操作
    /// </summary>
    /// <returns></returns>
    public static string GetConnString()
    {
        // Built from the current User_Name on each call instead of being cached, so a user switch
        // takes effect on the next query.
        return "data source=" + GlobalClass.persistentDataPath + "/User/" + User_Name + "/Data/Data.db";
    }

    /// <summary>
    /// 添加 删除
    /// </summary>
    public static bool ExecuteNonQuery(string strsq)
    {
        // Runs the SQL text exactly as given, with no bound parameters, so any values in it must
        // already be part of the string.
        return ExecuteNonQuery(strsq, new SqliteParameter[0]);
    }

    /// <summary>
    /// Returns true once the statement has run and false on any exception, which is swallowed after
    /// closing the connection. Callers cannot tell a failed statement from a missing database.
    /// </summary>
    private static bool ExecuteNonQuery(string strsq, params SqliteParameter[] parameters)
    {
        SqliteConnection Conn = new SqliteConnection(GetConnString());
        try
        {
            //打开
            Conn.Open();
            //Command
            SqliteCommand Command = new SqliteCommand(strsq, Conn);
            foreach (SqliteParameter parameter in parameters)
            {
                Command.Parameters.Add(parameter);
            }
            //执行
            Command.ExecuteNonQuery();
            //关闭
            Conn.Close();
            return true;
        }
        catch
        {
            //关闭
            Conn.Close();
            return false;
        }
    }

    /// <summary>
    /// 查询表中所有数据
    /// </summary>
    public static DataTable SelectDataBase(string sql)
    {
        return SelectDataBase(sql, new SqliteParameter[0]);
    }

    /// <summary>
    /// Copies the whole result into a DataTable: one column per reader field, named after it, and
    /// one row per record. Any exception yields null, so callers must check for it.
    /// </summary>
    private static DataTable SelectDataBase(string sql, params SqliteParameter[] parameters)
    {
        SqliteConnection conn = new SqliteConnection(GetConnString());
        try
        {
            conn.Open();
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            foreach (SqliteParameter parameter in parameters)
            {
                cmd.Parameters.Add(parameter);
            }
            SqliteDataReader sdr = cmd.ExecuteReader();
            DataTable dt = new DataTable();//用来存储本地数据库中的数据
            for (int i = 0; i < sdr.FieldCount; i++)
            {
                dt.Columns.Add(sdr.GetName(i));
            }
            while (sdr.Read())
            {
                DataRow row = dt.NewRow();
                for (int i = 0; i < sdr.FieldCount; i++)
                {
                    row[i] = sdr.GetValue(i);
                }
                dt.Rows.Add(row);
            }
            conn.Close();
            return dt;
        }
        catch
        {
            conn.Close();
            return null;
        }
    }

    #region 日程灯光方案

    /// <summary>
    /// 查询方案是否存在
    /// </summary>
    public static bool SelectPlanByName(string PlanName)
    {
        // Existence test per brand: the same plan name under another brand does not count. Errors
        // are not caught here and propagate to the caller.
        String sqlstr = "select id from userplan where plan_name=@plan_name and user_brand=@user_brand";
        SqliteConnection Conn = new SqliteConnection(GetConnString());
        Conn.Open();
        SqliteCommand Command = new SqliteCommand(sqlstr, Conn);
        Command.Parameters.Add(new SqliteParameter("@plan_name", PlanName));
        Command.Parameters.Add(new SqliteParameter("@user_brand", UserDataHelper.Brand));
        SqliteDataReader reader = Command.ExecuteReader();
        if (reader.Read())
        {
            Conn.Close();
            return true;
        }
        Conn.Close();
        return false;
    }

    /// <summary>
    /// 插入方案
    /// </summary>
    public static bool InsertPlan(string PlanName, string SceneNumber, string PlanTime)
    {
        // True therefore means the plan now exists, either just inserted or already present. An
        // existing plan keeps its old scene_number and plan_time.
        if (!SelectPlanByName(PlanName))
        {
            String sqlstr = "insert into userplan (user_brand,plan_name,scene_number,plan_time) " +
                "values (@user_brand,@plan_name,@scene_number,@plan_time)";
            return ExecuteNonQuery(sqlstr,
                new SqliteParameter("@user_brand", UserDataHelper.Brand),
                new SqliteParameter("@plan_name", PlanName),
                new SqliteParameter("@scene_number", SceneNumber),
                new SqliteParameter("@plan_time", PlanTime));
        }
        return true;
    }
    /// <summary>
    /// 删除方案
    /// </summary>
    public static bool DeletePlan(string PlanName)
    {
        // Deletes every row with this name under the current brand; a name that is not there still
        // returns true.
        String sqlstr = "delete from userplan where plan_name=@plan_name and user_brand=@user_brand";
        return ExecuteNonQuery(sqlstr,
            new SqliteParameter("@plan_name", PlanName),
            new SqliteParameter("@user_brand", UserDataHelper.Brand));
    }
    /// <summary>
    /// 获取灯光方案列表
    /// </summary>
    /// <returns></returns>
    public static DataTable GetPlan()
    {
        // Newest first, since id is the INTEGER PRIMARY KEY and grows with each insert.
        String sqlstr = "select * from userplan where user_brand=@user_brand order by id desc";
        return SelectDataBase(sqlstr, new SqliteParameter("@user_brand", UserDataHelper.Brand));
    }
    /// <summary>
    /// 判断场景编号是否已存在
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static bool ExistsSceneNumber(string number)
    {
        // Prefix match across all brands: "A1" also matches "A10" and "A1-b". The LIKE wildcards %
        // and _ inside number are treated as patterns too.
        String sqlstr = "select scene_number from userplan where scene_number like @number || '%'";
        var dt = SelectDataBase(sqlstr, new SqliteParameter("@number", number));
        // A failed query (null) reads as "not present".
        if (dt != null && dt.Rows.Count > 0)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region 偏好模式
    public static bool ExistsModeByName(string name)
    {
        // Mode names are global to the user's file and are not filtered by Brand. The using block
        // closes the connection on both returns.
        String sqlstr = "select * from modelist where mode_name=@mode_name";
        using (SqliteConnection Conn = new SqliteConnection(GetConnString()))
        {
            Conn.Open();
            SqliteCommand Command = new SqliteCommand(sqlstr, Conn);
            Command.Parameters.Add(new SqliteParameter("@mode_name", name));
            SqliteDataReader reader = Command.ExecuteReader();
            if (reader.Read())
            {
                return true;
            }
            return false;
        }
    }
    public static bool InsertMode(string Mode_Name, string Mode_Type)
    {
        // As with InsertPlan, true means the mode exists afterwards; an existing name keeps its
        // old mode_type.
        if (!ExistsModeByName(Mode_Name))
        {
            String sqlstr = "insert into modelist (mode_name,mode_type) " +
               "values (@mode_name,@mode_type)";
            return ExecuteNonQuery(sqlstr,
                new SqliteParameter("@mode_name", Mode_Name),
                new SqliteParameter("@mode_type", Mode_Type));
        }
        return true;
    }
    public static bool DeleteModeByName(string Mode_Name)
    {
        String sqlstr = "delete from modelist where mode_name=@mode_name";
        return ExecuteNonQuery(sqlstr, new SqliteParameter("@mode_name", Mode_Name));
    }
    public static DataTable SelectModeByType(string Mode_Type)
    {
        // Sorted by name so listings come out in a stable order.
        String sqlstr = "select mode_name,mode_type from modelist where mode_type=@mode_type order by mode_name";
        return SelectDataBase(sqlstr, new SqliteParameter("@mode_type", Mode_Type));
    }
    public static int GetModeSumByType(string Mode_Type)
    {
        String sqlstr = "select count(id) from modelist where mode_type=@mode_type";
        DataTable dt = SelectDataBase(sqlstr, new SqliteParameter("@mode_type", Mode_Type));
        // count() always returns one row, so the first cell holds the total. A failed query leaves
        // dt null.
        return int.Parse(dt.Rows[0][0].ToString());
    }
    #endregion
    //建表
    public static void CreatUserSceneDataBase()
    {
        try
        {
            // Directory and file are only created when missing, so calling this for an existing
            // user changes nothing and keeps stored plans and modes.
            if (!Directory.Exists(GlobalClass.persistentDataPath + "/User/" + User_Name + "/Data"))
            {
                Directory.CreateDirectory(GlobalClass.persistentDataPath + "/User/" + User_Name + "/Data");
            }
            String dbPath = GlobalClass.persistentDataPath + "/User/" + User_Name + "/Data/Data.db";
            if (!File.Exists(dbPath))
            {//创建新的数据库
                SqliteConnection.CreateFile(dbPath);
                SqliteConnectionStringBuilder sb = new SqliteConnectionStringBuilder();
                sb.DataSource = dbPath;

                // The DROP statements matter only if a table exists in the newly created file.
                // Both tables use an INTEGER PRIMARY KEY id, which the ordering in GetPlan relies
                // on.
                string sqlStr = @"DROP TABLE IF EXISTS [userplan];CREATE TABLE [userplan]
                                   ([id] INTEGER PRIMARY KEY,[user_brand] [text] NOT NULL,[plan_name] [text] NOT NULL,[scene_number] [text] NOT NULL,[plan_time] [text] NOT NULL)";
                string sqlMode = @"DROP TABLE IF EXISTS [modelist];CREATE TABLE [modelist]
                                   ([id] INTEGER PRIMARY KEY,[mode_name] [text] NOT NULL,[mode_type] [text] NOT NULL)";
                CreateTable(sqlStr);
                CreateTable(sqlMode);
            }
        }
        catch (Exception ex)
        {
            // Any failure here, including one from CreateTable, is reported to the user in a
            // message box instead of being thrown.
            UguiMessageBox.Show("提示", ex.Message, UguiMessageButtonStyle.Ok);
        }
    }

    /// <summary>
    /// Runs the given DDL on its own connection with no error handling, so a failure throws to the
    /// caller and leaves the connection unclosed.
    /// </summary>
    public static void CreateTable(string sql)
    {
        SqliteConnection conn = new SqliteConnection(GetConnString());
        conn.Open();
        SqliteCommand cmd = new SqliteCommand(sql, conn);
        //执行
        cmd.ExecuteNonQuery();
        conn.Close();
    }
}
