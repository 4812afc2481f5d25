/*
 * Maps facility collection method lookups from E_HORZ_COLL_MTHD by an assigned code. Each row has
 * a description and the EpaCode component columns.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaFacilityCollectionMethodMap : ClassMap<EpaFacilityCollectionMethod>
    {
        public EpaFacilityCollectionMethodMap()
        {
            this.Table("E_HORZ_COLL_MTHD");
            this.Id(x => x.Code).Column("E_HORZ_COLL_MTHD_CD").GeneratedBy.Assigned();

            this.Map(x => x.Description).Column("HORZ_COLL_MTHD_DESC");

            this.Component<EpaCode>(x => x.Epa);
        }
    }
}
