/*
 * Stores custom field values for release points in P_REL_PT_CSTM_FLD_VAL, one row for each release
 * point and field value.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
    public class ReleasePointCustomFieldValueMap : ClassMap<ReleasePointCustomFieldValue>
    {
        public ReleasePointCustomFieldValueMap()
        {
            Table("P_REL_PT_CSTM_FLD_VAL");

            Id(x => x.Id).Column("REL_PT_CSTM_FLD_VAL_ID");
            // EntityId holds the owning REL_PT_ID.
            Map(x => x.EntityId).Column("REL_PT_ID");

            // The component map for FieldValue's type adds the field id and value columns.
            Component(x => x.FieldValue);
        }
    }
}
