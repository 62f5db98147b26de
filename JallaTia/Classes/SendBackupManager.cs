/*
 * Uploads compressed backup files to a cloud server, emails them as attachments, or hands them to
 * a Telegram sender, with one public method for each destination. The server and email paths
 * record each file's outcome in jobInfo.SendDatabaseBackupModel, matched by BackupName.
 * SendToServer also checks the user's remaining cloud quota before each file and confirms each
 * upload by comparing hashes. Every public method returns false rather than throwing. A caught
 * exception is shown in a message box when callFromUI is true, and is otherwise written to the
 * service error log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using Ionic.Zip;
using telegram;
using File = System.IO.File;

namespace JallaTia.Classes
{
    public class SendBackupManager
    {
        /// <summary>
        /// Static, so every SendToTelegram call in the process is serialized on it, across all
        /// instances.
        /// </summary>
        private static readonly object TelegramLock = new object();
        /// <summary>
        /// Public and static, so all server uploads in the process, and any other code that locks
        /// this object, run one at a time.
        /// </summary>
        public static readonly object SendLock = new object();
        /// <summary>
        /// Returns true only when the list is non-empty and every file ends up with
        /// SendToServer_Successfull set to true. Each file's flag is set on the model object itself
        /// as well as on its jobInfo record. An empty list returns false without contacting the
        /// server.
        /// </summary>
        public bool SendToServer(List<SendBackupModel> backups, string email, bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI, bool IsSendSms, string CustomMessage = "", string Token = "")
        {
            try
            {
                // C# locks are re-entrant on the same thread, so the recursive SendToServer calls
                // below take SendLock again without deadlocking. If an exception escapes, the lock
                // is released before the catch block runs.
                lock (SendLock)
                {
                    if (backups.Count > 0)
                    {
                        if (ConstantVariable.IsSaveEventInService)
                        {
                            new ServiceLogEvents().WriteEvent("ارسال درخواست به سرور و گرفتن حجم باقیمانده");
                            new ServiceLogEvents().WriteEvent("IsSendSms : " + IsSendSms.ToString());
                        }
                        // The API value is scaled by 1024 * 1024, so a value of 5 becomes
                        // 5,242,880. It is kept as a double because it is passed by ref into
                        // SendBackupToServer, which refreshes it.
                        var remainSpaceOnCloud = new ConnectToApi().GetRemainingSpaceUser(email) * 1024 * 1024; // تبدیل به بایت
                        if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("Remain Space : " + remainSpaceOnCloud.ToString());
                        if (remainSpaceOnCloud > 0)
                        {
                            foreach (SendBackupModel myFile in backups)
                            {
                                var fileSize = new FileInfo(myFile.ZipPath).Length;

                                if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("حجم فایل فشرده شده : " + fileSize.ToString());

                                // The comparison is strict, so a file exactly as large as the
                                // remaining space goes to the else branch. For example, 10 MB
                                // remaining is 10,485,760 bytes, and a file of 10,485,760 bytes is
                                // not sent.
                                if (fileSize < remainSpaceOnCloud) // اگر سایز فایل کمتر از حجم باقیمانده روی ابر بود
                                {
                                    // The local hash is computed before the upload so that
                                    // SendBackupToServer can compare it with the value the server
                                    // returns.
                                    var hash = new CheckSum().CalculateHash(myFile);
                                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("CheckSum --- Hash :" + hash);

                                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("Send File To Server", "email: " + email, "ZipPath : " + myFile.ZipPath, "BackupName : " + myFile.BackupName);
                                    // remainSpaceOnCloud is passed by ref, so after a verified
                                    // upload the next file in the loop is checked against the
                                    // space the server reports then, not against the starting
                                    // figure.
                                    myFile.SendToServer_Successfull = SendBackupToServer(email, myFile.ZipPath, myFile.BackupName, hash, ref remainSpaceOnCloud, isSendMessageToTelegram, callFromUI, IsSendSms, CustomMessage, Token);

                                    // An existing record with the same BackupName is updated in
                                    // place. Otherwise a new model is built from this file's
                                    // fields, so the jobInfo list holds its own object rather than
                                    // the caller's.
                                    var record = jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == myFile.BackupName);
                                    if (record != null)
                                    {
                                        record.SendToServer = true;
                                        record.SendToServer_Successfull = myFile.SendToServer_Successfull;
                                    }
                                    else
                                    {
                                        jobInfo.SendDatabaseBackupModel.Add(new SendBackupModel
                                        {
                                            BackupName = myFile.BackupName,
                                            IsGartevel6 = myFile.IsGartevel6,
                                            SendToEmail = myFile.SendToEmail,
                                            SendToEmail_Successfull = myFile.SendToEmail_Successfull,
                                            SendToServer = true,
                                            SendToServer_Successfull = myFile.SendToServer_Successfull,
                                            SendToTelegram = myFile.SendToTelegram,
                                            SendToTelegram_Successfull = myFile.SendToTelegram_Successfull,
                                            ZipPath = myFile.ZipPath
                                        });
                                    }
                                }
                                else // حذف فایل های قدیمی
                                {
                                    // Without DeleteOldBackup, the first file that does not fit
                                    // ends the whole call with false, and later files are not
                                    // attempted.
                                    if (ConstantVariable.DeleteOldBackup)
                                    {
                                        var client = new RestSharp.RestClient(ConstantVariable.UrlWeb);
                                        var request = new RestSharp.RestRequest("api/Backup", RestSharp.Method.GET);
                                        request.AddParameter("Email", email);
                                        var result = client.Execute(request);

                                        // A retry happens only if the request returns HTTP 200 and
                                        // the space queried afresh, converted to bytes, is
                                        // strictly larger than this file.
                                        if (result.StatusCode == System.Net.HttpStatusCode.OK && new ConnectToApi().GetRemainingSpaceUser(email) * 1024 * 1024 > fileSize)
                                        {
                                            // sent holds the files before the current one, which
                                            // were already handled in this loop. For [A, B, C]
                                            // failing on B, sent is [A], the recursion receives
                                            // [B, C], and the result is that recursion's result
                                            // AND A's success flag.
                                            var sent = backups.Take(backups.IndexOf(myFile)).ToList();
                                            return SendToServer(backups.Skip(sent.Count).ToList(), email, isSendMessageToTelegram, jobInfo, callFromUI, IsSendSms, CustomMessage, Token) && sent.All(m => m.SendToServer_Successfull);
                                        }
                                        else
                                        {
                                            // This branch marks the oversized file as failed and
                                            // returns at once. Earlier files keep their results,
                                            // and later files are not attempted.
                                            var msg = "عدم ارسال فایل پشتیبان به سرور  ----- حجم فایل پشتبان بیشتر از فضای باقی مانده می باشد ";
                                            new Notification().SendEmailAndSms("هشدار", msg, callFromUI);
                                            myFile.SendToServer_Successfull = false;
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        var msg = "عدم ارسال فایل پشتیبان به سرور  ----- حجم فایل پشتبان بیشتر از فضای باقی مانده می باشد6666 ";
                                        new Notification().SendEmailAndSms("هشدار", msg, callFromUI);
                                        myFile.SendToServer_Successfull = false;
                                        return false;
                                    }
                                }
                            }

                            // Reached only if every file fit. One failed upload or hash mismatch
                            // anywhere in the list makes the call return false.
                            if (backups.Any(m => m.SendToServer_Successfull == false))
                                return false;
                            return true;
                        }
                        else
                        {
                            // Handles the case where the first quota query reports zero or less,
                            // before any file has been tried.
                            if (ConstantVariable.DeleteOldBackup)
                            {
                                var client = new RestSharp.RestClient(ConstantVariable.UrlWeb);
                                var request = new RestSharp.RestRequest("api/Backup", RestSharp.Method.GET);
                                request.AddParameter("Email", email);
                                var result = client.Execute(request);

                                // This compares the raw API value, without converting to bytes,
                                // against zero. Since the conversion only scales by a positive
                                // factor, the sign is the same either way.
                                if (result.StatusCode == System.Net.HttpStatusCode.OK && new ConnectToApi().GetRemainingSpaceUser(email) > 0)
                                {
                                    // The full, unchanged list is passed again, so the recursive
                                    // call repeats the quota query and the per-file loop from the
                                    // first file.
                                    return SendToServer(backups, email, isSendMessageToTelegram, jobInfo, callFromUI, IsSendSms, CustomMessage, Token);
                                }
                                else
                                {
                                    var msg = "عدم ارسال فایل پشتیبان به دلیل نبود حجم کافی در سرور";
                                    new Notification().SendEmailAndSms("هشدار", msg, callFromUI);
                                    return false;
                                }
                            }
                            else
                            {
                                var msg = "عدم ارسال فایل پشتیبان به دلیل نبود حجم کافی در سرور";
                                new Notification().SendEmailAndSms("هشدار", msg, callFromUI);
                                return false;
                            }
                        }
                    }
                    // Reached only for an empty backups list.
                    return false;

                }
            }
            catch (Exception ex)
            {
                // A UI caller gets the error shown in a message box, marshalled onto the WPF
                // dispatcher thread because this method may run on a worker thread. A non-UI
                // caller gets the message appended to the service exception file instead.
                if (callFromUI)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        WpfClasses.Services.ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
                    });
                    return false;
                }
                WpfClasses.Services.ClassExceptions.exception(ex, "");
                new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns true only when the server answers HTTP 200 with a non-empty body whose
        /// quote-trimmed text equals the hash. A non-200 status or an empty body is only logged,
        /// with no notification sent. A hash mismatch sends an email/SMS warning.
        /// </summary>
        private bool SendBackupToServer(string email, string zipPath, string backupName, string hash, ref double remainSpaceOnCloud, bool isSendMessageToTelegram, bool callFromUI, bool IsSendSms, string CustomMessage = "", string Token = "")
        {
            var response = new ConnectToApi().SendFileToServer(email, zipPath, backupName, IsSendSms, CustomMessage, Token);

            if (!String.IsNullOrEmpty(response.Content) && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Trim('"') removes the surrounding quotes a JSON string body carries. Equals is
                // ordinal and case-sensitive, so the server must return the hash in the same
                // letter case as CheckSum produces it.
                if (response.Content.Trim('"').Equals(hash))
                {
                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("Hash Is Equal Response");
                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("گرفتن مجدد فضای باقیمانده از سرور بعد از ارسال فایل");

                    // Quota is read again only after a verified upload. After a failure the caller
                    // keeps comparing later files against the old figure.
                    remainSpaceOnCloud = new ConnectToApi().GetRemainingSpaceUser(email) * 1024 * 1024;

                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("RemainSpace Is : " + remainSpaceOnCloud.ToString());
                    // The Telegram success message names the full zip path, not BackupName.
                    if (isSendMessageToTelegram)
                    {
                        var msg = "فایل پشتیبان با نام " + zipPath + " با موفقیت به سرور انتقال یافت";
                        new Notification().SendToTelegram(msg, callFromUI);
                    }
                    return true;
                }
                else
                {
                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("response:" + response);
                    new Notification().SendEmailAndSms("هشدار", "فایل پشتیبان با نام " + zipPath + " به درستی روی سرور ارسال نشد لطفا پیگیری نمایید", callFromUI);
                    return false;
                }
            }
            else
            {
                if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("فایل بر روی سرور ارسال نشد  ");
                return false;
            }
        }
        /// <summary>
        /// Sends each backup as an attachment in its own message to the configured receiver.
        /// Returns true only if every file in the list was sent. An empty list, or missing email
        /// configuration, returns false with nothing sent.
        /// </summary>
        public bool SendToEmail(string message, List<SendBackupModel> backups, bool isSendMessageToTelegram, JobInfo jobInfo, bool callFromUI)
        {
            try
            {
                if (backups.Count > 0)
                {
                    var emailConfig = new WpfClasses.Services.EmailClass();
                    var config = emailConfig.LoadConfig();
                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("خواندن تنظیمات ایمیل از پایگاه داده");

                    // If LoadConfig returns null, the method logs that email settings are missing
                    // and falls through to return false.
                    if (config != null)
                    {
                        foreach (SendBackupModel myFile in backups)
                        {
                            var fileSize = new FileInfo(myFile.ZipPath).Length;
                            if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("حجم فایل فشرده شده : " + fileSize.ToString());
                            // An oversized file stops the loop with false. Earlier files have
                            // already been mailed and marked successful, and later files are not
                            // attempted.
                            if (fileSize > ConstantVariable.SendEmailFileMaxLength)
                            {
                                if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("حجم فایل فشرده ارسالی برای ایمیل بزرگتر از 24 می باشد");
                                new Notification().SendEmailAndSms("فایل پشتیبان ارسال نشد", "حجم فایل پشتیبان فشرده شده بیش از حد مجاز برای ارسال به ایمیل بود", true);
                                if (isSendMessageToTelegram) new Notification().SendToTelegram("حجم فایل پشتیبان فشرده شده بیش از حد مجاز برای ارسال به ایمیل بود", callFromUI);
                                myFile.SendToEmail_Successfull = false;
                                // Unlike the server path, a missing record is filled by adding
                                // myFile itself, so jobInfo and the caller's list share the same
                                // object.
                                if (jobInfo.SendDatabaseBackupModel.Exists(m => m.BackupName == myFile.BackupName))
                                {
                                    jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == myFile.BackupName).SendToEmail = true;
                                    jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == myFile.BackupName).SendToEmail_Successfull = false;
                                }
                                else
                                {
                                    jobInfo.SendDatabaseBackupModel.Add(myFile);
                                }
                                return false;
                            }

                            // Each file gets a fresh MailMessage and SmtpClient. A throw from Send
                            // jumps to the catch, leaving this file's email flags untouched.
                            using (MailMessage mail = new MailMessage())
                            {
                                mail.From = new MailAddress(config.SenderAddress);
                                mail.To.Add(config.ReceiverAddress);
                                mail.Subject = "GartevelBackupManager " + Path.GetFileNameWithoutExtension(myFile.BackupName);
                                mail.Body = message;

                                using (Attachment data = new Attachment(myFile.ZipPath))
                                {
                                    mail.Attachments.Add(data);

                                    // Port 587 with EnableSsl uses STARTTLS. The sender address
                                    // and password from config are used as the SMTP login.
                                    using (SmtpClient smtpClient = new SmtpClient("smtp.gmail.com", 587))
                                    {
                                        // 600000 ms is ten minutes, which gives large attachments
                                        // time to upload before Send throws a timeout.
                                        smtpClient.Timeout = 600000;
                                        smtpClient.UseDefaultCredentials = false;
                                        smtpClient.Credentials = new System.Net.NetworkCredential(config.SenderAddress, config.Password);
                                        smtpClient.EnableSsl = true;

                                        if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("قبل از ارسال ایمیل");
                                        smtpClient.Send(mail);
                                        if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("Email Is Send Successfully");

                                        var msg = "فایل پشتیبان با نام " + myFile.BackupName + " با موفقیت به پست الکترونیکی انتقال یافت";
                                        if (isSendMessageToTelegram) new Notification().SendToTelegram(msg, callFromUI);
                                    }
                                    // Detaching the attachment means it is disposed only by its
                                    // own using block, and not again when the MailMessage is
                                    // disposed.
                                    mail.Attachments.Remove(data);


                                    // Success is recorded only after Send has returned without
                                    // throwing.
                                    myFile.SendToEmail_Successfull = true;
                                    if (jobInfo.SendDatabaseBackupModel.Exists(m => m.BackupName == myFile.BackupName))
                                    {
                                        jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == myFile.BackupName).SendToEmail = true;
                                        jobInfo.SendDatabaseBackupModel.Find(m => m.BackupName == myFile.BackupName).SendToEmail_Successfull = true;
                                    }
                                    else
                                    {
                                        jobInfo.SendDatabaseBackupModel.Add(myFile);
                                    }
                                }
                            }
                        }

                        return true;
                    }
                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("تنظیمات ایمیل ثبت نشده است");
                }
                return false;
            }
            catch (Exception ex)
            {
                // Unlike SendToServer, the message box here is shown on the calling thread, with
                // no dispatcher call.
                if (callFromUI)
                {
                    WpfClasses.Services.ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
                    return false;
                }
                WpfClasses.Services.ClassExceptions.exception(ex, "");
                new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns true once SendFile has returned without throwing, so the result does not reflect
        /// a per-file outcome. An empty list, missing config or a failed connection check returns
        /// false.
        /// </summary>
        public bool SendToTelegram(List<string> zipPaths, bool callFromUI)
        {
            try
            {
                if (zipPaths.Count > 0)
                {
                    var telegramConfig = new TelegramDbConfig();
                    var config = telegramConfig.LoadConfig();
                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("خواندن تنظیمات تلگرام از پایگاه داده");
                    if (config != null)
                    {
                        // Int32.Parse throws FormatException or OverflowException on a bad ApiId.
                        // That exception is caught below, so the method returns false.
                        if (csSendFile.IsConnectToTelegram(config.PhoneNumber, Int32.Parse(config.ApiId), config.HashCode))
                        {
                            // The paths go into the static list csSendFile.lstPath, which is
                            // shared across calls. The lock keeps one caller's append and SendFile
                            // call from interleaving with another's.
                            lock (TelegramLock)
                            {
                                csSendFile.lstPath.AddRange(zipPaths);
                                if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("قبل از ارسال فایل به تلگرام");
                                new csSendFile().SendFile(config.PhoneNumber, config.HashCode, Int32.Parse(config.ApiId), callFromUI);
                                if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("بعد از ارسال فایل به تلگرام");
                                return true;
                            }
                        }
                        if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("عدم برقراری ارتباط با تلگرام", "Try Connect To Telegram With Method : IsConnectToTelegram");
                        return false;
                    }
                    if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("تنظیمات تلگرام ثبت نشده است");
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Error handling matches SendToEmail: a direct message box for UI callers, and the
                // service error log otherwise.
                if (callFromUI)
                {
                    WpfClasses.Services.ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
                    return false;
                }
                WpfClasses.Services.ClassExceptions.exception(ex, "");
                new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                return false;
            }
        }
    }
}
