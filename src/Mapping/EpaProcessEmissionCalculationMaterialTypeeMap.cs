/*
 * Maps the EPA process calculation material type lookup to E_CALC_MTRL_TYPE as a code and
 * description pair.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class EpaProcessEmissionCalculationMaterialTypeeMap : ClassMap<EpaProcessEmissionCalculationMaterialType>
	{
        public EpaProcessEmissionCalculationMaterialTypeeMap()
        {
            Table("E_CALC_MTRL_TYPE");

            // The code is assigned rather than generated, so it must be set before a row is saved.
            Id(x => x.Code).Column("E_CALC_MTRL_TYPE_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("CALC_MTRL_TYPE_DESC");

            Component<EpaCode>(x => x.Epa);
        }
    }
}
