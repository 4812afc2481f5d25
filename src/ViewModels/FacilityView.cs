using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// A facility as reported for one report: the facility, its three contacts and custom fields.
    /// </summary>
    public class FacilityView : BaseViewModel
    {
        public FacilityModel Facility { get; set; }

        public AgencyReport Report { get; set; }

        public UserView User { get; set; }

        public FacilityContact EmissionContact { get; set; }

        public FacilityContact PermitContact { get; set; }

        public FacilityContact ComplianceContact { get; set; }

        public List<CustomFieldView> CustomFields { get; set; }
    }
}
