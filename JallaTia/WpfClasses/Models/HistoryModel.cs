/*
 * One backup history record: when it ran, description and status text, and whether it came from
 * SQL.
 */
using System;

namespace JallaTia.WpfClasses.Models
{
    public class HistoryModel
    {
        public int HistoryID { get; set; }
        public DateTime BackupDate { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public bool IsBackupFromSql { get; set; }
    }
}
