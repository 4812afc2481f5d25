namespace Eltatra.Models
{
    /// <summary>
    /// Total emissions of one pollutant, for the facility or for one release point or emission
    /// unit (Identifier, Description).
    /// </summary>
    public class TotalEmissionsReportModel : BaseIdentityModel
    {
        public virtual string Identifier { get; set; }
        public virtual string Description { get; set; }
        public virtual string PollutantCode { get; set; }
        public virtual string PollutantDescription { get; set; }
        public virtual double? TotalEmissions { get; set; }
    }
}
