namespace Eltatra.Models
{
    /// <summary>
    /// Emission unit of a facility report; IsAdd is 1 for a unit added in the report.
    /// </summary>
    public class PublicEmissionUnit : EmissionUnit
    {
        public virtual int IsAdd { get; set; }
    }
}
