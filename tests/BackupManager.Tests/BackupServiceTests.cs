/*
 * Tests the backup service's Quartz scheduling and its shutdown. TaskSchedule.Run turns each task
 * that has a ScheduleTime into a job keyed by its title in group1, gives it a daily cron trigger
 * and returns the started scheduler. BackupService.Stop must shut down the scheduler held in
 * ServiceWatcher.ServiceScheduler. The built executable must also start as a console host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BackupService.Classes;
using BackupService.QuartzClasses;
using Quartz;
using Xunit;

namespace BackupManager.Tests
{
    public class BackupServiceTests
    {
        private static string DailyTrigger(IScheduler scheduler, string taskTitle)
        {
            // Returns null when the job has no trigger or its trigger is not a cron trigger;
            // SingleOrDefault throws if the job has more than one.
            var trigger = scheduler.GetTriggersOfJob(new JobKey("TaskSchedule" + taskTitle, "group1")).SingleOrDefault() as ICronTrigger;
            return trigger?.CronExpressionString;
        }

        [Fact]
        public void SchedulesEachTaskDailyAtItsHourAndMinute()
        {
            var tasks = new List<BackupTask>
            {
                new BackupTask { TaskID = 1, TaskTitle = "Shop", IsBackupFromSql = true, ScheduleTime = new DateTime(2026, 1, 1, 6, 30, 0) },
                new BackupTask { TaskID = 2, TaskTitle = "Files", ScheduleTime = new DateTime(2026, 1, 1, 22, 15, 0) }
            };
            IScheduler scheduler = new TaskSchedule(tasks).Run();
            try
            {
                Assert.True(scheduler.IsStarted);
                // The cron fields are seconds, minutes, hours, day of month, month and day of
                // week, so 06:30 gives "0 30 6 ? * *" for every day; the date part of ScheduleTime
                // plays no part.
                Assert.Equal("0 30 6 ? * *", DailyTrigger(scheduler, "Shop"));
                Assert.Equal("0 15 22 ? * *", DailyTrigger(scheduler, "Files"));
            }
            finally
            {
                scheduler.Shutdown();
            }
        }

        [Fact]
        public void SkipsATaskWithoutScheduleTimeAndSchedulesTheOthers()
        {
            var tasks = new List<BackupTask>
            {
                new BackupTask { TaskID = 1, TaskTitle = "NoTime" },
                new BackupTask { TaskID = 2, TaskTitle = "Night", ScheduleTime = new DateTime(2026, 1, 1, 23, 5, 0) }
            };
            IScheduler scheduler = new TaskSchedule(tasks).Run();
            try
            {
                // The task without a time gets no trigger, and the task after it is still
                // scheduled.
                Assert.Null(DailyTrigger(scheduler, "NoTime"));
                Assert.Equal("0 5 23 ? * *", DailyTrigger(scheduler, "Night"));
            }
            finally
            {
                scheduler.Shutdown();
            }
        }

        /// <summary>
        /// A no-op HostControl, so Stop can be called without Topshelf running the service.
        /// </summary>
        private class StoppingHost : Topshelf.HostControl
        {
            public void RequestAdditionalTime(TimeSpan timeRemaining) { }
            public void Stop() { }
            public void Restart() { }
        }

        [Fact]
        public void StoppingTheServiceShutsDownTheSchedulerThatTheWatcherMade()
        {
            IScheduler scheduler = new TaskSchedule(new List<BackupTask>
            {
                new BackupTask { TaskID = 1, TaskTitle = "AddedLater", ScheduleTime = new DateTime(2026, 1, 1, 4, 0, 0) }
            }).Run();
            ServiceWatcher.ServiceScheduler = scheduler;
            try
            {
                Assert.True(new global::BackupService.ServiceClasses.BackupService().Stop(new StoppingHost()));
                Assert.True(scheduler.IsShutdown);
            }
            finally
            {
                // The field is static, so it is reset here to keep later tests from seeing this
                // scheduler.
                ServiceWatcher.ServiceScheduler = null;
                if (!scheduler.IsShutdown) scheduler.Shutdown();
            }
        }

        [Fact]
        public void ServiceHostStartsInConsoleMode()
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupService.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true
            };
            var host = Process.Start(info);
            try
            {
                string line;
                // Reads until the startup line or the end of output; at the end of output, line is
                // null and the assert fails.
                do { line = host.StandardOutput.ReadLine(); } while (line != null && !line.Contains("service is now running"));
                Assert.Equal("The GartevelBackup service is now running, press Control+C to exit.", line);
            }
            finally
            {
                // The host runs until Control+C, so the test has to end it.
                host.Kill();
            }
        }
    }
}
