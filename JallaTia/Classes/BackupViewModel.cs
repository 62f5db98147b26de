/*
 * Plain data row describing one backup file, with no behaviour of its own.
 */
namespace JallaTia.Classes
{
    public class BackupViewModel
    {
        public string FileName { get; set; }
        public string FileSize { get; set; }
        public bool IsGartevel6 { get; set; }
        public bool SelectRow { get; set; }
        public int? Row { get; set; }
        public bool IsPurchaseMobileApp { get; set; }
        
        /// <summary>
        /// The setter is internal, so only this assembly assigns the value.
        /// </summary>
        public decimal FileSizeLong { get; internal set; }
    }
}
