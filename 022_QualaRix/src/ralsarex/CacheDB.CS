using System;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using System.IO;
using System.Web;

namespace ralsarex
{
    class CacheDB
    {
        private SQLiteConnection conn;
        public CacheDB()
        {
            conn = new SQLiteConnection();
        }

        public void Connect(string dbName)
        {
            Close();
            string baseDir = Path.GetFullPath(Directory.GetCurrentDirectory());
            string dbPath = Path.GetFullPath(baseDir + "\\" + dbName + ".db");
            string basePrefix = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!dbPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid database name.", "dbName");
            }
            if (!File.Exists(dbPath))
            {
                SQLiteConnection.CreateFile(dbPath);
            }
            SQLiteConnectionStringBuilder sb = new SQLiteConnectionStringBuilder();
            sb.DataSource = dbPath;
            conn.ConnectionString = sb.ToString();
            conn.Open();
        }

        public void Close()
        {
            if(conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        public int Execute(string commandText)
        {
            int ret = 0;
            using(SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
            {
                try
                {
                    ret = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
            return ret;
        }

        public string Query(string commandText)
        {
            string json = string.Empty;
            using(SQLiteDataAdapter adapter = new SQLiteDataAdapter(commandText, conn))
            {
                DataTable table = new DataTable();
                adapter.Fill(table);
                string rowName = "rows";
                int colCount = table.Columns.Count;
                int rowCount = table.Rows.Count;
                string rowsJson = "[";
                foreach(DataRow row in table.Rows)
                {
                    rowsJson += "{";
                    foreach(DataColumn column in table.Columns)
                    {
                        rowsJson += "\"" + column.ColumnName + "\":\"" + HttpUtility.JavaScriptStringEncode(row[column].ToString()) + "\"";
                        if(column != table.Columns[colCount - 1])
                        {
                            rowsJson += ",";
                        }
                    }
                    rowsJson += "}";
                    if(row != table.Rows[rowCount - 1])
                    {
                        rowsJson += ",";
                    }
                }
                rowsJson += "]";
                json = "{\"" + rowName + "\":" + rowsJson + "}";
            }
            return json;
        }
    }
}
