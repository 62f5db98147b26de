/*
 * Main window code-behind for a backup tool: the constructor checks for a licence file, loads the
 * window, and then restores the option check boxes from stored settings. The task list (lsdJob)
 * shows task headers, and the panel dkpJob holds one ucJobs editor for the selected task. When the
 * selection changes, the editor's contents are checked and written to the previous task through
 * ManageTasks, and only then is an editor built for the new one. The fields IsLoadMainWindow and
 * IsDelete make the selection handler ignore list changes made by the code itself. Closing the
 * window saves the current task and hides it to the tray; the tray and file menus end the process,
 * and other menu items open settings windows or call an SMS web API.
 */
using telegram;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JallaTia.Classes;
using JallaTia.WpfClasses.Services;
using Forms = System.Windows.Forms;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.UserControls.fld_ucJob;
using JallaTia.WpfClasses.UserControls.fld_Backup;
using JallaTia.WpfClasses.WindowPage;
using System.Windows.Threading;
using JallaTia.WpfClasses.GartevelMessageBox;
using System.IO;
using System.Diagnostics;
using System.ServiceProcess;
using JallaTia.WpfClasses.DatabaseManager;
using RestSharp;
using System.Security.Cryptography;
using Newtonsoft.Json;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Windows.Interop;
using JallaTia.WpfClasses.WindowPage.fld_CustomMessage;
using System.ComponentModel;
using BackupManager.Classes;

namespace BackupManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created with the window and shown by LoadMainWindow. It is disposed only on the two exit
        /// paths, Menu_Close and mnuiCloseApp_Click.
        /// </summary>
        Forms.NotifyIcon nIcon = new Forms.NotifyIcon();
        /// <summary>
        /// Stays true while loadListBoxJob fills and selects the task list, so
        /// lsdJob_SelectionChanged does not try to save an editor that does not exist yet.
        /// </summary>
        bool IsLoadMainWindow = true;
        /// <summary>
        /// Raised around list changes made in code (removing a deleted task, reverting a rejected
        /// selection) so the selection handler returns at once instead of validating and saving.
        /// </summary>
        bool IsDelete = false;
        public MainWindow()
        {
            InitializeComponent();
            JallaTia.WpfClasses.Services.TimerServiceClass.CheckTimer();

            // The licence dialog appears only when Licence.txt is absent from the application
            // folder.
            if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Licence.txt")))
            {
                LicenceWindow licenceWindow = new LicenceWindow();

                // Any result other than true, including null from closing the dialog, requests
                // application shutdown.
                if (licenceWindow.ShowDialog() != true)
                {
                    Application.Current.Shutdown();
                }
            }

            // Cleared at start-up; lsdJob_SelectionChanged sets it again when a task is edited
            // while the backup service is running.
            ConstantVariable.ServiceRestart = false;


            // Runs before the check boxes are restored, so the task list, tray icon and history
            // are in place first.
            LoadMainWindow();

            var databaseServices = new DatabaseServices();
            var setting = databaseServices.LoadSetting();
            var user = databaseServices.GetUserInfo();
            txbEmail.Text = user?.Email;
            // Assigning true here raises the matching Checked handler below. That handler writes
            // the value back to the database and copies it into ConstantVariable. For the Telegram
            // box, the handler also tests the connection and may clear the box again.
            chkIsActivLog.IsChecked = setting.IsSavedLogs;
            chkSendToTelegram.IsChecked = setting.SendReportToTelegram;
            chkDeleteTempData.IsChecked = setting.DeleteTempData;
            chkDeleteOldBackup.IsChecked = setting.DeleteOldBackup;
            chkSystemShutDown.IsChecked = setting.SystemShutDown;

        }

        /// <summary>
        /// Prepares everything on the window except the option check boxes. Any exception is logged
        /// and shown, and the remaining steps after the failing one are skipped. Each call appends
        /// the stored tasks again and adds another pair of tray event handlers.
        /// </summary>
        public void LoadMainWindow()
        {
            try
            {
                // The title follows the edition flags: FreeVersion gives the bronze title;
                // otherwise GoldVersion chooses between the gold and silver titles.
                if (ConstantVariable.FreeVersion == false)
                {
                    this.Title = ConstantVariable.GoldVersion == true ? "GARTEVEL BACKUP (Gold Version)" : "GARTEVEL BACKUP (Silver Version)";
                }
                else
                {
                    this.Title = "GARTEVEL BACKUP (Bronze Version)";
                }

                // The log manager is kept in a static field and bound to the history list and
                // progress bar, so other code can write to this window; it is then filled with the
                // entries returned by Get20Log.
                ConstantVariable.LogManager = new LogUIManager(lsbHistory, pbStatus);
                ConstantVariable.LogManager.AddAllLog(new DatabaseServices().Get20Log());

                loadListBoxJob();
                this.ShowInTaskbar = true;
                string absoluteImagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ICSMALL.ico");

                // The icon file is read from the application folder. If the file is missing, the
                // exception skips the progress bar and service status steps that follow.
                nIcon.Icon = new System.Drawing.Icon(absoluteImagePath);
                nIcon.Visible = true;
                nIcon.Text = "GARTEVEL BACKUP";
                nIcon.DoubleClick += new EventHandler(nIcon_DoubleClick);
                nIcon.MouseDown += nIcon_MouseDown;
                // The free edition shows an empty bar. Otherwise the value is GetSpace minus
                // GetRemainingSpaceUserAndPercentage and the maximum is GetSpace. With 100 and 30,
                // the bar shows 70 out of 100.
                if (ConstantVariable.FreeVersion)
                {
                    pbStatus.Value = 0;
                }
                else
                {
                    pbStatus.Value = new SpaceCapacityManagerClass().GetSpace(ConstantVariable.Email) - new SpaceCapacityManagerClass().GetRemainingSpaceUserAndPercentage(ConstantVariable.Email);
                    pbStatus.Maximum = new SpaceCapacityManagerClass().GetSpace(ConstantVariable.Email);
                }

                ShowServiceStatus();

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Switches the start/stop buttons and their captions to match the service. Only Running
        /// and Stopped change anything; any other status leaves the controls as they were.
        /// </summary>
        private void ShowServiceStatus()
        {
            try
            {

                // Running: only the stop button and the running caption are visible.
                if (new WindowsService().GetServiceStatus() == ServiceControllerStatus.Running)
                {
                    btnRun.Visibility = Visibility.Hidden;
                    btnTimersTest.Visibility = Visibility.Hidden;
                    btnTimersStop.Visibility = Visibility.Visible;
                    btnTimersStop.ToolTip = "سرویس پشتیبان گیری فعال است";
                    txbStartService.Visibility = Visibility.Visible;
                    txbStopService.Visibility = Visibility.Hidden;
                }
                else if (new WindowsService().GetServiceStatus() == ServiceControllerStatus.Stopped)
                {
                    btnRun.Visibility = Visibility.Visible;
                    btnTimersStop.Visibility = Visibility.Hidden;
                    btnTimersTest.Visibility = Visibility.Visible;
                    btnTimersTest.ToolTip = "سرویس پشتیبان گیری غیرفعال است";
                    txbStartService.Visibility = Visibility.Hidden;
                    txbStopService.Visibility = Visibility.Visible;
                }


            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The tray icon is a Windows Forms control, so a right click opens the WPF context menu
        /// found by its resource key by setting IsOpen directly.
        /// </summary>
        private void nIcon_MouseDown(object Sender, Forms.MouseEventArgs e)
        {
            try
            {
                if (e.Button == Forms.MouseButtons.Right)
                {
                    ContextMenu menu = (ContextMenu)FindResource("NotifierContextMenu");
                    menu.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Brings back a window that Window_Closing hid.
        /// </summary>
        private void nIcon_DoubleClick(Object Sender, EventArgs e)
        {
            try
            {
                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Adds a task only while the list holds fewer than ConstantVariable.TaskCount items. With
        /// a limit of 3 and 3 items, the limit message is shown instead.
        /// </summary>
        private void btnJob_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int taskCountMax = ConstantVariable.TaskCount;
                if (lsdJob.Items.Count < taskCountMax)
                {
                    // The blank task is saved first, so the list item gets the stored title and
                    // ID.
                    TaskModel emptyTask = new JallaTia.Classes.DatabaseServices().SaveEmptyTask();

                    lsdJob.Items.Add(new JobModel { JobTilte = emptyTask.TaskTitle, ID = emptyTask.TaskID });
                    // Selecting the new item raises lsdJob_SelectionChanged. If other tasks exist,
                    // that handler validates and saves the previous task and builds the new
                    // editor. If validation fails there, the selection returns to the previous
                    // task and the new blank task stays in the list.
                    lsdJob.SelectedItem = lsdJob.Items[lsdJob.Items.Count - 1];
                    // With a single item the selection handler does nothing, so the editor for the
                    // first task is built here.
                    if (lsdJob.Items.Count == 1)
                    {
                        dkpJob.Children.Clear();
                        var tsk = new JallaTia.Classes.DatabaseServices().GetTask(emptyTask.TaskID);
                        if (tsk != null)
                        {
                            // Missing values get defaults: no SMS when IsSendSms is null, and send
                            // type 1 when TypeSend is null. The current Telegram check box value
                            // is passed in as well.
                            var ucjob = new ucJobs(tsk.IsBackupFromSql, tsk.TaskID, tsk.ServerInfo?.ServerName, tsk.ServerInfo?.UserName, tsk.ServerInfo?.Password, tsk.DatabaseList, tsk.DestinationList
                               , tsk.SourcePathBackupFromApp, tsk.DestinationPathBackupFromApp, tsk.TaskTitle, tsk.HasSchedule, tsk.ScheduleTime, tsk.Gartevel6SendTOServer
                                , tsk.Gartevel6SendTOEmail, tsk.Gartevel6SendToTelegram, chkSendToTelegram.IsChecked.Value, tsk.IsSendSms ?? false, tsk.TypeSend ?? 1);
                            dkpJob.Children.Add(ucjob);
                        }
                    }

                }
                else
                {
                    csGartevelMessageBox.Show($"فقط مجاز به داشتن حداکثر {taskCountMax} وظیفه می باشید .");
                }

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Saves the task being left and shows the one being entered. At that moment dkpJob still
        /// holds the editor of the previously selected task.
        /// </summary>
        private void lsdJob_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Set by code that changes the selection itself; those changes must not trigger a
                // save.
                if (IsDelete)
                    return;
                // With one item or during initial load there is no previous editor to save. The
                // callers build the editor themselves in those cases.
                if (lsdJob.Items.Count > 1 && !IsLoadMainWindow)
                {
                    if (e.RemovedItems.Count > 0 && e.RemovedItems != null)
                    {
                        // The removed item is the task whose editor is still displayed in dkpJob.
                        JobModel selectedJob = e.RemovedItems[0] as JobModel;
                        ucJobs uci = dkpJob.Children[0] as ucJobs;
                        if (selectedJob != null && uci != null)
                        {
                            // Reads the selected databases and destination addresses from the
                            // editor's lists before validating them.
                            List<DatabaseModel> dbs = Classes.ManageTasks.GetDatabaseList(uci.lstAllInstance.Items);
                            List<DestinationModel> adds = Classes.ManageTasks.GetAddressList(uci.lsbAddress.Items);

                            try
                            {
                                // On an InvalidOperationException the selection is put back on the
                                // previous task under IsDelete, so this handler is not re-entered.
                                // The exception is then rethrown, and the outer catch logs it and
                                // shows its message.
                                Classes.ManageTasks.GuardAgainstNotCompletedRequiredFields(uci.txbPathGartevel6.Text, uci.NameServer, uci.txbDestinationGartevel6.Text, dbs, adds);
                            }
                            catch (InvalidOperationException)
                            {
                                // the selection goes back to the task that the panel still shows
                                IsDelete = true;
                                lsdJob.SelectedItem = selectedJob;
                                IsDelete = false;
                                throw;
                            }

                            // Only editor contents that passed validation are written to the
                            // previous task.
                            Classes.ManageTasks.EditPreviousTask(uci, selectedJob, dbs, adds);
                            try
                            {

                                // An edit made while the service runs raises ServiceRestart. If
                                // the status query fails, the failure is only logged and the
                                // switch continues.
                                if (new WindowsService().GetServiceStatus() == ServiceControllerStatus.Running)
                                    ConstantVariable.ServiceRestart = true;
                            }
                            catch (Exception ex)
                            {
                                ClassExceptions.exception(ex);
                            }

                            // If no task is found for the selection, the method returns before the
                            // panel is cleared.
                            var task = Classes.ManageTasks.GetSelectedTask(lsdJob.SelectedItem, lsdJob.Items[lsdJob.Items.Count - 1]);
                            if (task == null)
                                return;
                            dkpJob.Children.Clear();
                            // The editor is built with the current Telegram box value; after that
                            // the box is reloaded from stored settings, which may raise its
                            // Checked or Unchecked handler.
                            ucJobs ucjob = Classes.ManageTasks.CreateNewTask(task, chkSendToTelegram.IsChecked.Value);
                            var setting = new DatabaseServices().LoadSetting();
                            chkSendToTelegram.IsChecked = setting.SendReportToTelegram;
                            dkpJob.Children.Add(ucjob);

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Fills the list from stored task headers and selects the last one. Because
        /// IsLoadMainWindow is still true, the selection handler ignores this, so the editor is
        /// built here. The flag is cleared at the end even when there are no tasks.
        /// </summary>
        public void loadListBoxJob()
        {
            try
            {
                var modelTask = new JallaTia.Classes.DatabaseServices().LoadAllHeaderTask();

                if (modelTask.Count != 0)
                {
                    foreach (var item in modelTask)
                    {
                        lsdJob.Items.Add(item);
                    }
                    lsdJob.SelectedItem = lsdJob.Items[lsdJob.Items.Count - 1];
                    dkpJob.Children.Clear();
                    var selectedTask = new JallaTia.Classes.DatabaseServices().GetTask((lsdJob.SelectedItem as JobModel).ID);
                    if (selectedTask != null)
                    {
                        // Unlike the other editor builders, the send type comes from the list
                        // item's SendServerType rather than the task's TypeSend, defaulting to 1.
                        var ucjob = new ucJobs(selectedTask.IsBackupFromSql, selectedTask.TaskID, selectedTask.ServerInfo?.ServerName, selectedTask.ServerInfo?.UserName, selectedTask.ServerInfo?.Password,
                            selectedTask.DatabaseList, selectedTask.DestinationList, selectedTask.SourcePathBackupFromApp, selectedTask.DestinationPathBackupFromApp
                           , selectedTask.TaskTitle, selectedTask.HasSchedule, selectedTask.ScheduleTime, selectedTask.Gartevel6SendTOServer, selectedTask.Gartevel6SendTOEmail,
                            selectedTask.Gartevel6SendToTelegram, chkSendToTelegram.IsChecked.Value, selectedTask.IsSendSms ?? false, (lsdJob.SelectedItem as JobModel)?
                            .SendServerType ?? 1);
                        dkpJob.Children.Add(ucjob);
                    }

                }
                IsLoadMainWindow = false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Deletes the selected task and chooses the task to show next. The list item is removed
        /// before the database delete, with IsDelete set so the selection change does not save the
        /// editor of the task being deleted.
        /// </summary>
        private void MenuDeleteTask_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lsdJob.Items.Count != 0)
                {

                    // The index is kept for choosing the next selection and for reinserting the
                    // item if the delete fails.
                    var selectedIndex = lsdJob.SelectedIndex;
                    JobModel selectedTaskModel = lsdJob.SelectedItem as JobModel;

                    if (selectedTaskModel != null)
                    {
                        // A task missing from the database is not removed from the list; only a
                        // message is shown.
                        if (new JallaTia.Classes.DatabaseServices().IsExistThisTask(selectedTaskModel.ID))
                        {
                            IsDelete = true;
                            lsdJob.Items.Remove(selectedTaskModel);
                            bool result = new JallaTia.Classes.DatabaseServices().DeleteTask(selectedTaskModel.ID);
                            if (result)
                            {
                                // With one task left, that task is selected and its editor is
                                // built.
                                if (lsdJob.Items.Count == 1)
                                {
                                    lsdJob.SelectedItem = lsdJob.Items[0];
                                    dkpJob.Children.Clear();
                                    var selectedTask = new JallaTia.Classes.DatabaseServices().GetTask((lsdJob.Items[0] as JobModel).ID);
                                    if (selectedTask != null)
                                    {
                                        var ucjob = new ucJobs(selectedTask.IsBackupFromSql, selectedTask.TaskID, selectedTask.ServerInfo?.ServerName, selectedTask.ServerInfo?.UserName,
                                            selectedTask.ServerInfo?.Password, selectedTask.DatabaseList, selectedTask.DestinationList, selectedTask.SourcePathBackupFromApp
                            , selectedTask.DestinationPathBackupFromApp, selectedTask.TaskTitle, selectedTask.HasSchedule, selectedTask.ScheduleTime, selectedTask.Gartevel6SendTOServer,
                            selectedTask.Gartevel6SendTOEmail, selectedTask.Gartevel6SendToTelegram, chkSendToTelegram.IsChecked.Value, selectedTask.IsSendSms ?? false,
                            selectedTask.TypeSend ?? 1);
                                        dkpJob.Children.Add(ucjob);
                                    }

                                }
                                else if (lsdJob.Items.Count == 0)
                                {
                                    dkpJob.Children.Clear();
                                }
                                else if (lsdJob.Items.Count > 1)
                                {
                                    // The task just above the deleted one is selected. When the
                                    // first task was deleted, the index becomes -1 and the last
                                    // task is used. For A, B, C: deleting B selects A, and
                                    // deleting A selects C.
                                    var inex = selectedIndex - 1;
                                    lsdJob.SelectedItem = inex < 0 ? lsdJob.Items[lsdJob.Items.Count - 1] : lsdJob.Items[selectedIndex - 1];
                                    dkpJob.Children.Clear();
                                    var selectedTask = new JallaTia.Classes.DatabaseServices()
                                        .GetTask(inex < 0 ? (lsdJob.Items[lsdJob.Items.Count - 1] as JobModel).ID : (lsdJob.Items[selectedIndex - 1] as JobModel).ID);
                                    if (selectedTask != null)
                                    {
                                        var ucjob = new ucJobs(selectedTask.IsBackupFromSql, selectedTask.TaskID, selectedTask.ServerInfo?.ServerName, selectedTask.ServerInfo?.UserName,
                                            selectedTask.ServerInfo?.Password, selectedTask.DatabaseList, selectedTask.DestinationList, selectedTask.SourcePathBackupFromApp
                                    , selectedTask.DestinationPathBackupFromApp, selectedTask.TaskTitle, selectedTask.HasSchedule, selectedTask.ScheduleTime, selectedTask.Gartevel6SendTOServer,
                                    selectedTask.Gartevel6SendTOEmail, selectedTask.Gartevel6SendToTelegram, chkSendToTelegram.IsChecked.Value, selectedTask.IsSendSms ?? false
                                    , selectedTask.TypeSend ?? 1);
                                        dkpJob.Children.Add(ucjob);
                                    }
                                }
                                IsDelete = false;
                            }
                            else
                            {
                                // A failed delete puts the item back at its old index before
                                // clearing the flag.
                                lsdJob.Items.Insert(selectedIndex, selectedTaskModel);
                                IsDelete = false;
                                csGartevelMessageBox.Show($" .حذف با شکست مواجه شد  ");
                            }
                        }
                        else
                        {
                            csGartevelMessageBox.Show("وظیفه ای یافت نشد");
                        }
                    }
                    else
                    {
                        csGartevelMessageBox.Show("وظیفه ای انتخاب نشده است");
                    }

                }
                else
                {
                    csGartevelMessageBox.Show($" .هیچ آیتمی برای حذف کردن وجود ندارد");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Opens the full log entry for the chosen history line in a modal window. Choosing the
        /// same line again does not raise this event.
        /// </summary>
        private void lsbHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                winShowLog winShowLog = new winShowLog((lsbHistory.SelectedItem as HistoryModel).HistoryID);
                winShowLog.ShowDialog();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Returns true only when a Telegram configuration is stored and csSendFile reports a
        /// connection. A missing configuration returns false; an ApiId that is not an integer makes
        /// int.Parse throw, which is shown and also returns false.
        /// </summary>
        public bool IsConnectTotelegarm()
        {
            try
            {
                TelegramConfig config = new TelegramDbConfig().LoadConfig();
                if (config != null)
                {
                    if (csSendFile.IsConnectToTelegram(config.PhoneNumber, int.Parse(config.ApiId), config.HashCode))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }

            return false;
        }
        /// <summary>
        /// The free edition always turns the option back off. Otherwise the stored setting follows
        /// the result of a live connection test. Setting the box to false here raises the Unchecked
        /// handler, which stores false as well.
        /// </summary>
        private void chkSendToTelegram_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ConstantVariable.FreeVersion)
                {
                    chkSendToTelegram.IsChecked = false;
                    csGartevelMessageBox.Show($" . اطلاع رسانی توسط تلگرام در نسخه برنزی ممکن نیست");
                }
                else
                {
                    if (IsConnectTotelegarm())
                    {
                        chkSendToTelegram.IsChecked = true;
                        new DatabaseServices().EditSettingSendReportToTelegram(true);
                    }
                    else
                    {
                        chkSendToTelegram.IsChecked = false;
                        new DatabaseServices().EditSettingSendReportToTelegram(false);
                        csGartevelMessageBox.Show($" .اول باید به تلگرام متصل شوید ");
                    }
                }



            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Unchecking always stores false; there is no connection test.
        /// </summary>
        private void chkSendToTelegram_Unchecked(object sender, RoutedEventArgs e)
        {
            chkSendToTelegram.IsChecked = false;
            new DatabaseServices().EditSettingSendReportToTelegram(false);
        }
        /// <summary>
        /// Writes the shown editor back to the selected task, then cancels the close and hides the
        /// window, so the process keeps running in the tray.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (lsdJob.Items.Count > 0 && dkpJob.Children.Count > 0)
                {
                    JobModel selectedJob = lsdJob.SelectedItem as JobModel;
                    ucJobs uci = dkpJob.Children[0] as ucJobs;
                    if (selectedJob != null && uci != null)
                        Classes.ManageTasks.EditSelectedTask(selectedJob, uci);
                }

                e.Cancel = true;
                this.Hide();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Tray menu entry that shows the hidden window again.
        /// </summary>
        private void Menu_Open(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);

            }
        }
        /// <summary>
        /// Tray menu exit: it disposes the icon and shuts down without saving the open editor or
        /// checking the service, unlike mnuiCloseApp_Click.
        /// </summary>
        private void Menu_Close(object sender, RoutedEventArgs e)
        {
            try
            {
                nIcon.Dispose();
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);

            }

        }

        /// <summary>
        /// File menu exit: the open editor is saved first, and then the program exits.
        /// </summary>
        private void mnuiCloseApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lsdJob.Items.Count > 0 && dkpJob.Children.Count > 0)
                {
                    JobModel selectedJob = lsdJob.SelectedItem as JobModel;
                    ucJobs uci = dkpJob.Children[0] as ucJobs;
                    if (selectedJob != null && uci != null)
                        Classes.ManageTasks.EditSelectedTask(selectedJob, uci);
                }
                
                // If the service is not running, the user must confirm with Yes before exiting;
                // any other answer leaves the application open.
                if (new WindowsService().GetServiceStatus() != ServiceControllerStatus.Running)
                {
                    if (csGartevelMessageBox.Show("سرویس در حال اجرا نمی باشد و زمانبندی اجرا نخواهد شد آیا مایل به خروج از برنامه می باشید؟ ", "هشدار", MessageBoxButton.YesNo) ==
                        MessageBoxResult.Yes)
                    {
                        // Hiding the icon before disposing it takes it out of the notification
                        // area at once.
                        nIcon.Visible = false;
                        nIcon.Dispose();
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    nIcon.Visible = false;
                    nIcon.Dispose();
                    Application.Current.Shutdown();
                }

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Opens the Telegram login dialog modally; it does not change the Telegram check box.
        /// </summary>
        private void mnuiConnectToTelegram_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TelegramValidation telegramValidation = new TelegramValidation();
                telegramValidation.ShowDialog();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);

            }
        }
        /// <summary>
        /// Stores the box value and copies the on state into both static log switches, this
        /// program's ConstantVariable.ISActiveLog and
        /// telegram.LogsDeveloperManagmentClass.ISActiveLogService.
        /// </summary>
        private void chkIsActivLog_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                new DatabaseServices().EditSettingSavedLog(chkIsActivLog.IsChecked.Value);
                ConstantVariable.ISActiveLog = true;
                telegram.LogsDeveloperManagmentClass.ISActiveLogService = true;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);

            }
        }
        /// <summary>
        /// Mirrors the Checked handler, turning both static log switches off.
        /// </summary>
        private void chkIsActivLog_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                new DatabaseServices().EditSettingSavedLog(chkIsActivLog.IsChecked.Value);
                ConstantVariable.ISActiveLog = false;
                telegram.LogsDeveloperManagmentClass.ISActiveLogService = false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);

            }
        }

        /// <summary>
        /// Opens the email settings window without blocking this one.
        /// </summary>
        private void mnuiConfigEmail_Click_1(object sender, RoutedEventArgs e)
        {
            winConfigEmail winConfigEmail = new winConfigEmail();
            winConfigEmail.Show();
        }

        /// <summary>
        /// Opens the phone number selection window without blocking this one.
        /// </summary>
        private void mnuInserPhonNumber_Click(object sender, RoutedEventArgs e)
        {
            var win = new winSelectPhoneNumber();
            win.Show();
        }

        /// <summary>
        /// Shows the stored SMS phone number, or a notice when it is null or empty.
        /// </summary>
        private void munShowPhon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var number = new SmsClass().GetPhoneNumber();
                if (string.IsNullOrEmpty(number))
                {
                    csGartevelMessageBox.Show($"هیچ شماره تلفن همراه برای شما ثبت نشده");
                    return;
                }
                else
                {
                    csGartevelMessageBox.Show($"  شماره تلفن ثبت شده برای دریافت پیامک: " + number);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the full event history at a fixed size of 350 by 800.
        /// </summary>
        private void mnuiEventHistory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var win = new winShowWholeLog();
                win.Width = 350;
                win.Height = 800;
                win.Show();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void mnuShowDevLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var win = new WinShowDevLog();
                win.Show();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Starts the service and refreshes the buttons. If GetServiceStatus still reports a
        /// pending state, ShowServiceStatus leaves the buttons unchanged.
        /// </summary>
        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            new WindowsService().StartService();
            ShowServiceStatus();
        }

        /// <summary>
        /// Stops the service and refreshes the buttons the same way.
        /// </summary>
        private void btnPuse_Click(object sender, RoutedEventArgs e)
        {
            new WindowsService().StopService();
            ShowServiceStatus();
        }

        /// <summary>
        /// Each option box follows this pattern: the Checked and Unchecked handlers store the box
        /// value in the database and copy it into the matching static ConstantVariable field.
        /// Errors are only logged.
        /// </summary>
        private void chkDeleteTempData_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                new DatabaseServices().EditSettingForKeepTempData(chkDeleteTempData.IsChecked.Value);
                ConstantVariable.DeleteTempData = true;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void chkDeleteTempData_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                new DatabaseServices().EditSettingForKeepTempData(chkDeleteTempData.IsChecked.Value);
                ConstantVariable.DeleteTempData = false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Same pattern for the system shutdown option, stored through
        /// EditSettingForSystemShutDown.
        /// </summary>
        private void chkSystemShutDown_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                new DatabaseServices().EditSettingForSystemShutDown(chkSystemShutDown.IsChecked.Value);
                ConstantVariable.SystemShutDown = true;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void chkSystemShutDown_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                new DatabaseServices().EditSettingForSystemShutDown(chkSystemShutDown.IsChecked.Value);
                ConstantVariable.SystemShutDown = false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Same pattern for the delete-old-backups option, stored through
        /// EditSettingForDeleteOldBackup.
        /// </summary>
        private void chkDeleteOldBackup_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                new DatabaseServices().EditSettingForDeleteOldBackup(chkDeleteOldBackup.IsChecked.Value);
                ConstantVariable.DeleteOldBackup = true;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        private void chkDeleteOldBackup_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                new DatabaseServices().EditSettingForDeleteOldBackup(chkDeleteOldBackup.IsChecked.Value);
                ConstantVariable.DeleteOldBackup = false;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Shows the cloud backup list control inside a plain window created here, modally.
        /// </summary>
        private void mnuiBackupList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window w = new Window();
                ucBackupList uc = new ucBackupList();
                w.Content = uc;
                w.Title = "لیست بکاپ ها در فضای ابری";
                w.ShowDialog();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Opens the custom message editor modally in the centre of the screen.
        /// </summary>
        private void munCustomMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                winCustomMessage winCustomMessage = new winCustomMessage();
                winCustomMessage.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                winCustomMessage.ShowDialog();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex); 
            }
        }

       
        /// <summary>
        /// Asks the SMS service for the account credit, using the first stored token (index 0).
        /// When no token is stored, a message is shown and nothing is sent.
        /// </summary>
        private void munChargeInquery_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SmsToken smsToken = new SmsToken();
                smsToken.token = new DatabaseServices().LoadToken(0);
                if (smsToken.token == null)
                {
                    Forms.MessageBox.Show("توکن در قالب پیام اصلی در تنظیمات پیامک ذخیره نشده است");
                    return;
                }

                RestClient rc = new RestClient("https://sms.vendor.example:4000/api/sms/info");

                var r = new RestRequest(Method.POST);

                // The request body is a JSON object holding the token.
                r.AddJsonBody(smsToken);

                IRestResponse response = rc.Execute(r);

                smsTokenResult result = JsonConvert.DeserializeObject<smsTokenResult>(response.Content);

                // The format "#,##" adds thousands separators: 1234567 shows as 1,234,567, and a
                // credit of 0 shows as an empty string. If the response cannot be read into a
                // result, the null-conditional chain yields null and the amount is blank.
                Forms.MessageBox.Show($"اعتبار حساب پیامک شما {result?.credit.ToString("#,##")} ریال می باشد", "استعلام اعتبار",  Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Information);



            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Opens the SMS charge page in the browser for the stored token, after the token is
        /// decoded by the SMS web API.
        /// </summary>
        private void mnuiSMSCharge_Click(object sender, RoutedEventArgs e)
        {
            try
            { 
                String LineId = "";
                String phoneNumber = "";
                String customerName = "";
                String SmsLineNumber = "";
                string smsToken = new DatabaseServices().LoadToken(0);
                RestClient rc1 = new RestClient("https://sms.vendor.example:4000/api/jwt-decod");
                var r1 = new RestRequest(Method.GET);
                r1.AddParameter("token", smsToken);
                IRestResponse response1 = rc1.Execute(r1);
                ResultJWTDecod resultSmsTemplate = JsonConvert.DeserializeObject<ResultJWTDecod>(response1.Content);
                // The decoded fields are copied only when a token exists and is longer than 50
                // characters. Otherwise LineId stays empty, the check below shows a message and
                // the page is not opened.
                if (smsToken != null && smsToken.Length > 50)
                {
                    LineId = resultSmsTemplate.lineId;
                    phoneNumber = resultSmsTemplate.phoneNumber;
                    customerName = resultSmsTemplate.customerName;
                    SmsLineNumber = resultSmsTemplate.smsLineNumer;
                }


                if (LineId == "")
                {
                    Forms.MessageBox.Show("متن پیام در قالب پیام اصلی در تنظیمات پیامک ذخیره نشده است");
                    return;
                }


                // UseShellExecute lets the shell open the address in the default browser. The
                // token is URL-escaped so it passes intact as a query value.
                Process.Start(new ProcessStartInfo
                {
                    FileName = $"https://vendor.example/smsChargeGateway/register?token={Uri.EscapeDataString(smsToken)}",
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }
    }
}
