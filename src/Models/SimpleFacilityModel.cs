namespace Eltatra.Models
{
    /// <summary>
    /// Id, name and identifier of a facility, read from native SQL.
    /// </summary>
    public class SimpleFacilityModel : BaseIdentityModel
    {
        public virtual string FacName { get; set; }
        public virtual string FacilityIdentifier { get; set; }
    }
}
