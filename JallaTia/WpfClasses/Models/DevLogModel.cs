/*
 * One developer log entry: a message, its args array, and the calling class path, line number and
 * caller name.
 */
namespace JallaTia.WpfClasses.Models
{
    public class DevLogModel
    {
        public string logMessage { get; set; }
        public object[] args { get; set; }
        public string pathClass { get; set; }
        public int lineNumber { get; set; }
        public string caller { get; set; }
    }
}
