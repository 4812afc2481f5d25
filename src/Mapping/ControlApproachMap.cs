/*
 * Gives a generic base for control-approach maps that declares only the columns shared by every
 * approach table; the derived maps shown each supply their own Table and Id.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class ControlApproachMap<T> : ClassMap<T>
    where T : ControlApproach
{
    public ControlApproachMap()
    {
        this.Map(x => x.Description).Column("CTRL_APCH_DESC");
        this.Map(x => x.Efficency).Column("PCT_CTRL_APCH_CAP_EFCY");
        this.Map(x => x.Effect).Column("PCT_CTRL_APCH_EFCT");
        this.Map(x => x.Year).Column("FIRST_INV_YEAR").Nullable();
        this.Map(x => x.NotControlled).Column("NO_CTRL_IND");
    }
}
