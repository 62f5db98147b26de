/*
 * Plain data holder for a user's header details, with no logic of its own.
 */
using System;

namespace JallaTia.Classes
{
    public class BackupUserHeaderViewModel
    {
        public long UserId { get; set; }

        public string MacAddress { get; set; }

        public string Email { get; set; }

        public string FullName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime ExpireDate { get; set; }

        public string StringExpireDate { get; set; }

        public string RoleTitle { get; set; }

        public int RoleId { get; set; }

        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Nullable, so a missing remaining-space value stays distinct from zero.
        /// </summary>
        public double? RemainHostSpace { get; set; }
    }
}
