/*
 * Stores custom field values for facilities in P_FAC_CSTM_FLD_VAL, one row for each facility and
 * field value.
 */
namespace Eltatra.Mapping
{
    using FluentNHibernate.Mapping;

    using Eltatra.Models.CustomFields;

    public class PublicFacilityCustomFieldValueMap : ClassMap<FacilityCustomFieldValue>
    {
        public PublicFacilityCustomFieldValueMap()
        {
            Table("P_FAC_CSTM_FLD_VAL");

            Id(x => x.Id).Column("FAC_CSTM_FLD_VAL_ID");
            // EntityId holds the facility's FAC_SITE_ID.
            Map(x => x.EntityId).Column("FAC_SITE_ID");

            // The component map for FieldValue's type adds the field id and value columns.
            Component(x => x.FieldValue);
        }
    }
}
