// Part of the server stand-in for the app's backend: its SQLite store.
using Microsoft.Data.Sqlite;

internal class Store
{
    readonly string conn;

    public Store(string folder)
    {
        Directory.CreateDirectory(folder);
        conn = new SqliteConnectionStringBuilder { DataSource = Path.Combine(folder, "server.db"), Pooling = false }.ToString();
        Exec(@"
CREATE TABLE IF NOT EXISTS accounts(name TEXT PRIMARY KEY, password TEXT, nickname TEXT, sex TEXT, country TEXT, tel TEXT,
  role TEXT, identity TEXT, identity_alias TEXT, brand TEXT, invite TEXT, regdate TEXT, expiry TEXT, icid TEXT, face BLOB, token TEXT);
CREATE TABLE IF NOT EXISTS codes(id INTEGER PRIMARY KEY, kind TEXT, target TEXT, code TEXT, used INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS customers(id INTEGER PRIMARY KEY, username TEXT, title TEXT, phone TEXT, address TEXT);
CREATE TABLE IF NOT EXISTS orders(id INTEGER PRIMARY KEY AUTOINCREMENT, orderid TEXT, username TEXT, time TEXT, total TEXT, paid TEXT, state TEXT,
  shipping TEXT, other TEXT, remaks TEXT, sname TEXT, saddress TEXT, stel TEXT, otype TEXT, pro TEXT, post INTEGER, paving INTEGER);
CREATE TABLE IF NOT EXISTS favorites(id INTEGER PRIMARY KEY, username TEXT, brand TEXT, proid TEXT);
CREATE TABLE IF NOT EXISTS plans(id INTEGER PRIMARY KEY, username TEXT, scene TEXT, title TEXT, thumb INTEGER, file INTEGER);
CREATE TABLE IF NOT EXISTS counters(kind TEXT, key TEXT, num INTEGER, PRIMARY KEY(kind, key));
CREATE TABLE IF NOT EXISTS feedback(id INTEGER PRIMARY KEY, title TEXT, phone TEXT, content TEXT, name TEXT, time TEXT);
CREATE TABLE IF NOT EXISTS messages(id INTEGER PRIMARY KEY, groupid TEXT, title TEXT, content TEXT, thumb TEXT, url TEXT, style TEXT, time TEXT);
CREATE TABLE IF NOT EXISTS files(id INTEGER PRIMARY KEY, name TEXT, data BLOB);
CREATE TABLE IF NOT EXISTS userproducts(id INTEGER PRIMARY KEY, username TEXT, title TEXT, size TEXT, version TEXT, thumb INTEGER, minthumb INTEGER);
CREATE TABLE IF NOT EXISTS addresses(code TEXT PRIMARY KEY, username TEXT, uuid TEXT, name TEXT, tel TEXT, address TEXT, rem TEXT);
CREATE TABLE IF NOT EXISTS devices(uuid TEXT PRIMARY KEY, brand TEXT, username TEXT);
CREATE TABLE IF NOT EXISTS shares(id INTEGER PRIMARY KEY, username TEXT, kind TEXT, scene TEXT, content TEXT, files TEXT);
CREATE TABLE IF NOT EXISTS phrases(hash TEXT PRIMARY KEY, text TEXT);");
    }

    SqliteCommand Cmd(SqliteConnection c, string sql, object[] args)
    {
        var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < args.Length; i++)
            cmd.Parameters.AddWithValue("$" + i, args[i] ?? DBNull.Value);
        return cmd;
    }

    /// <summary>Runs a statement ($0, $1 ... are the args); returns the last inserted row id.</summary>
    public long Exec(string sql, params object[] args)
    {
        lock (this)
        {
            using var c = new SqliteConnection(conn);
            c.Open();
            Cmd(c, sql, args).ExecuteNonQuery();
            return (long)Cmd(c, "SELECT last_insert_rowid()", Array.Empty<object>()).ExecuteScalar();
        }
    }

    public List<Dictionary<string, object>> Rows(string sql, params object[] args)
    {
        lock (this)
        {
            using var c = new SqliteConnection(conn);
            c.Open();
            using var r = Cmd(c, sql, args).ExecuteReader();
            var list = new List<Dictionary<string, object>>();
            while (r.Read())
            {
                var row = new Dictionary<string, object>();
                for (int i = 0; i < r.FieldCount; i++)
                    row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                list.Add(row);
            }
            return list;
        }
    }

    public Dictionary<string, object> Row(string sql, params object[] args) => Rows(sql, args).FirstOrDefault();

    public long SaveFile(string name, byte[] data) => Exec("INSERT INTO files(name, data) VALUES($0, $1)", name, data);

    public long Count(string kind, string key, int add)
    {
        Exec("INSERT INTO counters(kind, key, num) VALUES($0, $1, $2) ON CONFLICT(kind, key) DO UPDATE SET num = num + $2", kind, key, add);
        return (long)Row("SELECT num FROM counters WHERE kind=$0 AND key=$1", kind, key)["num"];
    }
}
