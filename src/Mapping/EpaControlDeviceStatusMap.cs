/*
 * Maps control-device status lookups from A_CTRL_DEVC_STAT by an assigned code, with a description
 * and the EpaCode component read from the same row.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaControlDeviceStatusMap : ClassMap<EpaControlDeviceStatus>
    {
        public EpaControlDeviceStatusMap()
        {
            this.Table("A_CTRL_DEVC_STAT");
            this.Id(x => x.Code).Column("A_CTRL_DEVC_STAT_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("CTRL_DEVC_STAT_DESC");
            
            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
