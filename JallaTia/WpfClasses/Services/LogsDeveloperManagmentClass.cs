/*
 * Collects developer log entries, appends them as numbered one-line records to the file at
 * ConstantVariable.PathLogText, and reads them back. CreateLogEvents queues each entry in a static
 * list and, unless a write pass is already running, drains the queue into the file. The
 * IsActiveCreateLogMethod flag makes a call arriving during that pass only queue its entry. Each
 * record wraps its message in the markers _-_( and )-_-, which GetAllLogList uses to pick out
 * records with a non-empty message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using JallaTia.WpfClasses.Services;
using static JallaTia.WpfClasses.Services.LogsDeveloperManagmentClass;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using System.Windows;
using System.Runtime.CompilerServices;
using JallaTia.WpfClasses.GartevelMessageBox;

namespace JallaTia.WpfClasses.Services
{
    public static class LogsDeveloperManagmentClass
    {
        private static List<DevLogModel> lstLog = new List<DevLogModel>();
        private static bool IsActiveCreateLogMethod = false;
        /// <summary>
        /// Define All Method Arguments
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static object[] Args(params object[] args)
        {

            // Only the runtime type names of these values reach the log, not the values
            // themselves.
            return args;

        }

        public static void CreateLogEvents(String LogMessage, object[] args = null, string PathClass = null, [CallerLineNumber] int lineNumber = 0
        , [CallerMemberName] string caller = null)
        {
            // A blank or whitespace-only message is dropped; a null message throws at Trim before
            // anything is queued.
            if (LogMessage.Trim() == "")
                return;
            lstLog.Add(new DevLogModel
            {
                logMessage = LogMessage,
                args = args,
                pathClass = PathClass,
                lineNumber = lineNumber,
                caller = caller
            });

            // A call that arrives while this pass runs, for example from the error handling inside
            // it, only adds its entry. Because the loop walks a snapshot, that entry stays queued
            // until the pass of a later call.
            if (!IsActiveCreateLogMethod)
            {
                IsActiveCreateLogMethod = true;
                foreach (var item in lstLog.ToList())
                {
                    string EntryMethodArguments = "";
                    try
                    {
                        if (ConstantVariable.ISActiveLog)
                        {
                            // Builds a comma-led list of type names and skips null arguments:
                            // Args("a", 5) gives ",System.String,System.Int32".
                            foreach (var ArgumentItem in item.args ?? new object[0])
                            {
                                if (ArgumentItem != null)
                                {
                                    Type type = ArgumentItem.GetType();

                                    EntryMethodArguments = EntryMethodArguments + "," + type.FullName;
                                }

                            }
                            string Log_File_Path = ConstantVariable.PathLogText;
                            // A new file starts at record 1.
                            if (!File.Exists(Log_File_Path))
                            {
                                using (StreamWriter sw = new StreamWriter(Log_File_Path, true))
                                {
                                    sw.WriteLine(
                              "1 - " + "Address:" + item.pathClass
                              + "      Method Name:" + item.caller+ 
                              "      LineNumber:" + item.lineNumber
                              +"     Message: _-_("+ item.logMessage
                              + ")-_-" + "    All Arguments:("
                              + EntryMethodArguments+ ")"
                              + "   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));//ارسال کل ارگومنت های ورودی                                 
                                }
                            }
                            else
                            {
                                string[] Logfile = File.ReadAllLines(Log_File_Path);
                                using (StreamWriter sw = File.AppendText(Log_File_Path))
                                {
                                    // The line count plus one: a file of 3 lines gets record 4.
                                    // This numbering holds only while each record is one line; a
                                    // message with line breaks shifts every later number.
                                    string SequenceNumber = (Logfile.Count() + 1).ToString();

                                    sw.WriteLine(
                                    SequenceNumber
                                    + " - " + "Address:" + item.pathClass
                                    + "      Method Name:" + item.caller
                                    + "       LineNumber:" + item.lineNumber
                                    + "    Message: _-_(" + item.logMessage
                                    + ")-_-" + "    All Arguments:(" + EntryMethodArguments + ")"
                                    + "   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));//ارسال کل ارگومنت های ورودی

                                }


                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        ClassExceptions.exception(ex, "");
                        JallaTia.WpfClasses.GartevelMessageBox.csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);

                    }
                    // Each entry leaves the queue even when writing failed or logging was off, so
                    // a failed entry is not retried.
                    lstLog.Remove(item);
                    if (!lstLog.Any())
                        break;
                }
                IsActiveCreateLogMethod = false;
            }
        }

        /// <summary>
        /// Deletes both log files if they exist; the second is looked for in
        /// Environment.CurrentDirectory, so the result depends on the working directory at call
        /// time.
        /// </summary>
        public static void DeleteAllLogEvents()
        {
            try
            {
                string Log_File_Path = ConstantVariable.PathLogText;
                if (File.Exists(Log_File_Path))
                    File.Delete(Log_File_Path);
                if (File.Exists(Environment.CurrentDirectory + "\\" + "EventLogDevelopTelegram" + ".txt"))
                    File.Delete(Environment.CurrentDirectory + "\\" + "EventLogDevelopTelegram" + ".txt");

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                JallaTia.WpfClasses.GartevelMessageBox.csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);

            }
        }

        /// <summary>
        /// Item1 holds every line of the main log; Item2 holds lines from both files whose text
        /// between the markers is non-empty. When the main log is missing, Item1 is empty while
        /// Item2 may still hold lines from the other file; after an exception, whatever was
        /// gathered so far is returned.
        /// </summary>
        public static Tuple<List<string>,List<string>> GetAllLogList()
        {
            List<string> LogHead = new List<string>();
            List<string> LogFoot = new List<string>();

            try
            {
                string Log_File_Path = ConstantVariable.PathLogText;
                if (File.Exists(Environment.CurrentDirectory + "\\" + "EventLogDevelopTelegram" + ".txt"))
                {
                    string[] Logfile = File.ReadAllLines(Environment.CurrentDirectory + "\\" + "EventLogDevelopTelegram" + ".txt");
                    foreach (string item in Logfile)
                    {
                        // For a line without markers, IndexOf gives -1, so start is 3 and end is
                        // -1; the end < start check skips the line and keeps Substring from
                        // getting a negative length. An empty message, _-_()-_-, gives length 0
                        // and is skipped by the emptiness check.
                        int start = item.IndexOf("_-_(") + 4;
                        int end = item.IndexOf(")-_-");
                        if (end < start)
                            continue;
                        int length = end - start;
                        string contents = item.Substring(start, length);
                        if (!string.IsNullOrEmpty(contents))
                        {
                            LogFoot.Add(item);
                        }
                    }

                }
                if (File.Exists(Log_File_Path))
                {

                    string[] Logfile = File.ReadAllLines(Log_File_Path);
                    // Every line goes into the first list, whether or not it carries a message.
                    LogHead.AddRange(Logfile);
                    foreach (var item in Logfile)
                    {
                        int start = item.IndexOf("_-_(") + 4;
                        int end = item.IndexOf(")-_-");
                        if (end < start)
                            continue;
                        int length = end - start;
                        string contents = item.Substring(start, length);
                        if (!string.IsNullOrEmpty(contents))
                        {
                            LogFoot.Add(item);
                        }

                    }
                    return Tuple.Create(LogHead, LogFoot);
                }

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
            return Tuple.Create(LogHead, LogFoot);
        }


    }
}
