/*
 * Stores custom field values for release points, with the same shape as the other custom-field
 * maps except that EntityId is REL_PT_ID.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping;

public class AgencyReleasePointCustomFieldValueMap : ClassMap<AgencyReleasePointCustomFieldValue>
{
    public AgencyReleasePointCustomFieldValueMap()
    {
        Table("M_REL_PT_CSTM_FLD_VAL");
        Id(x => x.Id).Column("REL_PT_CSTM_FLD_VAL_ID");

        this.Map(x => x.EntityId).Column("REL_PT_ID");
        Component(x => x.FieldValue);
    }
}
