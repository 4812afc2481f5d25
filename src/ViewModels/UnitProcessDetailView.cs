using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Detail editor for a single unit process, with the facility's emission units to choose from.
    /// </summary>
    public class UnitProcessDetailView : ItemView<UnitProcess>
    {
        public List<EmissionUnitListItem> EmissionUnits { get; set; }

        public PublicFacilityModel PublicFacility { get; set; }
    }
}
