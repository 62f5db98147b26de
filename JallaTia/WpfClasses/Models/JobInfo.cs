/*
 * Describes one backup job run. It holds what to back up and where, whether to schedule it, int
 * settings for server, email and Telegram sending, the machine's and user's identity, and a list
 * of per-backup send records.
 */
using System.Collections.Generic;

namespace JallaTia.WpfClasses.Models
{
    public class JobInfo
    {
        /// <summary>
        /// Starts the send list empty rather than null, so callers can add records without a null
        /// check.
        /// </summary>
        public JobInfo()
        {
            SendDatabaseBackupModel = new List<SendBackupModel>();
        }

        public long JobInfoId { get; set; }
        public bool BackupType { get; set; }
        public bool Schedule { get; set; }   
        public bool CreateBackupToTempPath { get; set; }
        public bool CopyBackupToOriginalPath { get; set; }
        public int SendBackupToServer { get; set; }
        public int SendBackupToEmail { get; set; }
        public int SendBackupToTelegram { get; set; }
        public List<SendBackupModel> SendDatabaseBackupModel { get; set; }
        public bool DeleteTempFile { get; set; }
        public string BackupName { get; set; }
        public string MyIP { get; set; }
        public string MyMAC { get; set; }
        public string MyUserName { get; set; }
        public string Email { get; set; }
        public string EmailPassword { get; set; }
        public string TelegramNumber { get; set; }
        public string SMSNumber { get; set; }
        public string BackupPath { get; set; }
        public string ComputerName { get; set; }
        public int JobID { get; set; }
    }
}
