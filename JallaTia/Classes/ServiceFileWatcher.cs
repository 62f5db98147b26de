/*
 * Drops an empty marker file with a .wat extension into a Watcher folder under the service path,
 * creating the folder first if needed. Failures are shown through the application dispatcher.
 */
using JallaTia.WpfClasses;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using System;
using System.IO;
using System.Windows;
namespace JallaTia.Classes
{
    public class ServiceFileWatcher
    {
        public void AddFileToTempDirectoryWatcher()
        {
            try
            {
                // Create a file to write to.
                // Watch Service Track
                string servicePath = new WindowsService().GetServicePath(true) + @"\Watcher";

                if (!Directory.Exists(servicePath)) Directory.CreateDirectory(servicePath);

                // The name uses the first five characters of a GUID hash code's text; for example,
                // 1234567890 gives Watcher12345.wat. For a negative hash, the minus sign is one of
                // the five characters.
                string fileName = "Watcher" + Guid.NewGuid().GetHashCode().ToString().Substring(0, 5) + ".wat";

                // Disposing the returned stream at once closes the handle, leaving a zero-length
                // file that nothing holds open.
                File.Create(Path.Combine(servicePath, fileName)).Dispose();
            }
            catch (Exception exception)
            {
                Application.Current.Dispatcher.Invoke(() => {
                    ClassExceptions.exception(exception);
                    csGartevelMessageBox.Show(exception.Message, "", MessageBoxButton.OK);
                });
            }
        }
    }
}
