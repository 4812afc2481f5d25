namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Emission unit types.
    /// </summary>
    public class EpaEmissionUnitType : EpaBaseObject
    {
        public virtual string Group { get; set; }
        public virtual string Note { get; set; }
    }
}
