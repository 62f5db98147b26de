/*
 * Shows the user's backups fetched from a REST backup service. The constructor fills both grids at
 * once with synchronous calls on the UI thread. One GET returns the header record and another
 * returns the backup rows, which LoadBackups numbers and gives a numeric size. The delete handlers
 * send one DELETE per backup, keyed by email and file name, then reload the list from the server.
 * The select menus set every row's SelectRow flag and rebind the grid.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.Services;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JallaTia.WpfClasses.UserControls.fld_Backup
{
    /// <summary>
    /// Interaction logic for ucBackupList.xaml
    /// </summary>
    public partial class ucBackupList : UserControl
    {
        public ucBackupList()
        {
            InitializeComponent();
            LoadDataToGrids();
        }

        /// <summary>
        /// The IsUser flag sets this request apart from LoadBackups, which calls the same endpoint
        /// with only the email. The JSON body is read as a single header object.
        /// </summary>
        public static BackupUserHeaderViewModel LoadHeader()
        {
            #region GetHeaderFromBackupServer
            var headerClient = new RestClient("https://backup.example/");
            var headerRequest = new RestRequest("Api/Reports4", Method.GET);
            headerRequest.AddParameter("email", ConstantVariable.Email);
            headerRequest.AddParameter("IsUser", true);
            IRestResponse headerRes = headerClient.Execute(headerRequest);
            BackupUserHeaderViewModel header = JsonConvert.DeserializeObject<BackupUserHeaderViewModel>(headerRes.Content);
            #endregion
            return header;
        }

        List<BackupViewModel> LoadBackups()
        {
            // Row numbers start at 1 and follow the order the server returns.
            int i = 1;
            #region GetBackupDataFromBackupServer

            var client = new RestClient("https://backup.example/");
            var request = new RestRequest("Api/Reports4", Method.GET);
            request.AddParameter("email", ConstantVariable.Email);
            IRestResponse res = client.Execute(request);
            // A null deserialization result becomes an empty list, so the loop and the grid always
            // get a list.
            List<BackupViewModel> BackupList = JsonConvert.DeserializeObject<List<BackupViewModel>>(res.Content) ?? new List<BackupViewModel>();
            foreach (var item in BackupList)
            {
                item.Row = i++;
                // FileSize is text: its last two characters are dropped, and slashes become dots
                // before parsing under the current culture. With a '.' decimal separator, "12/5
                // MB" becomes "12/5", then "12.5", then 12.5. An unparsable value leaves
                // FileSizeLong at 0, and one shorter than two characters makes Substring throw.
                var FileSizeString = item.FileSize.Substring(0, item.FileSize.Length - 2).Trim().Replace("/", ".");
                decimal FileSizeDecimal;
                decimal.TryParse(FileSizeString, out FileSizeDecimal);
                item.FileSizeLong = FileSizeDecimal;
            }
            #endregion
            return BackupList;
        }

        public void LoadDataToGrids()
        {
            // The header object is wrapped in a one-element list because ItemsSource needs a
            // collection.
            grdHeaderInformation.ItemsSource = new List<BackupUserHeaderViewModel> { LoadHeader() };
            #region Fill Backup Grid
            var BackupList = LoadBackups();
            grdBackupList.ItemsSource = null;
            grdBackupList.ItemsSource = BackupList;
            #endregion
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Delete Selected Row
                // Only the grid's selected row is deleted; with no selection nothing is sent.
                var BackupRow = grdBackupList.SelectedItem as BackupViewModel;
                if (BackupRow != null)
                {
                    var client = new RestClient("https://backup.example/");
                    var request = new RestRequest("Api/Reports4", Method.DELETE);
                    request.AddParameter("email", ConstantVariable.Email);
                    request.AddParameter("BackupName", BackupRow.FileName);
                    // The reload that follows shows the server's state after the request, whether
                    // or not it succeeded.
                    client.Execute(request);
                    grdBackupList.ItemsSource = null;
                    grdBackupList.ItemsSource = LoadBackups();
                }
                #endregion
            }
            catch (Exception exep)
            {
                ClassExceptions.exception(exep);
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Download Selected Row
                var BackupRow = grdBackupList.SelectedItem as BackupViewModel;
                if (BackupRow != null)
                {
                }
                #endregion
            }
            catch (Exception exep)
            {
                ClassExceptions.exception(exep);
            }

        }

        private void btnDeleteSelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Delete Selected Checkbox
                // Uses the checkbox flag, not the grid selection. If ItemsSource is not a
                // List<BackupViewModel>, the cast gives null and Where throws, which the catch
                // logs.
                var ListOfBackups = (grdBackupList.ItemsSource as List<BackupViewModel>).Where(m => m.SelectRow).ToList();
                if (ListOfBackups != null)
                {
                    // One DELETE per checked row, then a single reload after all of them.
                    foreach (var BackupRow in ListOfBackups)
                    {
                        var client = new RestClient("https://backup.example/");
                        var request = new RestRequest("Api/Reports4", Method.DELETE);
                        request.AddParameter("email", ConstantVariable.Email);
                        request.AddParameter("BackupName", BackupRow.FileName);
                        client.Execute(request);
                    }
                    grdBackupList.ItemsSource = null;
                    grdBackupList.ItemsSource = LoadBackups();
                }
                #endregion
            }
            catch (Exception exep)
            {
                ClassExceptions.exception(exep);
            }
        }

        private void mnuSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Select All rows
                var ListOfBackups = grdBackupList.ItemsSource as List<BackupViewModel>;
                if (ListOfBackups != null)
                {
                    foreach (var item in ListOfBackups)
                    {
                        item.SelectRow = true;
                    }
                    // Assigning the same list again would not notify the grid, so ItemsSource is
                    // cleared first to force the changed SelectRow values to redraw.
                    grdBackupList.ItemsSource = null;
                    grdBackupList.ItemsSource = ListOfBackups;
                }
                #endregion
            }
            catch (Exception exep)
            {
                ClassExceptions.exception(exep);

            }
        }

        private void mnuDeSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region DeSelect All rows
                var ListOfBackups = grdBackupList.ItemsSource as List<BackupViewModel>;
                if (ListOfBackups != null)
                {
                    foreach (var item in ListOfBackups)
                    {
                        item.SelectRow = false;
                    }
                    // Same forced rebind as in mnuSelectAll_Click.
                    grdBackupList.ItemsSource = null;
                    grdBackupList.ItemsSource = ListOfBackups;
                }
                #endregion
            }
            catch (Exception exep)
            {
                ClassExceptions.exception(exep);

            }
        }
    }
}
