/*
 * A backup destination row for a task, holding a path plus optional server login details.
 */
namespace JallaTia.WpfClasses.Models
{
    public class DestinationModel : Entity
    {
        public int TaskID { get; set; }
        public string SelectedPath { get; set; }
        public string ServerName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Shows only the path, so lists display destinations without the credentials.
        /// </summary>
        public override string ToString()
        {
            return SelectedPath;
        }
    }
}
