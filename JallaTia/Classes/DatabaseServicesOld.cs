/*
 * Persistence helpers for a backup tool, covering the MongoDB collections "Setting", "Task" and
 * "User" reached through Database.Current, plus an XML history file at ConstantVariable.PathDBLog.
 * Settings and the user record are each handled as a single document: an empty filter reads or
 * updates whichever document is found first. Tasks are keyed by an integer TaskID that is computed
 * as the current maximum plus one. Each backup run is appended to the XML file as a Log element
 * with its own incrementing ID, and the read methods turn those elements back into HistoryModel or
 * Log objects. Every method catches its own exceptions, records them through ClassExceptions, and
 * returns a fallback value instead of throwing.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;

namespace JallaTia.Classes
{
    /// <summary>
    /// Holds no fields, so each call works directly against Database.Current or the log file;
    /// instances can be created freely without sharing state.
    /// </summary>
    public class DatabaseServicesOld
    {
        /// <summary>
        /// بارگذاری تنظیمات پروژه
        /// در هر صورت اگر تنظیمی وجود نداشت تنظیمات پیش فرض را ثبت میکند
        /// </summary>
        /// <returns></returns>
        public Setting LoadSetting(bool callFromUI)
        {
            // The catch block picks its reporting channel from callFromUI: a message box
            // marshalled onto the WPF dispatcher for UI callers, or the service error log file for
            // background callers.
            try
            {
                // An empty filter matches every document, so FirstOrDefault returns whichever
                // Setting document the driver yields first, or null when the collection is empty.
                var filter = Builders<Setting>.Filter.Empty;
                var settingInfo = Database.Current.GetCollection<Setting>("Setting")
                                          .Find(filter).FirstOrDefault();
                // The first load on a fresh database finds no document, so defaults are inserted
                // and then read back. If SaveSetting itself fails, its own catch reports the error
                // and the second read can still return null.
                if (settingInfo == null)
                {
                    // SaveSetting reports its errors through Application.Current.Dispatcher
                    // whatever value callFromUI has.
                    SaveSetting();
                    settingInfo = Database.Current.GetCollection<Setting>("Setting")
                                          .Find(filter).FirstOrDefault();
                }

                return settingInfo;

            }
            catch (Exception ex)
            {
                // UI callers get the log entry and the message box on the dispatcher thread, so
                // this method can be called from worker threads without touching WPF objects
                // directly.
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    // Background callers skip the message box and write ex.Message to the file
                    // path returned for this callFromUI value, which is false on this branch.
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }

                // A null result means loading failed, so callers must check for it before reading
                // any setting.
                return null;
            }
        }

        /// <summary>
        /// ذخیره سازی تنظیمات ارسال به تلگرام
        /// </summary>
        /// <param name="sendReportToTelegram"></param>
        public void EditSettingSendReportToTelegram(bool sendReportToTelegram)
        {
            try
            {
                // The same empty filter serves both to find the document and as the UpdateOne
                // target, so the update lands on the first Setting document, which is the one
                // LoadSetting returns.
                var filter = Builders<Setting>.Filter.Empty;
                var settingInfo = Database.Current.GetCollection<Setting>("Setting")
                                          .Find(filter).FirstOrDefault();
                // When no settings document exists yet, the call does nothing: no defaults are
                // inserted and no error is raised. Calling LoadSetting first guarantees the
                // document exists.
                if (settingInfo != null)
                {
                    var update = Builders<Setting>.Update
                                                 .Set(y => y.SendReportToTelegram, sendReportToTelegram);
                    // Only SendReportToTelegram changes; the other fields of the document keep
                    // their values.
                    Database.Current.GetCollection<Setting>("Setting").UpdateOne(filter, update);
                }
            }
            catch (Exception ex)
            {
                // The error is reported on the dispatcher so the message box opens on the UI
                // thread even when this method runs on a worker thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }
        }
        /// <summary>
        /// ثبت کردن لاگ در تنظیمات پروژه
        /// </summary>
        /// <param name="isSevedLog"></param>
        public void EditSettingSavedLog(bool isSevedLog)
        {
            try
            {
                // Follows the same read-then-update pattern as EditSettingSendReportToTelegram,
                // but writes IsSavedLogs instead.
                var filter = Builders<Setting>.Filter.Empty;
                var settingInfo = Database.Current.GetCollection<Setting>("Setting")
                                          .Find(filter).FirstOrDefault();
                // Without a stored settings document the flag is silently dropped.
                if (settingInfo != null)
                {
                    var update = Builders<Setting>.Update
                                                 .Set(y => y.IsSavedLogs, isSevedLog);
                    Database.Current.GetCollection<Setting>("Setting").UpdateOne(filter, update);
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }
        }
        /// <summary>
        /// ذحیره کردن حذف دیتابیس های موقت در تنظیمات پروژه
        /// </summary>
        /// <param name="DeleteData"></param>
        public void EditSettingForKeepTempData(bool DeleteData)
        {
            try
            {
                // Follows the same single-document pattern; the DeleteData argument is stored as
                // DeleteTempData.
                var filter = Builders<Setting>.Filter.Empty;
                var settingInfo = Database.Current.GetCollection<Setting>("Setting")
                                          .Find(filter).FirstOrDefault();

                // The update runs only when a settings document already exists.
                if (settingInfo != null)
                {

                    var update = Builders<Setting>
                                 .Update
                                 .Set(y => y.DeleteTempData, DeleteData);
                    Database.Current.GetCollection<Setting>("Setting").UpdateOne(filter, update);
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
            }
        }
        /// <summary>
        /// ذخیره کردن تنظیمات به صورت پیش فرض
        /// </summary>
        public void SaveSetting()
        {
            try
            {
                // These defaults mean a fresh install starts with Telegram reports off, log saving
                // on and temporary data deletion on.
                Setting setting = new Setting
                {
                    SendReportToTelegram = false,
                    IsSavedLogs = true,
                    DeleteTempData = true
                };
                // InsertOne adds a new document every time it runs; LoadSetting calls it only when
                // the collection is empty, so the single-document pattern holds as long as other
                // callers do the same.
                Database.Current.GetCollection<Setting>("Setting").InsertOne(setting);

            }
            catch (Exception ex)
            {
                // Failures are shown on the dispatcher. LoadSetting then re-reads the collection
                // and can end up returning null.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });

            }
        }

        /// <summary>
        /// ایجاد کردن وظیفه جدید
        /// </summary>
        /// <returns></returns>
        public TaskModel SaveEmptyTask()
        {
            try
            {
                // Records a developer log event before the ID is allocated, with no arguments
                // captured.
                LogsDeveloperManagmentClass.CreateLogEvents("Save Empty Task", LogsDeveloperManagmentClass.Args());
                // A failed ID lookup returns 0, so a task can be inserted with TaskID 0 when the
                // collection query throws.
                var taskId = CreateIDForEachTask();
                // The title embeds the numeric ID; for ID 4 it becomes the Persian prefix followed
                // by " 4". SQL backup is on by default, every send flag is false, no schedule is
                // set, and the lists and paths stay null until EditTask fills them in.
                TaskModel Task = new TaskModel
                {
                    TaskID = taskId,
                    TaskTitle = "وظیفه شماره " + taskId.ToString(),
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

                };
                // The returned object is the instance that was just inserted, so its TaskID
                // matches the stored document.
                Database.Current.GetCollection<TaskModel>("Task").InsertOne(Task);
                return Task;
            }
            catch (Exception ex)
            {

                // The message box is shown directly, without the dispatcher, so this method
                // expects to run on the UI thread.
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return null;
            }
        }

        /// <summary>
        /// ایجاد کردن شناسه جدید برای هر وظیفه
        /// </summary>
        /// <returns></returns>
        public int CreateIDForEachTask()
        {
            try
            {
                // An empty filter is used for both the existence check and the maximum lookup.
                var filter = Builders<TaskModel>.Filter.Empty;

                // Handling an empty collection separately is needed because Max() on an empty
                // sequence throws. The first task therefore gets ID 1.
                if (Database.Current.GetCollection<TaskModel>("Task")
                           .Find(filter).Any() == false)
                {
                    return 1;
                }
                else
                {
                    // Every TaskID is projected and loaded into memory, and the maximum is taken
                    // client-side. For stored IDs 1, 3 and 7, Max is 7 and the new ID is 8, so
                    // gaps left by deleted tasks are never reused.
                    var Max = Database.Current.GetCollection<TaskModel>("Task")
                                  .Find(filter).Project(y => y.TaskID)
                                  .ToList().Max();
                    return Max + 1;
                }
            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex, "");
                // Zero serves as the failure value. Because real IDs start at 1, a caller can tell
                // it apart from a successful result.
                return 0;
            }
        }
        /// <summary>
        /// بررسی کردن وجود داشته یک وظیفه بر اساس شناسه
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="callFromUI"></param>
        /// <returns></returns>
        public bool IsExistThisTask(int taskId, bool callFromUI)
        {
            try
            {
                // Any() stops at the first match, so the method only answers whether at least one
                // task carries this ID.
                return Database.Current.GetCollection<TaskModel>("Task")
                                       .Find(y => y.TaskID == taskId).Any();

            }
            catch (Exception ex)
            {
                // UI callers get only the ClassExceptions entry on the dispatcher; unlike
                // LoadSetting, no message box is shown here.
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex, "");
                    });
                }
                else
                {
                    ClassExceptions.exception(ex, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }

                // Returning false on error means "does not exist" and "query failed" look the same
                // to the caller.
                return false;
            }
        }
        /// <summary>
        /// گرفتن تمام وظایفی که تا به حال ساخته شده اند
        /// </summary>
        /// <returns></returns>
        public List<JobModel> LoadAllHeaderTask()
        {
            // The list is created before the try block, so the catch can return it as an empty
            // list when the query fails.
            List<JobModel> allTask = new List<JobModel>();
            try
            {
                var filter = Builders<TaskModel>.Filter.Empty;
                // The projection keeps only the ID and title of each task, which keeps the result
                // small when tasks hold large database and destination lists.
                allTask = Database.Current.GetCollection<TaskModel>("Task")
                                          .Find(filter).Project(y => new JobModel
                                          {
                                              ID = y.TaskID,
                                              JobTilte = y.TaskTitle
                                          }).ToList();
                return allTask;
            }
            catch (Exception ex)
            {

                // No message box is shown here; the failure is only recorded and an empty list is
                // returned.
                ClassExceptions.exception(ex, "");
                return allTask;
            }
        }
        /// <summary>
        /// گرفتن یک وظیفه بر اساس شناسه اش
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public TaskModel GetTask(string taskId)
        {
            try
            {
                // The filter names the field by its string name and compares it with the string
                // argument exactly as passed.
                var filter = Builders<TaskModel>.Filter.Eq("TaskID", taskId);
                var getSigTask = Database.Current.GetCollection<TaskModel>("Task")
                                               .Find(filter)
                                               .FirstOrDefault();
                // The null-conditional guards both a missing task and a task without a schedule
                // before any conversion happens.
                if (getSigTask?.ScheduleTime != null)
                {
                    // The stored schedule is treated as UTC and converted to local time for
                    // display. EditTask writes whatever value it receives, so values come back in
                    // local time only through this method; FindScheduleBackup returns them without
                    // converting.
                    getSigTask.ScheduleTime = TimeZoneInfo.ConvertTimeFromUtc(getSigTask.ScheduleTime.Value, TimeZoneInfo.Local);
                }
                return getSigTask;

            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return null;
            }
        }
        /// <summary>
        /// حذف کردن یک وظیفه بر اساس شناسه 
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public bool DeleteTask(string taskId)
        {
            try
            {
                // Uses the same string-named filter as GetTask, so both methods match documents
                // the same way.
                var filter = Builders<TaskModel>.Filter.Eq("TaskID", taskId);
                Database.Current.GetCollection<TaskModel>("Task").DeleteOne(filter);
                // Returns true whenever DeleteOne completes, even if no document matched the
                // filter.
                return true;
            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex, "");
                return false;
            }
        }


        /// <summary>
        /// ویرایش کردن یک وظیفه
        /// </summary>
        /// <param name="IsBackupFromSql"></param>
        /// <param name="taskId"></param>
        /// <param name="taskName"></param>
        /// <param name="serverName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="databaseList"></param>
        /// <param name="AddressList"></param>
        /// <param name="SourcePathGartevel6"></param>
        /// <param name="DestinationPethGartevel6"></param>
        /// <param name="SendToServer"></param>
        /// <param name="SendToEmail"></param>
        /// <param name="SendToTelegram"></param>
        /// <param name="HasSchedule"></param>
        /// <param name="ScheduleTime"></param>
        /// <returns></returns>
        public bool EditTask(bool IsBackupFromSql, string taskId,
                             string taskName, string serverName,
                             string userName, string password,
                             List<DatabaseModel> databaseList,
                             List<DestinationModel> AddressList,
                             string SourcePathGartevel6,
                             DestinationModel DestinationPethGartevel6,
                             bool SendToServer, bool SendToEmail,
                             bool SendToTelegram, bool HasSchedule, DateTime? ScheduleTime)
        {
            try
            {
                // Parameters are logged on the dispatcher with the password replaced by "****", so
                // the plain password never reaches the developer log. SendToEmail and
                // SendToTelegram are not included in the logged arguments.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(IsBackupFromSql, taskId, taskName, serverName, userName, "****", databaseList, AddressList, SourcePathGartevel6, DestinationPethGartevel6, SendToServer, HasSchedule, ScheduleTime));
                });

                // A scheduled task must carry a time. The check runs before any database access,
                // so a rejected edit leaves the stored task untouched.
                if (HasSchedule)
                {
                    if (!ScheduleTime.HasValue)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            csGartevelMessageBox.Show("لطفا زمان را تنظیم کنید", "", MessageBoxButton.OK);
                        });
                        return false;
                    }
                }
                // The task is read first, so editing a task that has been deleted returns false
                // without writing anything.
                var filter = Builders<TaskModel>.Filter.Eq("TaskID", taskId);
                var SigTask = Database.Current.GetCollection<TaskModel>("Task")
                                               .Find(filter).FirstOrDefault();
                if (SigTask != null)
                {

                    // Every editable field is overwritten in a single UpdateOne, and the server
                    // credentials are replaced as a whole ServerModel. EditDate records the local
                    // time of the edit; CreateDate is left as it was.
                    var update = Builders<TaskModel>.Update
                                                           .Set(y => y.TaskTitle, taskName)
                                                          .Set("TaskID", taskId)
                                                          .Set(y => y.IsBackupFromSql, IsBackupFromSql)
                                                          .Set(y => y.ServerInfo, new ServerModel
                                                          {
                                                              Password = password,
                                                              UserName = userName,
                                                              ServerName = serverName
                                                          })
                                                          .Set(y => y.DatabaseList, databaseList)
                                                          .Set(y => y.DestinationList, AddressList)
                                                          .Set(y => y.Gartevel6SendTOEmail, SendToEmail)
                                                          .Set(y => y.Gartevel6SendTOServer, SendToServer)
                                                          .Set(y => y.Gartevel6SendToTelegram, SendToTelegram)
                                                          .Set(y => y.SourcePathBackupFromApp, SourcePathGartevel6)
                                                          .Set(y => y.DestinationPathBackupFromApp, DestinationPethGartevel6)
                                                          .Set(y => y.ScheduleTime, ScheduleTime)
                                                          .Set(y => y.HasSchedule, HasSchedule)
                                                          .Set(y => y.EditDate, DateTime.Now);

                    Database.Current.GetCollection<TaskModel>("Task").UpdateOne(filter, update);
                    // The watcher refresh runs only after a successful update, so a failed or
                    // skipped edit does not trigger it.
                    new ServiceFileWatcher().AddFileToTempDirectoryWatcher();
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });

                // Any exception, including one thrown by the watcher call after the update has
                // been written, makes the method return false.
                return false;
            }
        }
        /// <summary>
        /// ذخیره کردن گزارش
        /// </summary>
        /// <param name="IsBackupFromSql"></param>
        /// <param name="SourcePathBackupFromApp"></param>
        /// <param name="DestinationPathBackupFromApp"></param>
        /// <param name="CreateBackUpTime"></param>
        /// <param name="State"></param>
        /// <param name="sizefile"></param>
        /// <param name="databaseNameList"></param>
        /// <param name="TaskName"></param>
        /// <param name="AddressList"></param>
        public void SaveLog(bool IsBackupFromSql, string SourcePathBackupFromApp,
                            string DestinationPathBackupFromApp, DateTime CreateBackUpTime,
                            bool State, List<SizeFileModel> sizefile,
                            List<string> databaseNameList, string TaskName,
                            List<DestinationModel> AddressList)
        {
            try
            {
                // The XML file path comes from ConstantVariable; the file is created on the first
                // save and appended to after that.
                string PathDBLogFile = ConstantVariable.PathDBLog;
                // When the file does not exist, a new document is built with an AllLog root and
                // this run becomes its first Log entry, with ID 1.
                if (!File.Exists(PathDBLogFile))
                {
                    XmlDocument doc = new XmlDocument();
                    XmlNode allLogNode = doc.CreateElement("AllLog");
                    doc.AppendChild(allLogNode);
                    XmlNode headerBackupNode = doc.CreateElement("Log");
                    allLogNode.AppendChild(headerBackupNode);

                    // Fixing the first ID at "1" matches the append branch, where an empty set of
                    // Log elements also produces 1 (0 + 1).
                    XmlAttribute id = doc.CreateAttribute("ID");
                    id.Value = "1";
                    headerBackupNode.Attributes.Append(id);

                    XmlAttribute date = doc.CreateAttribute("DateTimeCteate");
                    // Uses "yyyy/MM/dd hh:mm:ss tt", a 12-hour clock with an AM/PM designator.
                    // Both the "/" separator and the designator come from the current culture, so
                    // readers parse the value with DateTime.Parse under that same culture.
                    date.Value = CreateBackUpTime.ToString("yyyy/MM/dd hh:mm:ss tt");
                    headerBackupNode.Attributes.Append(date);

                    XmlAttribute status = doc.CreateAttribute("Status");
                    status.Value = State.ToString();
                    headerBackupNode.Attributes.Append(status);

                    XmlAttribute TaskLogName = doc.CreateAttribute("TaskName");
                    TaskLogName.Value = TaskName;
                    headerBackupNode.Attributes.Append(TaskLogName);

                    XmlAttribute isBackupSql = doc.CreateAttribute("IsBackupFromSql");
                    isBackupSql.Value = IsBackupFromSql.ToString();
                    headerBackupNode.Attributes.Append(isBackupSql);

                    XmlNode filesNodes = doc.CreateElement("Files");
                    headerBackupNode.AppendChild(filesNodes);


                    // Each file becomes a File child with Name and Size attributes. An empty list
                    // leaves an empty Files element, and a null list throws and ends up in the
                    // catch.
                    foreach (SizeFileModel fileInfo in sizefile)
                    {
                        XmlNode fileFirstNameAndSizeFileNode = doc.CreateElement("File");
                        XmlAttribute name = doc.CreateAttribute("Name");
                        name.Value = fileInfo.FileName;
                        fileFirstNameAndSizeFileNode.Attributes.Append(name);
                        XmlAttribute size = doc.CreateAttribute("Size");
                        size.Value = fileInfo.SizeFile.ToString();
                        fileFirstNameAndSizeFileNode.Attributes.Append(size);
                        filesNodes.AppendChild(fileFirstNameAndSizeFileNode);
                    }

                    // Database names go under Databases in the same order as databaseNameList.
                    XmlNode DbNodes = doc.CreateElement("Databases");
                    headerBackupNode.AppendChild(DbNodes);
                    foreach (string DbNames in databaseNameList)
                    {
                        XmlNode NameDatabaseNode = doc.CreateElement("Database");
                        XmlAttribute DBName = doc.CreateAttribute("DatabaseName");
                        DBName.Value = DbNames;
                        NameDatabaseNode.Attributes.Append(DBName);
                        DbNodes.AppendChild(NameDatabaseNode);
                    }

                    // Destination paths are taken from SelectedPath on each DestinationModel, one
                    // Address element per entry.
                    XmlNode DestinationNode = doc.CreateElement("Destination");
                    headerBackupNode.AppendChild(DestinationNode);

                    // A null AddressList throws here and reaches the catch. No XML is saved in
                    // that case, because the save happens only after all children are built.
                    foreach (var item in AddressList)
                    {
                        XmlNode AddressNode = doc.CreateElement("Address");
                        XmlAttribute Path = doc.CreateAttribute("Path");
                        Path.Value = item.SelectedPath;
                        AddressNode.Attributes.Append(Path);
                        DestinationNode.AppendChild(AddressNode);
                    }

                    // The source and destination paths of the application backup are attributes of
                    // one element, so GetOneLog reads both from the same node.
                    XmlNode BackupFromFileNode = doc.CreateElement("BackupFromDatFile");
                    headerBackupNode.AppendChild(BackupFromFileNode);

                    XmlAttribute DestinationFilePath = doc.CreateAttribute("DestinationPath");
                    DestinationFilePath.Value = DestinationPathBackupFromApp;
                    BackupFromFileNode.Attributes.Append(DestinationFilePath);
                    XmlAttribute SourceFilePath = doc.CreateAttribute("SourcePath");
                    SourceFilePath.Value = SourcePathBackupFromApp;
                    BackupFromFileNode.Attributes.Append(SourceFilePath);


                    // The whole document is written in one step at the end, so a failure earlier
                    // in this branch leaves no file on disk.
                    doc.Save(PathDBLogFile);
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    // Loads the entire existing file into memory. The file size grows with every
                    // run, and so does the cost of each append.
                    doc.Load(PathDBLogFile);
                    // //AllLog matches AllLog elements anywhere in the document. In files produced
                    // here it finds only the root, so the loop below runs once.
                    XmlNodeList Allnodes = doc.SelectNodes("//AllLog");

                    foreach (XmlNode node in Allnodes)
                    {
                        // The new ID is recomputed from every Log element under any AllLog, and
                        // any non-numeric ID makes int.Parse throw before anything is saved.
                        XmlNodeList GetnodeforID = doc.SelectNodes("//AllLog/Log");
                        List<int> ids = new List<int>();
                        foreach (XmlNode item in GetnodeforID)
                        {
                            var id = int.Parse(item.Attributes["ID"].Value);
                            ids.Add(id);
                        }
                        // Sorting descending and taking the first element gives the maximum, or 0
                        // when there are no Log elements. For existing IDs 1, 2 and 5 the new ID
                        // is 6, so IDs stay unique even if entries are removed from the middle.
                        int maxId = ids.OrderByDescending(x => x).FirstOrDefault();
                        int newId = maxId + 1;

                        XmlNode headerBackupNode = doc.CreateElement("Log");
                        // The new Log element is added to the end of the root, which keeps IDs
                        // increasing in document order; GetLastIDAddDateFromLog depends on this
                        // ordering.
                        node.AppendChild(headerBackupNode);


                        XmlAttribute newid = doc.CreateAttribute("ID");
                        newid.Value = newId.ToString();
                        headerBackupNode.Attributes.Append(newid);

                        XmlAttribute date = doc.CreateAttribute("DateTimeCteate");
                        // This branch stores the time with DateTime's default ToString for the
                        // current culture, and readers parse it back with DateTime.Parse under the
                        // same culture.
                        date.Value = CreateBackUpTime.ToString();
                        headerBackupNode.Attributes.Append(date);

                        XmlAttribute status = doc.CreateAttribute("Status");
                        status.Value = State.ToString();
                        headerBackupNode.Attributes.Append(status);

                        XmlAttribute TaskLogName = doc.CreateAttribute("TaskName");
                        TaskLogName.Value = TaskName;
                        headerBackupNode.Attributes.Append(TaskLogName);

                        XmlAttribute isBackupSql = doc.CreateAttribute("IsBackupFromSql");
                        isBackupSql.Value = IsBackupFromSql.ToString();
                        headerBackupNode.Attributes.Append(isBackupSql);

                        XmlNode filesNodes = doc.CreateElement("Files");
                        headerBackupNode.AppendChild(filesNodes);


                        foreach (SizeFileModel fileInfo in sizefile)
                        {
                            XmlNode fileFirstNameAndSizeFileNode = doc.CreateElement("File");
                            XmlAttribute name = doc.CreateAttribute("Name");
                            name.Value = fileInfo.FileName;
                            fileFirstNameAndSizeFileNode.Attributes.Append(name);
                            XmlAttribute size = doc.CreateAttribute("Size");
                            size.Value = fileInfo.SizeFile.ToString();
                            fileFirstNameAndSizeFileNode.Attributes.Append(size);
                            filesNodes.AppendChild(fileFirstNameAndSizeFileNode);
                        }

                        XmlNode DbNodes = doc.CreateElement("Databases");
                        headerBackupNode.AppendChild(DbNodes);
                        foreach (string DbNames in databaseNameList)
                        {
                            XmlNode NameDatabaseNode = doc.CreateElement("Database");
                            XmlAttribute DBName = doc.CreateAttribute("DatabaseName");
                            DBName.Value = DbNames;
                            NameDatabaseNode.Attributes.Append(DBName);
                            DbNodes.AppendChild(NameDatabaseNode);
                        }


                        XmlNode destNode = doc.CreateElement("Destination");
                        headerBackupNode.AppendChild(destNode);
                        foreach (var item in AddressList)
                        {
                            XmlNode AddressNode = doc.CreateElement("Address");
                            XmlAttribute Path = doc.CreateAttribute("Path");
                            Path.Value = item.SelectedPath;
                            AddressNode.Attributes.Append(Path);
                            destNode.AppendChild(AddressNode);
                        }
                        XmlNode BackupFromFileNode = doc.CreateElement("BackupFromDatFile");
                        headerBackupNode.AppendChild(BackupFromFileNode);

                        XmlAttribute DestinationFilePath = doc.CreateAttribute("DestinationPath");
                        DestinationFilePath.Value = DestinationPathBackupFromApp;
                        BackupFromFileNode.Attributes.Append(DestinationFilePath);
                        XmlAttribute SourceFilePath = doc.CreateAttribute("SourcePath");
                        SourceFilePath.Value = SourcePathBackupFromApp;
                        BackupFromFileNode.Attributes.Append(SourceFilePath);
                        // The save happens inside the loop, once per matched AllLog element, which
                        // is once for files produced by this method.
                        doc.Save(PathDBLogFile);
                    }
                }
            }
            catch (Exception ex)
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });

            }

        }
        /// <summary>
        /// گرفتن آخرین آی دی از لاگ
        /// </summary>
        /// <returns></returns>
        public HistoryModel GetLastIDAddDateFromLog()
        {
            // Created before the try, so both the empty-file case and the error case return a
            // HistoryModel holding default values.
            HistoryModel lastLog = new HistoryModel();
            try
            {
                // The developer log call is marshalled to the dispatcher, which requires
                // Application.Current to be available whenever this method runs.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                });


                // Without a log file the method skips all parsing and returns the default
                // HistoryModel.
                string PathDBLogFile = ConstantVariable.PathDBLog;
                if (File.Exists(PathDBLogFile))
                {
                    string lastIDFromLog = "";
                    XmlDocument doc = new XmlDocument();
                    doc.Load(PathDBLogFile);
                    XmlNodeList Allnodes = doc.SelectNodes("//AllLog");

                    // If the root has no child elements, LastChild is null and reading its
                    // attributes throws. The catch then reports the error and returns the default
                    // result.
                    foreach (XmlNode node in Allnodes)
                    {
                        // شناسه آخرین گزارش ثبت شده در نظر گرفته می شود
                        lastIDFromLog = node.LastChild.Attributes["ID"].Value;
                    }

                    //در صورتی که آخرین عملیات بکاپ پیدا شود محتوای زیر اجرا می شود
                    //و اطلاعات آن گزارش بدست می آید
                    if (!string.IsNullOrEmpty(lastIDFromLog))
                    {
                        // After finding the last ID, every Log element is scanned again for the
                        // matching ID; if IDs were duplicated, the last match would win.
                        foreach (XmlNode AllLognode in Allnodes)
                        {
                            XmlNodeList GetnodeforID = doc.SelectNodes("//AllLog/Log");
                            foreach (XmlNode item in GetnodeforID)
                            {
                                // The IDs are compared as strings, which works because both sides
                                // come from the same attribute text.
                                if (item.Attributes["ID"].Value == lastIDFromLog)
                                {
                                    // DateTime.Parse uses the current culture, so the stored date
                                    // string has to be readable under the culture that is active
                                    // when this runs.
                                    lastLog.BackupDate = DateTime.Parse(item.Attributes["DateTimeCteate"].Value);
                                    lastLog.HistoryID = int.Parse(item.Attributes["ID"].Value);
                                    // The Status label is derived from two stored booleans. Status
                                    // True gives "Full Sql" and anything else gives "Error Sql";
                                    // the lines below then adjust the label for application
                                    // backups.
                                    lastLog.Status = (item.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql");
                                    // For example, IsBackupFromSql False with Status True gives
                                    // "Full App", while IsBackupFromSql False with Status False
                                    // gives "Error Sql". SQL backups keep the label from the line
                                    // above.
                                    if (!bool.Parse(item.Attributes["IsBackupFromSql"].Value) && bool.Parse(item.Attributes["Status"].Value))
                                    {
                                        lastLog.Status = "Full App";
                                    }
                                    else
                                    {
                                        if (!bool.Parse(item.Attributes["IsBackupFromSql"].Value) && !bool.Parse(item.Attributes["Status"].Value))
                                        {
                                            lastLog.Status = "Error Sql";
                                        }
                                    }
                                    // IsBackupFromSql is copied as a flag so callers can tell the
                                    // backup kind apart without parsing the label.
                                    lastLog.IsBackupFromSql = bool.Parse(item.Attributes["IsBackupFromSql"].Value);
                                }
                            }
                        }
                    }
                }
                // The HistoryModel is returned with default values when the file exists but no
                // matching ID was found.
                return lastLog;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                });
                return lastLog;

            }
        }

        /// <summary>
        /// گرفتن بیست گزارش
        /// </summary>
        /// <returns></returns>
        public List<HistoryModel> Get20Log()
        {
            // The list is allocated before the try, so a parse error partway through still returns
            // the entries read before the failure.
            List<HistoryModel> lastLog = new List<HistoryModel>();
            try
            {
                string PathDBLogFile = ConstantVariable.PathDBLog;
                // A missing file returns an empty list immediately rather than an error.
                if (!File.Exists(PathDBLogFile))
                {
                    return lastLog;
                }

                XmlDocument doc = new XmlDocument();
                doc.Load(PathDBLogFile);
                XmlNodeList Allnodes = doc.SelectNodes("//AllLog");
                foreach (XmlNode node in Allnodes)
                {
                    // ChildNodes is used directly, so every child of the root is treated as a Log
                    // element with an ID attribute; any other node, such as a comment, would make
                    // the attribute access throw.
                    XmlNodeList GetnodeforID = node.ChildNodes;
                    foreach (XmlNode item in GetnodeforID)
                    {
                        HistoryModel tmpLog = new HistoryModel();
                        // int.Parse is used because the sort at the end orders by numeric ID, not
                        // by the attribute text.
                        tmpLog.HistoryID = int.Parse(item.Attributes["ID"].Value);
                        // Applies the same status mapping as GetLastIDAddDateFromLog: "Full Sql",
                        // "Error Sql" or "Full App", depending on Status and IsBackupFromSql.
                        tmpLog.Status = (item.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql");
                        tmpLog.BackupDate = DateTime.Parse(item.Attributes["DateTimeCteate"].Value);
                        // Only application backups, where IsBackupFromSql is false, are
                        // relabelled. A successful one becomes "Full App" and a failed one "Error
                        // Sql".
                        if (!bool.Parse(item.Attributes["IsBackupFromSql"].Value) && bool.Parse(item.Attributes["Status"].Value))
                        {
                            tmpLog.Status = "Full App";

                        }
                        else
                        {
                            if (!bool.Parse(item.Attributes["IsBackupFromSql"].Value) && !bool.Parse(item.Attributes["Status"].Value))
                            {
                                tmpLog.Status = "Error Sql";
                            }
                        }

                        // Every entry in the file is parsed before any are dropped, so the work
                        // grows with the file size even though at most 20 entries are returned.
                        lastLog.Add(tmpLog);
                    }
                }
            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

            }

            // Entries are sorted by ID, newest first, and cut to 20. With IDs 1 to 25, the result
            // runs from 25 down to 6, and a file with fewer than 20 entries is returned whole.
            return lastLog.OrderByDescending(m => m.HistoryID).Take(20).ToList();
        }
        /// <summary>
        /// گرفتن تمام گزارش ها
        /// </summary>
        /// <returns></returns>
        public List<HistoryModel> GetAllLog()
        {
            // Returned empty when the file is missing, and partially filled when parsing fails
            // partway through.
            List<HistoryModel> listLog = new List<HistoryModel>();
            try
            {
                string PathDBLogFile = ConstantVariable.PathDBLog;

                // With no log file, the method returns an empty list and shows no message.
                if (!File.Exists(PathDBLogFile)) return listLog;
                XmlDocument doc = new XmlDocument();
                doc.Load(PathDBLogFile);
                XmlNodeList Allnodes = doc.SelectNodes("//AllLog");

                foreach (XmlNode node in Allnodes)
                {
                    // Entries are added in document order, which is ascending ID for files written
                    // by SaveLog; no sorting is applied.
                    XmlNodeList GetnodeforID = node.ChildNodes;
                    foreach (XmlNode item in GetnodeforID)
                    {
                        HistoryModel tmpLog = new HistoryModel();
                        tmpLog.HistoryID = int.Parse(item.Attributes["ID"].Value);
                        tmpLog.Status = (item.Attributes["Status"].Value == "True" ? "Full Sql" : "Error Sql");
                        tmpLog.BackupDate = DateTime.Parse(item.Attributes["DateTimeCteate"].Value);
                        if (!bool.Parse(item.Attributes["IsBackupFromSql"].Value) && bool.Parse(item.Attributes["Status"].Value))
                        {
                            tmpLog.Status = "Full App";

                        }
                        else
                        {
                            if (!bool.Parse(item.Attributes["IsBackupFromSql"].Value) && !bool.Parse(item.Attributes["Status"].Value))
                            {
                                tmpLog.Status = "Error Sql";
                            }
                        }

                        // Unlike Get20Log, this returns every entry, not just the latest 20.
                        listLog.Add(tmpLog);
                    }
                }
            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);

            }

            // The list may be partial if an exception stopped the loop before it finished.
            return listLog;
        }
        /// <summary>
        /// گرفتن یک گزارش بر اساس شماره گزارش مورد نظر
        /// </summary>
        /// <param name="LogId"></param>
        /// <returns></returns>
        public Log GetOneLog(string LogId)
        {
            // A Log with default values is returned both when the file is missing and when no
            // entry matches LogId.
            Log logInfo = new Log();
            try
            {
                string PathDBLogFile = ConstantVariable.PathDBLog;
                // A missing file is treated as "no such log" rather than as an error.
                if (!File.Exists(PathDBLogFile)) return logInfo;
                XmlDocument doc = new XmlDocument();
                doc.Load(PathDBLogFile);
                XmlNodeList Allnodes = doc.SelectNodes("//AllLog");
                foreach (XmlNode node in Allnodes)
                {
                    XmlNodeList GetnodeforID = node.ChildNodes;
                    foreach (XmlNode item in GetnodeforID)
                    {
                        // The string comparison is exact, so "05" does not match an entry whose ID
                        // is "5".
                        if (item.Attributes["ID"].Value == LogId)
                        {
                            logInfo.CteateDate = DateTime.Parse(item.Attributes["DateTimeCteate"].Value);
                            logInfo.Status = bool.Parse(item.Attributes["Status"].Value);
                            logInfo.LogID = item.Attributes["ID"].Value;
                            logInfo.TaskName = item.Attributes["TaskName"].Value;
                            logInfo.IsBackupFromSql = bool.Parse(item.Attributes["IsBackupFromSql"].Value);
                            // The child elements are dispatched by element name, which makes their
                            // order in the file irrelevant.
                            XmlNodeList list = item.ChildNodes;
                            foreach (XmlNode chItem in list)
                            {
                                // Each File element becomes a SizeFileModel, and its Size
                                // attribute is parsed as a long.
                                if (chItem.Name == "Files")
                                {
                                    foreach (XmlNode infoBK in chItem.ChildNodes)
                                    {
                                        logInfo.FileSizeAndNameList.Add(new SizeFileModel
                                        {
                                            FileName = infoBK.Attributes["Name"].Value,
                                            SizeFile = long.Parse(infoBK.Attributes["Size"].Value)
                                        });
                                    }
                                }
                                else if (chItem.Name == "Databases")
                                {
                                    foreach (XmlNode Db in chItem.ChildNodes)
                                    {
                                        logInfo.DatabaseNameList.Add(Db.Attributes["DatabaseName"].Value);
                                    }
                                }
                                else if (chItem.Name == "Destination")
                                {
                                    foreach (XmlNode path in chItem.ChildNodes)
                                    {
                                        logInfo.PathFileList.Add(path.Attributes["Path"].Value);
                                    }
                                }
                                else if (chItem.Name == "BackupFromDatFile")
                                {
                                    // Both attributes are read from the BackupFromDatFile node.
                                    // SaveLog assigns them from its string parameters, so they are
                                    // present in files it writes.
                                    logInfo.DestinationPathAppBackup = chItem.Attributes["DestinationPath"].Value;
                                    logInfo.SourcePathAppBackup = chItem.Attributes["SourcePath"].Value;
                                }
                            }

                        }
                    }
                }
                // If several entries shared the ID, the fields would hold values from the last
                // match, and the lists would collect items from all of the matches.
                return logInfo;
            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return logInfo;

            }
        }
        /// <summary>
        /// ذخیره کردن اطلاعات کاربری که با آن لاگین کرده
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="personName"></param>
        /// <param name="email"></param>
        /// <param name="roleId"></param>
        /// <param name="roleTitle"></param>
        /// <param name="expireDate"></param>
        /// <param name="rememberInformation"></param>
        public void SaveUserDetail(int userId, string personName,
                                   string email, int roleId, string roleTitle,
                                   DateTime expireDate, bool rememberInformation)
        {
            try
            {
                // The User collection is treated as holding a single record, matched with an empty
                // filter.
                var filter = Builders<UserModel>.Filter.Empty;
                var userInfo = Database.Current.GetCollection<UserModel>("User")
                                          .Find(filter).FirstOrDefault();
                // An existing record is updated in place; otherwise a new one is inserted. This
                // keeps the collection at one user.
                if (userInfo != null)
                {
                    // An update replaces every profile field but leaves CreateDate as it was, so
                    // CreateDate reflects the first login only.
                    var update = Builders<UserModel>.Update
                                                     .Set(y => y.UserId, userId)
                                                     .Set(y => y.FullName, personName)
                                                     .Set(y => y.Email, email)
                                                     .Set(y => y.RoleId, roleId)
                                                     .Set(y => y.RoleTitle, roleTitle)
                                                     .Set(y => y.ExpireDate, expireDate)
                                                     .Set(y => y.RememberMe, rememberInformation);
                    Database.Current.GetCollection<UserModel>("User")
                                                .UpdateOne(filter, update);

                }
                else
                {
                    // The insert branch is the only place where CreateDate is set.
                    Database.Current.GetCollection<UserModel>("User").InsertOne(new UserModel
                    {
                        Email = email,
                        UserId = userId,
                        CreateDate = DateTime.Now,
                        ExpireDate = expireDate,
                        RoleTitle = roleTitle,
                        FullName = personName,
                        RememberMe = rememberInformation,
                        RoleId = roleId,

                    });

                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// بدست آوردن اطلاعات اولیه مربوط به توکن کاربر
        /// </summary>
        /// <returns></returns>
        public UserModel GetUserInfo()
        {
            try
            {
                // Reads the first User document with no conditions, which is the record
                // SaveUserDetail maintains.
                var filter = Builders<UserModel>.Filter.Empty;
                var userInfo = Database.Current.GetCollection<UserModel>("User")
                                          .Find(filter).FirstOrDefault();
                // Returns null when nobody has logged in yet, and also when the read fails.
                return userInfo;

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return null;
            }

        }
        /// <summary>
        /// یافتن وظایفی که برای آنها زمان بکاپ تنظیم شده است
        /// </summary>
        /// <returns></returns>
        public List<TaskModel> FindScheduleBackup()
        {
            // Allocated before the try, so the catch returns an empty list on failure.
            List<TaskModel> filteredList = new List<TaskModel>();
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                var rootFilter = Builders<TaskModel>.Filter;
                // Both conditions are required: a task flagged as scheduled but with no time is
                // skipped, which matches the rule enforced in EditTask.
                var filter = rootFilter.Where(y => y.HasSchedule && y.ScheduleTime  != null);

                // ScheduleTime is returned as stored, without the local-time conversion that
                // GetTask applies.
                filteredList = Database.Current.GetCollection<TaskModel>("Task")
                                               .Find(filter).ToList();
              
                return filteredList;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return filteredList;
            }
        }
        /// <summary>
        /// چک کردن میکنه ببینه در داخل تسک ها تسک های 
        /// تنظیم شده بکاپ وجود دارند
        /// </summary>
        /// <returns></returns>
        public bool CheckIsExistSchedule()
        {
            try
            {
                // Only HasSchedule is checked here, so this can return true for a task that
                // FindScheduleBackup would skip because it has no ScheduleTime.
                var list = Database.Current.GetCollection<TaskModel>("Task")
                                           .Find(y => y.HasSchedule).Any();
                return list;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return false;
            }
        }


    }
}
