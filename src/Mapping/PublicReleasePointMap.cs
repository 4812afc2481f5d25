/*
 * Maps PublicReleasePoint to P_REL_PT, reusing the ReleasePointMap columns and adding the
 * IS_ADD_IND flag.
 */
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicReleasePointMap : ReleasePointMap<PublicReleasePoint>
    {
        public PublicReleasePointMap()
        {
            this.Table("P_REL_PT");
            Map(x => x.IsAdd).Column("IS_ADD_IND");
        }
    }
}
