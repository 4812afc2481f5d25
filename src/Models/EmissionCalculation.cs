namespace Eltatra.Models
{
    /// <summary>
    /// Inputs of one emission calculation for a unit process and pollutant, and its results:
    /// CalculationResult 0 = all totals calculated, -1 = only the seasonal values, else an error
    /// described by ErrorMessage.
    /// </summary>
    public class EmissionCalculation : BaseModel
    {
        public virtual int UnitProcessId { get; set; }
        public virtual decimal? AnnualThroughput { get; set; }
        public virtual string AnnualThroughputUom { get; set; }
        public virtual string AnnualThroughputTypeCode { get; set; }
        public virtual string PollutantCode { get; set; }
        public virtual string EmissionCalculationMethod { get; set; }
        public virtual decimal? EmissionFactor { get; set; }
        public virtual string EmissionFactorUom { get; set; }
        public virtual decimal? PercentAshContent { get; set; }
        public virtual decimal? PercentSulfurContent { get; set; }
        public virtual decimal? ActualSummerSeasonDays { get; set; }
        public virtual decimal? PercentSummerActual { get; set; }
        public virtual decimal? PercentOzoneSeasonActual { get; set; }
        public virtual string Scc { get; set; }

        public virtual decimal? TotalEmissions { get; set; }
        public virtual decimal? SummerDayEmissions { get; set; }
        public virtual decimal? OzoneSeasonEmissions { get; set; }
        public virtual decimal? OverallControlPercent { get; set; }
        public virtual int CalculationResult { get; set; }
        public virtual string ErrorMessage { get; set; }

        public EmissionCalculation(int unitProcessId, decimal? annualThroughput, string annualThroughputUom,
            string pollutantCode, string emissionCalculationMethod, decimal? emissionFactor, string emissionFactorUom,
            string annualThroughputTypeCode, decimal? percentAshContent, decimal? percentSulfurContent,
            decimal? actualSummerSeasonDays, decimal? percentSummerActual, decimal? percentOzoneSeasonActual,
            decimal? totalEmissions, string scc)
        {
            UnitProcessId = unitProcessId;
            AnnualThroughput = annualThroughput;
            AnnualThroughputUom = annualThroughputUom;
            PollutantCode = pollutantCode;
            EmissionCalculationMethod = emissionCalculationMethod;
            EmissionFactor = emissionFactor;
            EmissionFactorUom = emissionFactorUom;
            AnnualThroughputTypeCode = annualThroughputTypeCode;
            PercentAshContent = percentAshContent;
            PercentSulfurContent = percentSulfurContent;
            ActualSummerSeasonDays = actualSummerSeasonDays;
            PercentSummerActual = percentSummerActual;
            PercentOzoneSeasonActual = percentOzoneSeasonActual;
            TotalEmissions = totalEmissions;
            Scc = scc;
        }
    }
}
