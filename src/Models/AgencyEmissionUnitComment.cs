namespace Eltatra.Models
{
    /// <summary>
    /// Master record comment on an agency emission unit.
    /// </summary>
    public class AgencyEmissionUnitComment : Comment
    {
        public virtual int EmissionUnitId { get; set; }
    }
}
