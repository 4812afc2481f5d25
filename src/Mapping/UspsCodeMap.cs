/*
 * Maps the state code lookup to A_ST_CD, pairing each code with a state name.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class UspsCodeMap : ClassMap<UspsCodeMode>
    {
        public UspsCodeMap()
        {
            Table("A_ST_CD");
            
            // The key column has the same name as the table. The code is assigned by the
            // application, not generated.
            Id(x => x.Code).Column("A_ST_CD").GeneratedBy.Assigned();
            Map(x => x.Description).Column("ST_NAME");
        }
    }
}
