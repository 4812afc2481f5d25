/*
 * Maps facility contacts. Each contact links to a facility by FAC_SITE_ID and is ordered among
 * that facility's contacts by SEQ_NUM.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyFacilityContactMap : ClassMap<AgencyFacilityContact>
    {
        public AgencyFacilityContactMap()
        {
            Table("M_FAC_CNTCT");

            // Contact-method rows point back to this id through their FAC_CNTCT_ID column.
            Id(x => x.Id).Column("FAC_CNTCT_ID");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.Type).Column("CNTCT_TYPE");
            Map(x => x.Name).Column("CNTCT_FULL_NAME");
            Map(x => x.Index).Column("SEQ_NUM");
        }
    }
}
