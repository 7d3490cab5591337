/*
 * Wraps one SQLite connection opened on a database file in the current directory, which is created
 * if it is absent. Connect must run before Execute or Query, and it closes any open connection
 * first, so the same object can be pointed at another file. Execute runs statements that return no
 * rows. Query fills a DataTable and renders it as a JSON object whose rows array holds every value
 * as a string.
 */
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data;

namespace ralsarex
{
    class CacheDB
    {
        SQLiteConnection conn = null;


        public CacheDB()
        {
            conn = new SQLiteConnection();
        }
        public void Connect(string dbName)
        {

            Close();
            // Example: dbName "cache" gives cache.db under the process's current directory, which
            // is not necessarily the executable's folder.
            string path = Directory.GetCurrentDirectory() + "\\" + dbName + ".db";
            if (!File.Exists(path))
            { SQLiteConnection.CreateFile(path); }

            SQLiteConnectionStringBuilder strb = new SQLiteConnectionStringBuilder();
            strb.DataSource = path;
            conn.ConnectionString = strb.ToString();
            conn.Open();



        }
        public void Close()
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }

        public int Execute(string commandText)
        {
            int nret = 0;
            using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
            {
                // Errors are shown in a message box rather than thrown, and the method then
                // returns 0, the same as a statement that changed no rows.
                try
                {
                    nret = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                { MessageBox.Show(ex.Message); }
            }
            return nret;


        }


        public string Query(string commandText)
        {
            string result = string.Empty;

           
            using (SQLiteDataAdapter x = new SQLiteDataAdapter(commandText, conn))
            {
                DataTable dt = new DataTable();
                // Unlike Execute, failures from the adapter are not caught here and reach the
                // caller.
                x.Fill(dt);


                string tag = "rows";

                int lieshu = dt.Columns.Count;
                int hangshu = dt.Rows.Count;
                string jsonstr = "[";

                foreach (DataRow dr in dt.Rows)
                {
                    jsonstr = jsonstr + "{";

                    foreach (DataColumn dc in dt.Columns)
                    {
                        // Every value, numbers included, is written as a quoted string via
                        // ToString, so a null database value becomes an empty string.
                        jsonstr = jsonstr + "\"" + HttpUtility.JavaScriptStringEncode(dc.ColumnName) + "\":\"" + HttpUtility.JavaScriptStringEncode(dr[dc].ToString()) + "\"";
                        if (dc != dt.Columns[lieshu - 1])
                        {
                            jsonstr = jsonstr + ",";
                        }

                    }
                    jsonstr = jsonstr + "}";
                    if (dr != dt.Rows[hangshu - 1])
                    {
                        jsonstr = jsonstr + ",";
                    }
                }
                jsonstr = jsonstr + "]";

                // Example: one row with id 1 and name a yields {"rows":[{"id":"1","name":"a"}]},
                // and no rows yields {"rows":[]}.
                result = "{\"" + tag + "\":" + jsonstr + "}";





            }
            return result;
        }

      
    }
}
