using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class ControlDeviceMap<T> : BaseAuthoredModelMap<T>
    where T : ControlDeviceModel
{
    /// <summary>
    /// Fixes the CTRL_DEVC_ID key and every device column, so a derived map only names its table,
    /// as the agency map does.
    /// </summary>
    public ControlDeviceMap()
    {
        // NOTE: Table name completed via derived map classes
        Id(x => x.Id).Column("CTRL_DEVC_ID");
        this.Map(x => x.FacilityId).Column("FAC_SITE_ID");
        // The facility and master control device are plain id values, not mapped references, so
        // neither is loaded with the device.
        this.Map(x => x.MasterControlDeviceId).Column("MSTR_CTRL_DEVC_ID");
        this.Map(x => x.StatusCode).Column("A_CTRL_DEVC_STAT_CD");
        this.Map(x => x.Description).Column("CTRL_DEVC_DESC");
        this.Map(x => x.Identifier).Column("CTRL_DEVC_IDEN");
        this.Map(x => x.MeasureCode).Column("E_CTRL_MEAS_CD");
        this.Map(x => x.Comment).Column("CTRL_DEVC_CMNT");
        this.Map(x => x.StatusEffectiveDate).Column("CTRL_DEVC_STAT_CD_DATE");
    }
}
