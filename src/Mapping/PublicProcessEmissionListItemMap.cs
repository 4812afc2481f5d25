/*
 * Maps process emission list rows from P_RPT_PRD, eagerly joining the unit process and the
 * parameter type, material type and unit-of-measure lookups through their code columns.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicProcessEmissionListItemMap : ClassMap<PublicProcessEmissionListItem>
    {
        public PublicProcessEmissionListItemMap()
        {
            Table("P_RPT_PRD");
            Id(x => x.Id).Column("RPT_PRD_ID");
            // The unit process eagerly loads its emission unit, and that unit eagerly loads its
            // facility, so each row pulls this whole chain.
            References<PublicUnitProcessListItem>(x => x.UnitProcess, "UNIT_PROC_ID").Not.LazyLoad();
            References(x => x.ParameterType, "E_CALC_PARM_TYPE_CD").Not.LazyLoad();
            References(x => x.MaterialType, "E_CALC_MTRL_TYPE_CD").Not.LazyLoad();
            References(x => x.ParameterUom, "E_CALC_PARM_UOM_CD").Not.LazyLoad();
            Map(x => x.Value).Column("CALC_PARM_VAL").Precision(28).Scale(15);
        }
    }
}
