/*
 * A job's ID and title, with an optional server send type.
 */
namespace JallaTia.WpfClasses.Models
{
    public class JobModel
    {
        public int ID { get; set; }

        public string JobTilte { get; set; }

        public int? SendServerType { get; set; }
    }
}
