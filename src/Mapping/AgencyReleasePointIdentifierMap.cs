/*
 * Completes the generic identifier mapping for release points with the table, the key, the
 * identifier text column and the owning release point's id.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyReleasePointIdentifierMap : IdentifierMap<AgencyReleasePointIdentifier>
{
    public AgencyReleasePointIdentifierMap()
    {
        Table("M_REL_PT_IDEN");

        Id(x => x.Id).Column("REL_PT_IDEN_ID");
        this.Map(x => x.IdentifierText).Column("REL_PT_IDEN");
        this.Map(x => x.ReleasePointId).Column("REL_PT_ID");
    }
}
