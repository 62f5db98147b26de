/*
 * Runs the built Instadubmonitor.exe under Mono with HOME pointed at a temp folder, so each
 * database's data folder lives under that folder's .config/syvilin. The tests cover restarting the
 * program named in exe.txt when the pid in pid.txt has no process, refusing to run without a pid
 * file, and asking again for the database after an answer it rejects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace BackupManager.Tests
{
    public class InstadubMonitorTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "monitor-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// For "shop" this gives &lt;home&gt;/.config/syvilin/instadubshop.
        /// </summary>
        private string DataFolder(string db) => Path.Combine(home, ".config", "syvilin", "instadub" + db);

        private Process StartMonitor(string db, string answers = "")
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Instadubmonitor.exe") + "\" " + db)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true
            };
            info.EnvironmentVariables["HOME"] = home;
            // Removed so that the monitor's config folder falls back to HOME/.config.
            info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            var process = Process.Start(info);
            process.StandardInput.Write(answers);
            // Closing stdin lets any read after the given answers see end of input instead of
            // waiting.
            process.StandardInput.Close();
            return process;
        }

        [Fact]
        public void RestartsTheProgramWhenItsProcessIsGone()
        {
            Directory.CreateDirectory(DataFolder("shop"));
            string mark = Path.Combine(home, "mark.txt");
            string script = Path.Combine(home, "instadub.sh");
            // The script writes its first argument to mark.txt, so the test can see how the
            // monitor started it.
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > '" + mark + "'\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            File.WriteAllText(Path.Combine(DataFolder("shop"), "pid.txt"), "999999");
            File.WriteAllText(Path.Combine(DataFolder("shop"), "exe.txt"), script);

            var monitor = StartMonitor("shop");
            try
            {
                string line;
                do { line = monitor.StandardOutput.ReadLine(); } while (line != null && !line.StartsWith("Process not running!"));
                Assert.Equal("Process not running!: 999999 starting: " + script, line);
                // Polls up to 100 times at 100 ms intervals, about 10 s, for the restarted script
                // to write the mark.
                for (int i = 0; i < 100 && !File.Exists(mark); i++) Thread.Sleep(100);
                Assert.Equal("shop", File.ReadAllText(mark).Trim());
            }
            finally
            {
                monitor.Kill();
            }
        }

        [Fact]
        public void AsksToRunTheProgramFirstWhenThereIsNoPidFile()
        {
            var monitor = StartMonitor("none");
            string output = monitor.StandardOutput.ReadToEnd();
            Assert.True(monitor.WaitForExit(10000));
            Assert.Contains("Please run instadub before the monitor", output);
        }

        [Fact]
        public void WithoutArgumentAsksForTheDatabaseAgainAfterABadAnswer()
        {
            // An empty db adds no argument, so the monitor asks on stdin; the answers maybe, y and
            // shop are fed in that order.
            var monitor = StartMonitor("", "maybe\ny\nshop\n");
            string output = monitor.StandardOutput.ReadToEnd();
            Assert.True(monitor.WaitForExit(10000));
            Assert.Contains("Bad input: maybe", output);
            Assert.Contains("AppData: " + DataFolder("shop"), output);
        }

        public void Dispose()
        {
            // The folder exists only if a test created it.
            if (Directory.Exists(home)) Directory.Delete(home, true);
        }
    }
}
