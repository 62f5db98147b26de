/*
 * Carries task data between the ucJobs editor and DatabaseServices, and holds no state of its own.
 * EditSelectedTask reads the editor's database and destination lists through GetDatabaseList and
 * GetAddressList. EditPreviousTask then chooses one of two argument shapes for
 * DatabaseServices.EditTask, according to the ChkIsBackupFromGartevel check box. In the other
 * direction, GetSelectedTask loads the stored TaskModel behind a JobModel list row, and
 * CreateNewTask builds a new ucJobs from such a TaskModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.UserControls;
using JallaTia.WpfClasses.UserControls.fld_ucJob;

namespace BackupManager.Classes
{
    /// <summary>
    /// Keeps the tasks of MainWindow's list: reads the task editor and saves it, and builds the editor of a task.
    /// </summary>
    public static class ManageTasks
    {
        /// <summary>
        /// Every item must be a ucSelectedDBInstance, or Cast throws InvalidCastException, and the
        /// result keeps the list's order. A check box counts as true only when IsChecked is exactly
        /// true, so an unset state saves false.
        /// </summary>
        public static List<DatabaseModel> GetDatabaseList(ItemCollection items)
        {
            return items.Cast<ucSelectedDBInstance>().Select(y => new DatabaseModel
            {
                TitleDatabase = y?.txbInstaceName.Text,
                SelectedDatabase = y?.chkSendToserver.IsChecked == true,
                SendToTelegram = y?.chkSendToTelegram.IsChecked == true,
                SendToEmail = y?.chkSendToEmail.IsChecked == true,
                SendSMS = y.chkSendSMS.IsChecked.GetValueOrDefault()
            }).ToList();
        }

        /// <summary>
        /// The result always has one entry per item, because `as` turns an item that is not a
        /// DestinationModel into null instead of dropping it.
        /// </summary>
        public static List<DestinationModel> GetAddressList(ItemCollection items)
        {
            return items.Cast<object>().Select(item => item as DestinationModel).ToList();
        }

        /// <summary>
        /// Throws when the editor lacks what its kind of task needs: a program-folder task its source and
        /// destination, a SQL Server task its server, databases and destinations. A task left as it was
        /// created, with none of them, may be left.
        /// </summary>
        public static void GuardAgainstNotCompletedRequiredFields(string pathGartevel6, string nameServer, string destinationGartevel6,
            List<DatabaseModel> databases, List<DestinationModel> addresses)
        {
            // If either folder path is filled, the task is a program-folder task: both paths must
            // then be filled, and the server and lists are not looked at. Otherwise databases and
            // addresses must not be null, since their Count is read.
            if (!string.IsNullOrWhiteSpace(pathGartevel6) || !string.IsNullOrWhiteSpace(destinationGartevel6))
            {
                if (string.IsNullOrWhiteSpace(pathGartevel6) || string.IsNullOrWhiteSpace(destinationGartevel6))
                    throw new InvalidOperationException(" .لطفا تمام موارد را وارد کنید");
            }
            else if ((string.IsNullOrWhiteSpace(nameServer) || databases.Count == 0 || addresses.Count == 0)
                     && !(string.IsNullOrWhiteSpace(nameServer) && databases.Count == 0 && addresses.Count == 0))
            {
                // Reached when some, but not all, of the three SQL Server parts are given. For
                // example, server "S1" with 2 databases and 0 destinations throws, while a blank
                // server with both lists empty passes.
                throw new InvalidOperationException(" .یرای گرفتن فایل پشتیبان باید تمام موارد زیر را وارد کنید");
            }
        }

        /// <summary>
        /// Saves the editor's fields to the editor's own task, as the editor's own Save does.
        /// </summary>
        public static void EditPreviousTask(ucJobs uci, JobModel job, List<DatabaseModel> databases, List<DestinationModel> addresses)
        {
            // An unset check box counts as unchecked, which makes this a SQL Server task. The
            // value goes to EditTask negated, as its IsBackupFromSql.
            bool isBackupFromGartevel = uci.ChkIsBackupFromGartevel.IsChecked.GetValueOrDefault();
            // For a SQL Server task this stays null, which makes EditTask skip its branch that
            // replaces the task's first Destination row.
            DestinationModel destinationGartevel6 = isBackupFromGartevel
                ? new DestinationModel
                {
                    SelectedPath = uci.txbDestinationGartevel6.Text.Trim(),
                    ServerName = uci.txbServer.Text.Trim(),
                    UserName = uci.txbUserName.Text.Trim(),
                    Password = uci.txbPassword.Text.Trim()
                }
                : null;
            // A SQL Server task takes its SMS choice from the first database row only. An empty
            // list gives null, which is saved as false.
            bool? isSendSms = isBackupFromGartevel ? uci.chkIsSendSms.IsChecked : databases.FirstOrDefault()?.SendSMS;

            // Every argument that belongs to the other kind of task is sent blank. A folder task
            // sends empty server fields and empty lists; a SQL Server task sends an empty source
            // path and three false send flags.
            new DatabaseServices().EditTask(!isBackupFromGartevel, uci.TaskID, uci.txbTaskName.Text.Trim(),
                isBackupFromGartevel ? "" : uci.NameServer, isBackupFromGartevel ? "" : uci.UserName, isBackupFromGartevel ? "" : uci.Password,
                isBackupFromGartevel ? new List<DatabaseModel>() : databases, isBackupFromGartevel ? new List<DestinationModel>() : addresses,
                isBackupFromGartevel ? uci.txbPathGartevel6.Text.Trim() : "", destinationGartevel6,
                isBackupFromGartevel && uci.chkWouldYouWantSendTOServer.IsChecked.GetValueOrDefault(),
                isBackupFromGartevel && uci.chkWouldYouWantSendTOEmail.IsChecked.GetValueOrDefault(),
                isBackupFromGartevel && uci.chkWouldYouWantSendTOTelegtram.IsChecked.GetValueOrDefault(),
                uci.chkUseSchedule.IsChecked.GetValueOrDefault(), uci.TimeControl.GetTime(), isSendSms.GetValueOrDefault());
        }

        public static void EditSelectedTask(JobModel job, ucJobs uci)
        {
            EditPreviousTask(uci, job, GetDatabaseList(uci.lstAllInstance.Items), GetAddressList(uci.lsbAddress.Items));
        }

        /// <summary>
        /// The task of the selected item, else of the last one.
        /// </summary>
        public static TaskModel GetSelectedTask(object selectedItem, object lastItem)
        {
            // The selected item wins even when it is not a JobModel. In that case `as` yields null
            // and the method returns null without looking at lastItem.
            JobModel job = (selectedItem ?? lastItem) as JobModel;
            // GetTask opens its own context. When it fails, including for an ID with no stored
            // task, it shows its own message and returns null.
            return job == null ? null : new DatabaseServices().GetTask(job.ID);
        }

        public static ucJobs CreateNewTask(TaskModel task, bool sendReportToTelegram)
        {
            // task must not be null. Missing server info gives a null name, user and password; a
            // null IsSendSms becomes false and a null TypeSend becomes 1. The lists are passed as
            // stored, which is null for a task fresh from SaveEmptyTask.
            return new ucJobs(task.IsBackupFromSql, task.TaskID, task.ServerInfo?.ServerName, task.ServerInfo?.UserName, task.ServerInfo?.Password,
                task.DatabaseList, task.DestinationList, task.SourcePathBackupFromApp, task.DestinationPathBackupFromApp, task.TaskTitle,
                task.HasSchedule, task.ScheduleTime, task.Gartevel6SendTOServer, task.Gartevel6SendTOEmail, task.Gartevel6SendToTelegram,
                sendReportToTelegram, task.IsSendSms ?? false, task.TypeSend ?? 1);
        }
    }
}
