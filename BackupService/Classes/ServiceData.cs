/*
 * Turns the scheduled rows from the database into BackupTask objects for the scheduler and stamps
 * each one with the role and e-mail of the user from GetUserInfo. The same e-mail is stored in
 * ConstantVariable.Email, which BackupOperation reads for the licence check and job reports.
 */
using System.Collections.Generic;
using System.Linq;
using BackupService.ServiceClasses;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;

namespace BackupService.Classes
{
    public static class ServiceData
    {
        public static List<BackupTask> GetTasks()
        {
            DatabaseServices db = new DatabaseServices();



            UserModel user = db.GetUserInfo();

            ServiceLog.WriteErrorLog("101007 ");

            // Every task gets the same RoleId and Email; a null user throws here when there is at
            // least one row, or at the assignment below when there are none.
            List<BackupTask> tasks = db.FindScheduleBackup().Select(y => new BackupTask
            {
                TaskTitle = y.TaskTitle,
                TaskID = y.TaskID,
                HasSchedule = y.HasSchedule,
                ScheduleTime = y.ScheduleTime,
                DestinationPathBackupFromApp = y.DestinationPathBackupFromApp,
                IsBackupFromSql = y.IsBackupFromSql,
                SourcePathBackupFromApp = y.SourcePathBackupFromApp,
                Gartevel6SendTOEmail = y.Gartevel6SendTOEmail,
                Gartevel6SendTOServer = y.Gartevel6SendTOServer,
                DestinationList = y.DestinationList,
                Gartevel6SendToTelegram = y.Gartevel6SendToTelegram,
                ServerInfo = y.ServerInfo,
                DatabaseList = y.DatabaseList,
                RoleId = user.RoleId,
                Email = user.Email
            }).ToList();

            // Set as a side effect of each load, so jobs always use the e-mail from the most
            // recent reload.
            ConstantVariable.Email = user.Email;

            ServiceLog.WriteErrorLog("101022 ");
            ServiceLog.WriteErrorLog(tasks.Count.ToString());

            return tasks;
        }
    }
}
