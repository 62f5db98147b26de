/*
 * Holds process-wide settings and file paths as static members that other classes read and set
 * directly. Most values are plain mutable properties, while the path, URL and debug-flag getters
 * recompute from disk or the working directory on every read.
 */
using JallaTia.WpfClasses.DatabaseManager;
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;

namespace JallaTia.Classes
{
    public static class ConstantVariable
    {
        public const int EmailId = 1;
        public const int SendEmailFileMaxLength = 24000000;
        /// <summary>
        /// The existence of this file switches on the verbose service event log; it is checked
        /// again on every access.
        /// </summary>
        public static bool IsSaveEventInService => File.Exists(@"c:\backupService\isDebug.txt");
        public static LogUIManager LogManager { get; set; }
        public static bool ISActiveLog { get; set; }
        public static bool DeleteTempData { get; set; }
        public static bool SystemShutDown { get; set; }
        public static bool DeleteOldBackup { get; set; }
        public static bool IsSendSms { get; set; }

        /// <summary>
        /// Built from Environment.CurrentDirectory, so these paths follow the process working
        /// directory at the time of each read.
        /// </summary>
        public static string PathLogText => Environment.CurrentDirectory + "\\EventLogDevelop.txt";
        public static string PathDBLog => Environment.CurrentDirectory + "\\LogTask.xml";
        public static string PathCHKSaveLog => Environment.CurrentDirectory + "\\IsSavedLogs.txt";
        public static string UrlWeb
        {
            get
            {
                // The first line of UrlWeb.txt overrides the built-in default address; the file is
                // read on every access.
                if (File.Exists(Environment.CurrentDirectory + "\\UrlWeb.txt"))
                {
                    var adress = File.ReadAllLines(Environment.CurrentDirectory + "\\UrlWeb.txt");
                    return adress[0];
                }
                else
                {
                    return "http://backup.example";
                }
            }
        }
        public static string Email { get; set; }
        public static bool ServiceRestart { get; set; }
        public static string UserID { get; set; }
        public static string password { get; set; }
        public static double? ProcessBarValue { get; set; }
        public static bool GoldVersion { get; set; }
        public static bool SilverVersion { get; set; }
        public static bool FreeVersion { get; set; }
        public static int TaskCount { get; set; }
        /// <summary>
        /// Plain fields with start-up defaults: TurnTelegramOff starts true, the other two start
        /// false.
        /// </summary>
        public static bool TurnServerOff = false;
        public static bool TurnEmailOff = false;
        public static bool TurnTelegramOff = true;

        public static string getPersianDate(DateTime d)
        {
            PersianCalendar perDate = new PersianCalendar();
            // Month and day are not zero-padded, so the parts vary in width; the year is the
            // Persian calendar year.
            return string.Format("{0}-{1}-{2}", perDate.GetYear(d), perDate.GetMonth(d), perDate.GetDayOfMonth(d));
        }

        /// <summary>
        /// An empty string means not loaded yet; once it is set, the getter returns it without
        /// touching the file again.
        /// </summary>
        private static string dbConStr = "";

        public static string DataBaseConnectionString
        {
            get
            {
                if (dbConStr != "")
                    return dbConStr;
                else
                {

                    // Despite the extension, the file holds the connection string as plain text on
                    // its first line.
                    var filePath = @"C:\BackupService\ConnectionDB.dll";

                    // When the file is missing, a default connection string is written first, so
                    // the read below finds a file to load.
                    if (!File.Exists(filePath))
                        File.WriteAllText(filePath, "Data Source=.;Initial Catalog=BackupManager;user id=backup_user;Password=YOUR_DB_PASSWORD;");

                    dbConStr = File.ReadAllLines(filePath)[0];

                    return dbConStr;
                }
            }


        }
    }
}
