/*
 * Maps control-device measure lookup rows from E_CTRL_MEAS. Rows are keyed by a code the
 * application must assign before saving. The row's EPA code and year columns come through the
 * EpaCode component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaControlDeviceMeasureMap : ClassMap<EpaControlDeviceMeasure>
    {
        public EpaControlDeviceMeasureMap()
        {
            this.Table("E_CTRL_MEAS");
            this.Id(x => x.Code).Column("E_CTRL_MEAS_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("CTRL_MEAS_DESC");
            this.Map(x => x.MeasureType).Column("CTRL_MEAS_TYPE");
            this.Map(x => x.MapTo).Column("MAP_TO");

            this.Component<EpaCode>(x => x.Epa);            
        }
    }
}
