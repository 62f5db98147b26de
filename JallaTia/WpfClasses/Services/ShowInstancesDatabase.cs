/*
 * Lists the databases on a SQL Server instance by connecting with SQL authentication and reading
 * sysdatabases. It returns one DatabaseModel per row, each with its selection flag preset.
 */
using System;
using System.Collections.Generic;
using JallaTia.Classes;
using System.Data.SqlClient;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;

namespace JallaTia.WpfClasses.Services
{
    public class ShowInstancesDatabase
    {
        public List<DatabaseModel> GetAllDatabaseInSqlServer(string ServerName, string UserName, string Password, bool SeletctOrUnselectAllInstance)
        {
            List<DatabaseModel> lstAll = new List<DatabaseModel>();
            try
            {
                var builder = new SqlConnectionStringBuilder();
                // Null arguments are replaced with empty strings before they reach the builder.
                builder.DataSource = ServerName ?? "";
                builder.UserID = UserName ?? "";
                builder.Password = Password ?? "";
                using (var con = new SqlConnection(builder.ConnectionString))
                {
                    con.Open();
                    using (var xcmd = new SqlCommand("select * from sysdatabases", con))
                    using (var xreader = xcmd.ExecuteReader())
                    {
                        while (xreader.Read())
                        {
                            // Column 0 of sysdatabases holds the database name. Every row gets the
                            // same SelectedDatabase value, so callers can start with all entries
                            // selected or all cleared.
                            lstAll.Add(new DatabaseModel
                            {
                                TitleDatabase = xreader[0].ToString(),
                                SelectedDatabase = SeletctOrUnselectAllInstance
                            });
                        }
                        xreader.Close();
                        return lstAll;
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
                // On any error the list is returned as it stood, so a failure during reading
                // yields the databases read before it.
                return lstAll;
            }
        }
    }
}
