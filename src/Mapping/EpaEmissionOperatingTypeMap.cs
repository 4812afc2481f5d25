/*
 * Maps the EPA emission operating type lookup to E_EMIS_OPER_TYPE, keyed by a code that the
 * application sets.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class EpaEmissionOperatingTypeMap : ClassMap<EpaEmissionOperatingType>
	{
        public EpaEmissionOperatingTypeMap()
        {
            Table("E_EMIS_OPER_TYPE");

            Id(x => x.Code).Column("E_EMIS_OPER_TYPE_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("EMIS_OPER_TYPE_DESC");

            // The component map registered for EpaCode adds its columns to this same table.
            Component<EpaCode>(x => x.Epa);
        }
    }
}
