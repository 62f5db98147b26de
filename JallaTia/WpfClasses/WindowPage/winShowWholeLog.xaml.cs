/*
 * Shows the full history log in a list box and opens a detail window for the selected entry. The
 * constructor loads every log entry from DatabaseServices and gives the list box to a LogUIManager
 * stored in the shared ConstantVariable.LogManager, so other code using that manager writes into
 * this window's list. Pressing Ctrl+M drops the Task, Setting, Email, TelegramConfig and User
 * collections and shuts the application down. This happens only while the Windows service reports
 * Stopped.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JallaTia.Classes;
using JallaTia.WpfClasses.DatabaseManager;
using JallaTia.WpfClasses.Services;
using JallaTia.WpfClasses.GartevelMessageBox;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winShowWholeLog.xaml
    /// </summary>
    public partial class winShowWholeLog : Window
    {
        public winShowWholeLog()
        {
            try
            {
                InitializeComponent();
                var lstHistory = new DatabaseServices().GetAllLog();
                // Replaces any manager ConstantVariable.LogManager held before, so the log window
                // opened most recently is the one it drives.
                ConstantVariable.LogManager = new LogUIManager(lsbHistory);
                ConstantVariable.LogManager.AddAllLog(new DatabaseServices().GetAllLog());
                lsbHistory = ConstantVariable.LogManager.lbMainLog;
            }
            catch (Exception error)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void lsbHistory_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem is cast to HistoryModel. When the selection is cleared the cast
                // yields null, reading HistoryID throws, and the catch logs the error instead of
                // opening a window.
                var showLog = new winShowLog((lsbHistory.SelectedItem as Models.HistoryModel).HistoryID);
                showLog.ShowDialog();
            }
            catch (Exception error)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void WinShowWholeLog_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the left Ctrl key counts, read from the current keyboard state, together with M
            // as the key of this event.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.M)
            {
                if (new WindowsService().GetServiceStatus() == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    // The collections are dropped one by one. If any call throws, nothing catches
                    // it here, and the collections after it remain.
                    Classes.Database.Current.DropCollection("Task");
                    Classes.Database.Current.DropCollection("Setting");
                    Classes.Database.Current.DropCollection("Email");
                    Classes.Database.Current.DropCollection("TelegramConfig");
                    Classes.Database.Current.DropCollection("User");
                    csGartevelMessageBox.Show("Database Removed Successfully", "", MessageBoxButton.OK);
                    Application.Current.Shutdown();
                }
                else
                {
                    csGartevelMessageBox.Show("ابتدا سرویس را متوقف نمایید", "", MessageBoxButton.OK);
                }
            }
        }
    }
}
