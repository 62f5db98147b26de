/*
 * Payload types for emailing a zipped backup: a recipient address, plus a file name, MIME type and
 * raw bytes.
 */
using Newtonsoft.Json;

namespace JallaTia.Classes
{
    public class SendBackupZipFile
    {
        public string Email { get; set; }
        /// <summary>
        /// Newtonsoft skips this property, so serializing the object sends only Email.
        /// </summary>
        [JsonIgnore]
        public SendZipType Backup { get; set; }
    }

    public class SendZipType
    {
        public string FileName { get; set; }
        public string MimeType { get; set; }
        public byte[] Data { get; set; }
    }
}
