namespace Eltatra.Models
{
    /// <summary>
    /// One row of a process emission list: the unit process and the calculation parameter.
    /// </summary>
    public abstract class ProcessEmissionListItem : BaseIdentityModel
    {
        public virtual UnitProcessListItem UnitProcess { get; set; }
        public virtual EpaProcessEmissionCalculationParameterType ParameterType { get; set; }
        public virtual EpaProcessEmissionCalculationMaterialType MaterialType { get; set; }
        public virtual EpaProcessEmissionCalculationUom ParameterUom { get; set; }
        public virtual decimal? Value { get; set; }

        /// <summary>
        /// True when the facility or the emission unit was operating before the report year and
        /// the process has no last emissions year before it.
        /// </summary>
        public virtual bool IsOperational(int reportYear)
        {
            var unit = UnitProcess.EmissionUnit;
            return ((unit.Facility.FacilityStatus.ToUpper() == "OP" && unit.Facility.FacilityStatusAsOfDate.Value.Year < reportYear)
                    || (unit.StatusCode.ToUpper() == "OP" && unit.StatusEffectiveDate.Value.Year < reportYear))
                   && (!UnitProcess.LastEmissionsYear.HasValue || UnitProcess.LastEmissionsYear.Value >= reportYear);
        }
    }
}
