namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Units of measure of a unit's design capacity.
    /// </summary>
    public class EpaUnitDesignUom : EpaBaseObject
    {
        public virtual decimal? ConvertFactor { get; set; }
        public virtual string Note { get; set; }
        public virtual string Mapto { get; set; }
    }
}
