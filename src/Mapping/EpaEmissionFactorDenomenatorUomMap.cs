/*
 * Maps the EPA emission factor denominator unit-of-measure lookup to E_EMIS_FCTR_DN_UOM, with a
 * description and an EPA note.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class EpaEmissionFactorDenomenatorUomMap : ClassMap<EpaEmissionFactorDenomenatorUom>
	{
        public EpaEmissionFactorDenomenatorUomMap()
        {
            Table("E_EMIS_FCTR_DN_UOM");

            // With Assigned, NHibernate never generates the code, so the caller must set it before
            // saving.
            Id(x => x.Code).Column("E_EMIS_FCTR_DN_UOM_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("EMIS_FCTR_DN_UOM_DESC");
		    Map(x => x.Note).Column("EPA_NOTE");

            Component<EpaCode>(x => x.Epa);
        }
    }
}
