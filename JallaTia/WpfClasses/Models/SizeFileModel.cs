/*
 * A file name with its size as a long, used in report lists.
 */
namespace JallaTia.WpfClasses.Models
{
    //گزارش
    public class SizeFileModel
    {
        public long SizeFile { get; set; }
        public string FileName { get; set; }
    }
}
