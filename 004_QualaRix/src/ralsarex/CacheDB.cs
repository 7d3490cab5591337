/*
 * Wraps one SQLite connection to a database file in the current working directory, named by the
 * caller. Connect closes any open connection, creates the file when it is absent and opens it.
 * Execute runs statements that return no rows, and Query turns a result set into a JSON string
 * with every value as text. All three share the same connection object, so Connect has to run
 * before Execute or Query can reach a database.
 */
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
        /// <summary>
        /// Created once in the constructor and reused by every Connect; only its connection string
        /// changes between databases.
        /// </summary>
        private SQLiteConnection conn;
        public CacheDB()
        {
            conn = new SQLiteConnection();
        }

        public void Connect(string dbName)
        {
            // Closing first lets Connect switch databases: calling it with "a" and then "b" leaves
            // only b.db open.
            Close();
            // The path follows the current directory at call time, so dbName "cache" gives
            // "<current directory>\cache.db" wherever the executable lives.
            string datasource=Directory.GetCurrentDirectory()+"\\"+dbName+".db";
            if (!File.Exists(datasource)){
                SQLiteConnection.CreateFile(datasource);
            }
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = datasource;
            conn.ConnectionString = builder.ToString();
            conn.Open();
        }

        public void Close(){
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Errors are shown in a message box rather than thrown, and affectedRows then stays 0, the
        /// same result as a statement that changed nothing.
        /// </summary>
        public int Execute(string commandText)
        {
            int affectedRows = 0;
            using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
            {
                try
                {
                    affectedRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            return affectedRows;
        }

        /// <summary>
        /// Builds {"rows":[...]} by hand, one object per row, each column name as key and the
        /// cell's ToString escaped as a JavaScript string. Columns id and name with two rows give
        /// {"rows":[{"id":"1","name":"a"},{"id":"2","name":"b"}]}, and an empty result gives
        /// {"rows":[]}. Errors from Fill are not caught here.
        /// </summary>
        public string Query(string commandText)
        {
            string jsonStr = string.Empty;
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(commandText, conn))
            {
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                string jsonName = "rows";
                int colensCount = dt.Columns.Count;
                int rowCount = dt.Rows.Count;
                string jsonStrRows = "[";
                foreach (DataRow row in dt.Rows)
                {
                    jsonStrRows += "{";
                    foreach (DataColumn column in dt.Columns)
                    {
                        jsonStrRows += ("\"" + column.ColumnName + "\":\"" + HttpUtility.JavaScriptStringEncode(row[column].ToString()) + "\"");
                        // Separators are decided by comparing with the last column object, so
                        // every cell but the last is followed by a comma.
                        if (column != dt.Columns[colensCount - 1])
                        {
                            jsonStrRows += ",";
                        }
                    }
                   
                    jsonStrRows += "}";

                    // The same last-item comparison for rows puts commas only between row objects.
                    if (row != dt.Rows[rowCount - 1])
                    {
                        jsonStrRows += ",";
                    }
                       
                }
                jsonStrRows += "]";

                jsonStr = ("{\"" + jsonName + "\":" + jsonStrRows + "}");
            }
            return jsonStr;
        }
    }
}
