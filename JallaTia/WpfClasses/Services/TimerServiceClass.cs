/*
 * Every six hours this checks that the program still runs on the machine the server has on record
 * for the current user. CheckTimer starts a System.Timers.Timer whose Elapsed handler compares the
 * server's stored id with this PC's MAC address joined to its disk serial. On a mismatch it logs
 * both ids when service event saving is on, then sends notices by SMS, by email and, when a
 * Telegram config exists, by Telegram.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.Classes;
using System;
using System.Timers;
using JallaTia.WpfClasses.Models;

namespace JallaTia.WpfClasses.Services
{
    public static class TimerServiceClass
    {
        /// <summary>
        /// Held statically; each CheckTimer call replaces it with a new timer.
        /// </summary>
        private static Timer bTimer;
        #region version14
        public static void CheckTimer()
        {
            try
            {
                bTimer = new Timer();
                bTimer.Elapsed += CheckTimerValidMACId;
                // The first check runs only after one full interval, not when the timer starts.
                bTimer.Interval = 3600000 * 6;// run every 6h
                bTimer.Enabled = true;
                bTimer.Start();
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread each time the interval elapses.
        /// </summary>
        private static void CheckTimerValidMACId(Object source, ElapsedEventArgs e)
        {
            try
            {
                string LastMACIdFromServer = new EnableAppClass().GetMACIdFromServer(ConstantVariable.UserID);
                var objEnableApp = new EnableAppClass();
                // With no id from the server, nothing is compared or sent.
                if (!string.IsNullOrEmpty(LastMACIdFromServer))
                {
                    // The MAC address and disk serial are joined with no separator, so the stored
                    // id matches only if it was built the same way.
                    var NewMACID = objEnableApp.GetMACAddressFromCurrentPC() + objEnableApp.GetHardSerialNumber();
                    if (LastMACIdFromServer != NewMACID)
                    {
                        if (ConstantVariable.IsSaveEventInService)
                        {
                            new ServiceLogEvents().WriteEvent("LastMACIdFromServer Is : " + LastMACIdFromServer + ",,,,,,NowMACID Is : " +
                                                              NewMACID);
                        }
                        new Notification().SendSms("بکاپ منیجر: به علت اجرای نرم افزار بر روی سیستمی دیگر، عملیات متوقف شد  ", true);
                        new Notification().SendEmail("Backup Manager", "به علت اجرای نرم افزار بر روی سیستمی دیگر، عملیات متوقف شد", true);
                        var telegramConfig = new TelegramDbConfig().LoadConfig();
                        if (telegramConfig != null)
                        {
                            telegram.csSendFile.lstMessage.Add(new PersianDate().ChangeToPersianDate(DateTime.Now) + "  به علت استفاده نرم افزار در رایانه ای دیگر عملیات متوقف شد.");
                            new telegram.csSendMessage().sendTextMessage(telegramConfig.PhoneNumber);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error from the server call or the notices is caught here and passed to
                // ClassExceptions.exception, so it does not escape the timer thread.
                ClassExceptions.exception(ex, ""); 
            }
        }


    }
    #endregion


}
