/*
 * Application-wide options stored as an Entity: report and log flags, temp cleanup, optional
 * shutdown and old-backup deletion, and base message and token text.
 */
namespace JallaTia.WpfClasses.Models
{
    public class Setting : Entity
    {
        public bool SendReportToTelegram { get; set; }

        public bool IsSavedLogs { get; set; }

        public bool DeleteTempData { get; set; }

        public bool? SystemShutDown { get; set; }

        public bool? DeleteOldBackup { get; set; }

        public string CustomMessageBase { get; set; }

        public string TokenBase { get; set; }
    }
}
