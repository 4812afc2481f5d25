/*
 * Maps standard unit-of-measure lookups from A_STD_UOM by an assigned code, with a description and
 * the EpaCode component.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaReleasePointUomMap:ClassMap<EpaReleasePointUom>
    {
        public EpaReleasePointUomMap()
        {
            this.Table("A_STD_UOM");

            this.Id(x => x.Code).Column("A_STD_UOM_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("STD_UOM_DESC");

            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
