/*
 * A user's profile as plain data: id, MAC address, email, name, role, and creation and expiry
 * dates; unlike UserModel it has no Entity key.
 */
using System;

namespace JallaTia.WpfClasses.Models
{
    public class UserInformation
    {
        public long UserId { get; set; }
        public string MacAddress { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public DateTime ExpireDate { get; set; }
        public string RoleTitle { get; set; }
        public int RoleId { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
