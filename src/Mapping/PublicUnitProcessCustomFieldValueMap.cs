/*
 * Stores custom field values for unit processes in P_UNIT_PROC_CSTM_FLD_VAL, one row for each
 * process and field value.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
    public class PublicUnitProcessCustomFieldValueMap : ClassMap<UnitProcessCustomFieldValue>
    {
        public PublicUnitProcessCustomFieldValueMap()
        {
            Table("P_UNIT_PROC_CSTM_FLD_VAL");

            Id(x => x.Id).Column("UNIT_PROC_CSTM_FLD_VAL_ID");
            // EntityId holds the owning process's UNIT_PROC_ID.
            Map(x => x.EntityId).Column("UNIT_PROC_ID");

            // The field id and value columns come from the component map for FieldValue's type.
            Component(x => x.FieldValue);
        }
    }
}
