/*
 * Builds and starts a Quartz scheduler with one daily cron job per task; each job carries the
 * whole task as JSON for JobExecute to read back.
 */
using System.Collections.Generic;
using BackupService.ServiceClasses;
using Newtonsoft.Json;
using Quartz;
using Quartz.Impl;

namespace BackupService.QuartzClasses
{
    public class TaskSchedule : ISchedule
    {
        private List<Classes.BackupTask> DbBackups { get; }

        public TaskSchedule(List<Classes.BackupTask> backups)
        {
            DbBackups = backups;
        }


        public IScheduler Run()
        {
            ServiceLog.WriteTaskLog("Run Start :");

            IScheduler serviceScheduler = new StdSchedulerFactory().GetScheduler();

            foreach (Classes.BackupTask backup in DbBackups)
            {
                try
                {
                    // The job name, trigger name and data key all come from TaskTitle, so two
                    // tasks with the same title collide: Quartz rejects the second ScheduleJob,
                    // and the catch logs it and moves on.
                    IJobDetail job = JobBuilder.Create<JobExecute>().WithIdentity("TaskSchedule" + backup.TaskTitle , "group1").UsingJobData("BackupManager" + backup.TaskTitle, JsonConvert.SerializeObject(backup)).Build();

                    // Fires every day at the task's hour and minute; a task with no ScheduleTime
                    // throws on .Value and is skipped through the catch.
                    ITrigger trigger = TriggerBuilder.Create().WithIdentity("TaskTrigger" + backup.TaskTitle, "group1").WithSchedule(CronScheduleBuilder.DailyAtHourAndMinute(backup.ScheduleTime.Value.Hour, backup.ScheduleTime.Value.Minute)).Build();

                    serviceScheduler.ScheduleJob(job, trigger);

                    ServiceLog.WriteTaskLog("عنوان : " + backup.TaskTitle + " ---- ساعت : " + backup.ScheduleTime.Value.Hour.ToString() + " ------ دقیقه : " + backup.ScheduleTime.Value.Minute.ToString() + System.Environment.NewLine);
                }
                catch (System.Exception ex)
                {
                    ServiceLog.WriteErrorLog("101005 " + ex.Message);
                }
            }

            // Started only after the loop, so one failing task doesn't stop the others from being
            // added.
            serviceScheduler.Start();

            return serviceScheduler;
        }

    }
}
