/*
 * Backs up either selected SQL Server databases or a Gartevel6 data folder for one stored task,
 * and lets the user edit, save and run that task. LoaducJobs fills the controls from a stored
 * task. The handlers then keep the server credentials in NameServer, UserName and Password, the
 * database rows in lstAllInstance and the destinations in lsbAddress. ChkIsBackupFromGartevel
 * switches between the two modes: when input is present it stores the mode being left through
 * EditTask, then reloads the other mode's values from DatabaseServices.GetTask. btnSave_Click
 * writes the controls back to the task, while RunNow checks the account state, runs the backup and
 * sends on a worker thread, and reports results on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JallaTia.Classes;
using JallaTia.Core;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using JallaTia.WpfClasses.WindowPage.fld_WinConnentServer;
using JallaTia.WpfClasses.WindowPage.fld_WinCredentialManagement;
using JallaTia.WpfClasses.WindowPage.fld_WinSelectDataBase;
using Newtonsoft.Json;
using RestSharp;

namespace JallaTia.WpfClasses.UserControls.fld_ucJob
{
    /// <summary>
    /// Interaction logic for ucJobs.xaml
    /// </summary>
    public partial class ucJobs : UserControl
    {
        /// <summary>
        /// Key of the stored task this control edits. GetTask, EditTask, IsExistThisTask, GetToken,
        /// GetCustomMessage and the custom message window all receive it.
        /// </summary>
        public int TaskID { get; set; }
        /// <summary>
        /// Set to true by both constructors and again by RunNow's catch block.
        /// </summary>
        public bool ActiveStartEvent;
        /// <summary>
        /// A single picker instance serves the whole control. chkUseSchedule_Checked attaches it to
        /// dkpSelectedTime and the Unchecked handler detaches it, and save and run store its
        /// GetTime value as the schedule.
        /// </summary>
        public ucTimePicker TimeControl = new ucTimePicker();
        /// <summary>
        /// Database names last chosen for SQL mode. The selection dialog's list replaces it, and
        /// the mode handlers reset it to an empty list. LoaducJobs sets it to null when no database
        /// list is passed.
        /// </summary>
        public List<string> lstSelectedDatabase = new List<string>();
        /// <summary>
        /// NameServer, UserName and Password hold the SQL Server connection, either chosen in
        /// winConnectToServer or loaded from the task. btnCreateDatabase_Click opens the database
        /// dialog only when all three are non-empty.
        /// </summary>
        public string NameServer { get; set; }
        public string UserName { get; set; }

        public string Password { get; set; }
        /// <summary>
        /// Scratch result shared by the folder pickers. Each picker sets it to null before showing
        /// its dialog, so a cancelled dialog leaves it null.
        /// </summary>
        public string SelectPath;
        public List<TaskModel> lstTasks = new List<TaskModel>();
        public long Token { get; set; }
        public int TypeSend { get; set; }
        /// <summary>
        /// Minimal constructor. Only the task key is set, and the controls keep their XAML defaults
        /// in SQL Server mode.
        /// </summary>
        public ucJobs(int _taskId)
        {
            InitializeComponent();
            TaskID = _taskId;
            ActiveStartEvent = true;
            // The mode box's caption follows its state: SQL SERVER while unchecked, GARTEVEL6
            // while checked. The mode handlers set it the same way.
            ChkIsBackupFromGartevel.Content = "SQL SERVER";
        }

        /// <summary>
        /// Full constructor for showing a stored task. It stores typeSend and passes the remaining
        /// values to LoaducJobs.
        /// </summary>
        public ucJobs(bool IsBackupfromsql, int _taskId, string servernameCon, string usernameCon, string passwordCon, List<DatabaseModel> DatabaseNames, List<DestinationModel> DestinationName, string SourcePathAppBackup, DestinationModel DestionationPathAppBackup, string taskTitle, bool HasShedule, DateTime? ScheduleTime, bool SendTOServer, bool SendToEmail, bool SendToTelegram, bool sendReportToTelegram, bool isSendSMS, int typeSend)
        {
            InitializeComponent();
            TypeSend = typeSend;
            LoaducJobs(IsBackupfromsql, _taskId, servernameCon, usernameCon, passwordCon, DatabaseNames, DestinationName, SourcePathAppBackup, DestionationPathAppBackup, taskTitle, HasShedule, ScheduleTime, SendTOServer, SendToEmail, SendToTelegram, isSendSMS);
            ActiveStartEvent = true;
        }

        /// <summary>
        /// Fills the controls from a stored task for one of two modes. With IsBackupfromsql true it
        /// loads the credentials, the destination list and the database rows. Otherwise it shows
        /// the Gartevel6 panel, fills the source and destination paths, and sets the send boxes
        /// according to the edition flags. An exception is logged and shown, and the controls stay
        /// partly filled.
        /// </summary>
        public void LoaducJobs(bool IsBackupfromsql, int _taskId, string servernameCon, string usernameCon, string passwordCon, List<DatabaseModel> DatabaseNames, List<DestinationModel> DestinationName, string SourcePathAppBackup, DestinationModel DestionationPathAppBackup, string taskTitle, bool HasShedule, DateTime? ScheduleTime, bool SendTOServer, bool SendToEmail, bool SendToTelegram, bool IsSendSms)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(new object[]
                {
                    IsBackupfromsql,
                    _taskId,
                    servernameCon,
                    usernameCon,
                    DatabaseNames,
                    DestinationName,
                    SourcePathAppBackup,
                    DestionationPathAppBackup,
                    taskTitle,
                    HasShedule,
                    ScheduleTime,
                    SendTOServer,
                }));
                TaskID = _taskId;
                if (IsBackupfromsql)
                {
                    ChkIsBackupFromGartevel.Content = "SQL SERVER";
                    txbTaskName.Text = taskTitle;
                    NameServer = servernameCon;
                    txbServerName.Text = servernameCon;
                    UserName = usernameCon;
                    Password = passwordCon;
                    // A null DatabaseNames makes this list null through the null-conditional, and
                    // ShowDataBaseNames below then adds no rows.
                    lstSelectedDatabase = DatabaseNames?.Select(x => x.TitleDatabase).ToList();
                    // ItemsSource is cleared because WPF rejects Items.Add while an ItemsSource is
                    // set. The destinations are then added directly to Items.
                    lsbAddress.ItemsSource = null;
                    chkUseSchedule.IsChecked = HasShedule;
                    TimeControl.SetTime(ScheduleTime);
                    if (DestinationName != null)
                    {
                        foreach (var m in DestinationName)
                        {

                            // Each destination is copied into a new DestinationModel, so later
                            // edits to the list items leave the caller's objects untouched.
                            lsbAddress.Items.Add(new DestinationModel
                            {
                                SelectedPath = m.SelectedPath,
                                ServerName = m.ServerName,
                                UserName = m.UserName,
                                Password = m.Password
                            });
                        }
                    }

                    ShowDataBaseNames(DatabaseNames);
                }
                else
                {
                    // Channels switched off globally are hidden first. The edition rules below can
                    // hide more boxes but never make one visible again.
                    if (ConstantVariable.TurnServerOff) chkWouldYouWantSendTOServer.Visibility = Visibility.Collapsed;
                    if (ConstantVariable.TurnEmailOff) chkWouldYouWantSendTOEmail.Visibility = Visibility.Collapsed;
                    if (ConstantVariable.TurnTelegramOff) chkWouldYouWantSendTOTelegtram.Visibility = Visibility.Collapsed;
                    ChkIsBackupFromGartevel.Content = "GARTEVEL6";
                    grdBackupfromGartevel6.Visibility = Visibility.Visible;
                    // Gartevel6 mode shows only its own panel; the server, database and path grids
                    // are collapsed, the same way ChkIsBackupFromGartevel_Checked does it.
                    grdConnectToServer.Visibility = Visibility.Collapsed;
                    grdSelectDatabase.Visibility = Visibility.Collapsed;
                    grdSelectPath.Visibility = Visibility.Collapsed;
                    txbDestinationGartevel6.Text = DestionationPathAppBackup?.SelectedPath;
                    txbPathGartevel6.Text = SourcePathAppBackup;
                    // IsBackupfromsql is false in this branch, so this checks the mode box. WPF
                    // raises the Checked event when IsChecked becomes true in code, so any handler
                    // attached to that event runs at this point.
                    ChkIsBackupFromGartevel.IsChecked = !IsBackupfromsql;

                    // Edition rules. Free hides all three send boxes. Silver hides only the server
                    // box and restores email and Telegram. Any other edition restores all three
                    // and also the SMS box, which is restored only in that case.
                    if (ConstantVariable.FreeVersion)
                    {
                        chkWouldYouWantSendTOServer.Visibility = Visibility.Collapsed;
                        chkWouldYouWantSendTOEmail.Visibility = Visibility.Collapsed;
                        chkWouldYouWantSendTOTelegtram.Visibility = Visibility.Collapsed;
                    }
                    else if (ConstantVariable.SilverVersion)
                    {
                        chkWouldYouWantSendTOServer.Visibility = Visibility.Collapsed;
                        chkWouldYouWantSendTOEmail.IsChecked = SendToEmail;
                        chkWouldYouWantSendTOTelegtram.IsChecked = SendToTelegram;
                    }
                    else
                    {
                        chkWouldYouWantSendTOServer.IsChecked = SendTOServer;
                        chkWouldYouWantSendTOEmail.IsChecked = SendToEmail;
                        chkWouldYouWantSendTOTelegtram.IsChecked = SendToTelegram;
                        chkIsSendSms.IsChecked = IsSendSms;
                    }

                    // Title, schedule flag and time are set in both branches, so they appear
                    // whichever mode is loaded.
                    txbTaskName.Text = taskTitle;
                    chkUseSchedule.IsChecked = HasShedule;
                    TimeControl.SetTime(ScheduleTime);
                }

            }
            catch (Exception ex)
            {
                // Most handlers in this control follow this pattern: the exception is logged
                // through ClassExceptions and its message is shown, and the controls stay as they
                // were when the failure happened.
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
        #region btnConnectToServer
        /// <summary>
        /// Opens the connection dialog and adopts its values only when ServerName comes back
        /// non-null. A null ServerName, for example after the dialog is closed, keeps the previous
        /// connection.
        /// </summary>
        private void btnConnectToServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                winConnectToServer win = new winConnectToServer();
                // The dialog is prefilled only when all three values are present; a partial set
                // opens an empty dialog. The prefill waits for Loaded so the dialog's boxes exist
                // when they are written.
                if (!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(NameServer))
                {
                    //بعد از لود شدن مقدار قبلی نشان بده؟
                    win.Loaded += (ss, ee) =>
                    {
                        win.txtServerName.Text = NameServer;
                        win.txtUserName.Text = UserName;
                        win.txtPassword.Password = Password;
                    };
                }

                // ShowDialog blocks until the dialog closes, so the results below are read after
                // the user has finished.
                win.ShowDialog();
                if (win.ServerName != null)
                {
                    NameServer = win.ServerName;
                    UserName = win.UserName;
                    Password = win.Pass;
                    txbServerName.Text = NameServer;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }

        }
        #endregion

        #region btnCreateDatabase

        /// <summary>
        /// Lets the user pick databases on the connected server and rebuilds one
        /// ucSelectedDBInstance row per name. These rows are created with the edition flags, but
        /// none of their send boxes are set here, unlike in ShowDataBaseNames.
        /// </summary>
        private void btnCreateDatabase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(NameServer))
                {
                    winSelectionDataBase win = new winSelectionDataBase();
                    win.NameServer = NameServer;
                    win.UserName = UserName;
                    win.Password = Password;
                    win.ShowDialog();

                    lstSelectedDatabase = win.lstSelectedDatabase;
                    // An empty selection keeps the existing rows in lstAllInstance, even though
                    // lstSelectedDatabase is now empty.
                    if (lstSelectedDatabase.Count > 0)
                    {
                        lstAllInstance.Items.Clear();
                        foreach (var item in lstSelectedDatabase)
                        {
                            var model = new ucSelectedDBInstance(ConstantVariable.FreeVersion, ConstantVariable.GoldVersion, ConstantVariable.SilverVersion);
                            model.txbInstaceName.Text = item;
                            lstAllInstance.Items.Add(model);
                        }
                    }
                }
                else
                    csGartevelMessageBox.Show("ابتدا به سرور متصل شوید", "", MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

            }
        }

        /// <summary>
        /// Rebuilds lstAllInstance from stored DatabaseModel entries and sets each row's send boxes
        /// by edition. Example: in the Gold edition with an email config present, an entry with
        /// SelectedDatabase true, SendToEmail true and SendToTelegram false gets the server and
        /// email boxes checked and Telegram unchecked. In a paid edition other than Gold, the
        /// server box is always false. A null list leaves the rows cleared.
        /// </summary>
        public void ShowDataBaseNames(List<DatabaseModel> lstNameDatabase)
        {
            try
            {
                lstAllInstance.Items.Clear();
                if (lstNameDatabase != null)
                    foreach (var item in lstNameDatabase)
                    {
                        var model = new ucSelectedDBInstance(ConstantVariable.FreeVersion, ConstantVariable.GoldVersion, ConstantVariable.SilverVersion);
                        model.txbInstaceName.Text = item.TitleDatabase;
                        if (ConstantVariable.FreeVersion)
                        {
                            model.chkSendToserver.IsChecked = false;
                            model.chkSendToEmail.IsChecked = false;
                            model.chkSendToTelegram.IsChecked = false;
                        }
                        else
                        {
                            if (ConstantVariable.GoldVersion)
                            {
                                model.chkSendToserver.IsChecked = item.SelectedDatabase;
                            }
                            else
                            {
                                model.chkSendToserver.IsChecked = false;
                            }
                            // The email config is loaded again for every entry. A null config
                            // forces the email box off, whatever the stored flag says.
                            var emailConfig = new EmailClass().LoadConfig();
                            if (emailConfig != null)
                            {
                                model.chkSendToEmail.IsChecked = item.SendToEmail;
                            }
                            else
                            {
                                model.chkSendToEmail.IsChecked = false;
                            }

                            model.chkSendToTelegram.IsChecked = item.SendToTelegram;
                            model.chkSendSMS.IsChecked = item.SendSMS;
                        }
                        // IsInistalState is set to false only after the boxes have taken their
                        // stored values.
                        model.IsInistalState = false;

                        lstAllInstance.Items.Add(model);
                    }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }

        }



        #endregion

        #region btnSelectPath

        /// <summary>
        /// Adds a backup destination for SQL mode. A path that starts with a backslash is treated
        /// as a network share: the credentials dialog must complete, and the host name is cut from
        /// the path. Example: for \\srv01\share\bak, Substring(2) gives srv01\share\bak, whose
        /// first backslash is at index 5, so ServerName is srv01.
        /// </summary>
        private void btnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FolderBrowserDialogEx fbd = new FolderBrowserDialogEx();
                fbd.Description = "انتخاب مسیر :";
                fbd.ShowNewFolderButton = true;
                fbd.ShowEditBox = true;
                fbd.ShowFullPathInEditBox = true;
                fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                SelectPath = null;
                System.Windows.Forms.DialogResult result = fbd.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    SelectPath = fbd.SelectedPath;

                    WinCredentialManagement win = new WinCredentialManagement();
                    // For a share path with no backslash after the host, such as \\srv01, IndexOf
                    // returns -1. Substring then throws, and the catch below reports it.
                    if (fbd.SelectedPath.StartsWith("\\"))
                    {
                        win.ShowDialog();
                        if (win.Completed)
                        {
                            lsbAddress.Items.Add(new DestinationModel
                            {
                                SelectedPath = SelectPath,
                                ServerName = fbd.SelectedPath.Substring(2, fbd.SelectedPath.Substring(2).IndexOf('\\')),
                                UserName = win.txtUserName.Text,
                                Password = win.txtPassword.Text
                            });

                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(SelectPath))
                            lsbAddress.Items.Add(new DestinationModel { SelectedPath = SelectPath });
                        else
                            csGartevelMessageBox.Show("مسیر وارد شده نا معتبر می باشد", "", MessageBoxButton.OK);
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }

        }

        #endregion

        #region selecDestination

        /// <summary>
        /// Removes the selected destination from lsbAddress. When several are selected, only
        /// SelectedItem, the first of them, is removed; when none is selected, nothing happens.
        /// </summary>
        private void MenuDeletePath_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                if (lsbAddress.SelectedItems.Count > 0)
                {
                    int i = lsbAddress.Items.IndexOf(lsbAddress.SelectedItem);
                    lsbAddress.Items.RemoveAt(i);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        #endregion

        #region button start:
        /// <summary>
        /// async void is the form WPF event handlers require. RunNow catches its own exceptions, so
        /// none escape this handler.
        /// </summary>
        private async void btnStart_Click(object sender, RoutedEventArgs e)
        {
            await RunNow();
        }

        /// <summary>
        /// Runs the task now. It checks the account state with the API, reads every control on the
        /// UI thread and validates the inputs for the current mode. It then does the backup,
        /// logging and sending inside Task.Run so the window stays responsive. jobInfo records each
        /// channel as 0 when not requested, 1 when requested and 2 when sent, and it is posted to
        /// the API when the chosen branch finishes without returning early.
        /// </summary>
        private async Task RunNow()
        {
            try
            {
                // Reads the SMS box before the checks; the Gartevel6 branch stores this value.
                bool IsSendSms = chkIsSendSms.IsChecked.GetValueOrDefault();
                // Codes as handled below: 1 continues and refreshes the cached expiry; 2, 3 and 4
                // stop the run; 5 continues only while the cached expiry has not passed; any other
                // value continues with no further check.
                var CheckValue = new ConnectToApi().CheckValidateEmail(ConstantVariable.Email, true);
                if (CheckValue == 1)
                {
                    if (ConstantVariable.IsSaveEventInService)
                        new ServiceLogEvents().WriteEvent(new[] { "ایمیل فعال و دارای اعتبار است" + DateTime.Now.ToString() });
                    var validate = new ConnectToApi().GetExpireDate(ConstantVariable.Email);
                    if (!string.IsNullOrEmpty(validate))
                    {
                        // Caches the expiry value returned by the API so that code 5 can check it
                        // later without a connection.
                        File.WriteAllText(@"C:\BackupService\cfg.dll", validate);
                    }
                }
                if (CheckValue == 2)
                {
                    if (ConstantVariable.IsSaveEventInService)
                        new ServiceLogEvents().WriteEvent(new[] { "ایمیل فعال نیست" + DateTime.Now.ToString() });
                    return;
                }
                else if (CheckValue == 3)
                {
                    if (ConstantVariable.IsSaveEventInService)
                        new ServiceLogEvents().WriteEvent(new[] { "تاریخ اعتبار ایمیل به پایان رسیده است" + DateTime.Now.ToString() });
                    return;
                }
                else if (CheckValue == 4)
                {
                    if (ConstantVariable.IsSaveEventInService)
                        new ServiceLogEvents().WriteEvent(new[] { "ایمیل مجاز به استفاده از نرم افزار نیست" + DateTime.Now.ToString() });
                    return;
                }
                else if (CheckValue == 5)
                {
                    if (ConstantVariable.IsSaveEventInService)
                        new ServiceLogEvents().WriteEvent(new[] { "جهت اعتبار سنجی ایمیل سیستم به اینترنت دسترسی نداشت" + DateTime.Now.ToString() });


                    // The cached file's first line must be a tick count, and the run goes on only
                    // while DateTime.Now.Ticks is at or below it. A missing file stops the run. A
                    // first line that is not a number makes long.Parse throw into the catch below.
                    if (File.Exists(@"C:\BackupService\cfg.dll"))
                    {
                        var ActiveTime = File.ReadAllLines(@"C:\BackupService\cfg.dll")[0];
                        if (DateTime.Now.Ticks <=
                            long.Parse(ActiveTime))
                        {
                            // با لایسنس آفلاین کار کند
                        }
                        else
                            return;
                    }
                    else
                        return;
                }
                // All control values are read here, before Task.Run, because WPF controls may only
                // be touched from the thread that created them. Inside the worker, the code goes
                // through Dispatcher.Invoke for that.
                JobInfo jobInfo = new JobInfo();
                string sourceGartevel6Path = txbPathGartevel6.Text.Trim();
                var destinationGartevel6Path = new DestinationModel
                {
                    SelectedPath = txbDestinationGartevel6.Text.Trim(),
                    ServerName = txbServer.Text.Trim(),
                    UserName = txbUserName.Text.Trim(),
                    Password = txbPassword.Text.Trim()
                };
                jobInfo.BackupPath = destinationGartevel6Path.SelectedPath;
                var taskTitle = txbTaskName.Text.Trim();
                var serverName = txbServerName.Text.Trim();

                // A checked mode box means Gartevel6 mode, and jobInfo.BackupType is true. An
                // unchecked or indeterminate box means SQL mode, and BackupType is false.
                var isBackupFromGartevel = ChkIsBackupFromGartevel.IsChecked;
                if (isBackupFromGartevel == true)
                    jobInfo.BackupType = true;
                else
                    jobInfo.BackupType = false;
                var chkSendToServer = chkWouldYouWantSendTOServer.IsChecked;
                var chkSendToTelegram = chkWouldYouWantSendTOTelegtram.IsChecked;
                var chkSendToEmail = chkWouldYouWantSendTOEmail.IsChecked;
                var chkSchedule = chkUseSchedule.IsChecked;
                // Reads the same SMS box as IsSendSms above; the SQL branch stores this copy.
                bool isSendSms = chkIsSendSms.IsChecked.GetValueOrDefault();
                if (chkSchedule == true)
                    jobInfo.Schedule = true;
                else
                    jobInfo.Schedule = false;

                List<DatabaseModel> selectedDatabases = null;
                // Each row becomes a DatabaseModel and also a SendBackupModel with its four
                // channel flags for jobInfo. With no rows, jobInfo's list is left unset.
                if (lstAllInstance.Items.Count > 0)
                {
                    selectedDatabases = lstAllInstance.Items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel
                    {
                        TitleDatabase = y?.txbInstaceName.Text,
                        SelectedDatabase = y?.chkSendToserver.IsChecked == true,
                        SendToTelegram = y?.chkSendToTelegram.IsChecked == true,
                        SendToEmail = y?.chkSendToEmail.IsChecked == true,
                        SendSMS = y.chkSendSMS.IsChecked.GetValueOrDefault()
                    }).ToList();
                    jobInfo.SendDatabaseBackupModel = selectedDatabases.Select(m => new SendBackupModel()
                    {
                        SendToServer = m.SelectedDatabase,
                        SendToEmail = m.SendToEmail,
                        SendToTelegram = m.SendToTelegram,
                        IsSendSms = m.SendSMS
                    }).ToList();
                }
                else
                    selectedDatabases = new List<DatabaseModel>();

                // Validation depends on the mode. Gartevel6 needs a source and a destination path;
                // SQL needs a server name, at least one database row and at least one destination.
                // On failure a message is shown, and the method returns before the loading
                // indicator appears.
                if (isBackupFromGartevel.GetValueOrDefault())
                {
                    if (string.IsNullOrEmpty(sourceGartevel6Path) || string.IsNullOrEmpty(destinationGartevel6Path.SelectedPath))
                    {
                        csGartevelMessageBox.Show(" .لطفا تمام موارد را وارد کنید", "", MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(serverName) ||
                        lstAllInstance.Items.Count == 0 ||
                        lsbAddress.Items.Count == 0)
                    {

                        csGartevelMessageBox.Show(" .یرای گرفتن فایل پشتیبان باید تمام موارد زیر را وارد کنید", "", MessageBoxButton.OK);
                        return;
                    }
                }
                // The loading indicator replaces the start button until the work ends. Both the
                // normal path and the catch restore them.
                LoadingGif.Visibility = Visibility.Visible;
                btnStart.Visibility = Visibility.Hidden;
                await Task.Run(async () =>
                {
                    // LoadSetting supplies SendReportToTelegram, which is passed on to the backup
                    // and send calls.
                    var setting = new DatabaseServices().LoadSetting(true);
                    if (isBackupFromGartevel.GetValueOrDefault())
                    {
                        var sendToServerIsSuccessful = false;
                        var sendToEmailIsSuccessful = false;
                        var sendToTelegramIsSuccessful = false;

                        // The Gartevel6 branch saves a log entry and the task's current settings
                        // before the backup starts. It passes false as the SQL flag together with
                        // empty credentials and an empty destination list.
                        new DatabaseServices().SaveLog(false, sourceGartevel6Path, destinationGartevel6Path.SelectedPath, DateTime.Now, true, new List<SizeFileModel>(), new List<string>(), taskTitle, new List<DestinationModel>());
                        new DatabaseServices().EditTask(false, TaskID, taskTitle, string.Empty, string.Empty,
                            string.Empty, selectedDatabases, new List<DestinationModel>(), sourceGartevel6Path, destinationGartevel6Path, chkSendToServer.GetValueOrDefault(), chkSendToEmail.GetValueOrDefault(), chkSendToTelegram.GetValueOrDefault(), chkSchedule.GetValueOrDefault(), TimeControl.GetTime(), IsSendSms);

                        var backupName = new BackupAndCompressGartevel6().GetGartevel6BackupName(sourceGartevel6Path);
                        jobInfo.BackupName = backupName;
                        // An empty zip path means the backup failed. The message is shown on the
                        // UI thread, and the return leaves only this lambda, so SendJobInfo is
                        // skipped but the code after the await still runs.
                        var zipPath = new BackupAndCompressGartevel6().BackupAndCompressFiles(sourceGartevel6Path, destinationGartevel6Path, backupName, setting.SendReportToTelegram, true, jobInfo);
                        if (string.IsNullOrEmpty(zipPath))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                csGartevelMessageBox.Show("عملیات پشتیبان گیری با شکست مواجه شد ", "", MessageBoxButton.OK);
                            });
                            return;
                        }

                        // ServiceRestart is raised only when the Windows service reports Running;
                        // otherwise it keeps its previous value.
                        if (new WindowsService().GetServiceStatus() == System.ServiceProcess.ServiceControllerStatus.Running)
                            ConstantVariable.ServiceRestart = true;
                        // Gartevel6 sends one backup entry, marked IsGartevel6.
                        var backup = new List<SendBackupModel>
                        { new SendBackupModel {ZipPath = zipPath, BackupName = backupName,IsGartevel6  = true}
                        };

                        // The channels are tried in turn: server, then email, then Telegram. A
                        // failure on one does not stop the next, and all outcomes are reported
                        // afterwards.
                        if (chkSendToServer == true)
                        {
                            // Status 1 is written before the attempt and raised to 2 only on
                            // success, so a failed send leaves 1 in jobInfo.
                            jobInfo.SendBackupToServer = 1;
                            // The task's custom SMS text and stored token are read on every run
                            // and passed to the server upload.
                            var customSMS = new DatabaseServices().GetCustomMessage(TaskID);
                            var token = new DatabaseServices().GetToken(TaskID);
                            sendToServerIsSuccessful = new SendBackupManager().SendToServer(backup
                                , ConstantVariable.Email, setting.SendReportToTelegram, jobInfo, true, true, customSMS, token);
                            if (sendToServerIsSuccessful)
                            {
                                jobInfo.SendBackupToServer = 2;
                            }
                        }
                        else
                        {
                            jobInfo.SendBackupToServer = 0;
                        }

                        if (chkSendToEmail == true)
                        {
                            jobInfo.SendBackupToEmail = 1;
                            var message = "فایل پشتیبان را میتوانید از قسمت ضمیمه دانلود کنید";
                            sendToEmailIsSuccessful = new SendBackupManager().SendToEmail(message
                                , backup, setting.SendReportToTelegram, jobInfo, true);
                            if (sendToEmailIsSuccessful)
                            {
                                jobInfo.SendBackupToEmail = 2;
                            }
                        }
                        else
                        {
                            jobInfo.SendBackupToEmail = 0;
                        }

                        if (chkSendToTelegram == true)
                        {
                            jobInfo.SendBackupToTelegram = 1;
                            // Telegram receives only the zip path, not the SendBackupModel entry.
                            sendToTelegramIsSuccessful = new SendBackupManager().SendToTelegram(new List<string>() { zipPath }

                                , true);
                            if (sendToTelegramIsSuccessful)
                            {
                                jobInfo.SendBackupToTelegram = 2;
                            }
                        }
                        else
                        {
                            jobInfo.SendBackupToTelegram = 0;
                        }

                        // In this branch the server channel reports only a failure, while email
                        // and Telegram report both outcomes.
                        if (chkSendToServer == true)
                        {
                            if (!sendToServerIsSuccessful)
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به سرور با شکست مواجه شد", "", MessageBoxButton.OK);
                                });
                        }

                        if (chkSendToEmail == true)
                        {
                            if (!sendToEmailIsSuccessful)
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به ایمیل با شکست مواجه شد", "", MessageBoxButton.OK);
                                });
                            else this.Dispatcher.Invoke(() =>
                            {
                                csGartevelMessageBox.Show("ارسال فایل به ایمیل با موفقیت انجام شد", "", MessageBoxButton.OK);
                            });
                        }

                        if (chkSendToTelegram == true)
                        {
                            if (!sendToTelegramIsSuccessful)
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به تلگرام با شکست مواجه شد", "", MessageBoxButton.OK);
                                });
                            else
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به تلگرام با موفقیت انجام شد", "", MessageBoxButton.OK);
                                });
                        }
                        // With DeleteTempData set, the zip is removed after all send attempts,
                        // whether or not they succeeded.
                        if (ConstantVariable.DeleteTempData)
                        {
                            File.Delete(zipPath);
                        }
                    }
                    else
                    {
                        var sendToServerIsSuccessful = false;
                        var sendToEmailIsSuccessful = false;
                        var sendToTelegramIsSuccessful = false;
                        // lsbAddress is read through Dispatcher.Invoke because this code runs on a
                        // pool thread. Items that are not DestinationModel would become null
                        // entries through the as cast.
                        var listAddress = this.Dispatcher.Invoke(() => lsbAddress.Items.Cast<object>().Select(item => item as DestinationModel).ToList());
                        new DatabaseServices().SaveLog(true, null, null, DateTime.Now, true, new List<SizeFileModel>(), selectedDatabases.Select(y => y.TitleDatabase).ToList(), taskTitle, listAddress);
                        // Stores the SQL task with the Gartevel6 fields blanked and the task-level
                        // send flags false. The per-database flags in selectedDatabases carry the
                        // channel choices instead.
                        new DatabaseServices().EditTask(isBackupFromGartevel == false, TaskID, taskTitle, NameServer, UserName, Password, selectedDatabases, listAddress, string.Empty, new DestinationModel(), false, false, false, chkSchedule.GetValueOrDefault(), TimeControl.GetTime(), isSendSms);
                        // Create builds the backups for the stored task, using a Persian-calendar
                        // date of now. Each returned entry carries its own SendToServer,
                        // SendToEmail and SendToTelegram flags.
                        var backups = new BackupAndCompressSql().Create(TaskID, new PersianDate().ChangeToPersianDate(DateTime.Now), setting.SendReportToTelegram, jobInfo, true);
                        if (new WindowsService().GetServiceStatus() == System.ServiceProcess.ServiceControllerStatus.Running)
                            ConstantVariable.ServiceRestart = true;

                        // A failed backup shows a message but does not return. The send calls
                        // below then receive empty filtered lists.
                        if (backups.Count == 0)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                csGartevelMessageBox.Show("عملیات پشتیبان گیری با شکست مواجه شد", "", MessageBoxButton.OK);
                            });
                        }

                        var customSMS = new DatabaseServices().GetCustomMessage(TaskID);
                        var token = new DatabaseServices().GetToken(TaskID);
                        // Each channel receives only the entries flagged for it, and all three
                        // calls run even when their list is empty.
                        sendToServerIsSuccessful = new SendBackupManager().SendToServer(backups.Where(y => y.SendToServer).ToList()
                            , ConstantVariable.Email, setting.SendReportToTelegram, jobInfo, true, true, customSMS, token);
                        var message = "فایل پشتیبان را میتوانید از قسمت ضمیمه دانلود کنید";
                        sendToEmailIsSuccessful = new SendBackupManager().SendToEmail(message
                            , backups.Where(y => y.SendToEmail).ToList(), setting.SendReportToTelegram, jobInfo, true);
                        sendToTelegramIsSuccessful = new SendBackupManager().SendToTelegram(backups.Where(y => y.SendToTelegram)
                            .Select(y => y.ZipPath).ToList(), true);
                        // When DeleteTempData is set, TempData under the working directory is
                        // removed with all its contents after sending.
                        string originPath = Path.Combine(Environment.CurrentDirectory, "TempData");
                        if (ConstantVariable.DeleteTempData)
                        {
                            Directory.Delete(originPath, true);
                        }
                        // Outcomes are reported only for channels that at least one backup asked
                        // for, so a run with no flagged entries shows no send messages.
                        if (backups.Any(y => y.SendToServer))
                        {
                            if (!sendToServerIsSuccessful)
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به سرور با شکست مواجه شد", "", MessageBoxButton.OK);
                                });
                            else
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به سرور با موفقیت انجام شد", "", MessageBoxButton.OK);
                                });
                            }
                        }

                        if (backups.Any(y => y.SendToEmail))
                        {
                            if (!sendToEmailIsSuccessful)
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به ایمیل با شکست مواجه شد", "", MessageBoxButton.OK);
                                });
                            else this.Dispatcher.Invoke(() =>
                            {
                                csGartevelMessageBox.Show("ارسال فایل به ایمیل با موفقیت انجام شد", "", MessageBoxButton.OK);
                            });
                        }

                        if (backups.Any(y => y.SendToTelegram))
                        {
                            if (!sendToTelegramIsSuccessful)
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به تلگرام با شکست مواجه شد", "", MessageBoxButton.OK);
                                });
                            else
                                this.Dispatcher.Invoke(() =>
                                {
                                    csGartevelMessageBox.Show("ارسال فایل به تلگرام با موفقیت انجام شد", "", MessageBoxButton.OK);
                                });
                        }
                    }
                    // Reached only when the branch above completes without returning early.
                    SendJobInfo(jobInfo);
                });



                // Back on the UI thread after the await. The newest log row is added to the shared
                // log manager, and the progress bar gets the account's total space minus the value
                // from GetRemainingSpaceUserAndPercentage.
                var lastLog = new DatabaseServices().GetLastIDAddDateFromLog();
                ConstantVariable.LogManager.AddLog(new HistoryModel() { BackupDate = lastLog.BackupDate, HistoryID = lastLog.HistoryID, Status = lastLog.Status });
                ConstantVariable.LogManager.GetPercentagProcessBar((new SpaceCapacityManagerClass().GetSpace(ConstantVariable.Email)) - (new SpaceCapacityManagerClass().GetRemainingSpaceUserAndPercentage(ConstantVariable.Email)));
                // The await resumes on the UI context, so this Invoke runs inline. It hides the
                // indicator and shows the start button again.
                btnStart.Dispatcher.Invoke(() =>
                {
                    LoadingGif.Visibility = Visibility.Hidden;
                    btnStart.Visibility = Visibility.Visible;
                });
            }
            catch (Exception ex)
            {
                // An exception thrown inside the worker lambda surfaces again at the await and
                // ends here, where the start button is restored.
                ClassExceptions.exception(ex, "");
                ActiveStartEvent = true;
                LoadingGif.Visibility = Visibility.Hidden;
                btnStart.Visibility = Visibility.Visible;
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// The post runs on a pool thread and is not awaited. RunNow does not wait for it, and an
        /// exception inside it never reaches RunNow's catch.
        /// </summary>
        private void SendJobInfo(JobInfo jobInfo)
        {

            Task.Run(() =>
            {
                var con = new ConnectToApi();
                con.SendJobInfo(ConstantVariable.Email, jobInfo);
            });
        }

        #endregion
        #region btnsave:
        /// <summary>
        /// Saves the controls into the stored task without running it. The fields of the mode not
        /// in use are blanked first, so the stored task holds only one mode's settings. The save
        /// happens only if IsExistThisTask finds the task.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sourceGartevel6Path = txbPathGartevel6.Text.Trim();
                var destinationGartevel6Path = new DestinationModel
                {
                    SelectedPath = txbDestinationGartevel6.Text.Trim(),
                    ServerName = txbServer.Text.Trim(),
                    UserName = txbUserName.Text.Trim(),
                    Password = txbPassword.Text.Trim()
                };
                var taskTitle = txbTaskName.Text.Trim();
                var serverName = txbServerName.Text.Trim();
                var chkSendToServer = chkWouldYouWantSendTOServer.IsChecked;
                var chkSendToTelegram = chkWouldYouWantSendTOTelegtram.IsChecked;
                var chkSendToEmail = chkWouldYouWantSendTOEmail.IsChecked;
                var chkSchedule = chkUseSchedule.IsChecked;
                var isBackupFromGartevel = ChkIsBackupFromGartevel.IsChecked;
                // Read before the Gartevel6 branch clears lstAllInstance, because in SQL mode the
                // task-level SMS flag comes from the first database row.
                var propertyDatabaseList = lstAllInstance.Items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel
                { SendSMS = y.chkSendSMS.IsChecked.GetValueOrDefault() }).ToList();
                // Example: in SQL mode with rows whose SMS boxes are false, then true, the first
                // row gives false. With no rows, FirstOrDefault gives null, and GetValueOrDefault
                // later turns that into false.
                var isSendSMS = isBackupFromGartevel.GetValueOrDefault() ? chkIsSendSms.IsChecked : propertyDatabaseList.FirstOrDefault()?.SendSMS;
                if (isBackupFromGartevel.GetValueOrDefault())
                {
                    lstAllInstance.Items.Clear();
                    lsbAddress.Items.Clear();
                    UserName = "";
                    Password = "";
                    NameServer = "";
                }
                else
                {
                    sourceGartevel6Path = "";
                    // The destination becomes null in SQL mode, which is why the check below uses
                    // the null-conditional.
                    destinationGartevel6Path = null;
                    chkSendToServer = false;
                    chkSendToTelegram = false;
                    chkSendToEmail = false;
                }


                List<DatabaseModel> selectedDatabases = null;
                List<DestinationModel> dest = null;
                if (lstAllInstance.Items.Count > 0)
                {
                    selectedDatabases = lstAllInstance.Items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel
                    { TitleDatabase = y?.txbInstaceName.Text, SelectedDatabase = y?.chkSendToserver.IsChecked == true, SendToTelegram = y?.chkSendToTelegram.IsChecked == true, SendToEmail = y?.chkSendToEmail.IsChecked == true, SendSMS = y.chkSendSMS.IsChecked.GetValueOrDefault() }).ToList();
                }
                else
                    selectedDatabases = new List<DatabaseModel>();
                // lsbAddress items are cast to DestinationModel. In Gartevel6 mode the list was
                // just cleared, so dest is empty.
                dest = lsbAddress.Items.Count > 0 ? lsbAddress.Items.Cast<DestinationModel>().ToList() : new List<DestinationModel>();

                if (isBackupFromGartevel.GetValueOrDefault())
                {
                    if (string.IsNullOrEmpty(sourceGartevel6Path) || string.IsNullOrEmpty(destinationGartevel6Path?.SelectedPath))
                    {
                        csGartevelMessageBox.Show(" .لطفا تمام موارد را وارد کنید", "", MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(serverName) ||
                        lstAllInstance.Items.Count == 0 ||
                        lsbAddress.Items.Count == 0)
                    {
                        csGartevelMessageBox.Show(" .یرای گرفتن فایل پشتیبان باید تمام موارد زیر را وارد کنید", "", MessageBoxButton.OK);
                        return;
                    }
                }


                // A schedule that is switched on must have a time; a null GetTime blocks the save.
                if (chkSchedule == true && TimeControl.GetTime() == null)
                {
                    csGartevelMessageBox.Show("  .به فیلد زمانبندی زمان اختصاص دهید و یا آن را غیر فعال کنید", "", MessageBoxButton.OK);
                    return;
                }

                if (new DatabaseServices().IsExistThisTask(TaskID, true))
                {
                    // The first argument is true for SQL mode. In Gartevel6 mode, the cleared
                    // credentials and lists are saved as empty.
                    new DatabaseServices().EditTask(isBackupFromGartevel == false, TaskID, taskTitle, NameServer, UserName, Password, selectedDatabases, dest, sourceGartevel6Path, destinationGartevel6Path, chkSendToServer.GetValueOrDefault(), chkSendToEmail.GetValueOrDefault(), chkSendToTelegram.GetValueOrDefault(), chkSchedule.GetValueOrDefault(), TimeControl.GetTime(), isSendSMS.GetValueOrDefault());
                    csGartevelMessageBox.Show("وظیفه ویرایش شد", "", MessageBoxButton.OK);
                }
                else
                    csGartevelMessageBox.Show("وظیفه یافت نشد", "", MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
        #endregion

        #region btnselectpathGartevel6

        /// <summary>
        /// Picks the Gartevel6 source folder, accepted only if it contains RAZ.DAT. Otherwise the
        /// text box is cleared and a message is shown. Cancel leaves SelectPath null, so the text
        /// box keeps its value.
        /// </summary>
        private void btnSelectPathGartevel6_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectPath = null;
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.Description = "Dialog Title";
                fbd.ShowNewFolderButton = false;
                fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                {
                    if (File.Exists(fbd.SelectedPath + @"\" + "RAZ.DAT"))
                    {
                        SelectPath = fbd.SelectedPath;
                    }
                    else
                    {
                        txbPathGartevel6.Text = "";
                        csGartevelMessageBox.Show(" .آدرس انتخاب شده حاوی فایل های آسان نیست", "", MessageBoxButton.OK);
                    }
                }

                if (!string.IsNullOrEmpty(SelectPath))
                {
                    txbPathGartevel6.Text = SelectPath;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }

        }
        #endregion

        #region btnselectdestinationasan6

        /// <summary>
        /// Picks the Gartevel6 destination. Like btnSelectPath_Click, it also adds the path to
        /// lsbAddress, then copies the server, user and password boxes from the last item in that
        /// list. Example: choosing D:\Bak adds a local entry with no credentials, so the three
        /// boxes receive null, which a TextBox shows as empty.
        /// </summary>
        private void btnSelecDestinationGartevel6_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FolderBrowserDialogEx fbd = new FolderBrowserDialogEx();
                fbd.Description = "انتخاب مسیر";
                fbd.ShowNewFolderButton = true;
                fbd.ShowEditBox = true;
                fbd.ShowFullPathInEditBox = true;
                fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                SelectPath = null;
                // Any result other than Cancel is accepted, and SelectPath takes whatever path the
                // dialog reports.
                if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                {
                    SelectPath = fbd.SelectedPath;

                }
                if (!(string.IsNullOrEmpty(SelectPath)))
                {
                    WinCredentialManagement win = new WinCredentialManagement();
                    if (fbd.SelectedPath.StartsWith("\\"))
                    {
                        win.ShowDialog();
                        if (win.Completed)
                        {
                            lsbAddress.Items.Add(new DestinationModel
                            {
                                SelectedPath = SelectPath,
                                ServerName = fbd.SelectedPath.Substring(2, fbd.SelectedPath.Substring(2).IndexOf('\\')),
                                UserName = win.txtUserName.Text,
                                Password = win.txtPassword.Text
                            });
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(SelectPath))
                            lsbAddress.Items.Add(new DestinationModel { SelectedPath = SelectPath });
                        else
                            csGartevelMessageBox.Show("مسیر وارد شده نا معتبر می باشد", "", MessageBoxButton.OK);
                    }
                    // The destination text is set even when a share's credentials dialog did not
                    // complete. In that case the boxes below take the credentials of whichever
                    // item was already last in the list, if there is one.
                    txbDestinationGartevel6.Text = SelectPath;
                    if (lsbAddress.Items.Count != 0)
                    {
                        var m = lsbAddress.Items[lsbAddress.Items.Count - 1] as DestinationModel;
                        txbServer.Text = m.ServerName;
                        txbUserName.Text = m.UserName;
                        txbPassword.Text = m.Password;
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
        #endregion

        #region ChkIsBackupFromGartevel:
        /// <summary>
        /// Switches to Gartevel6 mode. If any SQL input is present, EditTask stores it first. The
        /// task is then reread, and if it is stored as a Gartevel6 task, its saved values fill the
        /// Gartevel6 fields. In both cases every SQL field and credential is cleared, and a task
        /// stored as SQL gets empty Gartevel6 fields.
        /// </summary>
        private void ChkIsBackupFromGartevel_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                grdBackupfromGartevel6.Visibility = Visibility.Visible;
                grdConnectToServer.Visibility = Visibility.Collapsed;
                grdSelectDatabase.Visibility = Visibility.Collapsed;
                grdSelectPath.Visibility = Visibility.Collapsed;
                if (ConstantVariable.TurnServerOff) chkWouldYouWantSendTOServer.Visibility = Visibility.Collapsed;
                if (ConstantVariable.TurnEmailOff) chkWouldYouWantSendTOEmail.Visibility = Visibility.Collapsed;
                if (ConstantVariable.TurnTelegramOff) chkWouldYouWantSendTOTelegtram.Visibility = Visibility.Collapsed;
                ChkIsBackupFromGartevel.Content = "GARTEVEL6";
                // Saving before GetTask means the reread below sees what was on screen.
                if (!string.IsNullOrEmpty(txbServerName.Text.Trim()) || lstAllInstance.Items.Count > 0 || lsbAddress.Items.Count > 0)
                {
                    EditTask();
                }
                // If GetTask returns null, reading IsBackupFromSql throws, and the catch below
                // reports it.
                var taskmodle = new DatabaseServices().GetTask(TaskID);
                if (!taskmodle.IsBackupFromSql)
                {
                    chkWouldYouWantSendTOEmail.IsChecked = taskmodle.Gartevel6SendTOEmail;
                    chkWouldYouWantSendTOServer.IsChecked = taskmodle.Gartevel6SendTOServer;
                    chkWouldYouWantSendTOTelegtram.IsChecked = taskmodle.Gartevel6SendToTelegram;
                    txbDestinationGartevel6.Text = taskmodle.DestinationPathBackupFromApp?.SelectedPath;
                    txbServer.Text = taskmodle.DestinationPathBackupFromApp?.ServerName;
                    txbUserName.Text = taskmodle.DestinationPathBackupFromApp?.UserName;
                    txbPassword.Text = taskmodle.DestinationPathBackupFromApp?.Password;
                    txbPathGartevel6.Text = taskmodle.SourcePathBackupFromApp;
                    chkUseSchedule.IsChecked = taskmodle.HasSchedule;
                    // A null stored time leaves the picker's current time in place.
                    if (taskmodle.ScheduleTime != null)
                        TimeControl.SetTime(taskmodle.ScheduleTime);
                    txbServerName.Text = "";
                    lstAllSelectedDatabase.Items.Clear();
                    lsbAddress.Items.Clear();
                    lstSelectedDatabase = new List<string>();
                    lstAllInstance.Items.Clear();
                    UserName = "";
                    NameServer = "";
                    Password = "";
                }
                else
                {
                    chkWouldYouWantSendTOEmail.IsChecked = false;
                    chkWouldYouWantSendTOServer.IsChecked = false;
                    chkWouldYouWantSendTOTelegtram.IsChecked = false;
                    txbDestinationGartevel6.Text = "";
                    txbPathGartevel6.Text = "";
                    chkUseSchedule.IsChecked = false;
                    TimeControl.ClearTime();
                    txbServerName.Text = "";
                    lstAllSelectedDatabase.Items.Clear();
                    lsbAddress.Items.Clear();
                    lstSelectedDatabase = new List<string>();
                    lstAllInstance.Items.Clear();
                    UserName = "";
                    NameServer = "";
                    Password = "";
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Writes every control value to the stored task without validation. The mode handlers call
        /// it after the checkbox has toggled, so IsChecked describes the mode being entered. Passed
        /// as EditTask's SQL flag, it therefore marks the mode being left: true when leaving SQL
        /// for Gartevel6, false when leaving Gartevel6 for SQL.
        /// </summary>
        private void EditTask()
        {
            string sourceGartevel6Path = txbPathGartevel6.Text.Trim();
            var destinationGartevel6Path = new DestinationModel
            {
                SelectedPath = txbDestinationGartevel6.Text.Trim(),
                ServerName = txbServer.Text.Trim(),
                UserName = txbUserName.Text.Trim(),
                Password = txbPassword.Text.Trim()
            };
            var taskTitle = txbTaskName.Text.Trim();
            var serverName = txbServerName.Text.Trim();
            var chkSendToServer = chkWouldYouWantSendTOServer.IsChecked;
            var chkSendToTelegram = chkWouldYouWantSendTOTelegtram.IsChecked;
            var chkSendToEmail = chkWouldYouWantSendTOEmail.IsChecked;
            var chkSchedule = chkUseSchedule.IsChecked;
            var isBackupFromGartevel = ChkIsBackupFromGartevel.IsChecked;
            List<DatabaseModel> selectedDatabases = null;
            List<DestinationModel> dest = null;
            if (lstAllInstance.Items.Count > 0)
            {
                selectedDatabases = lstAllInstance.Items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel
                { TitleDatabase = y?.txbInstaceName.Text, SelectedDatabase = y?.chkSendToserver.IsChecked == true, SendToTelegram = y?.chkSendToTelegram.IsChecked == true, SendToEmail = y?.chkSendToEmail.IsChecked == true, SendSMS = y.chkSendSMS.IsChecked.GetValueOrDefault() }).ToList();
            }
            else
                selectedDatabases = new List<DatabaseModel>();
            dest = lsbAddress.Items.Count > 0 ? lsbAddress.Items.Cast<DestinationModel>().ToList() : new List<DestinationModel>();
            // Uses the server name text box here, where btnSave_Click passes NameServer.
            new DatabaseServices().EditTask(ChkIsBackupFromGartevel.IsChecked.GetValueOrDefault(), TaskID, taskTitle, serverName, UserName, Password, selectedDatabases, dest, sourceGartevel6Path, destinationGartevel6Path, chkSendToServer.GetValueOrDefault(), chkSendToEmail.GetValueOrDefault(), chkSendToTelegram.GetValueOrDefault(), chkSchedule.GetValueOrDefault(), TimeControl.GetTime(), chkIsSendSms.IsChecked.GetValueOrDefault());
        }


        /// <summary>
        /// Switches to SQL mode, the reverse of the Checked handler. Gartevel6 input is stored
        /// first if either path is filled. A task stored as SQL then gets its server, credentials,
        /// database rows and destinations restored; any other task leaves every field empty.
        /// </summary>
        private void ChkIsBackupFromGartevel_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                grdBackupfromGartevel6.Visibility = Visibility.Collapsed;
                grdConnectToServer.Visibility = Visibility.Visible;
                grdSelectDatabase.Visibility = Visibility.Visible;
                grdSelectPath.Visibility = Visibility.Visible;
                ChkIsBackupFromGartevel.Content = "SQL SERVER";

                if (!string.IsNullOrEmpty(txbPathGartevel6.Text.Trim()) || !string.IsNullOrEmpty(txbDestinationGartevel6.Text.Trim()))
                    EditTask();
                // As in the Checked handler, a null task from GetTask throws into the catch below.
                var taskmodle = new DatabaseServices().GetTask(TaskID);
                if (taskmodle.IsBackupFromSql)
                {
                    chkWouldYouWantSendTOEmail.IsChecked = false;
                    chkWouldYouWantSendTOServer.IsChecked = false;
                    chkWouldYouWantSendTOTelegtram.IsChecked = false;
                    txbDestinationGartevel6.Text = "";
                    txbPathGartevel6.Text = "";
                    chkUseSchedule.IsChecked = taskmodle.HasSchedule;
                    if (taskmodle.ScheduleTime != null)
                        TimeControl.SetTime(taskmodle.ScheduleTime);
                    txbServerName.Text = taskmodle?.ServerInfo?.ServerName;
                    // Rows are appended to lstAllInstance without clearing it first.
                    if (taskmodle.DatabaseList != null)
                    {
                        foreach (var database in taskmodle.DatabaseList)
                        {
                            var model = new ucSelectedDBInstance(ConstantVariable.FreeVersion, ConstantVariable.GoldVersion, ConstantVariable.SilverVersion);
                            model.txbInstaceName.Text = database.TitleDatabase;
                            // Unlike ShowDataBaseNames, the stored flags are applied as they are,
                            // with no edition or email-config check.
                            model.chkSendToserver.IsChecked = database.SelectedDatabase;
                            model.chkSendToEmail.IsChecked = database.SendToEmail;
                            model.chkSendToTelegram.IsChecked = database.SendToTelegram;
                            model.chkSendSMS.IsChecked = database.SendSMS;
                            lstAllInstance.Items.Add(model);
                        }

                        lstSelectedDatabase = taskmodle.DatabaseList?.Select(y => y.TitleDatabase).ToList();
                    }
                    UserName = taskmodle?.ServerInfo?.UserName;
                    Password = taskmodle?.ServerInfo?.Password;
                    NameServer = taskmodle?.ServerInfo?.ServerName;
                    if (taskmodle.DestinationList != null)
                    {
                        foreach (var item in taskmodle.DestinationList)
                        {
                            lsbAddress.Items.Add(new DestinationModel { SelectedPath = item.SelectedPath, ServerName = item.ServerName, UserName = item.UserName, Password = item.Password });
                        }
                    }
                }
                else
                {
                    chkWouldYouWantSendTOEmail.IsChecked = false;
                    chkWouldYouWantSendTOServer.IsChecked = false;
                    chkWouldYouWantSendTOTelegtram.IsChecked = false;
                    txbDestinationGartevel6.Text = "";
                    txbPathGartevel6.Text = "";
                    chkUseSchedule.IsChecked = false;
                    TimeControl.ClearTime();
                    txbServerName.Text = "";
                    lstAllSelectedDatabase.Items.Clear();
                    lsbAddress.Items.Clear();
                    lstSelectedDatabase = new List<string>();
                    lstAllInstance.Items.Clear();
                    UserName = "";
                    NameServer = "";
                    Password = "";
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }


        #endregion

        #region "CheckboxTime"
        /// <summary>
        /// Attaches the shared TimeControl and shows the date and time panels. A WPF element can
        /// have only one parent, so this relies on the Unchecked handler having detached it.
        /// </summary>
        private void chkUseSchedule_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                dkpSelectedTime.Children.Add(TimeControl);
                stkpDate.Visibility = Visibility.Visible;
                stkpTimeInfo.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void chkUseSchedule_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                // Clearing the children detaches TimeControl so the next check can attach it
                // again. The time is cleared as well, so unchecking discards the chosen time.
                dkpSelectedTime.Children.Clear();
                TimeControl.ClearTime();
                stkpDate.Visibility = Visibility.Collapsed;
                stkpTimeInfo.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
        #endregion


        #region " checkbox sendto Server,Email,Telegram"

        /// <summary>
        /// Confirms the server box only when the machine is online and the edition is not Free.
        /// Otherwise a message is shown and the box keeps its state. Setting IsChecked to true
        /// inside its own Checked event changes nothing, so no second event is raised.
        /// </summary>
        private void chkWouldYouWantSendTOServer_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (new NetworkClass().IsConnectNetwork())
                {

                    if (ConstantVariable.FreeVersion)
                        csGartevelMessageBox.Show("انتقال به سرور در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
                    else
                    {
                        chkWouldYouWantSendTOServer.IsChecked = true;
                    }
                }
                else
                {
                    csGartevelMessageBox.Show(
                                          " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }




        private void chkWouldYouWantSendTOEmail_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                if (new NetworkClass().IsConnectNetwork())
                {
                    if (ConstantVariable.FreeVersion)
                    {
                        csGartevelMessageBox.Show("انتقال به ایمیل در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
                    }
                    else
                    {
                        // With no email configuration the box is turned off, which raises
                        // ChkWouldYouWantSendTOEmail_OnUnchecked. That handler also finds no
                        // config and shows its configuration message.
                        if (new EmailClass().LoadConfig() == null)
                        {
                            chkWouldYouWantSendTOEmail.IsChecked = false;
                        }
                        else
                        {
                            chkWouldYouWantSendTOEmail.IsChecked = true;
                        }
                    }
                }
                else
                {
                    csGartevelMessageBox.Show(
                                          " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void chkWouldYouWantSendTOTelegtram_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                if (new NetworkClass().IsConnectNetwork())
                {

                    if (ConstantVariable.FreeVersion)
                        csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
                    else if (!new ConnectionTelegram().IsConnectTelegram())
                    {
                        // Unchecking here raises ChkWouldYouWantSendTOTelegtram_OnUnchecked, which
                        // shows its connection message because IsConnectTelegram is still false.
                        chkWouldYouWantSendTOTelegtram.IsChecked = false;
                    }
                    else
                    {
                        chkWouldYouWantSendTOTelegtram.IsChecked = true;
                    }
                }
                else
                {
                    csGartevelMessageBox.Show(
                                          " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        #endregion

        #region "chek sendto server,email,telegram unchekced"
        /// <summary>
        /// Clearing the server box also clears the SMS box, because chkIsSendSms_Checked allows SMS
        /// only while server sending is on.
        /// </summary>
        private void ChkWouldYouWantSendTOServer_OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                if (new NetworkClass().IsConnectNetwork())
                {


                    if (ConstantVariable.FreeVersion)
                        csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
                    else
                    {
                        chkWouldYouWantSendTOServer.IsChecked = false;
                        // If the SMS box was checked, this raises chkIsSendSms_Unchecked, which
                        // only sets false again.
                        chkIsSendSms.IsChecked = false;
                    }
                }
                else
                {
                    csGartevelMessageBox.Show(
                                          " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }



        /// <summary>
        /// The event has already unchecked the box. Being offline, on the Free edition or without
        /// an email config only shows a message, and the box stays unchecked in every case.
        /// </summary>
        private void ChkWouldYouWantSendTOEmail_OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                if (new NetworkClass().IsConnectNetwork())
                {

                    if (ConstantVariable.FreeVersion)
                        csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
                    else if (new EmailClass().LoadConfig() == null)
                        csGartevelMessageBox.Show(" .ابتدا از منوی تنظیمات، ایمیل خود را وارد کنید", "", MessageBoxButton.OK);
                    else
                    {
                        chkWouldYouWantSendTOEmail.IsChecked = false;
                    }
                }
                else
                {
                    csGartevelMessageBox.Show(
                                          " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Same structure as the email handler, with the Telegram connection check in place of the
        /// email config check.
        /// </summary>
        private void ChkWouldYouWantSendTOTelegtram_OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                if (new NetworkClass().IsConnectNetwork())
                {

                    if (ConstantVariable.FreeVersion)
                        csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست", "", MessageBoxButton.OK);
                    else if (!new ConnectionTelegram().IsConnectTelegram())
                        csGartevelMessageBox.Show(" .ابتدا از منوی تنظیمات،به تلگرام متصل شوید", "", MessageBoxButton.OK);
                    else
                    {
                        chkWouldYouWantSendTOTelegtram.IsChecked = false;
                    }
                }
                else
                {
                    csGartevelMessageBox.Show(
                                          " .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
        #endregion 


        /// <summary>
        /// Setting false inside Unchecked changes nothing and raises no further event.
        /// </summary>
        private void chkIsSendSms_Unchecked(object sender, RoutedEventArgs e)
        {
            chkIsSendSms.IsChecked = false;
        }

        /// <summary>
        /// SMS is allowed only while server sending is on. Setting false here raises
        /// chkIsSendSms_Unchecked before the message appears.
        /// </summary>
        private void chkIsSendSms_Checked(object sender, RoutedEventArgs e)
        {
            if (chkWouldYouWantSendTOServer.IsChecked.GetValueOrDefault())
            {
                chkIsSendSms.IsChecked = true;
            }
            else
            {
                chkIsSendSms.IsChecked = false;
                csGartevelMessageBox.Show(" جهت ارسال پیامک باید تیک ارسال به سرور زده شده باشد", "", MessageBoxButton.OK);
                return;
            }
        }

        /// <summary>
        /// Opens the custom message window only for a task that is already stored; otherwise
        /// nothing happens. Unlike most handlers here, errors are logged without a message box.
        /// </summary>
        private void btnCustomMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (new DatabaseServices().IsExistThisTask(TaskID, true))
                {
                    var winCustomMessage = new WindowPage.fld_CustomMessage.winCustomMessage(TaskID);
                    winCustomMessage.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    winCustomMessage.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }
    }
}
