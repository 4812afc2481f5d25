/*
 * Holds the reported data for one process emission: a linked unit process and emission unit,
 * operating schedule, monthly and seasonal activity values, fuel content and child emissions.
 * Identifier and Description come from the linked UnitProcess whenever one is set, and fall back
 * to the base values otherwise. SetContext builds a validation label from the parent label and
 * then passes it to the unit process and every child emission, so errors found below carry the
 * full path.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Eltatra.Models
{
    public abstract class ProcessEmission : ListItemModel
    {
        /// <summary>
        /// When not null, this object supplies Identifier, Description and the emission unit
        /// identifier used in the validation label.
        /// </summary>
        public virtual UnitProcess UnitProcess { get; set; }

        public virtual EmissionUnit EmissionUnit { get; set; }

        public virtual string PeriodTypeCode { get; set; }

        public virtual string OperatingTypeCode { get; set; }

        public virtual bool? IsReported { get; set; }

        public virtual bool? IsCbi { get; set; }

        public virtual SimpleTimeSpan Duration { get; set; }

        public virtual string ValueUomCode { get; set; }

        public virtual string ValueTypeCode { get; set; }

        public virtual decimal? Value { get; set; }

        public virtual string MaterialTypeCode { get; set; }

        public virtual int UnitProcessId { get; set; }

        public virtual SimpleLookupItem OperatingType { get; set; }

        public virtual SimpleLookupItem ParameterUom { get; set; }

        public virtual SimpleLookupItem ParameterType { get; set; }

        public virtual SimpleLookupItem MaterialType { get; set; }

        /// <summary>
        /// The twelve monthly values, the schedule averages, the seasonal percentages and the
        /// content values are reset together by SetValuesAsNull.
        /// </summary>
        public virtual decimal? JanuaryVal { get; set; }
        public virtual decimal? FebruaryVal { get; set; }

        public virtual decimal? MarchVal { get; set; }

        public virtual decimal? AprilVal { get; set; }

        public virtual decimal? MayVal { get; set; }

        public virtual decimal? JuneVal { get; set; }

        public virtual decimal? JulyVal { get; set; }

        public virtual decimal? AugustVal { get; set; }

        public virtual decimal? SeptemberVal { get; set; }
       
        public virtual decimal? OctoberVal { get; set; }

        public virtual decimal? NovemberVal { get; set; }

        public virtual decimal? DecemberVal { get; set; }

        public virtual decimal? ActualHoursPerPeriod { get; set; }

        public virtual decimal? AvgDaysPerWeek { get; set; }

        public virtual decimal? AvgHoursPerDay { get; set; }
 
        public virtual decimal? AvgWeeksPerPeriod { get; set; }

        public virtual decimal? SpringActivityPercent { get; set; }

        public virtual decimal? SummerActivityPercent { get; set; }

        public virtual decimal? FallActivityPercent { get; set; }

        public virtual decimal? WinterActivityPercent { get; set; }

        public virtual decimal? ActualSummerSeasonDays { get; set; }

        public virtual decimal? TotalOzoneSeasonDays { get; set; }

        public virtual decimal? TotalCoSeasonDays { get; set; }

        public virtual decimal? AshContentPercent { get; set; }

        public virtual decimal? SulfurContentPercent { get; set; }

        public virtual decimal? HeatContent { get; set; }

        public virtual string Comment { get; set; }

        public virtual IList<Emission> Emissions { get; set; }

        /// <summary>
        /// A set value goes only to the base, so it can be read back only while UnitProcess is
        /// null. For example, after setting "P9" with a UnitProcess whose Identifier is "P1", the
        /// getter returns "P1".
        /// </summary>
        public override string Identifier
        {
            get
            {
                if (UnitProcess != null)
                {
                    return UnitProcess.Identifier;
                }
                return base.Identifier;
            }
            set { base.Identifier = value; }
        }

        /// <summary>
        /// Same rule as Identifier: UnitProcess.Description wins whenever UnitProcess is not null.
        /// </summary>
        public override string Description
        {
            get
            {
                if (UnitProcess != null)
                {
                    return UnitProcess.Description;
                }
                return base.Description;
            }
            set { base.Description = value; }
        }

        /// <summary>
        /// A new instance starts with a PublicUnitProcess, so Identifier and Description delegate
        /// to it at once. It also gets an empty Duration and an empty emission list, and all
        /// nullable activity values are cleared.
        /// </summary>
        public ProcessEmission()
        {
            UnitProcess = new PublicUnitProcess();
            Duration = new SimpleTimeSpan();
            Emissions = new List<Emission>();
            SetValuesAsNull();
        }

        /// <summary>
        /// With parentContext "Facility A", emission identifier "EU1" and Identifier "P1", the
        /// label is "Facility A Emission Unit: EU1, Process: P1". A null UnitProcess leaves the
        /// emission unit part empty.
        /// </summary>
        public override void SetContext(string parentContext)
        {
            ValidationContxt = string.Format("{0} Emission Unit: {1}, Process: {2}", parentContext,
                UnitProcess != null ? UnitProcess.EmissionIdentifier : null, Identifier);

            // ValidationContxt must be assigned first, because the children and the base receive
            // this composed label, not the raw parentContext.
            if (UnitProcess != null)
                UnitProcess.SetContext(ValidationContxt);

            if (Emissions != null)
            {
                foreach (var emission in Emissions)
                {
                    emission.SetContext(ValidationContxt);
                }
            }

            // The base gets the composed label as its parent context, so anything it appends
            // follows the process part.
            base.SetContext(ValidationContxt);
        }

        /// <summary>
        /// Value, ActualSummerSeasonDays, Duration and the code and lookup properties are not reset
        /// here.
        /// </summary>
        public virtual void SetValuesAsNull()
        {
            JanuaryVal = null;
            FebruaryVal = null;
            MarchVal = null;
            AprilVal = null;
            MayVal = null;
            JuneVal = null;
            JulyVal = null;
            AugustVal = null;
            SeptemberVal = null;
            OctoberVal = null;
            NovemberVal = null;
            DecemberVal = null;
            ActualHoursPerPeriod = null;
            AvgDaysPerWeek = null;
            AvgHoursPerDay = null;
            AvgWeeksPerPeriod = null;
            SpringActivityPercent = null;
            SummerActivityPercent = null;
            FallActivityPercent = null;
            WinterActivityPercent = null;
            TotalOzoneSeasonDays = null;
            TotalCoSeasonDays = null;
            AshContentPercent = null;
            SulfurContentPercent = null;
            HeatContent = null;
        }

    }
}
