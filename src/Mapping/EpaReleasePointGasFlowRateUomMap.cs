/*
 * Maps gas flow rate unit-of-measure lookups from E_REL_PT_GAS_FLOW_RATE_UOM by an assigned code.
 * Besides the description and the EpaCode component, each row carries a conversion factor, a note
 * and a MAP_TO value.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaReleasePointGasFlowRateUomMap:ClassMap<EpaReleasePointGasFlowRate>
    {
        public EpaReleasePointGasFlowRateUomMap()
        {
            this.Table("E_REL_PT_GAS_FLOW_RATE_UOM");

            this.Id(x => x.Code).Column("E_REL_PT_GAS_FLOW_RATE_UOM_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("REL_PT_GAS_FLOW_RATE_DESC");
            this.Map(x => x.ConversionFactor).Column("CONV_FACTOR");
            this.Map(x => x.Note).Column("EPA_NOTE");
            this.Map(x => x.MapTo).Column("MAP_TO");
            
            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
