namespace Eltatra.Models
{
    /// <summary>
    /// reference list model. Regulation programs; the indicators say whether a program applies to units or to processes.
    /// </summary>
    public class EpaRegulationProgram : EpaBaseObject
    {
        public virtual string RegulationType { get; set; }
        public virtual string PartDescription { get; set; }
        public virtual string SubpartDescription { get; set; }
        public virtual string MapTo { get; set; }
        public virtual string Note { get; set; }
        public virtual bool UnitRegulationIndicator { get; set; }
        public virtual bool ProcessRegulationIndicator { get; set; }
    }
}
