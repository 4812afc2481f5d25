/*
 * Maps the EPA pollutant lookup to E_POLLUTANT. The application assigns its code key, and each row
 * carries the pollutant type, category name, SRS identifier, MAP_TO value and regulation name.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class EpaPollutantMap : ClassMap<EpaPollutant>
	{
        public EpaPollutantMap()
        {
            Table("E_POLLUTANT");
            
            Id(x => x.Code).Column("E_POLLUTANT_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("POLLUTANT_DESC");
            Map(x => x.PollutantType).Column("POLLUTANT_TYPE");
            Map(x => x.PollutantCategoryName).Column("POLLUTANT_CATG_NAME");
            Map(x => x.SrsIdentifier).Column("SRS_IDEN");
            Map(x => x.MapTo).Column("MAP_TO");
            Map(x => x.EpaRegulationName).Column("EPA_CHEM_REG_NAME");

            // EpaCode's columns are stored in E_POLLUTANT itself, not in a joined table.
            Component<EpaCode>(x => x.Epa);
        }
    }
}
