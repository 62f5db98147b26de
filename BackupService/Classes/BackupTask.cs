/*
 * Carries one scheduled task from the database into a Quartz job: ServiceData fills it,
 * TaskSchedule serializes it to JSON as the job's data, and JobExecute deserializes it to choose
 * the SQL or file backup. Properties that ServiceData.GetTasks leaves unset, such as IsComplete
 * and IsSendSms, reach the job with their default values.
 */
using System;
using System.Collections.Generic;
using JallaTia.WpfClasses.Models;

namespace BackupService.Classes
{
    /// <summary>
    /// Tasks
    /// </summary>
    public class BackupTask
    {
        public int TaskID { get; set; }

        public bool IsBackupFromSql { get; set; }

        public DestinationModel DestinationPathBackupFromApp { get; set; }

        public string SourcePathBackupFromApp { get; set; }

        public string TaskTitle { get; set; }

        public ServerModel ServerInfo { get; set; }

        public List<DatabaseModel> DatabaseList { get; set; }

        public List<DestinationModel> DestinationList { get; set; }

        public DateTime? ScheduleTime { get; set; }

        public bool HasSchedule { get; set; }

        public bool IsComplete { get; set; }

        public bool Gartevel6SendTOServer { get; set; }

        public bool Gartevel6SendTOEmail { get; set; }

        public bool Gartevel6SendToTelegram { get; set; }

        public int RoleId { get; set; }

        public string Email { get; set; }

        public bool? IsSendSms { get; set; }
    }
}
