/*
 * Stores the receiving phone number for SMS, keyed by Entity.Id.
 */
namespace JallaTia.WpfClasses.Models
{
    public class SmsConfig : Entity
    {
        public string ReceiverPhoneNumber { get; set; }
    }
}
