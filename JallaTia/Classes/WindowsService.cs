/*
 * Controls the installed Windows backup service from the desktop app and writes service-side error
 * logs. Status is read through ServiceController. Start, stop and restart each launch a hidden
 * cmd.exe, write commands to its standard input, and poll ServiceController until the service
 * reaches the expected state. The cmd commands rely on GetServiceDrive and GetServiceFolder, which
 * parse the service's registered executable path from WMI, so the service must already be
 * installed for the session to reach its folder. Failures are logged through ClassExceptions, in
 * several methods via the WPF dispatcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Windows;

namespace JallaTia.Classes
{
    public class WindowsService
    {
        /// <summary>
        /// Appends one line of the form "timestamp:message" to the file at path, creating the file
        /// if it is absent. Any I/O failure, such as a missing folder, is only logged and never
        /// reaches the caller.
        /// </summary>
        public void WriteOnServiceErrorLogFile(string path , string message)
        {
            try
            {
                using (StreamWriter sr = new StreamWriter(path, true))
                {
                    sr.WriteLine(DateTime.Now.ToString() + ":" + message);
                    sr.Flush();
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(e,"");
            }
        }

        /// <summary>
        /// Returns a fixed folder; callFromUI is accepted but has no effect on the result.
        /// </summary>
        public string GetServicePath(bool callFromUI)
        {
            return @"c:\BackupService";
        }

        /// <summary>
        /// This is the file Notification writes to on its non-UI error path, for example
        /// c:\BackupService\ServiceException.txt.
        /// </summary>
        public string GetServiceExceptionFilePath(bool callFromUI)
        {
            return Path.Combine(GetServicePath(callFromUI),"ServiceException.txt");
        }

        /// <summary>
        /// Reads the service's PathName through WMI and keeps the text before the first backslash,
        /// with quotes trimmed. For the quoted path "C:\Apps\Svc\BackupService.exe", the first
        /// token is the quote plus C:, which trims to C:. The cmd session uses that value to switch
        /// drives. On failure the method returns an empty string and logs only when callFromUI is
        /// true.
        /// </summary>
        string GetServiceDrive(bool callFromUI)
        {
            string drive = "";
            try
            {
                string serviceName = "GartevelBackup";
                using (var service =
                new ManagementObject("Win32_Service.Name='" + serviceName + "'"))
                {
                    service.Get();
                    var tokens = service["PathName"].ToString().Split('\\');
                    drive = tokens[0].Trim('"');
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");
                    }));
                }
            }

            return drive;
        }

        /// <summary>
        /// Rebuilds the directory part of PathName from the second token on, joined with
        /// backslashes. For the quoted path "C:\Apps\Svc\BackupService.exe", it returns Apps\Svc,
        /// which the session enters after "cd\" puts it at the drive root. It returns an empty
        /// string on failure or when the executable sits directly in the root.
        /// </summary>
        string GetServiceFolder(bool callFromUI)
        {
            string folder = "";
            try
            {
                string serviceName = "GartevelBackup";
                using (var service =
                new ManagementObject("Win32_Service.Name='" + serviceName + "'"))
                {
                    service.Get();
                    var tokens = service["PathName"].ToString().Split('\\');
                    for (int i = 1; i < tokens.Length; i++)
                    {
                        // The token naming the executable, which still carries its trailing quote,
                        // is skipped so that only folder names are joined.
                        if (tokens[i].Contains("BackupService.exe"))
                        {

                        }
                        else if (string.IsNullOrEmpty(folder))
                            folder = tokens[i];
                        else
                            folder = folder + "\\" + tokens[i];
                    }
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");
                    }));
                }
            }

            return folder;
        }

        //check if service installed and return its status
        public ServiceControllerStatus? GetServiceStatus()
        {
            // Returns null when reading Status throws, which ServiceController does for a service
            // name that is not installed. Callers can therefore tell "not installed" apart from a
            // real state.
            try
            {
                using (ServiceController gartevel = new ServiceController("GartevelBackup"))
                    return gartevel.Status;
            }
            catch (Exception ex)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");
            }
            return null;
        }

        //return true if process start
        public bool StartService()
        {
            try
            {
                // Only an installed service in the Stopped state gets a start command. Any other
                // state, or no such service, falls through to return false without launching cmd.
                ServiceController ctl = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                if (ctl  != null && ctl.Status == ServiceControllerStatus.Stopped)
                {
                    Process p = new Process();
                    ProcessStartInfo info = new ProcessStartInfo(); info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.FileName = "cmd.exe";
                    info.Verb = "runas";
                    info.RedirectStandardInput = true;
                    // Redirecting standard input requires UseShellExecute to be false. The hidden
                    // cmd session then runs each line written below as if it were typed.
                    info.UseShellExecute = false;
                    info.CreateNoWindow = true;
                    p.StartInfo = info;
                    p.Start();
                    using (StreamWriter sw = p.StandardInput)
                    {
                        if (sw.BaseStream.CanWrite)
                        {
                            // The order matters: switch to the service's drive, go to that drive's
                            // root, then enter the service folder, so the relative executable name
                            // resolves. If a lookup returned an empty string, that step changes
                            // nothing.
                            sw.WriteLine(GetServiceDrive(true));
                            sw.WriteLine(@"cd\");
                            sw.WriteLine(@"cd " + GetServiceFolder(true));
                            sw.WriteLine("BackupService.exe start");

                            // Blocks for up to one minute. If the service is not running by then,
                            // WaitForStatus throws a timeout exception, the catch logs it, and the
                            // method returns false.
                            ctl.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                            
                            p.StandardInput.Close();
                        }
                    }
                    p.Close();

                    // Returned once the start command has been issued. When the input stream was
                    // writable, the service has also reached Running by this point.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");
                }));
                return false;
            }
            return false;
        }

        public void StopService()
        {
            try
            {
                // Uninstalls the service, waits until it is no longer listed, then writes an
                // install command and waits until it is registered again. No start command is sent
                // here.
                ServiceController gartevel = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                if (gartevel != null)
                {
                    Process p = new Process();
                    ProcessStartInfo info = new ProcessStartInfo(); info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.FileName = "cmd.exe";
                    info.Verb = "runas";
                    info.RedirectStandardInput = true;
                    info.UseShellExecute = false;
                    info.CreateNoWindow = true;
                    p.StartInfo = info;
                    p.Start();
                    using (StreamWriter sw = p.StandardInput)
                    {
                        if (sw.BaseStream.CanWrite)
                        {
                            sw.WriteLine(GetServiceDrive(true));
                            sw.WriteLine(@"cd\");
                            sw.WriteLine(@"cd " + GetServiceFolder(true));
                            sw.WriteLine("BackupService.exe uninstall");

                            try
                            {
                                // until the uninstalled service is gone: then reading its status throws and the catch installs it again
                                while (gartevel.Status != 0)
                                {
                                    // Polls once a second and calls Refresh each time, because
                                    // ServiceController only rereads the service state when
                                    // Refresh is called.
                                    Thread.Sleep(1000);
                                    gartevel.Refresh();
                                }
                            }
                            catch
                            {
                                try
                                {
                                    sw.WriteLine("BackupService.exe install");
                                    // Polls the service list once a second until the reinstalled
                                    // service appears.
                                    while (ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup") == null)
                                    {
                                        Thread.Sleep(1000);
                                    }
                                }
                                catch
                                {
                                    // Reached only if writing the install command or listing
                                    // services throws. It then waits for any registered service of
                                    // that name to report Running.
                                    ServiceController reinstalled = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                                    if (reinstalled != null)
                                    {
                                        while (reinstalled.Status != ServiceControllerStatus.Running)
                                        {
                                            Thread.Sleep(1000);
                                            reinstalled.Refresh();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    p.Close();

                    // Cleared only when the service existed at the start, and only after the cmd
                    // process has been closed.
                    ConstantVariable.ServiceRestart = false;
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");
                }));
            }
        }

        public void RestartService()
        {
            try
            {
                // Runs the same uninstall-then-install sequence as StopService, then writes a
                // start command and waits for Running. Its outer catch logs and shows a message
                // box directly, without going through the dispatcher the way StartService and
                // StopService do.
                ServiceController gartevel = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                if (gartevel != null)
                {
                    Process p = new Process();
                    ProcessStartInfo info = new ProcessStartInfo(); info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.FileName = "cmd.exe";
                    info.Verb = "runas";
                    info.RedirectStandardInput = true;
                    info.UseShellExecute = false;
                    info.CreateNoWindow = true;
                    p.StartInfo = info;
                    p.Start();
                    using (StreamWriter sw = p.StandardInput)
                    {
                        if (sw.BaseStream.CanWrite)
                        {
                            sw.WriteLine(GetServiceDrive(true));
                            sw.WriteLine(@"cd\");
                            sw.WriteLine(@"cd " + GetServiceFolder(true));
                            sw.WriteLine("BackupService.exe uninstall");
                            try
                            {
                                // until the uninstalled service is gone: then reading its status throws and the catch installs it again
                                while (gartevel.Status != 0)
                                {
                                    Thread.Sleep(1000);
                                    gartevel.Refresh();
                                }
                            }
                            catch
                            {
                                try
                                {
                                    sw.WriteLine("BackupService.exe install");
                                    while (ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup") == null)
                                    {
                                        Thread.Sleep(1000);
                                    }
                                    // Looked up again after the wait, so the start step works with
                                    // a controller for the new registration rather than the one
                                    // from before the uninstall.
                                    ServiceController reinstalled = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                                    if (reinstalled != null)
                                    {
                                        sw.WriteLine("BackupService.exe start");
                                        // With no timeout, WaitForStatus blocks until Running. The
                                        // polling loop below then confirms the refreshed status.
                                        reinstalled.WaitForStatus(ServiceControllerStatus.Running);
                                        reinstalled.Refresh();

                                        while (reinstalled.Status != ServiceControllerStatus.Running)
                                        {
                                            Thread.Sleep(1000);
                                            reinstalled.Refresh();
                                        }
                                    }
                                }
                                catch
                                {
                                    // Fallback when the install or start steps throw: it waits for
                                    // a registered service of that name to reach Running.
                                    ServiceController reinstalled = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "GartevelBackup");
                                    if (reinstalled != null)
                                    {
                                        while (reinstalled.Status != ServiceControllerStatus.Running)
                                        {
                                            Thread.Sleep(1000);
                                            reinstalled.Refresh();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    p.Close();

                    ConstantVariable.ServiceRestart = false;
                }
            }
            catch (Exception ex)
            {
                // Both logs the error and shows its message to the user, unlike the service-side
                // paths that only write to the log file.
                JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");
                JallaTia.WpfClasses.GartevelMessageBox.csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }
    }
}
