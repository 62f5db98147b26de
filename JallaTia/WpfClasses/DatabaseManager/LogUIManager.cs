/*
 * Pushes backup history entries and progress values into a WPF ListBox and an optional ProgressBar
 * that the caller supplies. Each entry is copied into a fresh HistoryModel that carries only
 * BackupDate, HistoryID and Status before it is added, so later changes to the caller's object do
 * not alter the list. AddLog and the progress update run on the UI thread through the application
 * dispatcher. AddAllLog touches the list directly, so it must itself run on the UI thread.
 * Failures are logged through ClassExceptions and shown in a message box.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace JallaTia.WpfClasses.DatabaseManager
{
    public class LogUIManager
    {
        public ListBox lbMainLog;
        ProgressBar ProgressBarValue;
        /// <summary>
        /// The progress bar is optional; when it is left null, progress updates are quietly
        /// ignored.
        /// </summary>
        public LogUIManager(ListBox _listbox, ProgressBar _ProgressBarValue = null)
        {
            lbMainLog = _listbox;
            ProgressBarValue = _ProgressBarValue;
 
        }
        public void AddLog(HistoryModel history)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    lbMainLog.Items.Add(new HistoryModel { BackupDate = history.BackupDate, HistoryID = history.HistoryID, Status = history.Status });
                });
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
                });

            }
        }


        /// <summary>
        /// A null list adds nothing, and an exception part way through leaves the entries added so
        /// far in place.
        /// </summary>
        public void AddAllLog(List<HistoryModel> lstAllLog)
        {
            try
            {
                if (lstAllLog != null)
                {
                    foreach (var item in lstAllLog)
                    {
                        lbMainLog.Items.Add(new HistoryModel { BackupDate = item.BackupDate, HistoryID = item.HistoryID, Status = item.Status });
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
            }
        }

        public void GetPercentagProcessBar(double ValueProcess)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (ProgressBarValue != null)
                        ProgressBarValue.Value = ValueProcess;
                });
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
                });

            }
        }

    }
}
