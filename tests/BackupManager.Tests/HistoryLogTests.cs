/*
 * Checks how the program's history log and developer log are read back from their files. Each test
 * writes its file at the program's own path and deletes it afterwards.
 */
using System.IO;
using System.Linq;
using JallaTia.Classes;
using JallaTia.WpfClasses.Services;
using Xunit;

namespace BackupManager.Tests
{
    public class HistoryLogTests
    {
        [Fact]
        public void AFailedAppBackupIsListedAsAnErrorAndASuccessfulOneAsFullApp()
        {
            File.WriteAllText(ConstantVariable.PathDBLog,
                "<AllLog>" +
                "<Log ID=\"1\" DateTimeCteate=\"2026/01/01 10:00:00\" Status=\"False\" TaskName=\"Files\" IsBackupFromSql=\"False\" />" +
                "<Log ID=\"2\" DateTimeCteate=\"2026/01/02 10:00:00\" Status=\"True\" TaskName=\"Files\" IsBackupFromSql=\"False\" />" +
                "</AllLog>");
            try
            {
                var logs = new DatabaseServices().Get20Log();
                // A failed backup that is not from SQL is still labelled "Error Sql", and a
                // successful one "Full App".
                Assert.Equal("Error Sql", logs.Single(l => l.HistoryID == 1).Status);
                Assert.Equal("Full App", logs.Single(l => l.HistoryID == 2).Status);
            }
            finally
            {
                // Deleted even when an assert fails, so the next run starts without the file.
                File.Delete(ConstantVariable.PathDBLog);
            }
        }

        [Fact]
        public void ALogLineWithoutMessageMarkersIsSkippedAndTheOthersAreListed()
        {
            string entry = "1 - Address:Jobs      Method Name:Start      LineNumber:3     Message: _-_(Saved)-_-    All Arguments:()   2026/01/01 10:00:00";
            File.WriteAllLines(ConstantVariable.PathLogText, new[] { "a message's second line", entry });
            try
            {
                var logs = LogsDeveloperManagmentClass.GetAllLogList();
                // Item1 holds both lines read from the file; Item2 holds only the line with the
                // _-_( and )-_- message markers.
                Assert.Equal(2, logs.Item1.Count);
                Assert.Equal(new[] { entry }, logs.Item2);
            }
            finally
            {
                File.Delete(ConstantVariable.PathLogText);
            }
        }
    }
}
