namespace BackupManager.Classes
{
    /// <summary>
    /// The SMS vendor's credit inquiry: the request.
    /// </summary>
    public class SmsToken
    {
        public string token { get; set; }
    }

    /// <summary>
    /// The SMS vendor's credit inquiry: the answer, in rials.
    /// </summary>
    public class smsTokenResult
    {
        public decimal credit { get; set; }
    }
}
