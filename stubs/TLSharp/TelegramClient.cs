// Stand-in for the TLSharp Telegram client: no registry serves it and Telegram's servers can't be reached here.
// It does the work locally, in the folder that the environment variable TLSHARP_STANDIN_FOLDER names
// (by default <CommonApplicationData>/TelegramStandIn):
//   code.txt      the last code request (phone, hash, code); the code is also written to the outbox
//   session.txt   the signed-in account (api id, api hash, phone), written by MakeAuthAsync
//   contacts.txt  the contacts, one phone number a line (the signed-in phone is added to it)
//   uploads/      files uploaded and not sent yet
//   outbox/       every message and file sent
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TeleSharp.TL;
using TeleSharp.TL.Contacts;

namespace TLSharp.Core
{
    public class TelegramClient
    {
        private readonly int apiId;
        private readonly string apiHash;

        public TelegramClient(int apiId, string apiHash)
        {
            this.apiId = apiId;
            this.apiHash = apiHash;
        }

        internal static string Folder =>
            Environment.GetEnvironmentVariable("TLSHARP_STANDIN_FOLDER") is string folder && folder != ""
                ? folder
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TelegramStandIn");

        private static string FilePath(string name) => Path.Combine(Folder, name);

        internal static string Outbox => Directory.CreateDirectory(FilePath("outbox")).FullName;

        /// <summary>True while a signed-in session of this api id and hash is kept.</summary>
        public bool IsConnected => IsUserAuthorized();

        public Task ConnectAsync()
        {
            Directory.CreateDirectory(Folder);
            return Task.FromResult(0);
        }

        public bool IsUserAuthorized()
        {
            string session = FilePath("session.txt");
            if (!File.Exists(session)) return false;
            var lines = File.ReadAllLines(session);
            return lines.Length >= 3 && lines[0] == apiId.ToString() && lines[1] == apiHash;
        }

        public Task<string> SendCodeRequestAsync(string phone)
        {
            string hash = Guid.NewGuid().ToString("N");
            string code = new Random().Next(10000, 100000).ToString();
            File.WriteAllLines(FilePath("code.txt"), new[] { Digits(phone), hash, code });
            File.WriteAllText(Path.Combine(Outbox, Stamp() + "-code-" + Digits(phone) + ".txt"), code);
            return Task.FromResult(hash);
        }

        public Task<TLUser> MakeAuthAsync(string phone, string hash, string code)
        {
            string request = FilePath("code.txt");
            var lines = File.Exists(request) ? File.ReadAllLines(request) : new string[0];
            if (lines.Length < 3 || lines[0] != Digits(phone) || lines[1] != hash || lines[2] != code?.Trim())
                throw new InvalidOperationException("PHONE_CODE_INVALID");
            File.Delete(request);
            File.WriteAllLines(FilePath("session.txt"), new[] { apiId.ToString(), apiHash, Digits(phone) });
            string contacts = FilePath("contacts.txt");
            if (!File.Exists(contacts) || !File.ReadAllLines(contacts).Contains(Digits(phone)))
                File.AppendAllLines(contacts, new[] { Digits(phone) });
            return Task.FromResult(new TLUser { Id = UserId(Digits(phone)), Phone = Digits(phone) });
        }

        public Task<TLContacts> GetContactsAsync()
        {
            RequireSession();
            var contacts = new TLContacts();
            string file = FilePath("contacts.txt");
            if (File.Exists(file))
                foreach (var phone in File.ReadAllLines(file).Select(Digits).Where(p => p != ""))
                    contacts.Users.Add(new TLUser { Id = UserId(phone), Phone = phone });
            return Task.FromResult(contacts);
        }

        public Task SendMessageAsync(TLInputPeerUser peer, string message)
        {
            RequireSession();
            File.WriteAllText(Path.Combine(Outbox, Stamp() + "-" + peer.UserId + ".txt"), message);
            return Task.FromResult(0);
        }

        public Task SendUploadedDocument(TLInputPeerUser peer, TLInputFile file, string caption, string mimeType, TLVector<TLAbsDocumentAttribute> attributes)
        {
            RequireSession();
            File.Move(file.LocalPath, Path.Combine(Outbox, Stamp() + "-" + peer.UserId + "-" + file.Name));
            return Task.FromResult(0);
        }

        private void RequireSession()
        {
            if (!IsUserAuthorized()) throw new InvalidOperationException("AUTH_KEY_UNREGISTERED");
        }

        /// <summary>The number as Telegram keeps it: digits only, without the international 00.</summary>
        private static string Digits(string phone)
        {
            string digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            return digits.StartsWith("00") ? digits.Substring(2) : digits;
        }

        private static int UserId(string phone) => (int)(long.Parse(phone) % int.MaxValue);

        private static string Stamp() => DateTime.Now.ToString("yyyyMMddHHmmssfff");
    }
}

namespace TLSharp.Core.Utils
{
    public static class UploadHelper
    {
        /// <summary>Reads the whole stream into the stand-in's folder and closes it.</summary>
        public static Task<TLInputFile> UploadFile(this TelegramClient client, string name, StreamReader reader)
        {
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(TelegramClient.Folder, "uploads")).FullName, Guid.NewGuid().ToString("N"));
            using (reader)
            using (var target = File.Create(path))
                reader.BaseStream.CopyTo(target);
            return Task.FromResult(new TLInputFile { Name = name, LocalPath = path });
        }
    }
}

namespace TLSharp.Core.Network
{
    public class FloodException : Exception
    {
        public FloodException(TimeSpan timeToWait) : base("FLOOD_WAIT " + (int)timeToWait.TotalSeconds)
        {
            TimeToWait = timeToWait;
        }

        public TimeSpan TimeToWait { get; }
    }
}
