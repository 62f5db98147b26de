namespace BackupManager.Classes
{
    /// <summary>
    /// The SMS vendor's credit inquiry: the request.
    /// </summary>
    public class token2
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
