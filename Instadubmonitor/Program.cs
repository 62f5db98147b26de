/*
 * Keeps an instadub process running by restarting it when it stops. The database name comes from
 * the first argument or from a y/n prompt, and it selects the app data folder. Startup needs
 * pid.txt and exe.txt in that folder. The executable path is read once, but the process id is
 * re-read on every pass, so a new id written there is picked up. Each pass checks the process,
 * relaunches it if it is missing, then waits two minutes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Instadub_monitor
{
    class Program
    {
        static void Main(string[] args)
        {
            // An empty name means the default folder with no suffix and no argument on relaunch.
            string db = args.Length > 0 ? args[0] : "";

            if (db == "")
            {
                Console.WriteLine("Would you like to yes a custom database?  Enter y|n");
                string answer = Console.ReadLine();
                if (answer.ToLower() == "y")
                {
                    Console.WriteLine("Please enter your custom database name");
                    db = Console.ReadLine();
                }
                else
                {
                    if (answer.ToLower() != "n")
                    {
                        Console.WriteLine("Bad input: " + answer);
                        // Asks again by calling Main with the same args; the return stops the
                        // outer call from going on.
                        Main(args); return;
                    }
                }
            }

            if (db != "")
            {
                Console.Title = "Instadub monitor - " + db;
            }
            // For example, database "test" gives ...\syvilin\instadubtest.
            string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "syvilin", "instadub" + db);
            Console.WriteLine("AppData: " + appDataFolder);
            string pidfile = Path.Combine(appDataFolder, "pid.txt");
            if (!File.Exists(pidfile))
            {
                Console.WriteLine("Please run instadub before the monitor\r\nPress any key to exit");
                Console.ReadKey();
                return;
            }
            string startpath = Path.Combine(appDataFolder, "exe.txt");
            if (!File.Exists(startpath))
            {
                Console.WriteLine("Please run instadub before the monitor\r\nPress any key to exit");
                Console.ReadKey();
                return;
            }
            String InstaDubExe = "";

            if (File.Exists(startpath))
            {
                InstaDubExe = File.ReadAllText(startpath);
            }


           Console.WriteLine("Instadub run monitor");
            Console.WriteLine("*********************");
    
            while (true)
            {
                try
                {
                    if (File.Exists(pidfile))
                    {
                        string pid = File.ReadAllText(pidfile).Trim();
                        Console.WriteLine("PID check: " + pid);
                        // A pid that won't parse throws to the outer catch, which logs it and
                        // keeps the loop alive.
                        int ipid = int.Parse(pid);
                        try {
                            // Any exception from this lookup counts as "not running".
                            Process.GetProcessById(ipid);
                        }
                        catch
                        {
                            Console.WriteLine("Process not running!: " + ipid + " starting: " + InstaDubExe);
                            if (db == "") { Process.Start(InstaDubExe); }
                            else
                            {
                                // Escapes embedded quotes so the name reaches the launched program
                                // as one argument.
                                Process.Start(InstaDubExe, "\"" + db.Replace("\"", "\\\"") + "\"");
                            }
                        }
                    }
                }
                catch (Exception ex ) {
                    Console.WriteLine("ERROR: " + ex.Message + "\r\n" + ex.StackTrace);
                }
                Thread.Sleep(TimeSpan.FromMinutes(2));
            }
            
        }
    }
}
