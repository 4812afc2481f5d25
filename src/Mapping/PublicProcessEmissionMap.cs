/*
 * Maps the reporting periods of a unit process from P_RPT_PRD. Each period holds calculation
 * parameters, monthly values, an operating schedule, seasonal activity shares and fuel content.
 * Lookup codes and the process id are stored as raw columns. The period's duration comes from the
 * SimpleTimeSpan component, and its emissions come from a PublicEmission collection loaded with
 * the period. Precision and scale settings shape the columns when the schema is generated.
 */
using System.ComponentModel.DataAnnotations;
using FluentNHibernate.Mapping;
using FluentNHibernate.MappingModel.Collections;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicProcessEmissionMap :
        BaseAuthoredModelMap<PublicProcessEmission>
    {
        public PublicProcessEmissionMap()
        {
            base.Table("P_RPT_PRD");

            this.Id(x => x.Id).Column("RPT_PRD_ID");
            this.Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
            this.Map(x => x.TypeCode).Column("E_RPT_PRD_TYPE_CD");
            this.Map(x => x.OperatingTypeCode).Column("E_EMIS_OPER_TYPE_CD");
            this.Map(x => x.IsReported).Column("UNIT_PROC_REPORTED_IND");
            this.Map(x => x.IsCbi).Column("UNIT_PROC_CBI_IND");

            // No columns are named here, so they come from the ComponentMap defined for
            // SimpleTimeSpan.
            this.Component<SimpleTimeSpan>(x => x.Duration);

            this.Map(x => x.ValueTypeCode).Column("E_CALC_PARM_TYPE_CD");

            // The SQL type is forced to float for schema generation, and precision 28 with scale
            // 15 is also declared.
            this.Map(x => x.Value).Column("CALC_PARM_VAL").CustomSqlType("float")
                .Precision(28).Scale(15);

            this.Map(x => x.ValueUomCode).Column("E_CALC_PARM_UOM_CD");

            this.Map(x => x.MaterialTypeCode).Column("E_CALC_MTRL_TYPE_CD");

            // Each of the twelve monthly values uses precision 28 and scale 15, which allows 13
            // digits before the decimal point and 15 after it.
            this.Map(x => x.JanuaryVal).Column("CALC_PARM_JAN_VAL").Precision(28).Scale(15);
            this.Map(x => x.FebruaryVal).Column("CALC_PARM_FEB_VAL").Precision(28).Scale(15);
            this.Map(x => x.MarchVal).Column("CALC_PARM_MAR_VAL").Precision(28).Scale(15);
            this.Map(x => x.AprilVal).Column("CALC_PARM_APR_VAL").Precision(28).Scale(15);
            this.Map(x => x.MayVal).Column("CALC_PARM_MAY_VAL").Precision(28).Scale(15);
            this.Map(x => x.JuneVal).Column("CALC_PARM_JUN_VAL").Precision(28).Scale(15);
            this.Map(x => x.JulyVal).Column("CALC_PARM_JUL_VAL").Precision(28).Scale(15);
            this.Map(x => x.AugustVal).Column("CALC_PARM_AUG_VAL").Precision(28).Scale(15);
            this.Map(x => x.SeptemberVal).Column("CALC_PARM_SEP_VAL").Precision(28).Scale(15);
            this.Map(x => x.OctoberVal).Column("CALC_PARM_OCT_VAL").Precision(28).Scale(15);
            this.Map(x => x.NovemberVal).Column("CALC_PARM_NOV_VAL").Precision(28).Scale(15);
            this.Map(x => x.DecemberVal).Column("CALC_PARM_DEC_VAL").Precision(28).Scale(15);
            // Precision 5 with scale 1 allows up to 9999.9 hours. In the same way, 2/1 caps days
            // per week at 9.9, and 3/1 caps hours per day and weeks per period at 99.9.
            this.Map(x => x.ActualHoursPerPeriod).Column("ACTL_HOURS_PER_PRD").Precision(5).Scale(1);
            this.Map(x => x.AvgDaysPerWeek).Column("AVG_DAYS_PER_WEEK").Precision(2).Scale(1);
            this.Map(x => x.AvgHoursPerDay).Column("AVG_HOURS_PER_DAY").Precision(3).Scale(1);
            this.Map(x => x.AvgWeeksPerPeriod).Column("AVG_WEEKS_PER_PRD").Precision(3).Scale(1);
            this.Map(x => x.WinterActivityPercent).Column("PCT_WINTER_ACT");
            this.Map(x => x.SpringActivityPercent).Column("PCT_SPRING_ACT");
            this.Map(x => x.SummerActivityPercent).Column("PCT_SUMMER_ACT");
            this.Map(x => x.FallActivityPercent).Column("PCT_FALL_ACT");
            this.Map(x => x.ActualSummerSeasonDays).Column("ACTL_SUMMER_SEAS_DAYS");
            this.Map(x => x.TotalOzoneSeasonDays).Column("ACTL_OZONE_SEAS_DAYS");
            this.Map(x => x.TotalCoSeasonDays).Column("ACTL_CO_SEAS_DAYS");
            this.Map(x => x.AshContentPercent).Column("PCT_ASH_CONT");
            this.Map(x => x.SulfurContentPercent).Column("PCT_SULFUR_CONT");
            this.Map(x => x.HeatContent).Column("HEAT_CONT");
            this.Map(x => x.Comment).Column("RPT_PRD_CMNT");
            
            // Emissions are joined on RPT_PRD_ID. Inverse leaves that key to the PublicEmission
            // side, so each emission must carry its own period id. With Cascade.None, saving or
            // deleting a period leaves its emissions untouched, and Not.LazyLoad fetches them
            // together with the period.
            HasMany<PublicEmission>(x => x.Emissions).
                KeyColumn("RPT_PRD_ID").
                ForeignKeyConstraintName("RPT_PRD_ID").
                Inverse().
                Cascade.None().
                Not.LazyLoad();
        }
    }
}
