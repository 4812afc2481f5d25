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
        // NHibernate sets a location whose columns are all empty to null; it reads as an empty one.
        private GeographicLocation location;
        public virtual GeographicLocation Location { get { return location ?? (location = new GeographicLocation()); } set { location = value; } }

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
