/*
 * Maps a start and end date pair as columns embedded in the owning entity's table.
 */
namespace Eltatra.Mapping
{
    using FluentNHibernate.Mapping;

    using Eltatra.Models;

    public class SimpleTimeSpanMap : ComponentMap<SimpleTimeSpan>
    {
        public SimpleTimeSpanMap()
        {
            Map(x => x.StartsOn).Column("START_DATE");
            Map(x => x.EndsOn).Column("END_DATE");
        }
    }
}
