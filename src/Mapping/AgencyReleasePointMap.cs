/*
 * Gives the agency release point its table; the abstract base supplies the key and every column.
 */
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AgencyReleasePointMap : ReleasePointMap<AgencyReleasePoint>
{
    public AgencyReleasePointMap()
    {
        Table("M_REL_PT");
    }
}
