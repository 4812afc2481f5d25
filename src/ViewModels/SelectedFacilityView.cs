using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// The facility a user works on, with the roles the user holds on it and at agency level.
    /// </summary>
    public class SelectedFacilityView : BaseViewModel
    {
        public SelectedFacilityView(SimpleFacilityModel facility, FacilityAddressModel address, List<AppUserRoleType> facilityRoles, List<AppUserRoleType> agencyRoles, int authorizedUsers)
        {
            Facility = facility;
            Address = address;
            FacilityRoles = facilityRoles ?? new List<AppUserRoleType>();
            AgencyRoles = agencyRoles ?? new List<AppUserRoleType>();
            AuthorizedUsers = authorizedUsers;
        }

        public SimpleFacilityModel Facility { get; set; }

        public FacilityAddressModel Address { get; set; }

        /// <summary>
        /// Roles the user holds on this facility.
        /// </summary>
        public List<AppUserRoleType> FacilityRoles { get; set; }

        /// <summary>
        /// Roles the user holds at agency level (no facility).
        /// </summary>
        public List<AppUserRoleType> AgencyRoles { get; set; }

        /// <summary>
        /// Number of users authorized on this facility.
        /// </summary>
        public int AuthorizedUsers { get; set; }

        /// <summary>
        /// Id of the facility, 0 when there is none.
        /// </summary>
        public int Id { get { return Facility == null ? 0 : Facility.Id; } }

        /// <summary>
        /// True when the user holds any of the given roles on this facility or at agency level; a
        /// group such as Agency stands for each of its roles.
        /// </summary>
        public bool HasAnyRole(IEnumerable<AppUserRoleType> roles)
        {
            foreach (var role in roles)
            {
                if (FacilityRoles.Exists(r => (r & role) != 0) || AgencyRoles.Exists(r => (r & role) != 0))
                    return true;
            }
            return false;
        }
    }
}
