namespace Eltatra.Models
{
    /// <summary>
    /// State and county FIPS code list (E_ST_CNTY_FIPS), keyed by its code.
    /// </summary>
    public class StateCountyFips : BaseIdentityModel
    {
        public virtual string Code { get; set; }
        public virtual string FipsStateCode { get; set; }
        public virtual string FipsCountyCode { get; set; }
        public virtual string CountyName { get; set; }
        public virtual string CountyType { get; set; }
        public virtual string PostalStateCode { get; set; }
        public virtual EpaCode Epa { get; set; }
    }
}
