/*
 * Report for one task run: status, task name, date, files with sizes, paths and database names,
 * plus source and destination paths for app backups.
 */
using System;
using System.Collections.Generic;

namespace JallaTia.WpfClasses.Models
{
    public class Log
    {
        /// <summary>
        /// All three lists start empty, so a report can be filled with Add and counted without null
        /// checks.
        /// </summary>
        public Log()
        {
            FileSizeAndNameList = new List<SizeFileModel>();
            PathFileList = new List<string>();
            DatabaseNameList = new List<string>();
        }       

        public string LogID { get; set; }
        public bool Status { get; set; }
        public string TaskName { get; set; }
        public DateTime CteateDate { get; set; }
        public List<SizeFileModel> FileSizeAndNameList { get; set; }
        public List<string> PathFileList { get; set; }
        public List<string> DatabaseNameList { get; set; }
        public bool IsBackupFromSql { get; set; }
        public string SourcePathAppBackup { get; set; }
        public string DestinationPathAppBackup { get; set; }
    }
}
