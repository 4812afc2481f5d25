/*
 * Maps alternate facility names. Each name links to a facility by FAC_SITE_ID and carries a
 * program system code and a name type.
 */
using System;
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyFacilityAlternateNameMap : ClassMap<AlternateName>
    {
        public AgencyFacilityAlternateNameMap()
        {
            Table("M_ALT_FAC_NAME");

            Id(x => x.Id).Column("ALT_FAC_NAME_ID");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.Name).Column("ALT_NAME");
            Map(x => x.ProgramSystemCode).Column("A_PROG_SYS_CD");
            Map(x => x.NameType).Column("ALT_NAME_TYPE_TXT");
            // A name may have no effective date, so this column is declared nullable, unlike the
            // other columns here.
            Map(x => x.EffectiveDate).Column("EFF_DATE").Nullable();
        }
    }
}
