/*
 * Maps an agency process emission row of table M_RPT_PRD: its parent unit process key, period and
 * operating type, calculation parameter with monthly values, operating schedule, seasonal activity
 * percentages, fuel content and comment. The row also owns a list of emission rows. These load
 * eagerly through the RPT_PRD_ID key that AgencyEmissionMap maps as ProcessEmissionId.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyProcessEmissionMap : BaseAuthoredModelMap<AgencyProcessEmission>
    {
        public AgencyProcessEmissionMap()
            : base()
        {
            Table("M_RPT_PRD");
            Id(x => x.Id).Column("RPT_PRD_ID");
            // UnitProcessId is a plain key value in the column that AgencyUnitProcessMap uses as
            // its own ID, so no unit process object is loaded with this row.
            Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
            Map(x => x.TypeCode).Column("E_RPT_PRD_TYPE_CD");
            Map(x => x.OperatingTypeCode).Column("E_EMIS_OPER_TYPE_CD");
            Map(x => x.IsReported).Column("UNIT_PROC_REPORTED_IND");
            Map(x => x.IsCbi).Column("UNIT_PROC_CBI_IND");
            // Duration is a component: its columns live in this same table but are defined by the
            // component mapping of its type, not listed here.
            Component(x => x.Duration);
            Map(x => x.ValueTypeCode).Column("E_CALC_PARM_TYPE_CD");
            // Only this annual value is forced to SQL type float. The twelve monthly values below
            // keep their property's default type and declare just precision 28 and scale 15.
            Map(x => x.Value).Column("CALC_PARM_VAL").CustomSqlType("float").Precision(28).Scale(15);
            Map(x => x.ValueUomCode).Column("E_CALC_PARM_UOM_CD");
            Map(x => x.MaterialTypeCode).Column("E_CALC_MTRL_TYPE_CD");
            Map(x => x.JanuaryVal).Column("CALC_PARM_JAN_VAL").Precision(28).Scale(15);
            Map(x => x.FebruaryVal).Column("CALC_PARM_FEB_VAL").Precision(28).Scale(15);
            Map(x => x.MarchVal).Column("CALC_PARM_MAR_VAL").Precision(28).Scale(15);
            Map(x => x.AprilVal).Column("CALC_PARM_APR_VAL").Precision(28).Scale(15);
            Map(x => x.MayVal).Column("CALC_PARM_MAY_VAL").Precision(28).Scale(15);
            Map(x => x.JuneVal).Column("CALC_PARM_JUN_VAL").Precision(28).Scale(15);
            Map(x => x.JulyVal).Column("CALC_PARM_JUL_VAL").Precision(28).Scale(15);
            Map(x => x.AugustVal).Column("CALC_PARM_AUG_VAL").Precision(28).Scale(15);
            Map(x => x.SeptemberVal).Column("CALC_PARM_SEP_VAL").Precision(28).Scale(15);
            Map(x => x.OctoberVal).Column("CALC_PARM_OCT_VAL").Precision(28).Scale(15);
            Map(x => x.NovemberVal).Column("CALC_PARM_NOV_VAL").Precision(28).Scale(15);
            Map(x => x.DecemberVal).Column("CALC_PARM_DEC_VAL").Precision(28).Scale(15);
            // The schedule and seasonal fields that follow are mapped with no precision or type
            // settings, unlike the parameter values above.
            Map(x => x.ActualHoursPerPeriod).Column("ACTL_HOURS_PER_PRD");
            Map(x => x.AvgDaysPerWeek).Column("AVG_DAYS_PER_WEEK");
            Map(x => x.AvgHoursPerDay).Column("AVG_HOURS_PER_DAY");
            Map(x => x.AvgWeeksPerPeriod).Column("AVG_WEEKS_PER_PRD");
            Map(x => x.WinterActivityPercent).Column("PCT_WINTER_ACT");
            Map(x => x.SpringActivityPercent).Column("PCT_SPRING_ACT");
            Map(x => x.SummerActivityPercent).Column("PCT_SUMMER_ACT");
            Map(x => x.FallActivityPercent).Column("PCT_FALL_ACT");
            Map(x => x.ActualSummerSeasonDays).Column("ACTL_SUMMER_SEAS_DAYS ");
            Map(x => x.TotalOzoneSeasonDays).Column("ACTL_OZONE_SEAS_DAYS");
            Map(x => x.TotalCoSeasonDays).Column("ACTL_CO_SEAS_DAYS");
            Map(x => x.AshContentPercent).Column("PCT_ASH_CONT");
            Map(x => x.SulfurContentPercent).Column("PCT_SULFUR_CONT");
            Map(x => x.HeatContent).Column("HEAT_CONT");
            Map(x => x.Comment).Column("RPT_PRD_CMNT");
            // With Inverse, the link is persisted from the AgencyEmission side through its
            // RPT_PRD_ID value. Cascade.None means saving or deleting this row does nothing to its
            // emissions, so they must be saved on their own. Not.LazyLoad fills the list when the
            // parent loads.
            HasMany<AgencyEmission>(x => x.Emissions)
                .KeyColumn("RPT_PRD_ID")
                .ForeignKeyConstraintName("RPT_PRD_ID")
                .Inverse().Cascade.None().Not.LazyLoad();
        }
    }
}
