/*
 * Stores custom field values for emission units and links each row to its unit through EntityId.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping;

public class AgencyEmissionUnitCustomFieldValueMap : ClassMap<AgencyEmissionUnitCustomFieldValue>
{
    public AgencyEmissionUnitCustomFieldValueMap()
    {
        Table("M_EMIS_UNIT_CSTM_FLD_VAL");
        Id(x => x.Id).Column("EMIS_UNIT_CSTM_FLD_VAL_ID");

        this.Map(x => x.EntityId).Column("EMIS_UNIT_ID");
        // The value columns come from the ComponentMap for the field value type and sit in this
        // same table.
        Component(x => x.FieldValue);
    }
}
