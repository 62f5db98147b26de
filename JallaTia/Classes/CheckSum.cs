/*
 * Computes the MD5 of a backup's zip as lowercase hex without dashes; for example, bytes AB 01
 * become "ab01". ConnectToApiAsync compares this string with the server's reply.
 */
using JallaTia.WpfClasses.Models;
using MD5 = System.Security.Cryptography.MD5;
using File = System.IO.File;
using BitConverter = System.BitConverter;

namespace JallaTia.Classes
{
    public class CheckSum
    {
        public string CalculateHash(SendBackupModel backupModel)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(backupModel.ZipPath))
                {
                    var hash = md5.ComputeHash(stream);
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
