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
                PersianCalendar BackupDateFull = new PersianCalendar();
                string dateBackup = BackupDateFull.GetYear(NewDate ?? DateTime.Now) + "-" + BackupDateFull.GetMonth(NewDate ?? DateTime.Now) + "-" +
                                    BackupDateFull.GetDayOfMonth(NewDate ?? DateTime.Now) + "_"
                                    + BackupDateFull.GetHour(NewDate ?? DateTime.Now) + "-" + BackupDateFull.GetMinute(NewDate ?? DateTime.Now);
                return dateBackup;


            }
            catch (Exception ex)
            {

                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
            }
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm");
        }

    }
}
