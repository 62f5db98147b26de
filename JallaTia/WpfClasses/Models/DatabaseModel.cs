/*
 * A database chosen for a backup task, keyed by Entity.Id and linked by TaskID, with flags for
 * where its backup is sent.
 */
namespace JallaTia.WpfClasses.Models
{
    public class DatabaseModel : Entity
    {
        public int TaskID { get; set; }
        public string TitleDatabase { get; set; }
        public bool SelectedDatabase { get; set; }
        public bool SendToTelegram { get; set; }
        public bool SendToEmail { get; set; }
        public bool? SendSMS { get; set; }

        /// <summary>
        /// Display text; for example, TitleDatabase "Sales" and SelectedDatabase true give "Sales
        /// True".
        /// </summary>
        public override string ToString()
        {
            return TitleDatabase + " " + SelectedDatabase;
        }
    }
}
