/*
 * Configures and runs the Windows service host through Topshelf. BackupService is hosted as an
 * automatically started LocalSystem service named GartevelBackup, and Run blocks until the host
 * exits.
 */
using System;
using Topshelf;

namespace BackupService.ServiceClasses
{
    public class BackupServiceFactory
    {
        /// <summary>
        /// Runnig Service
        /// </summary>
        public static void Run()
        {
            Topshelf.HostFactory.Run(configuration =>
            {
                configuration.SetServiceName("GartevelBackup");
                configuration.SetDisplayName("GartevelBackup");
                configuration.SetDescription("This Is Backup Control Service ");
                configuration.RunAsLocalSystem();
                // Recovery acts on crashes only: the first and second failures restart the service
                // after 0 and 1 minute, and the failure count resets after 1 day.
                configuration.EnableServiceRecovery(recovery =>
                {
                    recovery.OnCrashOnly();
                    recovery.RestartService(0);
                    recovery.RestartService(1);
                    recovery.SetResetPeriod(1);
                });
                configuration.EnableShutdown();
                configuration.EnablePauseAndContinue();
                // Start and stop each have 5 seconds, which BackupService.Start meets by handing
                // its work to a timer.
                configuration.SetStartTimeout(new TimeSpan(0, 0, 0, 5));
                configuration.SetStopTimeout(new TimeSpan(0, 0, 0, 5));
                configuration.StartAutomatically();
                configuration.Service<BackupService>();
            });
        }
    }
}
