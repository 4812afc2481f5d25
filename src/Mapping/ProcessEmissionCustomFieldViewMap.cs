/*
 * Maps stored custom field values for process emissions from P_RPT_PRD_CSTM_FLD_VAL, tying each
 * value to its owner through RPT_PRD_ID and reading the value columns through the FieldValue
 * component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
    public class ProcessEmissionCustomFieldViewMap : ClassMap<ProcessEmissionCustomFieldValue>
    {
        public ProcessEmissionCustomFieldViewMap()
        {
            Table("P_RPT_PRD_CSTM_FLD_VAL");
            Id(x => x.Id).Column("RPT_PRD_CSTM_FLD_VAL_ID");
            Map(x => x.EntityId).Column("RPT_PRD_ID");
            Component(x => x.FieldValue);
        }
    }
}
