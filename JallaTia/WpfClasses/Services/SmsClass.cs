/*
 * Stores and reads one receiver phone number kept in the first SmsConfig row of the
 * BackupManagerContext database, and creates that row on the first save.
 */
using System;
using System.Linq;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.GartevelMessageBox;

namespace JallaTia.WpfClasses.Services
{
    public class SmsClass
    {
        /// <summary>
        /// Errors are logged and shown, not rethrown, so the caller gets no signal that saving
        /// failed.
        /// </summary>
        public void SaveOrEditSmsConfig(string phoneNumber)
        {
            try
            {
                using (var context = new BackupManagerContext())
                {
                    var qrySmsConfig = context.SmsConfig.FirstOrDefault();
                    // Both methods use only the first row, so the table acts as a single setting
                    // and any extra rows are ignored.
                    if (qrySmsConfig == null)
                    {
                        var smsConfig = new SmsConfig();
                        smsConfig.ReceiverPhoneNumber = phoneNumber;
                        context.SmsConfig.Add(smsConfig);
                        context.SaveChanges();
                    }
                    else
                    {
                        SmsConfig edit = context.SmsConfig.FirstOrDefault();
                        edit.ReceiverPhoneNumber = phoneNumber;
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Returns an empty string both when no row exists and when the query fails, so callers
        /// cannot tell the two cases apart from the result.
        /// </summary>
        public string GetPhoneNumber()
        {
            try
            {
                using (var context = new BackupManagerContext())
                {
                    var qrySmsConfig = context.SmsConfig.FirstOrDefault();
                    return qrySmsConfig == null ? string.Empty : qrySmsConfig.ReceiverPhoneNumber;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
            }
            return string.Empty;
        }
    }
}
