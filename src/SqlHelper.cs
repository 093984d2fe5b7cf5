/*
 * Keeps one static SQL Server connection and runs queries through ExecuteQuery. ExecuteQuery opens
 * the connection when needed, fills a DataTable and closes the connection again, so each call
 * reconnects. Connect builds the connection string from ConfigInfo and turns any failure into an
 * exception with a network hint.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace DopravaBaliky
{
    public class SqlHelper
    {
        public static SqlConnection sConn = null;
        public static string DBName = string.Empty;

        public static bool Connect()
        {
            if (sConn == null || sConn.State == System.Data.ConnectionState.Closed)
            {
                try
                {
                    ConfigInfo info = ConfigInfo.GetInstance();
                    // An empty user or password in the configuration falls back to a fixed value
                    // written here.
                    string conn = "Data Source=" + info.Server + ";Initial Catalog=" + info.Database + ";User ID=" + (string.IsNullOrEmpty(info.User) ? "DB_USER_PLACEHOLDER" : info.User) + ";Password=" + (string.IsNullOrEmpty(info.Password) ? "DB_PASSWORD_PLACEHOLDER" : info.Password) + ";";
                    sConn = new SqlConnection(conn);
                    sConn.Open();
                }
                catch (Exception ex)
                {
                    throw new Exception("Nepodařilo se připojit k databázi. Zkontrolujte připojení k síti! - " + ex.Message);
                }
            }

            // Returns true or throws; it never returns false.
            return true;
        }

        public static string GetDBName()
        {
            ConfigInfo info = ConfigInfo.GetInstance();
            return info.DatabaseVariable;
        }

        private static void SqlConnection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
        }

        public static void Dispose()
        {
            if (sConn != null && sConn.State == System.Data.ConnectionState.Open)
                sConn.Close();
        }

        public static DataTable ExecuteQuery(string query, params SqlParameter[] parameters)
        {
            // Connect throws when it cannot open, so the fill runs only after a successful
            // connect.
            if (sConn == null || sConn.State != System.Data.ConnectionState.Open) Connect();

            DataTable dt1 = new DataTable();
            try
            {
                SqlCommand cmd = new SqlCommand();

                cmd.CommandText = query;

                if (parameters != null)
                    foreach (var param in parameters)
                        cmd.Parameters.Add(param);

                cmd.Connection = sConn;
                SqlDataAdapter dAdapter1 = new SqlDataAdapter(cmd);
                // Statements that return no result set give an empty table; a SqlException is
                // rethrown as a DataException with only its message.
                dAdapter1.Fill(dt1);
                // Closes the shared connection after every query, so the next call goes through
                // Connect again.
                Dispose();
            }
            catch (SqlException ex)
            {
                throw new DataException(ex.Message);
            }

            return dt1;
        }

    }
}
