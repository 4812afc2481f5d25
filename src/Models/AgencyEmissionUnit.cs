using System.Collections.Generic;

namespace Eltatra.Models
{
    /// <summary>
    /// Agency copy of an emission unit, carrying its own identifiers and master record comments.
    /// </summary>
    public class AgencyEmissionUnit : EmissionUnit
    {
        public virtual List<Identifier> Identifiers { get; set; }
        public virtual List<Comment> MasterRecordComments { get; set; }

        /// <summary>
        /// Mirrors the facility's master flag; false when the facility is missing or not an agency
        /// facility.
        /// </summary>
        public virtual bool IsMaster
        {
            get
            {
                if (Facility != null && Facility is AgencyFacilityModel)
                    return ((AgencyFacilityModel)Facility).IsMaster;

                return false;
            }
        }

        public AgencyEmissionUnit()
        {
            Identifiers = new List<Identifier>();
            MasterRecordComments = new List<Comment>();
        }
    }
}
