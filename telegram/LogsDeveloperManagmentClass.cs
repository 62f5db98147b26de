/*
 * Appends developer log entries to EventLogDevelopTelegram.txt in the current directory. Each
 * entry records its caller's file, member and line, the message, the type names of its arguments
 * and a running number. CreateLogEvents queues every entry in a shared list, then drains that list
 * unless a drain is already under way, which the IsActiveCreateLogMethod flag marks. Setting
 * ISActiveLogService to false makes the drain drop entries without writing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace telegram
{
    public static class LogsDeveloperManagmentClass
    {
        public static bool ISActiveLogService = true;
        static List<DevLogModel> lstLog = new List<DevLogModel>();
        public static bool IsActiveCreateLogMethod { get; set; }

        /// <summary>
        /// Packs values into an array for the args parameter, as in Args(id, name).
        /// </summary>
        public static object[] Args(params object[] args)
        {
            return args;
        }
        /// <param name="LogMessage">تداوم برنامه پاس داده شده</param>
        /// <param name="args">لیست اگرگومان هایی که به پارامتر داده شده</param>
        /// <param name="PathClass">مسیر فایل برنامه</param>
        /// <param name="lineNumber">شماره خطی که این متد فراخوانی شده است</param>
        /// <param name="caller">متدی که این متد را فراخوانی کرده است</param>
        public static void CreateLogEvents(string LogMessage, object[] args = null, [CallerFilePath]string PathClass = null,
            [CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null)
        {
            
            // The entry is queued before the flag is checked, so a call made during another drain
            // still keeps its entry for a later drain.
            lstLog.Add(new DevLogModel { logMessage=LogMessage,args=args,pathClass=PathClass,lineNumber=lineNumber,caller=caller });

            // A call that finds the flag set only queues its entry and returns.
            if (!IsActiveCreateLogMethod)
            {
                IsActiveCreateLogMethod = true;

                // Iterates a copy, so entries can be removed from the shared list inside the loop;
                // entries added during the drain are not in the copy.
                foreach (var log in lstLog.ToList())
                {
                    string res = "";
                    try
                    {
                        if (ISActiveLogService)
                        {
                            // Only type names are logged, not values, and null arguments are
                            // skipped: Args(5, null, "x") gives ",System.Int32,System.String".
                            foreach (var value in log.args ?? new object[0])
                            {
                                if (value != null)
                                {
                                    Type valType = value.GetType();
                                    res = res + ","+valType.FullName;
                                }
                            }
                            string path = System.Environment.CurrentDirectory + @"\EventLogDevelopTelegram.txt";
                            if (!System.IO.File.Exists(path))
                            {
                                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path, true))
                                {
                                    sw.WriteLine("1" + " - Address:" + log.pathClass + "      Method Name:" + log.caller + "      LineNumber:" + log.lineNumber + "     Message: _-_(" + log.logMessage + ")-_-    All Arguments:(" + res + ")   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                }
                            }
                            else
                            {
                                var lines = System.IO.File.ReadAllLines(path);
                                using (System.IO.StreamWriter sw = System.IO.File.AppendText(path))
                                {
                                    // The number is the file's line count plus one, so after three
                                    // lines the next entry is 4.
                                    string number = (lines.Count() + 1).ToString();
                                    sw.WriteLine(number + " - Address:" + log.pathClass + "      Method Name:" + log.caller + "       LineNumber:" + log.lineNumber + "    Message: _-_(" + log.logMessage + ")-_-    All Arguments:(" + res + ")   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                }
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        // A write failure is shown to the user, and the entry is still removed
                        // below, so it is not retried.
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                    lstLog.Remove(log);
                    if (!lstLog.Any())
                    {
                        break;
                    }
                }
                // Cleared so that the next call drains the list again.
                IsActiveCreateLogMethod = false;
            }
        }
    }
}
