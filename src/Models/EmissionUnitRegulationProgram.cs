namespace Eltatra.Models
{
    /// <summary>
    /// Base for regulation programs linked to one emission unit through EmissionUnitId.
    /// </summary>
    public abstract class EmissionUnitRegulationProgram : RegulationProgram
    {
        public virtual int EmissionUnitId { get; set; }
    }
}
