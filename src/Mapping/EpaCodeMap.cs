/*
 * Maps the EPA code and last inventory year as a read-only component, read from the owner's row
 * but never written back.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class EpaCodeMap : ComponentMap<EpaCode>
    {
        public EpaCodeMap()
        {
            Map(x => x.Value).Column("EPA_CD");
            Map(x => x.Year).Column("LAST_INV_YEAR");
            ReadOnly();
        }
    }
}
