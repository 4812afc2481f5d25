namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Calculation parameter units of measure.
    /// </summary>
    public class EpaProcessEmissionCalculationUom : EpaBaseObject
    {
        public virtual string MapTo { get; set; }
    }
}
