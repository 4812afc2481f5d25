using System.Collections.Generic;

namespace Eltatra.Models
{
    /// <summary>
    /// A facility of the signed-in user with its reports and the user's roles there.
    /// </summary>
    public class CurrentUserFacility : BaseIdentityModel
    {
        public virtual string FacName { get; set; }
        public virtual string FacilityIdentifier { get; set; }
        public virtual List<AgencyReport> Report { get; set; }
        public virtual List<AppUserRoleType> Roles { get; set; }
    }
}
