/*
 * Tracks one backup file's delivery. Each Send flag is paired with a _Successfull flag, and the
 * SMS flag is nullable, so it stays null when unset.
 */
namespace JallaTia.WpfClasses.Models
{
    public class SendBackupModel
    {
        public string BackupName { get; set; }
        public string ZipPath { get; set; }
        public bool SendToServer { get; set; }
        public bool SendToEmail { get; set; }
        public bool SendToTelegram { get; set; }
        public bool IsGartevel6 { get; set; }
        public bool SendToServer_Successfull { get; set; }
        public bool SendToEmail_Successfull { get; set; }
        public bool SendToTelegram_Successfull { get; set; }
        public bool? IsSendSms { get; set; }
    }
}
