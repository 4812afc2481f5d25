/*
 * Maps the EPA unit design capacity unit-of-measure lookup to E_UNIT_DSGN_CAP_UOM, with a
 * conversion factor, an EPA note and a MAP_TO value.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
	public class EpaUnitDesignUomMap : ClassMap<EpaUnitDesignUom>
	{
        public EpaUnitDesignUomMap()
        {
            Table("E_UNIT_DSGN_CAP_UOM");

            // The code is assigned by the application and is never generated.
            Id(x => x.Code).Column("E_UNIT_DSGN_CAP_UOM_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("UNIT_DSGN_CAP_UOM_DESC");
            Map(x => x.ConvertFactor).Column("CONV_FACTOR");
		    Map(x => x.Note).Column("EPA_NOTE");
		    Map(x => x.Mapto).Column("MAP_TO");

            Component<EpaCode>(x => x.Epa);
        }
    }
}
