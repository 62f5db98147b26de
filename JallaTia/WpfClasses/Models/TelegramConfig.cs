/*
 * Telegram account settings, all held as strings: phone number, hash code and API id.
 */
namespace JallaTia.WpfClasses.Models
{
    public class TelegramConfig : Entity
    {
        public string PhoneNumber { get; set; }
        public string HashCode { get; set; }
        public string ApiId { get; set; }
    }
}
