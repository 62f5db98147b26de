/*
 * Stored email settings: sender and receiver addresses and a password, with EmailId kept apart
 * from the Entity.Id key.
 */
namespace JallaTia.WpfClasses.Models
{
    public class EmailModel : Entity
    {
        public int EmailId { get; set; }
        public string SenderAddress { get; set; }//SenderEmail
        public string ReceiverAddress { get; set; }
        public string Password { get; set; }
    }
}
