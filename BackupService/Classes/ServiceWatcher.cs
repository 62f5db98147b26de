/*
 * Re-reads the task list and rebuilds the Quartz schedule whenever a file or folder is created or
 * changed in the service's Watcher folder, so tasks added after start get scheduled.
 * ServiceScheduler is the shared handle: BackupService sets it at start, each rebuild replaces it,
 * and BackupService.Stop reads it to shut down the current scheduler.
 */
using BackupService.QuartzClasses;
using JallaTia.Classes;
using JallaTia.WpfClasses.Services;
using BackupService.ServiceClasses;
using Quartz;
using System;
using System.IO;

namespace BackupService.Classes
{
    public static class ServiceWatcher
    {
        /// <summary>
        /// Null until a schedule has run.
        /// </summary>
        public static IScheduler ServiceScheduler;

        /// <summary>
        /// Watching Directory
        /// </summary>
        public static FileSystemWatcher Watch()
        {
            string path = ServicePath.GetPath("Watcher");

            // FileSystemWatcher rejects a path that doesn't exist, so the folder is created first.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            FileSystemWatcher watcher = new FileSystemWatcher
            {
                Path = path,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size
                               | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime,
                Filter = "*.*"
            };

            watcher.Created += Watcher_Created;
            // Changed goes to the same handler, so writes to an existing file also trigger a
            // reload, and one save can raise several events and several reloads.
            watcher.Changed += Watcher_Created;
            watcher.EnableRaisingEvents = true;

            return watcher;
        }

        private static void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("Enter to WatcherCreated " + DateTime.Now);
                }

                // Tasks are loaded before the old schedule is cleared, so if loading throws, the
                // previous jobs stay scheduled.
                var dbBackups = ServiceData.GetTasks();

                // Clear removes every job and trigger; when no tasks remain, the scheduler is left
                // empty and is not shut down.
                ServiceScheduler?.Clear();
                if (dbBackups.Count > 0)
                {

                    ServiceLog.WriteErrorLog("101027 ");
                    TaskSchedule schedule = new TaskSchedule(dbBackups);

                    ServiceLog.WriteErrorLog("101028 ");

                    ServiceScheduler = schedule.Run();

                    ServiceLog.WriteErrorLog("101029 ");
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
            }
        }
    }
}
