// Stand-in for Mono.Data.Sqlite (Unity's SQLite provider), handing on to Microsoft.Data.Sqlite.
using System;
using System.Data.Common;
using System.IO;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        // Takes Mono's connection strings ("data source=PATH", "URI=file:PATH", "Version=3" ...) as they are.
        public SqliteConnection(string connectionString) : base(Translate(connectionString)) { }

        // Makes an empty database file (an existing one is emptied).
        public static void CreateFile(string databaseFileName)
        {
            File.Create(databaseFileName).Dispose();
        }

        internal static string Translate(string mono)
        {
            var src = new DbConnectionStringBuilder { ConnectionString = mono ?? "" };
            var dst = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { Pooling = false };
            foreach (string key in src.Keys)
            {
                string value = Convert.ToString(src[key]);
                switch (key.Replace(" ", "").ToLowerInvariant())
                {
                    case "datasource":
                    case "filename":
                        dst.DataSource = value;
                        break;
                    case "uri":
                        dst.DataSource = value.StartsWith("file://") ? value.Substring(7) : value.StartsWith("file:") ? value.Substring(5) : value;
                        break;
                    case "password":
                        dst.Password = value;
                        break;
                    case "readonly":
                        if (value.Equals("true", StringComparison.OrdinalIgnoreCase)) dst.Mode = Microsoft.Data.Sqlite.SqliteOpenMode.ReadOnly;
                        break;
                    // Mono-only settings (Version, New, Compress, UseUTF16Encoding, Synchronous ...) have no counterpart.
                }
            }
            return dst.ToString();
        }
    }

    public class SqliteConnectionStringBuilder : Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { }

    public class SqliteParameter : Microsoft.Data.Sqlite.SqliteParameter
    {
        // A null value is SQL NULL, as in Mono.
        public SqliteParameter(string parameterName, object value) : base(parameterName, value ?? DBNull.Value) { }
    }

    public class SqliteCommand : Microsoft.Data.Sqlite.SqliteCommand
    {
        public SqliteCommand(string commandText, SqliteConnection connection) : base(commandText, connection) { }

        public new SqliteDataReader ExecuteReader()
        {
            return new SqliteDataReader(base.ExecuteReader());
        }
    }

    // Mono's reader over the rows that Microsoft.Data.Sqlite reads.
    public class SqliteDataReader : IDisposable
    {
        readonly Microsoft.Data.Sqlite.SqliteDataReader reader;

        internal SqliteDataReader(Microsoft.Data.Sqlite.SqliteDataReader reader) { this.reader = reader; }

        public int FieldCount { get { return reader.FieldCount; } }

        public bool Read() { return reader.Read(); }
        public string GetName(int i) { return reader.GetName(i); }
        public object GetValue(int i) { return reader.GetValue(i); }
        public void Close() { reader.Close(); }
        public void Dispose() { reader.Dispose(); }
    }
}
