/*
 * Runs one scheduled backup for the service. Each public backup method first passes CheckLicence,
 * then reloads the delete, shutdown and old-backup settings into ConstantVariable, makes the
 * backup and sends the result to the server, e-mail and Telegram as the task asks, recording each
 * outcome in a JobInfo. Sends and the JobInfo report depend on the isConnectToInternet flag the
 * caller measured, and the optional delayed shutdown comes after both. Each public method wraps
 * its whole body in a catch that hands errors to ClassExceptions, so a failed run ends without
 * throwing into the scheduler thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using BackupService.ServiceClasses;

namespace BackupService.Classes
{
    /// <summary>
    /// Holds no state of its own: collaborators are created per call, and shared values live in
    /// ConstantVariable statics that each run overwrites.
    /// </summary>
    public class BackupOperation
    {
        /// <summary>
        /// Starts the report on a pool thread without awaiting it, so the backup method returns at
        /// once and an exception thrown by the report never reaches the caller's catch.
        /// </summary>
        private void SendJobInfo(JobInfo jobInfo)
        {
            Task.Run(() => new ConnectToApi().SendJobInfo(ConstantVariable.Email, jobInfo));
        }

        /// <summary>
        /// The licence check of every backup: false when the e-mail may not take a backup now.
        /// </summary>
        private bool CheckLicence(out int checkemail)
        {
            // The result code drives the checks below: 1 refreshes the cached expiry file and
            // passes, 2, 3 and 4 refuse, 5 falls back to the cached file, and any other value
            // passes without touching the file.
            checkemail = new ConnectToApi().CheckValidateEmail(ConstantVariable.Email, false);

            if (checkemail == 1)
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("ایمیل فعال و دارای اعتبار است" + DateTime.Now);
                }

                string vvv = new ConnectToApi().GetExpireDate(ConstantVariable.Email);

                // The file is overwritten only with a non-empty reply, so an empty reply keeps the
                // last cached value for later code-5 checks.
                if (!String.IsNullOrEmpty(vvv))
                {
                    File.WriteAllText(@"C:\BackupService\cfg.dll", vvv);
                }
            }

            if (checkemail == 2)
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("ایمیل فعال نیست" + DateTime.Now);
                }
                return false;
            }

            if (checkemail == 3)
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("تاریخ اعتبار ایمیل به پایان رسیده است" + DateTime.Now);
                }

                return false;
            }
            if (checkemail == 4)
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("ایمیل مجاز به استفاده از نرم افزار نیست" + DateTime.Now);
                }

                return false;
            }
            if (checkemail == 5)
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("جهت اعتبار سنجی ایمیل سیستم به اینترنت دسترسی نداشت" + DateTime.Now);
                }

                // Code 5 passes only if the cache file exists and its first line, read as a tick
                // count, is not earlier than now: with 200 in the file and Now.Ticks at 100 the
                // run goes on, with 100 in the file and Now.Ticks at 200 it is refused.
                bool isExistParamesFile = File.Exists(@"C:\BackupService\cfg.dll");

                if (isExistParamesFile)
                {
                    // An empty file makes [0] throw, and a non-numeric line makes long.Parse below
                    // throw; either exception leaves CheckLicence, reaches the calling backup
                    // method's catch, and no backup is made.
                    string activeTime = File.ReadAllLines(@"C:\BackupService\cfg.dll")[0];

                    new ServiceLogEvents().WriteEvent("ActiveTime" + activeTime + DateTime.Now);

                    if (DateTime.Now.Ticks <= long.Parse(activeTime))
                    {

                    }
                    else
                    {
                        new ServiceLogEvents().WriteEvent("DateTime.Now.Ticks > long.Parse(ActiveTime)" + activeTime + DateTime.Now);

                        new ServiceLogEvents().WriteEvent("DateTime.Now.Ticks > long.Parse(ActiveTime)" + DateTime.Now.Ticks + DateTime.Now);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Reached for code 1, for code 5 with an unexpired cache, and for any code not listed
            // above.
            return true;
        }

        /// <summary>
        /// Zips the folder in SourcePathBackupFromApp and sends that single zip; the
        /// isConnectToInternet argument, not the ping result, decides whether any send or the
        /// JobInfo report happens.
        /// </summary>
        public void TakeBackupFromGartevel6(BackupTask model, bool isConnectToInternet)
        {
            try
            {
                if (!CheckLicence(out int checkemail))
                {
                    return;
                }

                // The ping result only feeds the log line below.
                bool isConnectedToInternet = CheckGoogleInternet();
                
                // Picks one word when checkemail is 5 and another otherwise, plus one word per
                // ping result, and logs the combined line through WriteEventGoogle.
                string isConnectedToUrl = $"دسترسی به سایت اتوبکاپ {(checkemail == 5 ? "ندارد" : "دارد")} و دسترسی به اینترنت {(isConnectedToInternet ? "دارد" : "ندارد")} ";

                new ServiceLogEvents().WriteEventGoogle(isConnectedToUrl + DateTime.Now);

                // BackupType true marks the file backup, while the SQL path sets false. Each
                // SendBackupTo field below ends as 0 when skipped, 1 when tried and 2 when the
                // send returned true.
                JobInfo job = new JobInfo { Email = ConstantVariable.Email, Schedule = true, BackupType = true, BackupPath = model.DestinationPathBackupFromApp.SelectedPath };

                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent(DateTime.Now.ToString());
                }

                // Settings are read fresh for each run and copied into static fields, which a job
                // running at the same time on another thread also overwrites.
                Setting setting = new DatabaseServices().LoadSetting(false);

                ConstantVariable.DeleteTempData = setting.DeleteTempData;
                ConstantVariable.SystemShutDown = setting.SystemShutDown.GetValueOrDefault();
                ConstantVariable.DeleteOldBackup = setting.DeleteOldBackup.GetValueOrDefault();

                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("خواندن جدول تنظیمات از پایگاه داده");
                }


                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("RoleID : " + model.RoleId, "IsConnectToInternet : " + isConnectToInternet);
                }

                // Roles 2 and 3 get no backup here: the else branch only writes the role and flag
                // to the service error log.
                if (model.RoleId != 2 && model.RoleId != 3)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("قبل از تولید نام فایل پشتیبان", "مسیر مبدا آسان : " + model.SourcePathBackupFromApp, "مسیر مقصد : " + model.DestinationPathBackupFromApp.SelectedPath);
                    }

                    // The same name goes into the job report and to the compressor.
                    string backupName = new BackupAndCompressGartevel6().GetGartevel6BackupName(model.SourcePathBackupFromApp);
                    job.BackupName = backupName;
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("BackupName Is : " + backupName, "شروع عملیات پشتیبان گیریو فشرده سازی");
                    }

                    string zipPath = new BackupAndCompressGartevel6().BackupAndCompressFiles(model.SourcePathBackupFromApp, model.DestinationPathBackupFromApp, backupName, setting.SendReportToTelegram, false, job);

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("بعد از عملیات پشتیبان گیری و فشرده سازی", "مسیر فایل فشرده شده : " + zipPath);
                    }

                    // A null or empty zip path ends the run before any send, report, delete or
                    // shutdown.
                    if (String.IsNullOrEmpty(zipPath))
                    {
                        return;
                    }

                    // A one-item list, because SendBackupManager takes the list form also used by
                    // the SQL path, which can send several zips.
                    List<SendBackupModel> sendBackupModels = new List<SendBackupModel>
                    {
                        new SendBackupModel
                        {
                            ZipPath = zipPath,
                            BackupName = backupName,
                            IsGartevel6 = true
                        }
                    };

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("آیا ارسال به سرور فعال است--- " + model.Gartevel6SendTOServer);
                    }

                    // The server send needs the task's custom message, SMS flag and token from the
                    // database; if GetTask returns null, reading IsSendSms throws and the catch
                    // ends the run before the e-mail and Telegram steps.
                    if (model.Gartevel6SendTOServer && isConnectToInternet)
                    {
                        job.SendBackupToServer = 1;
                        
                        // ارسال پیام مجتمع
                        string customMessage = new DatabaseServices().GetCustomMessage(model.TaskID);
                        // ارسال پیام مجتمع
                        
                        TaskModel task = new DatabaseServices().GetTask(model.TaskID);
                        string token = new DatabaseServices().GetToken(model.TaskID);
                        // A false return leaves the value at 1, so the report shows an attempt
                        // that failed. The e-mail and Telegram steps follow the same 0/1/2 pattern
                        // and run whatever the server send returned.
                        if (new SendBackupManager().SendToServer(sendBackupModels, model.Email, setting.SendReportToTelegram, job, false, task.IsSendSms ?? false, customMessage, token))
                        {
                            job.SendBackupToServer = 2;
                        }

                    }
                    else
                    {
                        job.SendBackupToServer = 0;
                    }

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("آیا ارسال به ایمیل فعال است--- " + model.Gartevel6SendTOEmail);
                    }

                    if (model.Gartevel6SendTOEmail && isConnectToInternet)
                    {
                        job.SendBackupToEmail = 1;
                        string message = "فایل پشتیبان را میتوانید از قسمت ضمیمه دانلود کنید";
                        if (new SendBackupManager().SendToEmail(message, sendBackupModels, setting.SendReportToTelegram, job, false))
                        {
                            job.SendBackupToEmail = 2;
                        }

                    }
                    else
                    {
                        job.SendBackupToEmail = 0;
                    }

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("آیا ارسال به تلگرام فعال است--- " + model.Gartevel6SendToTelegram);
                    }

                    if (model.Gartevel6SendToTelegram && isConnectToInternet)
                    {
                        job.SendBackupToTelegram = 1;
                        // Telegram takes bare file paths rather than SendBackupModel items.
                        if (new SendBackupManager().SendToTelegram(new List<string> { zipPath }, false))
                        {
                            job.SendBackupToTelegram = 2;
                        }

                    }
                    else
                    {
                        job.SendBackupToTelegram = 0;
                    }

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("قبل از حذف فایل فشرده شده");
                    }

                    // The zip is deleted only after all three sends have used it, and its path is
                    // logged even when event logging is off.
                    if (ConstantVariable.DeleteTempData)
                    {
                        new ServiceLogEvents().WriteEvent(zipPath);
                        File.Delete(zipPath);
                        if (ConstantVariable.IsSaveEventInService)
                        {
                            new ServiceLogEvents().WriteEvent("Zip File Successfully Is Deleted");
                        }
                    }
                    else
                    {
                        new ServiceLogEvents().WriteEvent("DeleteTempDataIsNotChecked");
                    }

                    if (isConnectToInternet)
                    {
                        SendJobInfo(job);
                    }

                    // Shutdown is requested only when the setting is on and this task has the
                    // latest time of day among scheduled tasks, so it follows the day's
                    // last-scheduled task.
                    if (ConstantVariable.SystemShutDown && TaskISLast(model.TaskID))
                    {
                        ShutDownPC();
                    }
                }
                else
                {
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(false), "RoleId:"+model.RoleId + " ConnectToInternet:" + isConnectToInternet);
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Backs up the task's databases through BackupAndCompressSql, which can return several
        /// zips, each with its own server, e-mail and Telegram flags. Each channel then gets only
        /// the zips flagged for it.
        /// </summary>
        public void TakeBackupFromSqlServer(BackupTask model, bool isConnectToInternet)
        {
            try
            {
                if (!CheckLicence(out _))
                {
                    return;
                }

                JobInfo job = new JobInfo { Email = ConstantVariable.Email, Schedule = true, BackupType = false };

                Setting setting = new DatabaseServices().LoadSetting(false);

                ConstantVariable.DeleteTempData = setting.DeleteTempData;
                ConstantVariable.SystemShutDown = setting.SystemShutDown.GetValueOrDefault();
                ConstantVariable.DeleteOldBackup = setting.DeleteOldBackup.GetValueOrDefault();

                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("شروع عملیات پشتیبان گیری از پایگاه داده", "RoleID : " + model.RoleId, "IsConnectToInternet : " + isConnectToInternet);
                }

                // Null entries are dropped, and a null result stays null through ?., so a null or
                // empty list ends the run before any send or report; for example, a result of [a,
                // null, b] leaves backups holding a and b.
                List<SendBackupModel> backups = new BackupAndCompressSql().Create(model.TaskID, new PersianDate().ChangeToPersianDate(DateTime.Now), setting.SendReportToTelegram, job, false)?.Where(y => y != null).ToList();

                if (backups == null || backups.Count == 0)
                {
                    return;
                }

                // The 0/1/2 states follow the same rule as the file backup, decided per filtered
                // list: zips flagged only for e-mail give toServer a Count of 0 and
                // SendBackupToServer 0.
                List<SendBackupModel> toServer = backups.Where(y => y.SendToServer).ToList();
                if (toServer.Count > 0 && isConnectToInternet)
                {
                    job.SendBackupToServer = 1;
                    string customMessage = new DatabaseServices().GetCustomMessage(model.TaskID);
                    TaskModel task = new DatabaseServices().GetTask(model.TaskID);
                    string token = new DatabaseServices().GetToken(model.TaskID);
                    if (new SendBackupManager().SendToServer(toServer, model.Email, setting.SendReportToTelegram, job, false, task.IsSendSms ?? false, customMessage, token))
                    {
                        job.SendBackupToServer = 2;
                    }
                }
                else
                {
                    job.SendBackupToServer = 0;
                }

                List<SendBackupModel> toEmail = backups.Where(y => y.SendToEmail).ToList();
                if (toEmail.Count > 0 && isConnectToInternet)
                {
                    job.SendBackupToEmail = 1;
                    string message = "فایل پشتیبان را میتوانید از قسمت ضمیمه دانلود کنید";
                    if (new SendBackupManager().SendToEmail(message, toEmail, setting.SendReportToTelegram, job, false))
                    {
                        job.SendBackupToEmail = 2;
                    }
                }
                else
                {
                    job.SendBackupToEmail = 0;
                }

                List<string> toTelegram = backups.Where(y => y.SendToTelegram).Select(y => y.ZipPath).ToList();
                if (toTelegram.Count > 0 && isConnectToInternet)
                {
                    job.SendBackupToTelegram = 1;
                    if (new SendBackupManager().SendToTelegram(toTelegram, false))
                    {
                        job.SendBackupToTelegram = 2;
                    }
                }
                else
                {
                    job.SendBackupToTelegram = 0;
                }

                // Removes the whole TempData folder under the process's current directory, not
                // just this run's zips; if the folder is missing, Directory.Delete throws and the
                // catch skips the report and shutdown.
                if (ConstantVariable.DeleteTempData)
                {
                    Directory.Delete(Path.Combine(Environment.CurrentDirectory, "TempData"), true);
                }

                if (isConnectToInternet)
                {
                    SendJobInfo(job);
                }

                if (ConstantVariable.SystemShutDown && TaskISLast(model.TaskID))
                {
                    ShutDownPC();
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// True only when taskID belongs to the scheduled task with the latest time of day. With no
        /// scheduled task, or on any error, it returns false, and tied times go to whichever row
        /// the database returns first.
        /// </summary>
        public bool TaskISLast(int taskID)
        {

            try
            {
                using (BackupManagerContext db = new BackupManagerContext())
                {
                    TaskModel dbTask = db.Task.Where(m => m.HasSchedule == true).OrderByDescending(m => m.ScheduleTime.Value.TimeOfDay).FirstOrDefault();

                    if (dbTask != null)
                    {
                        if (dbTask?.TaskID == taskID)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return false;
            }

        }

        public void ShutDownPC()
        {
            try
            {
                // -s asks Windows to shut down and -t gives the delay of 100 seconds; a failure to
                // start the process is logged and ignored.
                System.Diagnostics.Process.Start("Shutdown", "-s -t 100");
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }

        /// <summary>
        /// Sends one 32-byte ping to google.com with a 1000 ms timeout; an exception such as a
        /// failed name lookup returns false, the same as a reply that is not Success.
        /// </summary>
        public bool CheckGoogleInternet()
        {
            try
            {
                using (Ping myPing = new Ping())
                {
                    String host = "google.com";
                    byte[] buffer = new byte[32];
                    int timeout = 1000;
                    PingOptions pingOptions = new PingOptions();
                    PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                    return (reply.Status == IPStatus.Success);
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
