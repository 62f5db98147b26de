/*
 * Reports whether Telegram can be reached with the stored configuration. It loads TelegramDbConfig
 * and, when one exists, passes its phone number, numeric API id and hash code to
 * csSendFile.IsConnectToTelegram. A missing config, a failed check or any exception all give
 * false.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Core;
using MongoDB.Driver.Core.Clusters;
using System;
using telegram;

namespace JallaTia.WpfClasses.Services
{
    public class ConnectionTelegram
    {
        public bool IsConnectTelegram()
        {
            try
            {
                #region IsConnecttelegram
                var _TelegramConfig = new TelegramDbConfig().LoadConfig();
                if (_TelegramConfig != null) //if config exist in localDb
                {
                    // int.Parse throws when ApiId is not a whole number; the catch logs it and the
                    // method falls through to false.
                    if (csSendFile.IsConnectToTelegram(_TelegramConfig.PhoneNumber, int.Parse(_TelegramConfig.ApiId), _TelegramConfig.HashCode))
                    {
                        return true;
                    }
                }
                #endregion
            }
            catch (Exception exep)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ClassExceptions.exception(exep);
                    LogsDeveloperManagmentClass.CreateLogEvents(exep.Message,
                        LogsDeveloperManagmentClass.Args());
                }));
            }
            return false;
        }
    }
}
