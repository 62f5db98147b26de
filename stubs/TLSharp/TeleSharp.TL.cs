// Stand-in for the TLSharp Telegram client's TL types (no registry serves it): only the members that telegram's code uses.
using System.Collections.Generic;

namespace TeleSharp.TL
{
    public class TLVector<T> : List<T>
    {
    }

    public abstract class TLAbsUser
    {
    }

    public class TLUser : TLAbsUser
    {
        public int Id { get; set; }
        public string Phone { get; set; }
    }

    public class TLInputPeerUser
    {
        public int UserId { get; set; }
    }

    public abstract class TLAbsDocumentAttribute
    {
    }

    /// <summary>A file uploaded to the local stand-in, ready to be sent.</summary>
    public class TLInputFile
    {
        public string Name { get; set; }
        public string LocalPath { get; set; }
    }
}

namespace TeleSharp.TL.Contacts
{
    public class TLContacts
    {
        public TLVector<TLAbsUser> Users { get; set; } = new TLVector<TLAbsUser>();
    }
}
