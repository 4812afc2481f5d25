/*
 * Gives an abstract generic base for release-point maps. It fixes the REL_PT_ID key and every
 * release-point column, so a derived map such as the agency one only supplies its table. Most
 * measurements are stored beside a separate unit-of-measure code column.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public abstract class ReleasePointMap<T> : BaseAuthoredModelMap<T>
    where T : ReleasePoint
{
    public ReleasePointMap()
    {
        // NOTE: Table name completed via derived map classes
        Id(x => x.Id).Column("REL_PT_ID");
        this.Map(x => x.FacilityId).Column("FAC_SITE_ID");
        // The facility and master release point are plain id values, not references, so loading a
        // release point loads neither.
        this.Map(x => x.MasterReleasePointId).Column("MSTR_REL_PT_ID");
        this.Map(x => x.TypeCode).Column("E_REL_PT_TYPE_CD");
        this.Map(x => x.StatusCode).Column("E_REL_PT_STAT_CD");
        this.Map(x => x.Description).Column("REL_PT_DESC");
        this.Map(x => x.Identifier).Column("REL_PT_IDEN");
        this.Map(x => x.StatusAsOfDate).Column("REL_PT_STAT_CD_DATE");
        this.Map(x => x.StackHeightMeasurement).Column("REL_PT_STK_HGT_MEAS");
        this.Map(x => x.StackHeightUomCode).Column("REL_PT_STK_HGT_UOM_CD");
        this.Map(x => x.StackDiameterMeasurement).Column("REL_PT_STK_DIA_MEAS");
        this.Map(x => x.StackDiameterUomCode).Column("REL_PT_STK_DIA_UOM_CD");
        this.Map(x => x.Comment).Column("REL_PT_CMNT");
        // The location columns come from the ComponentMap for the location type and sit in the
        // release-point table itself.
        Component(x => x.Location);
        // The exit gas temperature has no paired unit column, unlike the flow rate and velocity
        // that follow.
        this.Map(x => x.GasTemp).Column("REL_PT_EXIT_GAS_TMP_MEAS");
        this.Map(x => x.GasFlowRate).Column("REL_PT_GAS_FLOW_RATE_MEAS");
        this.Map(x => x.GasFlowRateUomCode).Column("E_REL_PT_GAS_FLOW_RATE_UOM_CD");
        this.Map(x => x.GasVel).Column("REL_PT_GAS_VEL_MEAS");
        this.Map(x => x.GasVelUomCode).Column("E_REL_PT_GAS_VEL_UOM_CD");
        this.Map(x => x.FugitiveHeight).Column("REL_PT_FGTV_HGT_MEAS");
        this.Map(x => x.FugitiveHeightUom).Column("REL_PT_FGTV_HGT_UOM_CD");
        this.Map(x => x.FugitiveWidth).Column("REL_PT_FGTV_WID_MEAS");
        this.Map(x => x.FugitiveWidthUom).Column("REL_PT_FGTV_WID_UOM_CD");
        this.Map(x => x.FugitiveLength).Column("REL_PT_FGTV_LEN_MEAS");
        this.Map(x => x.FugitiveLengthUom).Column("REL_PT_FGTV_LEN_UOM_CD");
        // FugitiveAngle is the only fugitive measurement here with no unit-of-measure column.
        this.Map(x => x.FugitiveAngle).Column("REL_PT_FGTV_ANGLE_MEAS");
        this.Map(x => x.FenceLineDistance).Column("REL_PT_FNC_LINE_DIST_MEAS");
        this.Map(x => x.FenceLineDistanceUomCode).Column("REL_PT_FNC_LINE_DIST_UOM_CD");
        // This indicator is mapped on its own, apart from the location component, so the flag and
        // the point's own coordinates are both stored.
        this.Map(x => x.UsesFacilitySiteLocation).Column("FAC_SITE_LOC_IND");
    }
}
