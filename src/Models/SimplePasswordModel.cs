using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Stored password of a user; On is the end date, empty for the current password.
    /// </summary>
    public class SimplePasswordModel : BaseIdentityModel
    {
        public virtual int UserId { get; set; }
        public virtual string Password { get; set; }
        public virtual DateTime? On { get; set; }
    }
}
