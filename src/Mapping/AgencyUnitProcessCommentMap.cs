/*
 * Completes the generic comment mapping with the unit-process comment table, its key and the
 * owning unit process's id.
 */
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyUnitProcessCommentMap : CommentMap<AgencyUnitProcessComment>
{
    public AgencyUnitProcessCommentMap()
    {
        Table("M_UNIT_PROC_CMNT");

        Id(x => x.Id).Column("UNIT_PROC_CMNT_ID");
        this.Map(x => x.UnitProcessId).Column("UNIT_PROC_ID");
    }
}
