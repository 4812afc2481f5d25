using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    /// <summary>
    /// Maps a facility's NAICS codes, one per row, each with a flag that marks whether it is the
    /// primary code.
    /// </summary>
    public class AgencyFacilityNaicsMap : ClassMap<AgencyFacilityNaicsModel>
    {
        public AgencyFacilityNaicsMap()
        {
            Table("M_FAC_NAICS");

            Id(x => x.Id).Column("FAC_NAICS_ID");
            Map(x => x.Naics).Column("E_NAICS_CD");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.IsPrimaryIndicator).Column("PRIMARY_CD_IND");
        }
    }
}
