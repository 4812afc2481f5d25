namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Units of measure of an emission factor denominator.
    /// </summary>
    public class EpaEmissionFactorDenomenatorUom : EpaBaseObject
    {
        public virtual string Note { get; set; }
    }
}
