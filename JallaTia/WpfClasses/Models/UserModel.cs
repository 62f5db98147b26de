/*
 * The stored user record, keyed by Entity.Id, with UserInformation's profile fields minus the MAC
 * address, plus RememberMe.
 */
using System;

namespace JallaTia.WpfClasses.Models
{
    public class UserModel : Entity
    {
        public long UserId { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public DateTime ExpireDate { get; set; }
        public string RoleTitle { get; set; }
        public DateTime CreateDate { get; set; }
        public bool RememberMe { get; set; }
        public int RoleId { get; set; }


    }
}
