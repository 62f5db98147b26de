/*
 * A Quartz job that runs one scheduled backup. Execute reads the task JSON that TaskSchedule
 * stored under the job's only data key and passes the task to a new thread. That thread asks the
 * API for the server time to set the internet flag, then calls the SQL or file backup in
 * BackupOperation. Because Execute returns as soon as the thread starts, Quartz treats the job as
 * finished while the backup is still running.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using BackupService.Classes;
using BackupService.ServiceClasses;
using Newtonsoft.Json;
using Quartz;

namespace BackupService.QuartzClasses
{
    public class JobExecute : IJob
    {
        public JobExecute()
        {
        }

        public void Execute(IJobExecutionContext context)
        {
            BackupTask jobData;
            try
            {
                // TaskSchedule stores one entry per job, so the first key holds this task's JSON;
                // a job with no data does nothing.
                string keyName = context.JobDetail.JobDataMap.Keys.FirstOrDefault();

                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("========================================================");

                    new ServiceLogEvents().WriteEvent(typeof(JobExecute).FullName,System.Reflection.MethodBase.GetCurrentMethod().Name, keyName, "شروع پشتیبان گیری");
                }

                if (keyName != null)
                {
                    // A deserialization failure falls to the catch, goes to the error log, and no
                    // thread starts.
                    jobData = JsonConvert.DeserializeObject<BackupTask>(context.JobDetail.JobDataMap.GetString(keyName));

                    // The backup runs on its own thread instead of a Quartz worker thread, so it
                    // is absent from the scheduler's list of executing jobs.
                    Thread thread = new Thread(() => BackupWorker(jobData));
                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                ServiceLog.WriteErrorLog("101006 " + ex.Message);
            }
        }

        /// <summary>
        /// Run Backup Worker
        /// </summary>
        /// <param name="jobData"></param>
        private void BackupWorker(BackupTask jobData)
        {
            if (jobData != null)
            {
                bool isConnectToInternet = false;
                // Roles 2 and 3 skip the check, so their flag stays false and the backup methods
                // send nothing; only an HTTP 200 reply sets it true, and a null reply counts as
                // offline.
                if (jobData.RoleId != 2 && jobData.RoleId != 3)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("RoleID:" + jobData.RoleId);
                    }

                    var responce = new ConnectToApi().GetTimeFromServer();
                    if (responce != null && responce.StatusCode == HttpStatusCode.OK)
                    {
                        isConnectToInternet = true;
                        if (ConstantVariable.IsSaveEventInService)
                        {
                            new ServiceLogEvents().WriteEvent("تست اتصال به اینترنت");
                        }
                    }
                }

                if (jobData.IsBackupFromSql)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("Run Method TakeBackupFromSqlServer");
                    }
                    new BackupOperation().TakeBackupFromSqlServer(jobData, isConnectToInternet);
                }
                else
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent("Run Method TakeBackupFromGartevel6");
                    }
                    new BackupOperation().TakeBackupFromGartevel6(jobData, isConnectToInternet);
                }
            }
        }
    }
}
