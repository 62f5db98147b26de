/*
 * Tests SQL Server credentials by opening a connection and running a query against sysdatabases.
 * Success returns true. Any failure is logged through ClassExceptions, shown to the user in a
 * message box and returned as false.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using System.Data.SqlClient;

namespace JallaTia.WpfClasses.Services
{
    public class ConnectToServerClass
    {
        public bool IsValidServer(string ServerName, string UserName, string Password)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(ServerName , UserName));
                #region Cunnect to Server
                // Null arguments become empty strings. Only data source, user and password are
                // set, so this is a SQL-authentication login to the login's default database.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = ServerName ?? string.Empty;
                builder.UserID = UserName ?? string.Empty;
                builder.Password = Password ?? string.Empty;
                string connection_string = builder.ConnectionString;
                using (SqlConnection conn = new SqlConnection(connection_string))
                using (SqlCommand sqlCmd = new SqlCommand("select * from sysdatabases" , conn))
                {
                    // A bad server name, wrong credentials or an unreachable host make Open or
                    // ExecuteReader throw, and the catch turns that into false.
                    conn.Open();
                    SqlDataReader sqlDR = sqlCmd.ExecuteReader();
                    sqlDR.Close();
                    if (sqlDR != null)
                    {
                        return true;
                    }
                    else
                        return false;
                }
                #endregion
            }
            catch (System.Exception exep)
            {
                ClassExceptions.exception(exep);
                csGartevelMessageBox.Show(exep.Message, "" , System.Windows.MessageBoxButton.OK);
                return false;
            }
        }
    }
}
