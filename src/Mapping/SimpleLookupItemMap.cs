using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
    /// <summary>
    /// Read-only lookup; NHibernate never writes these rows, and no table name is set here.
    /// </summary>
    public class SimpleLookupItemMap : ClassMap<SimpleLookupItem>
    {
        public SimpleLookupItemMap()
        {
            ReadOnly();

            // CODE serves as both id and a mapped property so Code is readable either way; only
            // the id writes it.
            Id(x => x.Code).Column("CODE");
            Map(x => x.Code).Column("CODE").Not.Insert().Not.Update();
            Map(x => x.Value).Column("VALUE");
            Map(x => x.Year).Column("LAST_INV_YEAR");
        }
    }
}
