namespace Eltatra.Models
{
    /// <summary>
    /// Program system identifier of an agency facility, with its FIPS and tribal codes.
    /// </summary>
    public class AgencyFacilityIdentifierModel : Identifier
    {
        public virtual int FacilityId { get; set; }
        public virtual string CountyStateFips { get; set; }
        public virtual string Tribal { get; set; }
        public virtual string StateCountryFips { get; set; }
    }
}
