/*
 * Uses the same layout as the control-device custom values, but the owner key is FAC_SITE_ID.
 * FieldValue's columns come from the component mapping of its type.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
    public class AgencyFacilityCustomFieldValueMap : ClassMap<AgencyFacilityCustomFieldValue>
    {
        public AgencyFacilityCustomFieldValueMap()
        {
            Table("M_FAC_CSTM_FLD_VAL");
            Id(x => x.Id).Column("FAC_CSTM_FLD_VAL_ID");
            Map(x => x.EntityId).Column("FAC_SITE_ID");
            Component(x => x.FieldValue);
        }
    }
}
