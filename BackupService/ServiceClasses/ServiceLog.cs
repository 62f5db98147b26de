/*
 * Appends timestamped lines to two text files in the service folder: the error log gets progress
 * codes and exceptions, and the task log gets the listing of scheduled tasks. A logging failure
 * never throws; it is only printed to the console.
 */
using System;
using System.IO;

namespace BackupService.ServiceClasses
{
    /// <summary>
    /// Write Event
    /// </summary>
    public static class ServiceLog
    {
        /// <summary>
        /// Lets the timer, watcher and job threads write the error log one at a time, so their
        /// appends don't collide on the open file.
        /// </summary>
        private static readonly object LockWrite = new object();

        public static void WriteErrorLog(string message)
        {
            try
            {
                string path = ServicePath.GetPath("BackupServerError.txt");
                lock (LockWrite)
                {
                    using (StreamWriter writer = new StreamWriter(path, true))
                    {
                        writer.WriteLine(DateTime.Now + ":" + message);
                        writer.Flush();
                        writer.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public static void WriteTaskLog(string message)
        {
            try
            {
                // Append mode creates the file if it is missing, and the call takes no lock.
                using (StreamWriter writer = new StreamWriter(ServicePath.GetPath("TaskLog.txt"), true))
                {
                    writer.WriteLine(DateTime.Now + ":" + message);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
