/*
 * A saved backup task: SQL or app source, destinations, server login, selected databases,
 * schedule, send options, recycle state and timestamps. Nullable fields such as ScheduleTime,
 * EditDate and RecycleDate stay null until set. The two lists have no initializer, so they are
 * null until assigned.
 */
using System;
using System.Collections.Generic;

namespace JallaTia.WpfClasses.Models
{
    public class TaskModel : Entity
    {
        public int TaskID { get; set; }
        public bool IsBackupFromSql { get; set; }
        public DestinationModel DestinationPathBackupFromApp { get; set; }
        public string DestinationPathCredential { get; set; }
        public string SourcePathBackupFromApp { get; set; }
        public string TaskTitle { get; set; }
        public ServerModel ServerInfo { get; set; }
        public List<DatabaseModel> DatabaseList { get; set; }
        public List<DestinationModel> DestinationList { get; set; }
        public DateTime? ScheduleTime { get; set; }    
        public bool HasSchedule { get; set; }
        public bool Gartevel6SendTOServer { get; set; }
        public bool Gartevel6SendTOEmail { get; set; }
        public bool Gartevel6SendToTelegram { get; set; }       
        public DateTime CreateDate { get; set; }
        public DateTime? EditDate { get; set; }
        public DateTime? RecycleDate { get; set; }
        public bool? Recycle { get; set; }
        public bool? IsSendSms { get; set; }
        public string CustomMessage { get; set; }
        public string TokenStr { get; set; }
        public int? TypeSend { get; set; }
    }
}
