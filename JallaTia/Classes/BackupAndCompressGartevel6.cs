/*
 * Builds a zip backup of the top-level .Dat files in a source folder and copies it to a
 * destination. BackupAndCompressFiles chooses between two pipelines with the same steps, one of
 * which also writes progress events. The steps are: collect the .Dat files, copy them into
 * TempData\<suffix> under the source, zip that folder into TempData\<name>_<suffix>.zip, copy the
 * zip to the destination (inside a CopyToNetwork scope when credentials are given), optionally
 * send a Telegram notice, then delete the copied files. The returned zip stays in TempData, and
 * DeleteTempGartevel6Directory and DeleteGartevel6ZipFile are separate cleanup calls. Errors go to
 * a dialog when callFromUI is set, otherwise to the service error log.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Windows;

namespace JallaTia.Classes
{
    public class BackupAndCompressGartevel6
    {
        /// <summary>
        /// Static, so it is shared by every instance: GetGartevel6BackupName calls on different
        /// objects still run one at a time.
        /// </summary>
        public static readonly object BackupNameLock = new object();
        /// <summary>
        /// Returns the full path of the zip left in the TempData folder, or null when the source
        /// has no .Dat files or any step throws. jobInfo records how far the run got, so a caller
        /// can tell a zip that was built but never copied from one that reached the destination.
        /// </summary>
        public string BackupAndCompressFiles(string sourcePath, DestinationModel destinationPath, string backupName,
            bool isSendMessageToTelegram, bool callFromUI,JobInfo jobInfo)
        {
            try
            {
                // IsSaveEventInService checks for the marker file on each read, so creating or
                // deleting that file switches the pipeline for the next backup without a restart.
                return ConstantVariable.IsSaveEventInService ? BackupWithWriteToEvenServiceFile(sourcePath, destinationPath, backupName, isSendMessageToTelegram, callFromUI, jobInfo) : GetBackupAndCompress(sourcePath, destinationPath, backupName, isSendMessageToTelegram, callFromUI, jobInfo);
            }
            catch (Exception ex)
            {
                // Exceptions stop here: UI callers get the exception logged and a message box,
                // service callers get an entry in the service error log, and both get null back.
                if (callFromUI)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex);
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex);

                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Runs the steps without event logging. The order matters because each step reads what the
        /// one before produced: the .Dat copies feed the zip, and the zip feeds the destination
        /// copy.
        /// </summary>
        private string GetBackupAndCompress(string sourcePath, DestinationModel destinationPath, string backupName,
            bool isSendMessageToTelegram, bool callFromUI,JobInfo jobInfo)
        {
            // Null means the folder has no top-level .Dat files, which ends the run before any
            // folder is created.
            var datFiles = GetDatFiles(sourcePath);
            if (datFiles == null) return null;

            // The same suffix names both the temp folder and the zip, so every later step rebuilds
            // either path from it.
            string randomNumber = GetRandomNumber();

            // Example: source D:\Data and suffix 345 give D:\Data\TempData\345, and the zip
            // becomes D:\Data\TempData\<backupName>_345.zip.
            var tempSourcePath = Path.Combine(sourcePath, "TempData", randomNumber);

            if (!Directory.Exists(tempSourcePath))
                Directory.CreateDirectory(tempSourcePath);

            // The zip is built from these copies rather than from the live .Dat files. Any copy
            // failure is rethrown and stops the run here, before a zip exists.
            CopyGartevel6DatFilesToTempPath(datFiles, tempSourcePath,callFromUI);

            var tempData = Path.Combine(sourcePath, "TempData");

            // The zip is written one level above the folder being compressed, so it is not swept
            // into its own archive.
            new BackupZipFile().CreateZipDirectory(tempSourcePath,
                Path.Combine(tempData, backupName + "_" + randomNumber + ".zip"),callFromUI);
            // Set only after CreateZipDirectory returns, so it means the temp zip exists.
            jobInfo.CreateBackupToTempPath = true;
			//// Copy From TempData Files To Path
			if (!string.IsNullOrEmpty(destinationPath.ServerName) && !string.IsNullOrEmpty(destinationPath.UserName) && !string.IsNullOrEmpty(destinationPath.Password))
			{
				// Reached only when server name, user name and password are all non-empty;
				// otherwise the plain copy in the else branch runs with no CopyToNetwork scope.
				if (destinationPath.UserName.Contains(@"\"))
				{
					// A user name such as abc\def is split at the backslash, and its first two
					// parts are passed in place of server and user. ServerName is not used on this
					// branch, and any third part is ignored.
					var splitUserPath = destinationPath.UserName.Split('\\');
					// The copy runs inside the using block, while the CopyToNetwork object is
					// alive, and the object is disposed even if the copy throws.
					using (new CopyToNetwork(splitUserPath[0], splitUserPath[1], destinationPath.Password))
					{
						FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.AllAccess, destinationPath.SelectedPath);

						// Overwrite is true, so a zip with the same name already at the
						// destination is replaced.
						File.Copy(Path.Combine(tempData, backupName + "_" + randomNumber + ".zip"),
						   Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randomNumber + ".zip"),
						   true);
						jobInfo.CopyBackupToOriginalPath = true;
					}
				}
				else
				{
					// Without a backslash, ServerName and UserName are passed to CopyToNetwork as
					// given.
					using (new CopyToNetwork(destinationPath.ServerName, destinationPath.UserName, destinationPath.Password))
					{
						FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.AllAccess, destinationPath.SelectedPath);

						File.Copy(Path.Combine(tempData, backupName + "_" + randomNumber + ".zip"),
						   Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randomNumber + ".zip"),
						   true);
						jobInfo.CopyBackupToOriginalPath = true;
					}
				}
			}
			else
			{

				// The two-argument File.Copy does not overwrite. If a file with this name already
				// exists at the destination it throws, and BackupAndCompressFiles then returns
				// null even though the temp zip was built.
				File.Copy(Path.Combine(tempData, backupName + "_" + randomNumber + ".zip"),
					Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randomNumber + ".zip"));
				jobInfo.CopyBackupToOriginalPath = true;

			}


			if (isSendMessageToTelegram)
            {
                // The message embeds backupName. It is sent only after the destination copy
                // succeeded, because any earlier failure throws past this point.
                var message = "فایل پشتیبان با نام " + backupName + " روی سیستم داخلی با موفقیت گرفته شد";
                new Notification().SendToTelegram(message, callFromUI);
            }

            // Removes only the numbered folder of .Dat copies; the zip in TempData is kept because
            // its path is the return value.
            Directory.Delete(tempSourcePath, true);

            return tempData + "\\" + backupName + "_" + randomNumber + ".zip";
        }

        /// <summary>
        /// Same steps, results and jobInfo flags as GetBackupAndCompress, with progress lines
        /// appended to the service event file between the steps.
        /// </summary>
        private string BackupWithWriteToEvenServiceFile(string sourcePath, DestinationModel destinationPath, string backupName, bool isSendMessageToTelegram, bool callFromUI,JobInfo jobInfo)
        {

            // Each guard reads the marker file again, so if the file is removed mid-run the
            // remaining events are skipped while the backup itself continues.
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از گرفتن فایل های آسان از مسیر مبدا");

            }

            var datFiles = GetDatFiles(sourcePath);

            if (ConstantVariable.IsSaveEventInService)
            {
                // Logged before the null check, so an empty source records a count of 0 through
                // the null-conditional fallback.
                new ServiceLogEvents().WriteEvent((datFiles?.Count() ?? 0).ToString());

            }

            if (datFiles == null)
            {
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("در مسیر مبدا فایل آسان یافت نشد");

                }
                return null;
            }

            string randomNumber = GetRandomNumber();


            var tempSourcePath = Path.Combine(sourcePath, "TempData", randomNumber);

            if (ConstantVariable.IsSaveEventInService)
            {
                // Records the suffix and temp folder path, which identify the folder left behind
                // if the run throws before the deletion step.
                new ServiceLogEvents().WriteEvent(
                    "تولید عدد تصادفی  : " + randomNumber, "Temp Source Path : " + tempSourcePath);

            }



            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از ساخن پوشه موقت");
            }
            if (!Directory.Exists(tempSourcePath))
            {
                Directory.CreateDirectory(tempSourcePath);
                // Logged only when the folder is new; an existing folder with the same suffix is
                // reused without an event.
                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("Temp Directory Is Created");
                }
            }
            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از شروع عملیات کپی کردن فایل های آسان");

            }
            CopyGartevel6DatFilesToTempPath(datFiles, tempSourcePath, callFromUI);

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("بعد از  عملیات کپی کردن فایل های آسان");

            }

            var tempData = Path.Combine(sourcePath, "TempData");

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("مسیر موقت فایل های فشرده", "Temp Zip Path : " + tempData, "قبل از عملیات فشرده سازی");

            }
            new BackupZipFile().CreateZipDirectory(tempSourcePath,
                Path.Combine(tempData, backupName + "_" + randomNumber + ".zip"), callFromUI);
            jobInfo.CreateBackupToTempPath = true;
			//// Copy From TempData Files To Path

			if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از شروع عملیات کپی فایل فشرده به مسیر مقصد");

            }
			if (!string.IsNullOrEmpty(destinationPath.ServerName) && !string.IsNullOrEmpty(destinationPath.UserName) && !string.IsNullOrEmpty(destinationPath.Password))
			{
				if (destinationPath.UserName.Contains(@"\"))
				{
					var splitUserPath = destinationPath.UserName.Split('\\');
					using (new CopyToNetwork(splitUserPath[0], splitUserPath[1], destinationPath.Password))
					{
						FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.AllAccess, destinationPath.SelectedPath);

						File.Copy(Path.Combine(tempData, backupName + "_" + randomNumber + ".zip"),
						   Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randomNumber + ".zip"),
						   true);
						jobInfo.CopyBackupToOriginalPath = true;
					}
				}
				else
				{
					// Unlike the surrounding events, this one and the one in the plain-copy branch
					// are written without checking IsSaveEventInService.
					new ServiceLogEvents().WriteEvent(destinationPath.ServerName, destinationPath.UserName);
					using (new CopyToNetwork(destinationPath.ServerName, destinationPath.UserName, destinationPath.Password))
					{
						FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.AllAccess, destinationPath.SelectedPath);

						File.Copy(Path.Combine(tempData, backupName + "_" + randomNumber + ".zip"),
						   Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randomNumber + ".zip"),
						   true);
						jobInfo.CopyBackupToOriginalPath = true;
					}
				}
			}
			else
			{
				new ServiceLogEvents().WriteEvent(destinationPath.ServerName, destinationPath.UserName);
				File.Copy(Path.Combine(tempData, backupName + "_" + randomNumber + ".zip"),
					Path.Combine(destinationPath?.SelectedPath, backupName + "_" + randomNumber + ".zip"));
				jobInfo.CopyBackupToOriginalPath = true;
			}

			if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Copy Is Successful");
            }

            if (isSendMessageToTelegram)
            {
                var message = "فایل پشتیبان با نام " + backupName + " روی سیستم داخلی با موفقیت گرفته شد";
                new Notification().SendToTelegram(message, callFromUI);
            }

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("قبل از حذف پوشه تصادفی", "Temp Source Path : " + tempSourcePath);

            }
            // Only the numbered folder is deleted; the zip stays in TempData and its path is
            // returned.
            Directory.Delete(tempSourcePath, true);

            if (ConstantVariable.IsSaveEventInService)
            {
                new ServiceLogEvents().WriteEvent("Directory Is Successfully Deleted");
            }
            return tempData + "\\" + backupName + "_" + randomNumber + ".zip";
        }

        /// <summary>
        /// Builds a name of the form Gartevel6_&lt;last path segment&gt;_&lt;Persian
        /// date&gt;-HH-mm-ss-fff. Example: D:\Data\Co1 at 14:05:09.123 gives
        /// Gartevel6_Co1_&lt;date&gt;-14-05-09-123. A path ending in a backslash has an empty last
        /// segment, which gives Gartevel6__&lt;date&gt;-…
        /// </summary>
        public string GetGartevel6BackupName(string path)
        {
            lock (BackupNameLock)
            {
                // The path is split only on backslashes, so a path written with forward slashes
                // keeps its whole text as the segment.
                var splitPath = path.Split('\\');
                var pathName = splitPath.LastOrDefault() + "_";
                var dateTime = DateTime.Now;
                PersianDate persianDateTime = new PersianDate();

                // Colons and the dot become dashes, so the name can be used as a file name. The
                // time uses the invariant culture and a 24-hour clock, and the milliseconds tell
                // apart names made within the same second.
                var date = persianDateTime.ChangeToPersianDate(dateTime) + '-' +
                    dateTime.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture).Replace('.', '-')
                        .Replace(':', '-');
                return new StringBuilder("Gartevel6_").Append(pathName).Append(date).ToString();
            }
        }


        /// <summary>
        /// Top directory only: .Dat files in subfolders, including TempData, are never picked up.
        /// An empty result is turned into null for the callers' checks.
        /// </summary>
        private string[] GetDatFiles(string path)
        {
            return Directory.GetFiles(path, "*.Dat", SearchOption.TopDirectoryOnly).Length != 0 ? Directory.GetFiles(path, "*.Dat", SearchOption.TopDirectoryOnly) : null;
        }

        /// <summary>
        /// Takes three characters starting at index 2 of the decimal text of a GUID's hash code.
        /// Example: 1234567890 gives 345; for a negative value such as -987654 the minus sign sits
        /// at index 0, giving 876.
        /// </summary>
        private string GetRandomNumber()
        {
            return Guid.NewGuid().GetHashCode().ToString().Substring(2, 3);
        }

        /// <summary>
        /// Copies each .Dat file byte for byte into the temp folder under its own file name. The
        /// first failure stops the loop, so later files are not copied.
        /// </summary>
        private void CopyGartevel6DatFilesToTempPath(string[] datFiles, string tempDestinationPath,bool callFromUI)
        {
            try
            {
                foreach (var file in datFiles)
                {
                    try
                    {
                        // FileShare.ReadWrite lets the open succeed while another process has the
                        // file open for reading or writing.
                        using (FileStream sourceStream = new FileStream(file,FileMode.Open,FileAccess.Read, FileShare.ReadWrite))
                        {
                            string fileName = Path.GetFileName(file);

                            // FileMode.Create truncates any existing file with that name, so a
                            // rerun into the same folder overwrites earlier copies.
                            using (FileStream destinationStream = new FileStream(tempDestinationPath + "/" + fileName, FileMode.Create))
                            {
                                // Copies in 64 KiB chunks; a Read that returns 0 marks the end of
                                // the file.
                                byte[] buffer = new byte[65536]; int bytesRead;

                                while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    destinationStream.Write(buffer, 0, bytesRead);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // This handler reports the failing file and rethrows. The outer handler
                        // reports the same exception again and rethrows, and
                        // BackupAndCompressFiles reports it a third time before returning null.
                        if (callFromUI)
                        {
                            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                            {
                                ClassExceptions.exception(exception);
                            });
                        }
                        else
                        {
                            new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), exception.Message + Environment.NewLine);
                        }
                        throw;
                    }

                }
            }
            catch (Exception exception)
            {
                if (callFromUI)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() => {
                        ClassExceptions.exception(exception);
                    });
                }
                else
                {
                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), exception.Message + Environment.NewLine);

                }
                throw;
            }
        }

        /// <summary>
        /// Deletes a folder and everything under it. Errors are reported rather than thrown, so the
        /// caller cannot tell from the call whether it succeeded.
        /// </summary>
        public void DeleteTempGartevel6Directory(string path, bool callFromUI)
        {
            try
            {
                Directory.Delete(path, true);
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex);
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex);

                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the directory path\backupName with all its contents. Because only
        /// Directory.Exists is checked, a plain file at that path counts as missing and produces
        /// the not-found report.
        /// </summary>
        public void DeleteGartevel6ZipFile(string path, string backupName, bool callFromUI)
        {
            try
            {
                if (Directory.Exists(Path.Combine(path, backupName)))
                    Directory.Delete(Path.Combine(path, backupName), true);
                else
                {
                    if (callFromUI)
                    {
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                        {


                            // UI callers see the fixed not-found message in a dialog; service
                            // callers get the same text in the error log.
                            csGartevelMessageBox.Show("فایل یافت نشد", "", MessageBoxButton.OK);
                        });
                    }
                    else
                        new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), "فایل یافت نشد");
                }
            }
            catch (Exception ex)
            {
                if (callFromUI)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        ClassExceptions.exception(ex);
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    });
                }
                else
                {
                    ClassExceptions.exception(ex);

                    new WindowsService().WriteOnServiceErrorLogFile(new WindowsService().GetServiceExceptionFilePath(callFromUI), ex.Message);
                }
            }
        }
    }
}
