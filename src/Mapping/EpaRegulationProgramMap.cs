/*
 * Maps the EPA regulation program lookup to E_REG_PGM. Each row has an assigned code, a
 * description, the regulation type, part and subpart descriptions, MAP_TO, an EPA note, and
 * separate unit and process regulation indicators.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class EpaRegulationProgramMap : ClassMap<EpaRegulationProgram>
	{
        public EpaRegulationProgramMap()
        {
            Table("E_REG_PGM");

            Id(x => x.Code).Column("E_REG_PGM_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("REG_PGM_DESC");
            Map(x => x.RegulationType).Column("REG_TYPE");
            Map(x => x.PartDescription).Column("PART_DESC");
            Map(x => x.SubpartDescription).Column("SUBPART_DESC");
            Map(x => x.MapTo).Column("MAP_TO");
            Map(x => x.Note).Column("EPA_NOTE");
            Map(x => x.UnitRegulationIndicator).Column("UNIT_REG_IND");
            Map(x => x.ProcessRegulationIndicator).Column("PROC_REG_IND");

            // The component map for EpaCode adds its columns to this same table.
            Component<EpaCode>(x => x.Epa);
        }
    }
}
