/*
 * Maps the FAC_SITE_ID, FAC_SITE_NAME and FAC_SITE_IDEN columns onto CurrentUserFacility as a
 * read-only entity, with no table name set here.
 */
using Eltatra.Models;
using FluentNHibernate.Mapping;

namespace Eltatra.Mapping
{
    public class CurrentUserFacilityMap : ClassMap<CurrentUserFacility>
    {
        public CurrentUserFacilityMap()
        {
            ReadOnly();
            Id(x => x.Id).Column("FAC_SITE_ID");
            Map(x => x.FacName).Column("FAC_SITE_NAME");
            Map(x => x.FacilityIdentifier).Column("FAC_SITE_IDEN");
        }

    }
}
