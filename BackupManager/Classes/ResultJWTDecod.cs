/*
 * Plain data holder for decoded token values, with settable properties and no logic of its own.
 */
namespace BackupManager.Classes
{
    public class ResultJWTDecod
    {
        public string lineId { get; set; }
        public string phoneNumber { get; set; }
        public string smsLineNumer { get; set; }
        public string customerName { get; set; }
        /// <summary>
        /// exp and iat are raw long numbers; nothing here converts them or checks expiry.
        /// </summary>
        public long exp { get; set; }
        public long iat { get; set; }
    }
}
