/*
 * Compresses backup data in two ways. A whole folder goes through System.IO.Compression. A single
 * file goes through an external archiver when its folder exists, and through the Ionic.Zip library
 * otherwise. Folder zipping is serialized by a shared static lock and reports errors instead of
 * throwing; single-file zipping takes no lock and lets exceptions reach its caller.
 */
using JallaTia.WpfClasses;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using Ionic.Zip;
using System;
using System.IO;
using System.Windows;
using Ionic.Zlib;

namespace JallaTia.Classes
{
    public class BackupZipFile
    {
        /// <summary>
        /// Static, so all instances share it; only CreateZipDirectory takes it.
        /// </summary>
        public static object ZipLock = new object();

        /// <summary>
        /// The contents of sourcePath go to the archive root because includeBaseDirectory is false.
        /// An existing destination file makes CreateFromDirectory throw, which lands in the catch,
        /// and the caller gets no return value that signals the failure.
        /// </summary>
        public void CreateZipDirectory(string sourcePath, string destinationPathWithBackupName, bool callFromUI)
        {
            try
            {
                lock (ZipLock)
                {
                    if (ConstantVariable.IsSaveEventInService)
                        new ServiceLogEvents().WriteEvent("مسیر پوشه مبدا برای فشرده سازی : " + sourcePath, "مسیر مقصد : "+destinationPathWithBackupName);
                    System.IO.Compression.ZipFile.CreateFromDirectory(sourcePath, destinationPathWithBackupName,
                        System.IO.Compression.CompressionLevel.Optimal, false);
                    if (ConstantVariable.IsSaveEventInService)
                        new ServiceLogEvents().WriteEvent("Zip File Successfully Is Created");
                }
            }
            catch (System.Exception exception)
            {
                if (callFromUI)
                {
                    ClassExceptions.exception(exception, "");
                    csGartevelMessageBox.Show("خطا در فشرده سازی اطلاعات !", "", MessageBoxButton.OK);
                }
                else
                {
                    ClassExceptions.exception(exception, "");
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI),
                        exception.Message);
                }
            }
        }

        public void CreateZipFile(string sourcePath, string destinationPathWithBackupName)
        {
            if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("قبل از ساخت فایل فشرده");
            // The external archiver runs only when its folder exists, and the process is waited on
            // so the zip is finished before the method returns.
            if (Directory.Exists(@"C:\BackupService\WinRar"))
            {
                using (var process = new System.Diagnostics.Process())
                {
                    process.StartInfo.WorkingDirectory = @"C:\BackupService\WinRAR\";
                    process.StartInfo.Arguments = "a -r \"" + destinationPathWithBackupName +
                                                  "\" \"" + sourcePath + "\"";
                    process.StartInfo.FileName = "winrar.exe";
                    process.Start();
                    process.WaitForExit();
                }
            }
            else
            {
                // Otherwise the single file is added at best compression and saved to the
                // destination path.
                using (ZipFile zip = new ZipFile())
                { 
                    zip.CompressionLevel = CompressionLevel.BestCompression;
                    zip.AddFile(sourcePath);
                    zip.Save(destinationPathWithBackupName);
                }
            }

            if (ConstantVariable.IsSaveEventInService) new ServiceLogEvents().WriteEvent("Zip File Successfully Completed");
        }
    }
}
