namespace Eltatra.Models
{
    /// <summary>
    /// Regulation program that applies to an emission unit or unit process.
    /// </summary>
    public abstract class RegulationProgram : BaseIdentityModel
    {
        public virtual string ProgramCode { get; set; }
        public virtual string Text { get; set; }
        public virtual int? Year { get; set; }
        public virtual int Index { get; set; }
    }
}
