/*
 * Checks that a backup is zipped with its content intact, that its checksum is the lowercase hex
 * MD5 of the zip, and that backup dates use the Persian calendar.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Ionic.Zip;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using Xunit;

namespace BackupManager.Tests
{
    public class BackupFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temp folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void ZipsTheBackupAndItsChecksumIsTheMd5OfTheZip()
        {
            string bak = Path.Combine(folder, "Shop.bak");
            // 50,000 bytes of a repeating pattern; for example, i = 40 gives 280 % 251 = 29.
            byte[] content = Enumerable.Range(0, 50000).Select(i => (byte)(i * 7 % 251)).ToArray();
            File.WriteAllBytes(bak, content);
            string zipPath = Path.Combine(folder, "Shop.zip");

            new BackupZipFile().CreateZipFile(bak, zipPath);

            using (var zip = ZipFile.Read(zipPath))
            {
                var entry = Assert.Single(zip.Entries);
                Assert.Equal("Shop.bak", Path.GetFileName(entry.FileName));
                var unzipped = new MemoryStream();
                entry.Extract(unzipped);
                Assert.Equal(content, unzipped.ToArray());
            }
            string expected;
            using (var md5 = MD5.Create())
                expected = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(zipPath))).Replace("-", "").ToLowerInvariant();
            Assert.Equal(expected, new CheckSum().CalculateHash(new SendBackupModel { ZipPath = zipPath }));
        }

        [Fact]
        public void PersianDateOfABackupFollowsThePersianCalendar()
        {
            // 21 March 2021 is the first day of the year 1400; month and day are not zero-padded.
            Assert.Equal("1400-1-1", ConstantVariable.getPersianDate(new DateTime(2021, 3, 21)));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }
}
