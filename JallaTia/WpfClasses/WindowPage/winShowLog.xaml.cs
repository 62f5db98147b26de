/*
 * Shows the details of one backup history entry that DatabaseServices looks up by ID. The window
 * fills a total size, the date, the task name, a coloured status, and one of four detail layouts
 * chosen from the file list, the success flag and the SQL flag. It also lists each backup file
 * with its size divided by 1000. Any exception during loading, including a missing entry, is
 * logged and shown in a message box.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winShowLog.xaml
    /// </summary>
    public partial class winShowLog : Window
    {
        /// <summary>
        /// Set once by the constructor before loading. It is converted to a string for the lookup.
        /// </summary>
        private int historyID;
        public winShowLog(int _historyID)
        {
            InitializeComponent();
            historyID = _historyID;
            Loadloginformation();
        }

        public void Loadloginformation()
        {
            try
            {
                Log logClass = new DatabaseServices().GetOneLog(historyID.ToString());
                long totalSize = 0;
                long totalSizeInMB = 0;
                foreach (SizeFileModel item in logClass.FileSizeAndNameList)
                {
                    totalSize += item.SizeFile;
                }
                if (totalSize != 0)
                {
                    // Integer division truncates the result. For example, 2,500,000 gives "MB 2",
                    // and any total under 1,000,000 shows "MB 0".
                    totalSizeInMB = totalSize / 1000000;
                }
                txbAllSizeFile.Text = "MB " + totalSizeInMB;
                txbBackupdate.Text = logClass.CteateDate.ToString("yyyy/MM/dd");
                txbNameTask.Text = logClass.TaskName;
                // Success with the SQL flag shows "SQL Backup", success without it shows
                // "GARTEVEL6 Backup", and any failure shows "Error".
                txbStatus.Text = ((logClass.Status && logClass.IsBackupFromSql) ? "SQL Backup" : ((logClass.Status && !logClass.IsBackupFromSql) ? "GARTEVEL6 Backup" : ((!logClass.Status && !logClass.IsBackupFromSql) ? "Error" : ((!logClass.Status && logClass.IsBackupFromSql) ? "Error" : "Error"))));
                // The colour follows the status text, so any other status, including "Error", is
                // shown in red.
                if (txbStatus.Text == "GARTEVEL6 Backup" || txbStatus.Text == "SQL Backup")
                {
                    txbStatus.Foreground = new SolidColorBrush(Colors.Green);
                }
                else
                {
                    txbStatus.Foreground = new SolidColorBrush(Colors.Red);
                }
                txbLogID.Text = logClass.LogID;
                List<SizeFileModel> list = new List<SizeFileModel>();
                // The layouts are checked in order. Having any files wins first, then an app
                // backup that succeeded, then any failure, and last an SQL backup that succeeded
                // with no file entries.
                if (logClass.FileSizeAndNameList.Count != 0)
                {
                    txbdetailsFiles.Text = "(لیست بکاپ ها)";
                    txbdetailsFiles.Foreground = new SolidColorBrush(Colors.Green);
                }
                else if (!logClass.IsBackupFromSql && logClass.Status)
                {
                    stkpSourcePath.Visibility = Visibility.Visible;
                    stkpDestinationPath.Visibility = Visibility.Visible;
                    txbdetailsFiles.Text = "( بکاپ گیری از نرم افزار با موفقیت انجام شد. )";
                    txbSourcePath.Text = logClass.SourcePathAppBackup;
                    stkpSizeFile.Visibility = Visibility.Collapsed;
                    txbDestinationPath.Text = logClass.DestinationPathAppBackup;
                    txbdetailsFiles.Foreground = new SolidColorBrush(Colors.Green);
                } 
                else if(!logClass.Status)
                {
                    txbdetailsFiles.Text = "(عملیات نا موفق)";
                    txbdetailsFiles.Foreground = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    txbdetailsFiles.Text = "( بکاپ گیری از نرم افزار با موفقیت انجام شد. )";
                    // Items must be empty before ItemsSource is set, because WPF does not allow
                    // both to be used on the same list.
                    lsbDestinationPath.Items.Clear();
                    lsbDestinationPath.ItemsSource = logClass.PathFileList;
                    lsbSourcePath.Items.Clear();
                    lsbSourcePath.ItemsSource = logClass.DatabaseNameList;
                    txbdetailsFiles.Foreground = new SolidColorBrush(Colors.Green);
                }
                foreach (SizeFileModel item in logClass.FileSizeAndNameList)
                {
                    // Each size is truncated to thousands. For example, 1,536,700 becomes 1536. A
                    // new model is built for display so that the log's own items are not changed.
                    long sizeFile = item.SizeFile / 1000;
                    list.Add(new SizeFileModel
                    {
                        SizeFile = sizeFile,
                        FileName = item.FileName
                    });
                }
                lsbBackupFileAdnName.ItemsSource = list;
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
    }
}
