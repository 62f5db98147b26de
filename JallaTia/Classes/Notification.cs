/*
 * Sends alert text by email, SMS and Telegram, using stored configurations and a separate sender
 * class for each channel. Each public method catches its own exceptions. When callFromUI is true,
 * it logs the error and shows a message box through the WPF dispatcher. Otherwise it logs the
 * error and appends the message to the service error file that WindowsService provides. All
 * Telegram sends go through one static lock, so calls from any instance run one at a time.
 */
using System;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using JallaTia.WpfClasses.GartevelMessageBox;
using System.Windows;
using System.Threading;
using telegram;

namespace JallaTia.Classes
{
    public class Notification
    {
        #region Object
        /// <summary>
        /// Static, so it serializes Telegram sends across all Notification instances and threads.
        /// </summary>
        static readonly object LockNotify = new object();
        #endregion

        /// <summary>
        /// Email is sent only when a stored email configuration exists, and it goes from and to
        /// that configuration's own sender address. The SMS is always attempted with the stored
        /// phone number. Both channels share one try block, so an email failure skips the SMS.
        /// </summary>
        public void SendEmailAndSms(string emailSubject, string message, bool callFromUI)
        {
            try
            {
                //Email
                EmailModel lastEmailConfig = new EmailClass().LoadConfig();
                if (lastEmailConfig != null)
                    new EmailClass().SendWarning(
                        lastEmailConfig.SenderAddress,
                        lastEmailConfig.SenderAddress,
                        emailSubject,
                        message,
                        lastEmailConfig.Password, callFromUI);

                //Sms
                string phoneNumber = new SmsClass().GetPhoneNumber();
                new ConnectToApi().SendSms(message, phoneNumber, callFromUI);
            }
            catch (Exception ex)
            {
                // Logging and the message box run through Dispatcher.Invoke so they execute on the
                // UI thread even when the caller is a worker thread. This branch needs a running
                // WPF Application.
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    }));
                }
                else
                {
                    // Outside the UI the error is not shown to anyone; it is appended to the fixed
                    // service error file.
                    WindowsService ws = new WindowsService();
                    ClassExceptions.exception(ex, "");
                    ws.WriteOnServiceErrorLogFile(ws.GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        /// <summary>
        /// Performs the same email step as SendEmailAndSms without the SMS. With no stored
        /// configuration it does nothing and reports nothing.
        /// </summary>
        public void SendEmail(string subject, string message, bool callFromUI)
        {
            try
            {
                EmailModel lastEmailConfig = new EmailClass().LoadConfig();
                if (lastEmailConfig != null)
                {
                    new EmailClass().SendWarning(
                        lastEmailConfig.SenderAddress,
                        lastEmailConfig.SenderAddress,
                        subject,
                        message,
                        lastEmailConfig.Password, callFromUI);
                }
               
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    }));
                }
                else
                {
                    WindowsService ws = new WindowsService();
                    ClassExceptions.exception(ex, "");
                    ws.WriteOnServiceErrorLogFile(ws.GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends to whatever phone number is stored; this method does not check for a missing
        /// number.
        /// </summary>
        public void SendSms(string message, bool callFromUI)
        {
            try
            {
                //Sms
                string phoneNumber = new SmsClass().GetPhoneNumber();
                new ConnectToApi().SendSms(message, phoneNumber, callFromUI);
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    }));
                }
                else
                {
                    WindowsService ws = new WindowsService();
                    ClassExceptions.exception(ex, "");
                    ws.WriteOnServiceErrorLogFile(ws.GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        /// <summary>
        /// Does nothing when no Telegram configuration has been saved.
        /// </summary>
        public void SendToTelegram(string message, bool callFromUI)
        {
            try
            {
                TelegramDbConfig tdc = new TelegramDbConfig();
                TelegramConfig lastmodel = tdc.LoadConfig();
                if (lastmodel != null)
                {
                    // The dated line is added to the shared static csSendFile.lstMessage before
                    // the lock is taken, so other callers can append while a send is in progress.
                    // sendTextMessage receives only the phone number.
                    csSendFile.lstMessage.Add(new PersianDate().ChangeToPersianDate(DateTime.Now) + "  " + message);
                    lock (LockNotify)
                    {
                        new csSendMessage().sendTextMessage(lastmodel.PhoneNumber);
                        // The 20-second sleep happens inside the lock, so each Telegram send holds
                        // every other caller back for at least 20 seconds.
                        Thread.Sleep(20000);
                    }
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex, "");
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    }));
                }
                else
                {
                    WindowsService ws = new WindowsService();
                    ClassExceptions.exception(ex, "");
                    ws.WriteOnServiceErrorLogFile(ws.GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }
    }
}
