/*
 * Uploads zipped backups to the web API one at a time. Before each upload it checks the remaining
 * cloud space, and after it compares the server's reply with the local MD5 from CheckSum.
 * SendToServer drives the loop and the notifications; SendFileToServer builds the multipart
 * request and returns the raw reply. The first failure stops the loop and returns false, so later
 * backups in the list are not sent. Failures are too little space, a missing file, an empty or
 * mismatched reply, or an exception. A result of true means every backup was uploaded and
 * verified.
 */
using JallaTia.WpfClasses;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace JallaTia.Classes
{
    public class ConnectToApiAsync
    {
        /// <summary>
        /// Returns false for an empty list as well as for any failure; true requires every item to
        /// pass both the space check and the hash check.
        /// </summary>
        public async Task<bool> SendToServer(List<SendBackupModel> backups, string email, bool isSendMessageToTelegram,
            bool callFromUI)
        {
            try
            {
                // Declared once and overwritten for each backup before its upload.
                string hash = "";
                if (backups.Count > 0)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("ارسال درخواست به سرور و گرفتن حجم باقیمانده");
                    }

                    // The API value is scaled by 1024*1024 before being compared with zip lengths
                    // in bytes; for example, a reply of 2 becomes 2097152.
                    double remainSpaceOnCloud = new ConnectToApi().GetRemainingSpaceUser(email) * 1024 * 1024;
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("Remain Space : " + remainSpaceOnCloud);
                    }

                    // Zero or less means nothing can be uploaded. The user is warned by email/SMS
                    // and optionally Telegram, and false is returned.
                    if (remainSpaceOnCloud > 0)
                    {
                        foreach (var item in backups)
                        {
                            var fileInfo = new FileInfo(item.ZipPath);
                            var zipFileLength = fileInfo.Length;
                            if (ConstantVariable.IsSaveEventInService)
                            {
                                new ServiceLogEvents().WriteEvent("حجم فایل فشرده شده : " + zipFileLength);
                            }

                            // The comparison is strict: a zip exactly as large as the remaining
                            // space is refused.
                            if (zipFileLength < remainSpaceOnCloud)
                            {
                                // The hash is taken before the upload, so it describes the file as
                                // sent.
                                hash = new CheckSum().CalculateHash(item);

                                if (ConstantVariable.IsSaveEventInService)
                                {
                                    new ServiceLogEvents().WriteEvent("CheckSum --- Hash :" + hash);
                                }

                                if (ConstantVariable.IsSaveEventInService)
                                {
                                    new ServiceLogEvents().WriteEvent("Send File To Server", "email: " + email,
                                        "ZipPath : " + item.ZipPath, "BackupName : " + item.BackupName);
                                }

                                // A null reply means the zip file was missing. Any other reply is
                                // the response body, whatever its HTTP status.
                                string response = await SendFileToServer(email, item.ZipPath, item.BackupName);

                                if (string.IsNullOrEmpty(response))
                                {
                                    if (ConstantVariable.IsSaveEventInService)
                                        new ServiceLogEvents().WriteEvent("zip path not exist");
                                }

                                if (!string.IsNullOrEmpty(response))
                                {
                                    // Double quotes that wrap a JSON-encoded string reply are
                                    // trimmed before the case-sensitive comparison with the
                                    // lowercase hash.
                                    if (response.Trim(new char[] { '\"' }).Equals(hash))
                                    {
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("Hash Is Equal Response");
                                        }

                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent(
                                                "گرفتن مجدد فضای باقیمانده از سرور بعد از ارسال فایل");
                                        }

                                        // Remaining space is refreshed after each verified upload,
                                        // so the next zip is checked against the updated quota.
                                        remainSpaceOnCloud =
                                            new ConnectToApi().GetRemainingSpaceUser(email) * 1024 * 1024;
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("RemainSpace Is : " + remainSpaceOnCloud);
                                        }

                                        if (isSendMessageToTelegram)
                                        {
                                            var message = "فایل پشتیبان با نام " + item.ZipPath +
                                                          " با موفقیت به سرور انتقال یافت";
                                            new Notification().SendToTelegram(message, callFromUI);
                                        }
                                    }
                                    else
                                    {
                                        if (ConstantVariable.IsSaveEventInService)
                                        {
                                            new ServiceLogEvents().WriteEvent("response:" + response);
                                        }

                                        // A mismatched reply means the upload is not accepted; the
                                        // user is warned and the remaining backups are skipped.
                                        new Notification().SendEmailAndSms("هشدار", "فایل پشتیبان با نام " + item.ZipPath +
                                                                                    " به درستی روی سرور ارسال نشد لطفا پیگیری نمایید",
                                            callFromUI);
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (ConstantVariable.IsSaveEventInService)
                                    {
                                        new ServiceLogEvents().WriteEvent("فایل بر روی سرور ارسال نشد  ");
                                    }

                                    return false;
                                }
                            }
                            else
                            {
                                // A zip too large for the remaining space stops the whole run,
                                // even if later zips would fit.
                                var message =
                                    "عدم ارسال فایل پشتیبان به سرور  ----- حجم فایل پشتبان بیشتر از فضای باقی مانده می باشد ";
                                new Notification().SendEmailAndSms("هشدار", message, callFromUI);
                                if (isSendMessageToTelegram)
                                    new Notification().SendToTelegram(message, callFromUI);
                                return false;
                            }
                        }

                        // Reached only when the loop ends without returning, meaning every item
                        // was uploaded and verified.
                        return true;
                    }
                    else
                    {
                        var message = "عدم ارسال فایل پشتیبان به دلیل نبود حجم کافی در سرور";
                        new Notification().SendEmailAndSms("هشدار", message, callFromUI);
                        if (isSendMessageToTelegram)
                            new Notification().SendToTelegram(message, callFromUI);
                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception exception)
            {
                if (callFromUI)
                {
                    // Application.Current.Dispatcher runs the report on the UI thread, because
                    // this async method may resume on another thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(exception, "");
                        csGartevelMessageBox.Show(exception.Message, "", MessageBoxButton.OK);
                    });
                    return false;
                }
                else
                {
                    ClassExceptions.exception(exception, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),
                        exception.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends the file twice in one multipart request. It goes once as base64 inside the
        /// camelCase JSON part named SendBackupZipFile. It goes again as raw bytes in the part
        /// named zip, with the backup name as file name. The whole file is read into memory first.
        /// </summary>
        private async Task<string> SendFileToServer(string email, string zipFilePath, string backupName)
        {
            if (File.Exists(zipFilePath))
            {
                var zipModel = new SendBackupZipFile()
                {
                    Email = email,
                    Backup = new SendZipType
                    {
                        FileName = backupName,
                        MimeType = MimeMapping.GetMimeMapping(zipFilePath),
                        Data = File.ReadAllBytes(zipFilePath),
                    },
                };

                var multipartContent = new MultipartFormDataContent();

                var backupJson = JsonConvert.SerializeObject(zipModel, new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                });
                multipartContent.Add(new StringContent(backupJson, Encoding.UTF8, "application/json"),
                    "SendBackupZipFile");


                var BackupContent = new ByteArrayContent(zipModel.Backup.Data);
                // The raw part's content type comes from the file extension through MimeMapping.
                BackupContent.Headers.ContentType = new MediaTypeHeaderValue(zipModel.Backup.MimeType);

                multipartContent.Add(BackupContent, "zip", zipModel.Backup.FileName);
                // Disposing multipartContent also disposes the parts added to it.
                using (multipartContent)
                using (var httpClient = new HttpClient())
                using (var response =
                    await httpClient.PostAsync(
                        ConstantVariable.UrlWeb + "/api/BackupUpload", multipartContent))
                    return response.Content.ReadAsStringAsync().Result;
            }

            // Returned when the zip file is not on disk; SendToServer then logs it and returns
            // false.
            return null;
        }
    }
}
