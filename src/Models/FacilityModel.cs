using System;
using System.Collections.Generic;

namespace Eltatra.Models
{
    /// <summary>
    /// A facility site: name, identifier, status, category, location, addresses and contacts.
    /// ReportId is the report the copy belongs to, empty for an agency master record.
    /// </summary>
    public abstract class FacilityModel : BaseAuthoredModel
    {
        public virtual int? ReportId { get; set; }
        public virtual string FacilityIdentifier { get; set; }
        public virtual string FacName { get; set; }
        public virtual string Org { get; set; }
        public virtual string Description { get; set; }
        public virtual string Comment { get; set; }
        public virtual string FacilityStatus { get; set; }
        public virtual DateTime? FacilityStatusAsOfDate { get; set; }
        public virtual string FacilityCategory { get; set; }
        public virtual GeographicLocation Location { get; set; }

        public virtual SimpleLookupItem Status { get; set; }
        public virtual SimpleLookupItem Category { get; set; }
        public virtual string Naics { get; set; }
        public virtual EpaFacilityNaics FacNaics { get; set; }
        public virtual FacilityAddressModel SiteAddress { get; set; }
        public virtual FacilityAddressModel MailAddress { get; set; }
        public virtual List<FacilityContact> Contacts { get; set; }

        public FacilityModel()
        {
            Location = new GeographicLocation();
            Contacts = new List<FacilityContact>();
        }
    }
}
