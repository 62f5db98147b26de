/*
 * Formats a timestamp, or the current time when none is given, as Persian-calendar
 * year-month-day_hour-minute with no zero padding.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using System;
using System.Globalization;
using System.Windows;

namespace JallaTia.WpfClasses.Services
{
    public class PersianDate
    {
        public string ChangeToPersianDate(DateTime? NewDate)
        {
            try
            {
                PersianCalendar calendar = new PersianCalendar();
                string dateBackup = calendar.GetYear(NewDate ?? DateTime.Now) + "-" + calendar.GetMonth(NewDate ?? DateTime.Now) + "-" +
                                    calendar.GetDayOfMonth(NewDate ?? DateTime.Now) + "_"
                                    + calendar.GetHour(NewDate ?? DateTime.Now) + "-" + calendar.GetMinute(NewDate ?? DateTime.Now);
                return dateBackup;


            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
            }
            // On failure the fallback is the current Gregorian time in zero-padded
            // yyyy-MM-dd_HH-mm form, and the passed date is ignored.
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm");
        }

    }
}
