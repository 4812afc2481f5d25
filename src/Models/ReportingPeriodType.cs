namespace Eltatra.Models
{
    /// <summary>
    /// Reporting period type code list (E_RPT_PRD_TYPE), keyed by its code.
    /// </summary>
    public class ReportingPeriodType : BaseIdentityModel
    {
        public virtual string Code { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual string EpaCode { get; set; }
        public virtual int? LastInventoryYear { get; set; }
    }
}
