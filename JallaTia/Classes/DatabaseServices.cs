/*
 * Wraps the BackupManagerContext store and an XML history file. Every database method opens its
 * own BackupManagerContext in a using block, except that GetTask can also work inside a context
 * handed in by the caller, as EditTask does. Settings live in one Setting row and the user in one
 * User row; tasks own their Databases, Destination and ServerInfo rows through TaskID. Backup
 * history is kept as Log elements under AllLog in the file at ConstantVariable.PathDBLog: SaveLog
 * appends and the Get methods read. Every method catches its exceptions, logs them through
 * ClassExceptions and returns a fallback value; many also show a message box.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;

namespace JallaTia.Classes
{
    /// <summary>
    /// Has no fields, so an instance can be created for a single call and then dropped, as its
    /// callers do.
    /// </summary>
    public class DatabaseServices
    {
        /// <summary>
        /// Returns the single Setting row, inserting SaveSetting's defaults when the table is
        /// empty, or returns null on failure. callFromUI chooses how a failure is reported: with a
        /// message box on the UI thread, or, for the Windows service, in its error log file.
        /// </summary>
        public Setting LoadSetting(bool callFromUI = true)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var setting = dbCon.Setting.FirstOrDefault();
                    if (setting == null)
                    {
                        // SaveSetting commits through its own context, so the second query here
                        // reads the store again and finds the new row. If SaveSetting failed,
                        // setting stays null.
                        SaveSetting();
                        setting = dbCon.Setting.FirstOrDefault();
                    }
                    // The returned row leaves the disposed context, so changes made to it are not
                    // saved; the Edit methods below reopen a context for that.
                    return setting;

                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    // Invoke runs the report on the WPF UI thread, where the message box can be
                    // shown, and waits for it to finish.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        ClassExceptions.exception(ex);
                        csGartevelMessageBox.Show(ex.Message);
                    }
                    );
                }

                else
                {
                    ClassExceptions.exception(ex);
                    // The service path shows nothing and writes only the message text, to the file
                    // named by GetServiceExceptionFilePath(false).
                    new WindowsService()
                        .WriteOnServiceErrorLogFile
                        (new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }

                return null;
            }
        }
        /// <summary>
        /// Changes one flag on the first Setting row and saves it. When no row exists nothing is
        /// written, since only LoadSetting and SaveSetting create one. SendReportToTelegram starts
        /// as false in SaveSetting's row.
        /// </summary>
        public void EditSettingSendReportToTelegram(bool sendReportToTelegram)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var setting = dbCon.Setting.FirstOrDefault();

                    if (setting != null)
                    {
                        setting.SendReportToTelegram = sendReportToTelegram;
                        dbCon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
            }
        }


        /// <summary>
        /// The same single-row update, here for IsSavedLogs, which starts as true.
        /// </summary>
        public void EditSettingSavedLog(bool isSevedLog)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var setting = dbCon.Setting.FirstOrDefault();

                    if (setting != null)
                    {

                        setting.IsSavedLogs = isSevedLog;
                        dbCon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
            }

        }
        /// <summary>
        /// The same single-row update; the argument is stored unchanged as DeleteTempData, which
        /// starts as true.
        /// </summary>
        public void EditSettingForKeepTempData(bool DeleteData)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var setting = dbCon.Setting.FirstOrDefault();

                    if (setting != null)
                    {
                        setting.DeleteTempData
                            = DeleteData;
                        dbCon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
            }

        }
        /// <summary>
        /// The same single-row update, here for SystemShutDown, which starts as false.
        /// </summary>
        public void EditSettingForSystemShutDown(bool SystemShut)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var setting = dbCon.Setting.FirstOrDefault();

                    if (setting != null)
                    {
                        setting.SystemShutDown
                            = SystemShut;
                        dbCon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
            }

        }
        /// <summary>
        /// The same single-row update, here for DeleteOldBackup, which starts as true.
        /// </summary>
        public void EditSettingForDeleteOldBackup(bool IsDelete)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var setting = dbCon.Setting.FirstOrDefault();

                    if (setting != null)
                    {
                        setting.DeleteOldBackup
                            = IsDelete;
                        dbCon.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
            }

        }
        /// <summary>
        /// Unlike the methods above, this writes no Setting field. It sets IsSendSms on every
        /// stored task, recycled ones included, replacing each task's own choice from EditTask;
        /// with no tasks, SaveChanges has nothing to write.
        /// </summary>
        public void EditSettingForIsSendSms(bool IsSendSms)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    // Enumerating the set loads every task into this context, so the changes below
                    // are tracked and written by one SaveChanges.
                    foreach (var task in dbCon.Task)
                    {
                        task.IsSendSms
                            = IsSendSms;
                    }
                    // One SaveChanges writes all tasks together, so a failure stores none of them.
                    dbCon.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
            }

        }
        #region main

        /// <summary>
        /// Adds a new row on every call, whether or not one already exists. LoadSetting calls it
        /// only when the table is empty, and every reader here takes the first row.
        /// </summary>
        public void SaveSetting()
        {
            try
            {
                using (var dbcon = new BackupManagerContext())
                {
                    var setting = new Setting
                    {

                        SendReportToTelegram = false,
                        IsSavedLogs = true,
                        DeleteTempData = true,
                        SystemShutDown = false,
                        DeleteOldBackup=true
                    };
                    dbcon.Setting.Add(setting);

                    dbcon.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
            }
        }

        /// <summary>
        ///  یک تسک خالی در پایگاه داده می سازد
        /// </summary>
        public TaskModel SaveEmptyTask()
        {
            // Returns the saved task row the editor starts from, or null after showing the error.
            // The ID comes from CreateIDForEachTask, which uses a separate context.
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("Save Empty Task", LogsDeveloperManagmentClass.Args());
                using (var dbcon = new BackupManagerContext())
                {
                    // CreateIDForEachTask yields 0 after a failure of its own, so the task would
                    // then be saved with ID 0.
                    int taskId = CreateIDForEachTask();

                    // A new task is a SQL Server task without a schedule, with null lists and an
                    // empty ServerModel. Its title is a fixed prefix followed by the ID.
                    var taskModel = new TaskModel
                    {

                        TaskID = taskId,
                        TaskTitle = "وظیفه شماره " + taskId,
                        IsBackupFromSql = true,
                        DatabaseList = null,
                        Gartevel6SendTOEmail = false,
                        Gartevel6SendTOServer = false,
                        Gartevel6SendToTelegram = false,
                        DestinationList = null,
                        SourcePathBackupFromApp = null,
                        DestinationPathBackupFromApp = null,
                        HasSchedule = false,
                        CreateDate = DateTime.Now,
                        ServerInfo = new ServerModel(),
                        EditDate = null
                    };
                    dbcon.Task.Add(taskModel);

                    dbcon.SaveChanges();
                    return taskModel;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// کدی به وظیفه اضافه می کند
        /// </summary>
        public int CreateIDForEachTask()
        {
            // IDs are one above the highest stored, recycled tasks included. Stored IDs 1, 2 and 5
            // give 6, so an ID freed below the maximum by a deleted task is not reused. An empty
            // table gives 1 and a failure gives 0.
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    if (!dbCon.Task.Any())
                        return 1;
                    else
                    {
                        var max = dbCon.Task.Max(m => m.TaskID);
                        return max + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return 0;
            }
        }
        #endregion
        /// <summary>
        /// بررسی میکند که ایا شناسه تسک مورد نظر وجود دارد یا خیر
        /// </summary>
        public bool IsExistThisTask(int taskId, bool callFromUI = true)
        {
            // Returns false both when no task has this ID and when the query fails. Neither error
            // path shows a message; the service path also writes the service error log.
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    return dbCon.Task.Any(m => m.TaskID == taskId);
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        ClassExceptions.exception(ex);
                    }
                    );
                }

                else
                {
                    ClassExceptions.exception(ex);
                   new WindowsService()
                        .WriteOnServiceErrorLogFile
                        (new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
                return false;
            }
        }
        #region main


        /// <summary>
        /// لیست هدر ها را برمیگرداند
        /// </summary>
        public List<JobModel> LoadAllHeaderTask()
        {
            // Lists the ID, title and TypeSend of every task, recycled ones included, as JobModel
            // rows. The projection runs in the store, so only these columns are read. On failure
            // the returned list is still empty.
            var headerList = new List<JobModel>();


            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    headerList
                        = dbCon.Task.Select(
                            y => new JobModel
                            {
                                ID = y.TaskID,
                                JobTilte = y.TaskTitle,
                                SendServerType = y.TypeSend
                            })
                            .ToList();
                    return headerList;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return headerList;

            }
        }
        #endregion

        /// <summary>
        /// Loads a task with its databases, destinations and server info. With a context from the
        /// caller, as EditTask passes, the entities stay tracked there, so the caller's SaveChanges
        /// writes changes made to them. An ID with no task ends in the catch, with a message box
        /// and null.
        /// </summary>
        public TaskModel GetTask(int taskId, BackupManagerContext dbcon = null)
        {
            try
            {
                if (dbcon != null)
                {
                    var task = dbcon.Task.FirstOrDefault(m => m.TaskID == taskId);
                    // Any followed by ToList runs two queries; a task without rows gets an empty
                    // list, never null.
                    task.DatabaseList = dbcon.Databases.Where(p => p.TaskID == task.TaskID).Any()
                        ? dbcon.Databases.Where(p => p.TaskID == task.TaskID).ToList()
                        : new List<DatabaseModel>();
                    task.DestinationList = dbcon.Destination.Where(m => m.TaskID == task.TaskID).Any()
                        ? dbcon.Destination.Where(m => m.TaskID == task.TaskID).ToList()
                        : new List<DestinationModel>();
                    // ServerInfo is null when the task has no server row.
                    task.ServerInfo = dbcon.ServerInfo.FirstOrDefault(m => m.TaskID == task.TaskID);
                    // With a borrowed context, the first Destination row is attached only for SQL
                    // Server tasks; the own-context path below attaches it for every task.
                    if(task.IsBackupFromSql)
                    task.DestinationPathBackupFromApp =
                        dbcon.Destination.FirstOrDefault(m => m.TaskID == taskId);

                    return task;
                }


                // The own-context path reads the same data, but the entities leave with the
                // disposed context, and changes to them are not saved.
                using (var db = new BackupManagerContext())
                {
                    var task = db.Task.FirstOrDefault(m => m.TaskID == taskId);
                    task.DatabaseList = db.Databases.Where(p => p.TaskID == task.TaskID).Any()
                        ? db.Databases.Where(p => p.TaskID == task.TaskID).ToList()
                        : new List<DatabaseModel>();
                    task.DestinationList = db.Destination.Where(m => m.TaskID == task.TaskID).Any()
                        ? db.Destination.Where(m => m.TaskID == task.TaskID).ToList()
                        : new List<DestinationModel>();
                    task.ServerInfo = db.ServerInfo.FirstOrDefault(m => m.TaskID == task.TaskID);
                    task.DestinationPathBackupFromApp =
                        db.Destination.FirstOrDefault(m => m.TaskID == taskId);

                    return task;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the task's own message when it is non-empty, otherwise
        /// Setting.CustomMessageBase, which is null when there is no Setting row. An unknown task
        /// ID or a failure gives an empty string, with no message box.
        /// </summary>
        public string GetCustomMessage(int taskId)
        {
            try
            {
                using (var dbcon = new BackupManagerContext())
                {
                    var task = dbcon.Task.FirstOrDefault(m => m.TaskID== taskId);
                    if (task != null)
                    {
                        if (string.IsNullOrEmpty(task.CustomMessage) )
                        {
                            var baseData = dbcon.Setting.FirstOrDefault();
                            return baseData?.CustomMessageBase;
                        }
                        else 
                        {
                            return task.CustomMessage;
                        }
                    }
                    return "";
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return "";
            }
        }
        /// <summary>
        /// Makes the same choice as GetCustomMessage, between the task's TokenStr and
        /// Setting.TokenBase.
        /// </summary>
        public string GetToken(int taskId)
        {
            try
            {
                using (var dbcon = new BackupManagerContext())
                {
                    var task = dbcon.Task.FirstOrDefault(m => m.TaskID == taskId);
                    if (task != null)
                    {
                        if (string.IsNullOrEmpty(task.TokenStr))
                        {
                            var baseData = dbcon.Setting.FirstOrDefault();
                            return baseData?.TokenBase;
                        }
                        else
                        {
                            return task.TokenStr;
                        }
                    }
                    return "";
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return "";
            }
        }

        /// <summary>
        /// Returns only tasks whose Recycle is false or null, so a task that was never marked
        /// counts as live. A failure gives null, unlike the empty list from LoadAllHeaderTask.
        /// </summary>
        public List<TaskModel> GetAllTasks()
        {
            try
            {
                using (var dbcon = new BackupManagerContext())
                {
                    var tasks = dbcon.Task.Where(m => m.Recycle == false || m.Recycle == null).ToList();
                    return tasks;
                }
            }
            catch (Exception exception)
            {
                ClassExceptions.exception(exception);
                return null;
            }
        }
        /// <summary>
        /// Returns true once the removal is saved. An unknown ID hands null to Remove, which
        /// throws, so the call ends in the catch and returns false.
        /// </summary>
        public bool DeleteTask(int taskId)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var task = dbCon.Task.FirstOrDefault(m => m.TaskID == taskId);

                    dbCon.Task.Remove(task);
                    dbCon.SaveChanges();

                    return true;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return false;
            }
        }

        #region main
        /// <summary>
        /// Overwrites a stored task with the editor's values inside one context. It uses GetTask
        /// with that context, so the loaded task is tracked and the final SaveChanges writes it.
        /// Returns false when a schedule has no time, when the task is missing, or on failure; the
        /// failure is shown on the UI thread.
        /// </summary>
        public bool EditTask
        (
            bool IsBackupFromSql, int taskId, string taskName, string serverName, string userName, string password,
            List<DatabaseModel> databaseList, List<DestinationModel> AddressList, string SourcePathGartevel6,
            DestinationModel DestinationPethGartevel6, bool SendToServer, bool SendToEmail, bool SendToTelegram,
            bool HasSchedule,
            DateTime? ScheduleTime, bool IsSendSms)
        {
            try
            {
                // The password is masked only when it has text: "secret" is logged as ***, while
                // null or an empty string is logged as it is.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(IsBackupFromSql,
                        taskId, taskName, serverName,
                        userName, string.IsNullOrEmpty(password) ? password : "***", databaseList, AddressList, SourcePathGartevel6, DestinationPethGartevel6,
                        SendToServer, HasSchedule, ScheduleTime));
                });
                // This check comes before any change, so a scheduled task without a time leaves
                // the stored task as it was.
                if (HasSchedule == true && ScheduleTime == null)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        csGartevelMessageBox.Show("لطفا زمان را تنظیم کنید");
                    });
                    return false;
                }
                var databaseNameList = new List<DatabaseModel>();
                var destinationList = new List<DestinationModel>();


                using (var dbcon = new BackupManagerContext())
                {
                    // An unknown ID makes GetTask show its own error and return null, and this
                    // method then returns false.
                    var task = GetTask(taskId, dbcon);
                    if (task != null)
                    {

                        // A SQL Server task's rows are replaced outright. The old Databases and
                        // Destination rows are deleted and saved, the new ones get this TaskID and
                        // are added, and empty lists leave the task with no rows.
                        if (IsBackupFromSql)
                        {
                            var dbList = dbcon.Databases.Where(m => m.TaskID == taskId).ToList();
                            if (dbList != null)
                            {
                                dbcon.Databases.RemoveRange(dbList);
                                // The deletions are saved at once, before any new row is added.
                                dbcon.SaveChanges();
                            }

                            // The caller's objects are changed in place: their TaskID is set
                            // before they are added.
                            foreach (var database in databaseList)
                            {
                                database.TaskID = taskId;
                            }

                            var destList = dbcon.Destination.Where(m => m.TaskID == taskId).ToList();
                            if (destList != null)
                            {
                                dbcon.Destination.RemoveRange(destList);
                                dbcon.SaveChanges();
                            }

                            foreach (var destination in AddressList)
                            {
                                destination.TaskID = taskId;
                            }


                            databaseNameList = databaseList;
                            if (databaseNameList.Count > 0)
                            {
                                dbcon.Databases.AddRange(databaseNameList);
                            }

                            // destinationList is now the caller's AddressList itself, not a copy.
                            destinationList = AddressList;
                            if (destinationList.Count > 0)
                            {
                                dbcon.Destination.AddRange(destinationList);
                            }
                        }

                        // For a folder task, only its first Destination row is removed and its
                        // Databases rows are left as they are. The path is copied to
                        // DestinationPathCredential, and the new destination model gets this
                        // TaskID.
                        if (DestinationPethGartevel6 != null && !IsBackupFromSql)
                        {
                            var prevDestination =
                                dbcon.Destination.FirstOrDefault(m => m.TaskID == taskId);

                            if (prevDestination != null)
                            {
                                dbcon.Destination.Remove(prevDestination);
                                dbcon.SaveChanges();
                            }

                            task.DestinationPathCredential = DestinationPethGartevel6.SelectedPath;
                            DestinationPethGartevel6.TaskID = taskId;
                            task.DestinationPathBackupFromApp = DestinationPethGartevel6;
                        }

                        task.TaskTitle = taskName;
                        task.TaskID = taskId;
                        task.IsBackupFromSql = IsBackupFromSql;

                        // The server row is replaced for both kinds of task, so a folder task,
                        // which ManageTasks gives empty strings, stores an empty server row.
                        var server = dbcon.ServerInfo.FirstOrDefault(m => m.TaskID == taskId);
                        if (server != null)
                        {
                            dbcon.ServerInfo.Remove(server);
                            dbcon.SaveChanges();
                        }

                        // The new row keeps the credentials exactly as given; only the log entry
                        // above masks the password.
                        task.ServerInfo = new ServerModel
                        {
                            TaskID = taskId,
                            Password = password,
                            UserName = userName,
                            ServerName = serverName
                        };


                        task.Gartevel6SendTOEmail = SendToEmail;
                        task.Gartevel6SendTOServer = SendToServer;
                        task.Gartevel6SendToTelegram = SendToTelegram;

                        task.SourcePathBackupFromApp = SourcePathGartevel6;
                        // This is set for every kind of task. A SQL Server task, whose argument is
                        // null, ends with no DestinationPathBackupFromApp, replacing the first
                        // Destination row that GetTask attached.
                        task.DestinationPathBackupFromApp = DestinationPethGartevel6;
                        task.ScheduleTime = ScheduleTime;
                        task.HasSchedule = HasSchedule;

                        // EditDate records the time of this save, while CreateDate stays as
                        // SaveEmptyTask set it.
                        task.EditDate = DateTime.Now;
                        task.IsSendSms = IsSendSms;

                        dbcon.SaveChanges();
                        // The watcher is refreshed only after the save has succeeded.
                        new ServiceFileWatcher().AddFileToTempDirectoryWatcher();

                        return true;
                    }

                    // Reached only when GetTask returned null.
                    return false;
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Appends one backup record as a Log element under the AllLog root of the file at
        /// ConstantVariable.PathDBLog. When the file does not exist it is created with ID 1;
        /// otherwise the new ID is one above the highest. A null list or a malformed file ends in
        /// the catch before the file is saved, so nothing is written, and the error is shown on the
        /// UI thread.
        /// </summary>
        public void SaveLog(bool IsBackupFromSql, string SourcePathBackupFromApp, string DestinationPathBackupFromApp,
            DateTime CreateBackUpTime,
            bool State, List<SizeFileModel> sizefile, List<string> databaseNameList, string TaskName,
            List<DestinationModel> AddressList)
        {
            try
            {
                var xmlFile = ConstantVariable.PathDBLog;
                if (!File.Exists(xmlFile))
                {
                    var xmlDoc = new XmlDocument();
                    var root = xmlDoc.CreateElement("AllLog");
                    xmlDoc.AppendChild(root);
                    var xmlNodeLog = xmlDoc.CreateElement("Log");
                    root.AppendChild(xmlNodeLog);

                    var xmlAttId = xmlDoc.CreateAttribute("ID");
                    xmlAttId.Value = "1";
                    xmlNodeLog.Attributes.Append(xmlAttId);

                    var xmlAttDateTimeCteate = xmlDoc.CreateAttribute("DateTimeCteate");
                    // Only this first record uses the fixed yyyy/MM/dd hh:mm:ss tt format. Later
                    // records use DateTime.ToString() with the current culture, and the readers
                    // below parse both with DateTime.Parse.
                    xmlAttDateTimeCteate.Value = CreateBackUpTime.ToString("yyyy/MM/dd hh:mm:ss tt");
                    xmlNodeLog.Attributes.Append(xmlAttDateTimeCteate);

                    var xmlAttStatus = xmlDoc.CreateAttribute("Status");
                    xmlAttStatus.Value = State.ToString();
                    xmlNodeLog.Attributes.Append(xmlAttStatus);

                    var xmlAttTaskName = xmlDoc.CreateAttribute("TaskName");
                    xmlAttTaskName.Value = TaskName;
                    xmlNodeLog.Attributes.Append(xmlAttTaskName);

                    var xmlAttBackUpMode = xmlDoc.CreateAttribute("IsBackupFromSql");
                    xmlAttBackUpMode.Value = IsBackupFromSql.ToString();
                    xmlNodeLog.Attributes.Append(xmlAttBackUpMode);

                    var xmlNodeFiles = xmlDoc.CreateElement("Files");
                    xmlNodeLog.AppendChild(xmlNodeFiles);

                    // sizefile, databaseNameList and AddressList must not be null; an empty list
                    // gives an empty Files, Databases or Destination element.
                    foreach (var sf in sizefile)
                    {
                        var xmlNodeFile = xmlDoc.CreateElement("File");
                        var xmlFileName = xmlDoc.CreateAttribute("Name");
                        xmlFileName.Value = sf.FileName;
                        xmlNodeFile.Attributes.Append(xmlFileName);

                        var xmlFileSize = xmlDoc.CreateAttribute("Size");
                        xmlFileSize.Value = sf.SizeFile.ToString();
                        xmlNodeFile.Attributes.Append(xmlFileSize);

                        xmlNodeFiles.AppendChild(xmlNodeFile);
                    }

                    var xmlNodeDatabases = xmlDoc.CreateElement("Databases");
                    xmlNodeLog.AppendChild(xmlNodeDatabases);

                    foreach (var dn in databaseNameList)
                    {
                        var xmlNodeDatabase = xmlDoc.CreateElement("Database");
                        var xmlDatabaseName = xmlDoc.CreateAttribute("DatabaseName");
                        xmlDatabaseName.Value = dn;
                        xmlNodeDatabase.Attributes.Append(xmlDatabaseName);

                        xmlNodeDatabases.AppendChild(xmlNodeDatabase);
                    }

                    var xmlNodeDestination = xmlDoc.CreateElement("Destination");
                    xmlNodeLog.AppendChild(xmlNodeDestination);

                    foreach (var de in AddressList)
                    {
                        var xmlNodeAddress = xmlDoc.CreateElement("Address");
                        var xmlNodeFilesAddress = xmlDoc.CreateAttribute("Path");
                        xmlNodeFilesAddress.Value = de.SelectedPath;
                        xmlNodeAddress.Attributes.Append(xmlNodeFilesAddress);

                        xmlNodeDestination.AppendChild(xmlNodeAddress);
                    }

                    // BackupFromDatFile is the element name GetOneLog looks for when it reads the
                    // two app paths back.
                    var xmlNodeBackupFromAppFiles = xmlDoc.CreateElement("BackupFromDatFile");
                    xmlNodeLog.AppendChild(xmlNodeBackupFromAppFiles);

                    var xmlAttDestinationPath = xmlDoc.CreateAttribute("DestinationPath");
                    xmlAttDestinationPath.Value = DestinationPathBackupFromApp;
                    xmlNodeBackupFromAppFiles.Attributes.Append(xmlAttDestinationPath);


                    var xmlAttSourcePath = xmlDoc.CreateAttribute("SourcePath");
                    xmlAttSourcePath.Value = SourcePathBackupFromApp;
                    xmlNodeBackupFromAppFiles.Attributes.Append(xmlAttSourcePath);

                    xmlDoc.Save(xmlFile);
                }
                else
                {
                    var xmlreader = new XmlDocument();
                    xmlreader.Load(xmlFile);

                    // The loop body runs once per AllLog element, which is once for a file written
                    // by this method, and saves the file at its end.
                    var listnodes = xmlreader.SelectNodes("//AllLog");

                    foreach (XmlNode xmlinfo in listnodes)
                    {
                        var idNodeSelect = xmlreader.SelectNodes("//AllLog/Log");
                        var ids = new List<int>();
                        foreach (XmlNode nodeattr in idNodeSelect)
                        {
                            // Every stored ID must be an integer, or int.Parse throws and the
                            // record is not added.
                            var id = int.Parse(nodeattr.Attributes["ID"].Value);
                            ids.Add(id);
                        }

                        // Id of new attribute in end of file
                        var maxId = ids.OrderByDescending(x => x).FirstOrDefault();

                        // Stored IDs 1, 2 and 7 give 8. With no Log elements, FirstOrDefault
                        // yields 0 and the new ID is 1.
                        var currentID = maxId + 1;

                        #region #Creat New Node for add in xmldocument

                        //Creat New Node for add in xmldocument
                        var xmlNodeLog = xmlreader.CreateElement("Log");
                        // The new record goes last in AllLog, which is where
                        // GetLastIDAddDateFromLog looks.
                        xmlinfo.AppendChild(xmlNodeLog);

                        var xmlAttId = xmlreader.CreateAttribute("ID");
                        xmlAttId.Value = currentID.ToString();
                        xmlNodeLog.Attributes.Append(xmlAttId);

                        var xmlAttDateTimeCteate = xmlreader.CreateAttribute("DateTimeCteate");
                        xmlAttDateTimeCteate.Value = CreateBackUpTime.ToString();
                        xmlNodeLog.Attributes.Append(xmlAttDateTimeCteate);

                        var xmlAttStatus = xmlreader.CreateAttribute("Status");
                        xmlAttStatus.Value = State.ToString();
                        xmlNodeLog.Attributes.Append(xmlAttStatus);

                        var xmlAttTaskName = xmlreader.CreateAttribute("TaskName");
                        xmlAttTaskName.Value = TaskName;
                        xmlNodeLog.Attributes.Append(xmlAttTaskName);

                        var xmlAttBackUpMode = xmlreader.CreateAttribute("IsBackupFromSql");
                        xmlAttBackUpMode.Value = IsBackupFromSql.ToString();
                        xmlNodeLog.Attributes.Append(xmlAttBackUpMode);

                        var xmlNodeFiles = xmlreader.CreateElement("Files");
                        xmlNodeLog.AppendChild(xmlNodeFiles);

                        foreach (var sf in sizefile)
                        {
                            var xmlNodeFile = xmlreader.CreateElement("File");
                            var xmlFileName = xmlreader.CreateAttribute("Name");
                            xmlFileName.Value = sf.FileName;
                            xmlNodeFile.Attributes.Append(xmlFileName);

                            var xmlFileSize = xmlreader.CreateAttribute("Size");
                            xmlFileSize.Value = sf.SizeFile.ToString();
                            xmlNodeFile.Attributes.Append(xmlFileSize);

                            xmlNodeFiles.AppendChild(xmlNodeFile);
                        }

                        var xmlNodeDatabases = xmlreader.CreateElement("Databases");
                        xmlNodeLog.AppendChild(xmlNodeDatabases);

                        foreach (var dn in databaseNameList)
                        {
                            var xmlNodeDatabase = xmlreader.CreateElement("Database");
                            var xmlDatabaseName = xmlreader.CreateAttribute("DatabaseName");
                            xmlDatabaseName.Value = dn;
                            xmlNodeDatabase.Attributes.Append(xmlDatabaseName);

                            xmlNodeDatabases.AppendChild(xmlNodeDatabase);
                        }

                        var xmlNodeDestination = xmlreader.CreateElement("Destination");
                        xmlNodeLog.AppendChild(xmlNodeDestination);

                        foreach (var de in AddressList)
                        {
                            var xmlNodeAddress = xmlreader.CreateElement("Address");
                            var xmlNodeFilesAddress = xmlreader.CreateAttribute("Path");
                            xmlNodeFilesAddress.Value = de.SelectedPath;
                            xmlNodeAddress.Attributes.Append(xmlNodeFilesAddress);

                            xmlNodeDestination.AppendChild(xmlNodeAddress);
                        }


                        var xmlNodeBackupFromAppFiles = xmlreader.CreateElement("BackupFromDatFile");
                        xmlNodeLog.AppendChild(xmlNodeBackupFromAppFiles);


                        var xmlAttDestinationPath = xmlreader.CreateAttribute("DestinationPath");
                        xmlAttDestinationPath.Value = DestinationPathBackupFromApp;
                        xmlNodeBackupFromAppFiles.Attributes.Append(xmlAttDestinationPath);


                        var xmlAttSourcePath = xmlreader.CreateAttribute("SourcePath");
                        xmlAttSourcePath.Value = SourcePathBackupFromApp;
                        xmlNodeBackupFromAppFiles.Attributes.Append(xmlAttSourcePath);

                        #endregion

                        xmlreader.Save(xmlFile);
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
            }
        }

        /// <summary>
        /// Describes the record that is the last child of AllLog, which under SaveLog is the one
        /// appended most recently. A missing file gives an empty HistoryModel, and so does a
        /// failure, after the error is shown.
        /// </summary>
        public HistoryModel GetLastIDAddDateFromLog()
        {
            var lastLog = new HistoryModel();

            try
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                });
                var xmlFile = ConstantVariable.PathDBLog;
                if (!File.Exists(xmlFile))
                {
                    return lastLog;
                }

                var lastId = "";
                var xmlreader = new XmlDocument();
                xmlreader.Load(xmlFile);

                var listnodes = xmlreader.SelectNodes("//AllLog");

                foreach (XmlNode xmlinfo in listnodes)
                {
                    // lastId ends as the ID of the last child of the last AllLog element.
                    lastId = xmlinfo.LastChild.Attributes["ID"].Value;
                }

                // With no AllLog element, lastId stays empty and the empty HistoryModel is
                // returned.
                if (!string.IsNullOrEmpty(lastId))
                {
                    foreach (XmlNode xmlinfo in listnodes)
                    {
                        var xmlList = xmlreader.SelectNodes("//AllLog/Log");
                        // Every Log element with that ID is visited; if IDs are duplicated, the
                        // later element's values are kept.
                        foreach (XmlNode xi in xmlList)
                        {
                            if (xi.Attributes["ID"].Value == lastId)
                            {
                                lastLog.BackupDate = DateTime.Parse(xi.Attributes["DateTimeCteate"].Value);
                                lastLog.HistoryID = int.Parse(xi.Attributes["ID"].Value);
                                // A successful record starts as Full Sql and a failed one as Error
                                // Sql. A non-SQL record then becomes Full App on success and stays
                                // Error Sql on failure. Status is first compared with the exact
                                // text True, then parsed with bool.Parse.
                                lastLog.Status = xi.Attributes["Status"].Value == "True"
                                    ? "Full Sql"
                                    : "Error Sql";
                                if (!bool.Parse(xi.Attributes["IsBackupFromSql"].Value) && bool.Parse(xi.Attributes["Status"].Value))
                                {
                                    lastLog.Status = "Full App";
                                }
                                else if (!bool.Parse(xi.Attributes["IsBackupFromSql"].Value) &&
                                         !bool.Parse(xi.Attributes["Status"].Value))
                                {
                                    lastLog.Status = "Error Sql";
                                }

                                lastLog.IsBackupFromSql = bool.Parse(xi.Attributes["IsBackupFromSql"].Value);
                            }
                        }
                    }
                }

                return lastLog;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    ClassExceptions.exception(ex);
                    csGartevelMessageBox.Show(ex.Message);
                }
                );
                return lastLog;
            }
        }

        /// <summary>
        /// Reads every record with the same status labels as GetLastIDAddDateFromLog and returns
        /// the 20 with the highest IDs, highest first. A failure is logged without a message box,
        /// and the records read before it still go into the result.
        /// </summary>
        public List<HistoryModel> Get20Log()
        {
            var logListXml = new List<HistoryModel>();
            try
            {
                var xmlFile = ConstantVariable.PathDBLog;
                if (!File.Exists(xmlFile))
                {
                    return logListXml;
                }

                var xmlreader = new XmlDocument();
                xmlreader.Load(xmlFile);

                var listnodes = xmlreader.SelectNodes("//AllLog");

                foreach (XmlNode xmlRoot in listnodes)
                {
                    // Each child of AllLog must be a Log element carrying ID, Status,
                    // DateTimeCteate and IsBackupFromSql attributes, or reading it throws.
                    var xmlList = xmlRoot.ChildNodes;
                    foreach (XmlNode xmlChild in xmlList)
                    {
                        var history = new HistoryModel();
                        history.HistoryID = int.Parse(xmlChild.Attributes["ID"].Value);
                        history.Status = xmlChild.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql";
                        history.BackupDate = DateTime.Parse(xmlChild.Attributes["DateTimeCteate"].Value);

                        if (!bool.Parse(xmlChild.Attributes["IsBackupFromSql"].Value) && bool.Parse(xmlChild.Attributes["Status"].Value))
                        {
                            history.Status = "Full App";
                        }
                        else if (!bool.Parse(xmlChild.Attributes["IsBackupFromSql"].Value) &&
                                 !bool.Parse(xmlChild.Attributes["Status"].Value))
                        {
                            history.Status = "Error Sql";
                        }

                        logListXml.Add(history);
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }

            // With 25 records of IDs 1 to 25 this returns IDs 25 down to 6; with fewer than 20
            // records it returns all of them.
            return logListXml.OrderByDescending(m => m.HistoryID).Take(20).ToList();
        }

        /// <summary>
        /// Reads and labels records the same way as Get20Log, but returns all of them in file
        /// order. A failure is shown, and the records read before it are returned.
        /// </summary>
        public List<HistoryModel> GetAllLog()
        {
            var logListXml = new List<HistoryModel>();
            try
            {
                var xmlFile = ConstantVariable.PathDBLog;
                if (!File.Exists(xmlFile))
                {
                    return logListXml;
                }

                var xmlreader = new XmlDocument();
                xmlreader.Load(xmlFile);

                var listnodes = xmlreader.SelectNodes("//AllLog");

                foreach (XmlNode xmlRoot in listnodes)
                {
                    var xmlList = xmlRoot.ChildNodes;
                    foreach (XmlNode xmlChild in xmlList)
                    {
                        var history = new HistoryModel();
                        history.HistoryID = int.Parse(xmlChild.Attributes["ID"].Value);
                        history.Status = xmlChild.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql";
                        history.BackupDate = DateTime.Parse(xmlChild.Attributes["DateTimeCteate"].Value);

                        if (!bool.Parse(xmlChild.Attributes["IsBackupFromSql"].Value) && bool.Parse(xmlChild.Attributes["Status"].Value))
                        {
                            history.Status = "Full App";
                        }
                        else if (!bool.Parse(xmlChild.Attributes["IsBackupFromSql"].Value) &&
                                 !bool.Parse(xmlChild.Attributes["Status"].Value))
                        {
                            history.Status = "Error Sql";
                        }

                        logListXml.Add(history);
                    }
                }

                return logListXml;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }

            return logListXml;
        }

        /// <summary>
        /// Fills a Log from the record whose ID text equals LogId exactly, so "7" does not match
        /// "07". With no match or no file, the Log comes back with its initial values; after a
        /// failure it is shown and the partly filled Log is returned.
        /// </summary>
        public Log GetOneLog(string LogId)
        {
            var log = new Log();
            try
            {
                var xmlFile = ConstantVariable.PathDBLog;
                if (!File.Exists(xmlFile))
                {
                    return log;
                }

                var xmlreader = new XmlDocument();
                xmlreader.Load(xmlFile);

                var listnodes = xmlreader.SelectNodes("//AllLog");
                foreach (XmlNode xmlinfo in listnodes)
                {
                    var xmlinfos = xmlinfo.ChildNodes;
                    foreach (XmlNode xi in xmlinfos)
                    {
                        if (xi.Attributes["ID"].Value == LogId)
                        {
                            log.CteateDate = DateTime.Parse(xi.Attributes["DateTimeCteate"].Value);
                            log.Status = bool.Parse(xi.Attributes["Status"].Value);
                            log.LogID = xi.Attributes["ID"].Value;
                            log.TaskName = xi.Attributes["TaskName"].Value;
                            log.IsBackupFromSql = bool.Parse(xi.Attributes["IsBackupFromSql"].Value);
                            // Child elements are matched by name: Files gives file names and
                            // sizes, Databases gives names, Destination gives paths, and
                            // BackupFromDatFile gives the two app paths. Other names are skipped.
                            var xmlList = xi.ChildNodes;
                            foreach (XmlNode xmlNode in xmlList)
                            {
                                if (xmlNode.Name == "Files")
                                {
                                    foreach (XmlNode fileNode in xmlNode.ChildNodes)
                                    {
                                        log.FileSizeAndNameList.Add(new SizeFileModel
                                        {
                                            FileName = fileNode.Attributes["Name"].Value,
                                            SizeFile = long.Parse(fileNode.Attributes["Size"].Value)
                                        });
                                    }
                                }
                                else if (xmlNode.Name == "Databases")
                                {
                                    foreach (XmlNode fileNode in xmlNode.ChildNodes)
                                    {
                                        log.DatabaseNameList.Add(fileNode.Attributes["DatabaseName"].Value);
                                    }
                                }
                                else if (xmlNode.Name == "Destination")
                                {
                                    foreach (XmlNode fileNode in xmlNode.ChildNodes)
                                    {
                                        log.PathFileList.Add(fileNode.Attributes["Path"].Value);
                                    }
                                }

                                else if (xmlNode.Name == "BackupFromDatFile")
                                {
                                    log.DestinationPathAppBackup = xmlNode.Attributes["DestinationPath"].Value;
                                    log.SourcePathAppBackup = xmlNode.Attributes["SourcePath"].Value;
                                }
                            }
                        }
                    }
                }


                return log;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
                return log;
            }
        }

        /// <summary>
        /// Keeps one user row. The first row is overwritten when present; otherwise a row is added
        /// with CreateDate set to now, so CreateDate keeps the time of the first save.
        /// </summary>
        public void SaveUserDetail(int userId, string personName, string email, int roleId, string roleTitle,
            DateTime expireDate,
            bool rememberInformation)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var userModel = dbCon.User.FirstOrDefault();
                    if (userModel != null)
                    {
                        userModel.Email = email;
                        userModel.ExpireDate = expireDate;
                        userModel.FullName = personName;
                        userModel.RememberMe = rememberInformation;
                        userModel.RoleId = roleId;
                        userModel.RoleTitle = roleTitle;
                        userModel.UserId = userId;

                        dbCon.SaveChanges();
                    }
                    else
                    {
                        dbCon.User.Add(
                            new UserModel
                            {
                                Email = email,
                                UserId = userId,
                                CreateDate = DateTime.Now,
                                ExpireDate = expireDate,
                                RoleTitle = roleTitle,
                                FullName = personName,
                                RememberMe = rememberInformation,
                                RoleId = roleId
                            });
                        dbCon.SaveChanges();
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
        /// Returns the first user row, or null when there is none or reading failed, after showing
        /// the error.
        /// </summary>
        public UserModel GetUserInfo()
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var user = dbCon.User.FirstOrDefault();
                    return user;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Collects the tasks that have both a schedule and a time, recycled ones included, each
        /// loaded in full by GetTask through its own context. A GetTask failure adds a null entry,
        /// and a failure of the query returns an empty list after showing the error.
        /// </summary>
        public List<TaskModel> FindScheduleBackup()
        {
            var list = new List<TaskModel>();
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var scheduleTask = dbCon.Task
                        .Where(t => t.HasSchedule == true && t.ScheduleTime != null)
                        .Select(t => t.TaskID).ToList();

                    foreach (var st in scheduleTask)
                    {
                        list.Add(GetTask(st));
                    }

                    return list;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
                return list;
            }
        }

        /// <summary>
        /// Looks only at HasSchedule, so it returns true for a scheduled task without a time, which
        /// FindScheduleBackup skips.
        /// </summary>
        public bool CheckIsExistSchedule()
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {
                    var scheduleTask = dbCon.Task.Any(m => m.HasSchedule);
                    return scheduleTask;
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
        /// TaskID 0 writes the default message and token on the Setting row, and a positive ID
        /// writes the task's own pair. Both values are always written together, null included. A
        /// negative ID, a missing row or a failure returns false.
        /// </summary>
        public bool SaveCustomMessage(string Message,string Token,int TaskID = 0)
        {
            try
            {
                using (var dbCon = new BackupManagerContext())
                {

                    if (TaskID == 0)
                    {
                        var baseData = dbCon.Setting.FirstOrDefault();
                        if (baseData != null)
                        {
                            baseData.CustomMessageBase = Message;
                            baseData.TokenBase = Token;
                            dbCon.SaveChanges();

                            return true;
                        }
                    }
                    else if (TaskID > 0)
                    {
                        var task = dbCon.Task.FirstOrDefault(m => m.TaskID == TaskID);

                        if (task != null)
                        {
                            task.CustomMessage = Message;
                            task.TokenStr = Token;
                            dbCon.SaveChanges();

                            return true;
                        }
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
        /// Returns the default message for taskid 0. For a positive ID it returns the task's own
        /// message, or the default when that is empty. The default is only copied onto the tracked
        /// task for the return and is not saved, as there is no SaveChanges. An unknown ID gives
        /// null and a negative ID an empty string.
        /// </summary>
        public string LoadCustomMessage(int taskid)
        {
            try
            {
                using (var dbcon = new BackupManagerContext())
                {
                    if (taskid == 0)
                    {
                        var data = dbcon.Setting.FirstOrDefault();
                        return data?.CustomMessageBase;
                    }
                    else if (taskid > 0)
                    {
                        var task = dbcon.Task.FirstOrDefault(m => m.TaskID == taskid);
                        if (string.IsNullOrEmpty(task?.CustomMessage) )
                        {
                            // With no Setting row this dereferences null; the catch then shows the
                            // error and the method returns an empty string.
                            if (task != null)
                                task.CustomMessage = dbcon.Setting.FirstOrDefault().CustomMessageBase;
                        }
                        return task?.CustomMessage;
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
            return "";
        }
        /// <summary>
        /// Follows the same rules as LoadCustomMessage, for TokenStr and the default TokenBase.
        /// </summary>
        public string LoadToken(int taskid)
        {
            try
            {
                using (var dbcon = new BackupManagerContext())
                {
                    if (taskid == 0)
                    {
                        var data = dbcon.Setting.FirstOrDefault();
                        return data?.TokenBase;
                    }
                    else if (taskid > 0)
                    {
                        var task = dbcon.Task.FirstOrDefault(m => m.TaskID == taskid);
                        if (string.IsNullOrEmpty(task?.TokenStr))
                        {
                            if (task != null)
                                task.TokenStr = dbcon.Setting.FirstOrDefault().TokenBase;
                        }
                        return task?.TokenStr;
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
            return "";
        }
    }
}
