/*
 * Sends queued backup files to a Telegram contact one at a time. Paths wait in the static lstPath,
 * and SendFile always takes its head. doTask spaces sends by 20 seconds and uses the static
 * IsActiveSendFileMethod flag so that only one upload runs at a time. When a send ends, it removes
 * the path, clears the flag and calls SendFile again, which drains the queue. When the account is
 * not authorized or the send throws, it shows a message box or sends an email/SMS notice through a
 * class it finds by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TeleSharp.TL;
using TeleSharp.TL.Contacts;
using TLSharp.Core;
using TLSharp.Core.Network;
using TLSharp.Core.Utils;
using System.Runtime.CompilerServices;
using telegram;
using System.Reflection;
using System.IO;
using telegram.Config;

namespace telegram
{
    public class csSendFile
    {
        /// <summary>
        /// Static gate shared by every instance. It is set when a send starts and cleared on each
        /// exit path, so a second send started meanwhile does nothing.
        /// </summary>
        public static bool IsActiveSendFileMethod = false;
        /// <summary>
        /// Per instance, and it starts at DateTime.MinValue, so the first send on a new instance is
        /// not delayed.
        /// </summary>
        private DateTime LastSend;
        /// <summary>
        /// Queue of file paths. The head is the one sent, and it is removed after a finished
        /// attempt or a general failure.
        /// </summary>
        public static List<string> lstPath = new List<string>();
        /// <summary>
        /// The same gate-and-queue pair for text messages, driven by csSendMessage.
        /// </summary>
        public static bool IsActiveSendMessage = false;
        public static List<string> lstMessage = new List<string>();
        

        /// <summary>
        /// async void, so callers cannot await it or see its exceptions. An empty lstPath ends the
        /// send chain.
        /// </summary>
        public async void SendFile(string phone, string apiHash, int apiId, bool callFromUI)
        {
            if (lstPath.Any())
            {
                var _pathFile = lstPath.FirstOrDefault();
                await doTask(phone, apiHash, apiId, _pathFile, callFromUI);
                
            }

        }

        private async Task doTask(string phone, string apiHash, int apiId, string PathFile, bool callFromUI)
        {
            // It waits the full gap, not the remainder: a send 5 s ago still waits 20 s, not 15.
            var gap = TimeSpan.FromSeconds(20);
            var next = LastSend.Add(gap);
            if (DateTime.Now < next)
            {
                await Task.Delay(gap);
            }
            LastSend = DateTime.Now;

            TLUser TLTelegramUserCurrentNumber= new TLUser();
            try
            {
                if (!IsActiveSendFileMethod)
                {
                    IsActiveSendFileMethod = true;
                    var client = new TelegramClient(apiId, apiHash);
                    await client.ConnectAsync();

                    if (client.IsUserAuthorized())
                    {
                        TLContacts contacts = await client.GetContactsAsync();
                        // Drops a leading "00" so the number matches contact phones, e.g.
                        // "0098912..." becomes "98912...".
                        if (phone.StartsWith("00"))
                        {
                            phone= phone.Substring(2);    
                        }
                        // If no contact matches, this is null and the .Id access below throws. The
                        // general catch then logs, notifies and drops the file.
                        TLTelegramUserCurrentNumber = contacts.Users.Where(x => x.GetType() == typeof(TLUser))
                       .Cast<TLUser>()
                       .FirstOrDefault(x => x.Phone == phone);

                        // The file is read through a StreamReader handed to UploadFile and
                        // disposed once the document has been sent.
                        using (var reader = new StreamReader(PathFile))
                        {
                            var fileResult = await client.UploadFile(Path.GetFileName(PathFile), reader);
                            var fileName = Path.GetFileName(PathFile);

                            // Sends the uploaded file to the matched contact with the file name
                            // and the fixed type string "zip".
                            await client.SendUploadedDocument(new TLInputPeerUser { UserId = TLTelegramUserCurrentNumber.Id }, fileResult,fileName , "zip", new TLVector<TLAbsDocumentAttribute>());
                        }
                    }
                    else
                    {

                        // Calls from the UI get a message box. Background calls get an email/SMS
                        // notice instead.
                        if (callFromUI)
                        {
                            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(delegate
                            {
                                System.Windows.MessageBox.Show("لطفا تنظیمات تلگرام را دوباره انجام دهید");
                            });
                        }
                        else
                        {

                            #region call Notification SMSandEmail Class

                            // Only an assembly already loaded in the AppDomain is found. If it is
                            // absent, no notice is sent.
                            var notificationLibraryAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(y => y.GetName().Name.Equals("JallaTia"))?.Location;

                            if (!string.IsNullOrEmpty(notificationLibraryAssembly))
                            {
                                // The type and method are resolved by name at run time, so a
                                // renamed member throws here and the catch below handles it.
                                dynamic notificationInstance = Activator.CreateInstanceFrom(notificationLibraryAssembly, "JallaTia.Classes.Notification").Unwrap();
                                notificationInstance?.GetType().InvokeMember("SendEmailAndSms", BindingFlags.InvokeMethod, null, notificationInstance,
                                    new object[]
                                    {
                                        "فایل پشتیبان به تلگرام ارسال نشد",
                                        "ارسال فایل پشتیبان به تلگرام با خطا مواجه شده است لطفا تنظیمات تلگرام را دوباره انجام دهید",callFromUI

                                    });

                                await client.SendMessageAsync(new TLInputPeerUser { UserId = TLTelegramUserCurrentNumber.Id }, "فایل پشتیبان به تلگرام ارسال نشد");
                            }
                            #endregion
                        }
                    }
                    // The path is removed and the gate cleared before the recursive call, so the
                    // next call passes the gate and takes the next file. The call is not awaited.
                    lstPath.Remove(PathFile);
                    IsActiveSendFileMethod = false;
                    SendFile(phone, apiHash, apiId, callFromUI);
                }
                // else: the send in progress takes this file from lstPath after its own
            }
            #region catch exceptions

            catch (FloodException ex)
            {
                // The gate is cleared so that a later SendFile can run.
                IsActiveSendFileMethod = false;
                LogsDeveloperManagmentClass.CreateLogEvents( ex.Message, LogsDeveloperManagmentClass.Args( phone , apiHash , apiId , PathFile));

                #region call Notification SMSandEmail Class

                var notificationLibraryAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(y => y.GetName().Name.Equals("JallaTia"))?.Location;

                if (!string.IsNullOrEmpty(notificationLibraryAssembly))
                {
                    dynamic notificationInstance = Activator.CreateInstanceFrom(notificationLibraryAssembly, "JallaTia.Classes.Notification").Unwrap();
                    notificationInstance?.GetType().InvokeMember("SendEmailAndSms", BindingFlags.InvokeMethod, null, notificationInstance,
                        new object[]
                        {
                        "فایل پشتیبان به تلگرام ارسال نشد",
                        "ارسال فایل پشتیبان به تلگرام با خطا مواجه شده است لطفا جهت پیگیری از متصل بودن به اینترنت اطمینان حاصل نمایید",callFromUI
                        });
                }
                #endregion


                // Blocks the current thread for the wait the server asked for. The file stays in
                // lstPath, and no next send is started from here.
                Thread.Sleep(ex.TimeToWait);
            }

            catch (Exception ex)
            {
                IsActiveSendFileMethod = false;
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args(phone, apiHash, apiId, PathFile));

                #region call Notification SMSandEmail Class

                var notificationLibraryAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(y => y.GetName().Name.Equals("JallaTia"))?.Location;

                if (!string.IsNullOrEmpty(notificationLibraryAssembly))
                {
                    dynamic notificationInstance = Activator.CreateInstanceFrom(notificationLibraryAssembly, "JallaTia.Classes.Notification").Unwrap();
                    notificationInstance?.GetType().InvokeMember("SendEmailAndSms", BindingFlags.InvokeMethod, null, notificationInstance,
                        new object[]
                        {
                        "فایل پشتیبان به تلگرام ارسال نشد",
                        "ارسال فایل پشتیبان به تلگرام با خطا مواجه شده است لطفا جهت پیگیری از متصل بودن به اینترنت اطمینان حاصل نمایید",callFromUI
                        });
                }
                // Unlike the flood case, the failed file is dropped, so a later SendFile moves on
                // to the next path.
                lstPath.Remove(PathFile);
                #endregion
            }
            #endregion
        }


        /// <summary>
        /// No ConnectAsync is called, so the result is the state of the newly built client.
        /// Constructor exceptions are logged and reported as false.
        /// </summary>
        public static bool IsConnectToTelegram(string Phone, int apiId, string apiHash)
        {
            try
            {
                var client = new TelegramClient(apiId, apiHash);
                return client.IsConnected;
            }
            catch (Exception e)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(e.Message, LogsDeveloperManagmentClass.Args( Phone, apiHash, apiId));
                return false;
            }
        }
    }
}
