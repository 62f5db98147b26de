/*
 * Runs a bundled compressor from the Compress folder under the current directory, copies the zip
 * it produces into a destination folder, and returns the local zip's path, or an empty string on
 * any failure.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace JallaTia.Classes
{
    public class BackupZipFileWithWinRaR
    {
        public string ZipAndCopyToDestinationPath(string gartevel6SourcePath, string BackupName,
            string gartevel6DestinationPath, bool callFromUI)
        {
            try
            {
                // The arguments are the quoted source path, the quoted backup name and a fixed
                // numeric argument, separated by spaces.
                var command = new StringBuilder().Append('"').Append(gartevel6SourcePath).Append("\" \"").Append(BackupName).Append("\" ")
                    .Append("57704").ToString();
                new ServiceLogEvents().WriteEvent("Command:" + command);

                using (var process = System.Diagnostics.Process.Start(System.Environment.CurrentDirectory + "\\Compress\\back_gartevel.exe",
                    command))
                    process.WaitForExit();
                // The compressor is expected to leave BackupName.zip in the current directory.
                // File.Copy without overwrite throws if the destination already holds that name,
                // which ends in the catch.
                File.Copy(System.Environment.CurrentDirectory + @"\" + BackupName + ".zip",
                    System.IO.Path.Combine(gartevel6DestinationPath, BackupName + ".zip"));
                return System.Environment.CurrentDirectory + @"\" + BackupName + ".zip";
            }
            catch (System.Exception exception)
            {
                // This entry is written whether or not IsSaveEventInService is set.
                new ServiceLogEvents().WriteEvent("exception into Class BackupZipFileWithWinRaR And Method ZipAndCopyToDestinationPath:" + exception.Message,
                    "exception ZipAndCopyToDestinationPath  StackTrace:" + exception.StackTrace);
                if (callFromUI)
                    csGartevelMessageBox.Show("خطا در فشرده سازی اطلاعات !", "", MessageBoxButton.OK);
                else
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),
                        exception.Message);
                return "";
            }
        }
    }
}
