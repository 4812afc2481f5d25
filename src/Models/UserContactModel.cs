namespace Eltatra.Models
{
    /// <summary>
    /// Contact point of a user (SEC_USER_CNTCT), e.g. phone or fax.
    /// </summary>
    public class UserContactModel : ContactModel
    {
        public virtual int UserId { get; set; }
    }
}
