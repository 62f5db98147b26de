/*
 * A Topshelf service class that ties the schedule and the folder watcher together. Start only arms
 * a 5-second one-shot timer and returns at once. When the timer fires, it loads tasks, runs a
 * TaskSchedule if there are any, shares the scheduler through ServiceWatcher and starts watching
 * the Watcher folder. Stop shuts down the current scheduler, disposes the watcher and deletes its
 * folder before telling the host to stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using BackupService.Classes;
using BackupService.QuartzClasses;
using Quartz;
using Timer = System.Timers.Timer;

namespace BackupService.ServiceClasses
{
    public class BackupService : Topshelf.ServiceControl
    {
        private IScheduler _serviceScheduler;
        
        /// <summary>
        /// Fires once: the handler stops it before doing the work, because a System.Timers.Timer
        /// repeats by default.
        /// </summary>
        private readonly Timer _pauseTimer = new Timer();

        /// <summary>
        /// Held so Stop can dispose it; stays null if startup failed before Watch ran.
        /// </summary>
        private FileSystemWatcher _watcher;
       
        public bool Start(Topshelf.HostControl hostControl)
        {
            _pauseTimer.Elapsed += pauseTimer_Elapsed;
            _pauseTimer.Interval = 5000;
            _pauseTimer.Start();
            return true;
        }

        private void pauseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _pauseTimer.Stop();
            StartMyService();
        }

        private void StartMyService()
        {
            try
            {
                // If loading tasks throws, both scheduling and the watcher are skipped, and the
                // service runs with nothing scheduled until it restarts.
                List<BackupTask> dbBackups = ServiceData.GetTasks();

                if (dbBackups.Count > 0)
                {

                    // A scheduling failure is caught here, so the watcher still starts and can
                    // rebuild the schedule on a later folder change.
                    try
                    {
                        ISchedule schedule = new TaskSchedule(dbBackups);
                        _serviceScheduler = schedule.Run();

                    }
                    catch (Exception ex)
                    {
                        ServiceLog.WriteErrorLog("101004 " + ex.Message);
                        JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");
                    }
                }

                // the watcher runs with or without tasks, so tasks added later are scheduled
                ServiceWatcher.ServiceScheduler = _serviceScheduler;

                ServiceLog.WriteErrorLog("101008 ");

                _watcher = ServiceWatcher.Watch();

                ServiceLog.WriteErrorLog("101009 ");
            }
            catch (Exception ex)
            {
                ServiceLog.WriteErrorLog("101003 " + ex.Message);
            }
        }

        /// <summary>
        /// Stop Job
        /// </summary>
        /// <param name="hostControl"></param>
        /// <returns></returns>
        public bool Stop(Topshelf.HostControl hostControl)
        {
            try
            {
                _pauseTimer.Stop();
                // the watcher may have made the scheduler after the start
                _serviceScheduler = ServiceWatcher.ServiceScheduler ?? _serviceScheduler;
                if (_serviceScheduler != null)
                {
                    // Each executing job is interrupted, unscheduled and deleted before the
                    // scheduler is cleared; JobExecute returns right after starting its thread, so
                    // running backups are not in this list.
                    IList<IJobExecutionContext> jobs = _serviceScheduler.GetCurrentlyExecutingJobs();
                    if (jobs.Count > 0)
                    {
                        foreach (var job in jobs)
                        {
                            _serviceScheduler.Interrupt(job.JobDetail.Key);
                            _serviceScheduler.UnscheduleJob(job.Trigger.Key);
                            _serviceScheduler.DeleteJob(job.JobDetail.Key);
                        }
                    }
                    _serviceScheduler.Clear();
                    // Shutdown with no argument doesn't wait for jobs to finish.
                    _serviceScheduler.Shutdown();
                }

                _watcher?.Dispose();
                // The watcher is disposed first and its folder removed afterwards; a failed delete
                // is only logged and doesn't block the stop.
                DeleteTempDirectoryWatcher();

                // An exception before this line skips hostControl.Stop and returns false to
                // Topshelf.
                hostControl.Stop();

                return true;
            }
            catch (Exception ex)
            {
                ServiceLog.WriteErrorLog("101002 " + ex.Message);
                JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");

                return false;
            }
        }

        /// <summary>
        /// Removes the watched folder with its contents; Watch recreates it on the next start.
        /// </summary>
        private void DeleteTempDirectoryWatcher()
        {
            try
            {
                string path = ServicePath.GetPath("Watcher");
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                ServiceLog.WriteErrorLog("101001 " + ex.Message);
            }
        }
    }
}
