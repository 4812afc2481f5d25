namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Units of measure of a release point's gas flow rate.
    /// </summary>
    public class EpaReleasePointGasFlowRate : EpaBaseObject
    {
        public virtual decimal? ConversionFactor { get; set; }
        public virtual string Note { get; set; }
        public virtual string MapTo { get; set; }
    }
}
