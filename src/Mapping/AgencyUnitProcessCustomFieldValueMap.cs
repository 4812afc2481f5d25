/*
 * Stores custom field values for unit processes; EntityId holds the owning unit process's id.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping;

public class AgencyUnitProcessCustomFieldValueMap : ClassMap<AgencyUnitProcessCustomFieldValue>
{
    public AgencyUnitProcessCustomFieldValueMap()
    {
        Table("M_UNIT_PROC_CSTM_FLD_VAL");
        Id(x => x.Id).Column("UNIT_PROC_CSTM_FLD_VAL_ID");

        this.Map(x => x.EntityId).Column("UNIT_PROC_ID");
        // The value columns come from the ComponentMap for the field value type and are stored in
        // this table.
        Component(x => x.FieldValue);
    }
}
