namespace Eltatra.Models
{
    /// <summary>
    /// Role of a user (SEC_USER_ROLE); FacilityId is empty for a role not tied to a facility.
    /// </summary>
    public class UserRoleModel : BaseIdentityModel
    {
        public virtual int UserId { get; set; }
        public virtual int? FacilityId { get; set; }
        public virtual AppUserRoleType Role { get; set; }
    }
}
