/*
 * Backs up every database of a stored task with a SQL Server BACKUP command, zips each .bak into a
 * local TempData folder, copies the zip to each configured destination, and returns one
 * SendBackupModel per database that succeeded. Create is the entry point.
 * ConstantVariable.IsSaveEventInService chooses between two paths that do the same work, one of
 * which also writes progress events through ServiceLogEvents. Each result is also appended to
 * jobInfo, whose flags record which stages were reached. Errors are caught at two levels: a
 * failing database yields null and is skipped, while an error loading the task makes Create return
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using JallaTia.WpfClasses;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;

namespace JallaTia.Classes
{
    public class BackupAndCompressSql
    {
        /// <summary>
        /// Returns the successful backups, or an empty list when the task has no databases or all
        /// of them failed. It returns null when loading the task or preparing the temp folder
        /// throws, so callers must check for null. callFromUI decides whether errors appear in a
        /// message box or go to the service error log file.
        /// </summary>
        public List<SendBackupModel> Create(int taskId, string backupDateTime,
            bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI)
        {
            try
            {
                // Both branches build the returned list the same way; the flag only adds event
                // logging.
                return ConstantVariable.IsSaveEventInService
                    ? CreateBackupWithWriteToEventServiceFile(taskId, backupDateTime, isSendMessageToTelegram, jobInfo,
                        callFromUI)
                    : CreateBackup(taskId, backupDateTime, isSendMessageToTelegram, jobInfo, callFromUI);
            }
            catch (System.Exception exception)
            {
                // Dispatcher.CurrentDispatcher belongs to the calling thread, so Invoke runs the
                // report synchronously before null is returned.
                if (callFromUI)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(exception, "");
                        csGartevelMessageBox.Show(exception.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    // Service mode has no UI, so the message also goes to the service's error log
                    // file.
                    ClassExceptions.exception(exception, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),
                        exception.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Does the same steps as CreateBackup, with a ServiceLogEvents entry between them. Unlike
        /// CreateBackup, it does not convert task.ScheduleTime to local time; here the value is
        /// only logged and used to set jobInfo.Schedule.
        /// </summary>
        private List<SendBackupModel> CreateBackupWithWriteToEventServiceFile(int taskId, string backupDateTime,
            bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI)
        {
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از فراخوانی وظیفه از پایگاه داده");
            }

            // Any exception from here through creating the folder propagates to Create, which
            // reports it and returns null.
            var task = new DatabaseServices().GetTask(taskId);
            if (ConstantVariable.IsSaveEventInService)
            {
                if (task.ScheduleTime != null)
                {
                    jobInfo.Schedule = true;
                    new ServiceLogEvents().WriteEvent("Task Hour :" + task.ScheduleTime.Value.Hour +
                                                      " Task Minute : " +
                                                      task.ScheduleTime.Value.Minute);
                }
            }

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("خواندن  " + task.TaskTitle + " از پایگاه داده");
            }

            // All databases of the task write their .bak and .zip files into the same TempData
            // folder under the process's current directory.
            var destinationPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, "TempData");
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("مسیر موقت گرفتن فایل پشتیبان قبل از ساخت پوشه", destinationPath);
            }

            // CreateDirectory does nothing when the folder already exists, so repeated runs reuse
            // it.
            Directory.CreateDirectory(destinationPath);
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Create Folder TempData", destinationPath);
            }

            List<SendBackupModel> backups = new List<SendBackupModel>();
            // Databases are processed one after another. A null from BackupAndCompress means that
            // database failed and was already reported, so the loop continues with the next one.
            foreach (var database in task.DatabaseList)
            {
                var backup = BackupAndCompress(database, task.ServerInfo, destinationPath, backupDateTime,
                    task.DestinationList, jobInfo, callFromUI);
                if (backup == null)
                    continue;
                backups.Add(backup);
                // Each success is recorded twice: in the returned list and in
                // jobInfo.SendDatabaseBackupModel.
                jobInfo.SendDatabaseBackupModel.Add(backup);
                var message = "فایل پشتیبان با نام " + backup.BackupName + " روی سیستم داخلی با موفقیت گرفته شد";
                // The Telegram notice for a database is sent as soon as its zip exists locally,
                // before any upload.
                if (isSendMessageToTelegram)
                    new Notification().SendToTelegram(message, callFromUI);
            }

            return backups;
        }

        private List<SendBackupModel> CreateBackup(int taskId, string backupDateTime, bool isSendMessageToTelegram,
            JobInfo jobInfo, bool callFromUI)
        {
            var task = new DatabaseServices().GetTask(taskId);

            if (task.ScheduleTime != null)
            {
                // ScheduleTime is treated as UTC and converted to local time; for example, 08:30
                // in a UTC+3:30 zone becomes 12:00.
                task.ScheduleTime = TimeZoneInfo.ConvertTimeFromUtc(task.ScheduleTime.Value, TimeZoneInfo.Local);
                jobInfo.Schedule = true;
            }

            string destinationPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, "TempData");
            Directory.CreateDirectory(destinationPath);
            List<SendBackupModel> backups = new List<SendBackupModel>();
            foreach (var database in task.DatabaseList)
            {
                var backup = BackupAndCompress(database, task.ServerInfo, destinationPath, backupDateTime,
                    task.DestinationList, jobInfo, callFromUI);
                if (backup == null)
                    continue;
                backups.Add(backup);
                jobInfo.SendDatabaseBackupModel.Add(backup);
                var message = "فایل پشتیبان با نام " + backup.BackupName + " روی سیستم داخلی با موفقیت گرفته شد";
                if (isSendMessageToTelegram)
                    new Notification().SendToTelegram(message, callFromUI);
            }

            return backups;
        }

        /// <summary>
        /// Turns any failure for one database into a report and a null result instead of aborting
        /// the remaining databases. This covers SQL errors, zip errors and a failed copy to any
        /// destination. A failed copy therefore drops the database from the result, even though its
        /// zip already exists in TempData and in any destinations copied before it.
        /// </summary>
        private SendBackupModel BackupAndCompress(DatabaseModel database, ServerModel infoConnection,
            string destinationPath, string backupDateTime, List<DestinationModel> otherPaths, JobInfo jobInfo,
            bool callFromUI)
        {
            try
            {
                return ConstantVariable.IsSaveEventInService
                    ? BackupAndCompressWithWriteEventServiceFile(database, infoConnection, destinationPath,
                        backupDateTime, otherPaths, jobInfo,
                        callFromUI)
                    : BackupAndCompressWithoutLog(database, infoConnection, destinationPath, backupDateTime, otherPaths,
                        jobInfo,
                        callFromUI);
            }
            catch (System.Exception exception)
            {
                if (callFromUI)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(exception, "");
                        csGartevelMessageBox.Show(exception.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(exception, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),
                        exception.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Runs the SQL backup, zips the .bak, then copies the zip to each destination. The order
        /// is required: the zip needs the finished .bak, and the copies need the zip. The .bak
        /// stays in destinationPath.
        /// </summary>
        private SendBackupModel BackupAndCompressWithoutLog(DatabaseModel database, ServerModel infoConnection,
            string destinationPath, string backupDateTime, List<DestinationModel> otherPaths, JobInfo jobInfo,
            bool callFromUI)
        {
            // For example, database Sales with backupDateTime T1 gives a name like
            // Sql_Sales_T1_234.bak, and the zip below becomes Sql_Sales_T1_234.zip.
            string backupName = CreateBackupName(database.TitleDatabase, backupDateTime);
            // SQL Server resolves the BACKUP ... TO DISK path on its own machine, while the zip
            // step reads the file locally, so both must see the same TempData path.
            string command = CreateBackupQuery(database.TitleDatabase, destinationPath, backupName);
            string connection = CreateConnectionString(infoConnection.ServerName, infoConnection.UserName,
                infoConnection.Password);
            using (var sqlConnection = new SqlConnection(connection))
            using (var cmd = new SqlCommand(command, sqlConnection))
            {
                // A timeout of 0 means no limit, and ExecuteNonQuery blocks until the BACKUP
                // finishes.
                cmd.CommandTimeout = 0;
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
            }

            // GetFileNameWithoutExtension strips .bak, so the zip keeps the backup's base name.
            var zipPath = System.IO.Path.Combine(destinationPath, Path.GetFileNameWithoutExtension(backupName) + ".zip");
            new BackupZipFile().CreateZipFile(System.IO.Path.Combine(destinationPath, backupName), zipPath);
            // CopyBackupToOriginalPath below is set after every successful copy, so a single
            // success makes it true.
            jobInfo.CreateBackupToTempPath = true;
            foreach (var path in otherPaths)
            {
                // When any credential part is missing, the destination is treated as a plain path.
                // The copy does not overwrite, so an existing file with the same name throws and
                // BackupAndCompress returns null.
                if (string.IsNullOrEmpty(path.ServerName) || string.IsNullOrEmpty(path.UserName) ||
                    string.IsNullOrEmpty(path.Password))
                {
                    var destinationZipPath =
                        System.IO.Path.Combine(path.SelectedPath,
                            Path.GetFileNameWithoutExtension(backupName) + ".zip");
                    File.Copy(zipPath, destinationZipPath);
                    jobInfo.CopyBackupToOriginalPath = true;
                    continue;
                }

                if (path.UserName.Contains("\\"))
                {
                    var userArray = path.UserName.Split('\\');
                    // The CopyToNetwork scope stays open only while the copy runs. This copy
                    // overwrites an existing zip.
                    using (new CopyToNetwork(userArray[0], userArray[1], path.Password))
                    {
                        var net = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.AllAccess, path.SelectedPath);
                        File.Copy(zipPath,
                            System.IO.Path.Combine(path.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"),
                            true);
                        jobInfo.CopyBackupToOriginalPath = true;
                    }
                }
                else
                {
                    // Without a domain in the user name, ServerName fills the first CopyToNetwork
                    // argument.
                    using (new CopyToNetwork(path.ServerName, path.UserName, path.Password))
                    {
                        var net = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.AllAccess, path.SelectedPath);
                        File.Copy(zipPath,
                            System.IO.Path.Combine(path.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"),
                            true);
                        jobInfo.CopyBackupToOriginalPath = true;
                    }
                }
            }

            // These per-database flags, with SendToServer taken from SelectedDatabase, tell later
            // steps where to send this backup.
            return new SendBackupModel()
            {
                ZipPath = zipPath,
                BackupName = backupName,
                SendToServer = database.SelectedDatabase,
                SendToEmail = database.SendToEmail,
                IsSendSms = database.SendSMS,
                SendToTelegram = database.SendToTelegram,
                IsGartevel6 = false
            };
        }

        /// <summary>
        /// Has the same effect as BackupAndCompressWithoutLog, with a ServiceLogEvents entry around
        /// each step.
        /// </summary>
        private SendBackupModel BackupAndCompressWithWriteEventServiceFile(DatabaseModel database,
            ServerModel infoConnection,
            string destinationPath, string backupDateTime, List<DestinationModel> otherPaths, JobInfo jobInfo,
            bool callFromUI)
        {
            string backupName = CreateBackupName(database.TitleDatabase, backupDateTime);
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("BackupName is :", backupName);
            }

            string command = CreateBackupQuery(database.TitleDatabase, destinationPath, backupName);
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Command is :", backupName);
            }

            string connection = CreateConnectionString(infoConnection.ServerName, infoConnection.UserName,
                infoConnection.Password);
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Connection is :", backupName);
            }

            using (var sqlConnection = new SqlConnection(connection))
            using (var cmd = new SqlCommand(command, sqlConnection))
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("قبل از اجرای دستور پشتیبان گیری بر روی پایگاه داده");
                }

                cmd.CommandTimeout = 0;
                cmd.Connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("Backup Successfully Completed");
                }
            }

            var zipPath = System.IO.Path.Combine(destinationPath, Path.GetFileNameWithoutExtension(backupName) + ".zip");
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("مسیر فایل فشرده شده",zipPath);
            }
            new BackupZipFile().CreateZipFile(System.IO.Path.Combine(destinationPath, backupName), zipPath);
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از حذف فایل پشتیبان");
            }
            jobInfo.CreateBackupToTempPath = true;
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Backup File Successfully Deleted");
            }

            foreach (var path in otherPaths)
            {
                if (string.IsNullOrEmpty(path.ServerName) || string.IsNullOrEmpty(path.UserName) ||
                    string.IsNullOrEmpty(path.Password))
                {
                    // As in the other path, this plain copy does not overwrite, unlike the network
                    // copies.
                    File.Copy(zipPath,
                        System.IO.Path.Combine(path.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"));
                    jobInfo.CopyBackupToOriginalPath = true;
                    continue;
                }

                if (path.UserName.Contains("\\"))
                {
                    var userArray = path.UserName.Split('\\');
                    using (new CopyToNetwork(userArray[0], userArray[1], path.Password))
                    {
                        var net = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.AllAccess, path.SelectedPath);
                        File.Copy(zipPath,
                            System.IO.Path.Combine(path.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"),
                            true);
                        jobInfo.CopyBackupToOriginalPath = true;
                    }
                }
                else
                {
                    using (new CopyToNetwork(path.ServerName, path.UserName, path.Password))
                    {
                        var net = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.AllAccess, path.SelectedPath);
                        File.Copy(zipPath,
                            System.IO.Path.Combine(path.SelectedPath, Path.GetFileNameWithoutExtension(backupName) + ".zip"),
                            true);
                        jobInfo.CopyBackupToOriginalPath = true;
                    }
                }
            }

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("کپی کردن فایل فشرده شده به مسیر های مقصد");
            }
            return new SendBackupModel()
            {
                ZipPath = zipPath,
                BackupName = backupName,
                SendToServer = database.SelectedDatabase,
                SendToEmail = database.SendToEmail,
                IsSendSms = database.SendSMS,
                SendToTelegram = database.SendToTelegram,
                IsGartevel6 = false
            };
        }

        /// <summary>
        /// Adds three characters taken from a GUID's hash code, so two backups of one database with
        /// the same backupDateTime usually get different names. For example, a hash of -1234567890
        /// gives the text "-1234567890", and Substring(2, 3) yields "234".
        /// </summary>
        private string CreateBackupName(string databaseName, string backupDateTime)
        {
            var randomNumber = System.Guid.NewGuid().GetHashCode().ToString().Substring(2, 3);
            return new StringBuilder("Sql_").Append(databaseName).Append("_").Append(backupDateTime).Append("_")
                .Append(randomNumber).Append(".bak").ToString();
        }


        /// <summary>
        /// Doubles any closing bracket so the name stays one bracketed identifier, doubles single
        /// quotes in the path for the string literal, and turns a null name into an empty one. For
        /// example, database a]b with path C:\T\x.bak gives BACKUP DATABASE [a]]b] TO DISK =
        /// 'C:\T\x.bak'.
        /// </summary>
        private string CreateBackupQuery(string databaseName, string destinationPath, string backupName)
        {
            return new StringBuilder("BACKUP DATABASE [").Append((databaseName ?? "").Replace("]", "]]")).Append("] TO DISK = '")
                .Append(System.IO.Path.Combine(destinationPath, backupName).Replace("'", "''")).Append("'").ToString();
        }

        /// <summary>
        /// Builds a SQL Server login string with User ID and Password, using the values exactly as
        /// given. No database is named, because the BACKUP statement names it.
        /// </summary>
        private string CreateConnectionString(string ServerName, string UserName, string Password)
        {
            return new StringBuilder("Data Source=").Append(ServerName).Append(";User ID=").Append(UserName)
                .Append(";Password=").Append(Password).ToString();
        }
    }
}
