/*
 * Maps reporting-period rows as list items. The unit process and the parameter, material and
 * unit-of-measure codes are loaded eagerly with each row.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyProcessEmissionListItemMap : ClassMap<AgencyProcessEmissionListItem>
    {
        public AgencyProcessEmissionListItemMap()
        {
            Table("M_RPT_PRD");
            Id(x => x.Id).Column("RPT_PRD_ID");

            References<AgencyUnitProcessListItem>(x => x.UnitProcess, "UNIT_PROC_ID").Not.LazyLoad();
            References(x => x.ParameterType, "E_CALC_PARM_TYPE_CD").Not.LazyLoad();
            References(x => x.MaterialType, "E_CALC_MTRL_TYPE_CD").Not.LazyLoad();
            References(x => x.ParameterUom, "E_CALC_PARM_UOM_CD").Not.LazyLoad();
            // Precision 28 with scale 15 allows 15 digits after the decimal point and 28 − 15 = 13
            // before it.
            Map(x => x.Value).Column("CALC_PARM_VAL").Precision(28).Scale(15);
        }
    }
}
