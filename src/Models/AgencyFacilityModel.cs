using System.Collections.Generic;

namespace Eltatra.Models
{
    /// <summary>
    /// Agency facility: the master record (IsMaster) or its copy for one agency report.
    /// </summary>
    public class AgencyFacilityModel : FacilityModel
    {
        public virtual bool IsMaster { get; set; }
        public virtual string PrimarySic { get; set; }
        public virtual IList<AgencyFacilityIdentifierModel> Identifiers { get; set; }
        public virtual IList<AgencyReport> AgencyReports { get; set; }
        public virtual IList<AlternateName> AlternateNames { get; set; }
        public virtual List<Comment> Comments { get; set; }

        /// <summary>
        /// The facility identifier under the name the add form and the identifier rows use.
        /// </summary>
        public virtual string Identifier
        {
            get { return FacilityIdentifier; }
            set { FacilityIdentifier = value; }
        }

        public AgencyFacilityModel()
        {
            Identifiers = new List<AgencyFacilityIdentifierModel>();
            AgencyReports = new List<AgencyReport>();
            Comments = new List<Comment>();
        }
    }
}
