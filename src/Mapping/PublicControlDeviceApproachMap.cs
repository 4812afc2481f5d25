/*
 * As a component map, these columns live in the table of whichever entity embeds the approach. The
 * names match ControlApproachMap, but there is no not-controlled indicator here.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class PublicControlDeviceApproachMap : ComponentMap<PublicControlDeviceApproach>
{
    public PublicControlDeviceApproachMap()
    {
        this.Map(x => x.Description).Column("CTRL_APCH_DESC");
        this.Map(x => x.Efficency).Column("PCT_CTRL_APCH_CAP_EFCY");
        this.Map(x => x.Effect).Column("PCT_CTRL_APCH_EFCT");
        this.Map(x => x.Year).Column("FIRST_INV_YEAR");
    }
}
