/*
 * Maps the EPA process calculation unit-of-measure lookup to E_CALC_PARM_UOM, with a description
 * and a MAP_TO value.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class EpaProcessEmissionCalculationUomMap : ClassMap<EpaProcessEmissionCalculationUom>
	{
        public EpaProcessEmissionCalculationUomMap()
        {
            Table("E_CALC_PARM_UOM");

            // The code is assigned rather than generated, so it must be set before a row is saved.
            Id(x => x.Code).Column("E_CALC_PARM_UOM_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("CALC_PARM_UOM_DESC");
		    Map(x => x.MapTo).Column("MAP_TO");

            Component<EpaCode>(x => x.Epa);
        }
    }
}
