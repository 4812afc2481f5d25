/*
 * Maps the program system code and the optional effective and end dates for identifier maps
 * derived from it. Subclasses add the table, id, identifier text and owner key.
 */
using System;
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class IdentifierMap<T> : ClassMap<T> where T : Identifier
    {
        public IdentifierMap()
        {
            Map(x => x.ProSysCode).Column("A_PROG_SYS_CD");
            Map(x => x.EffectiveDate).Column("EFF_DATE").Nullable();
            Map(x => x.EndDate).Column("END_DATE").Nullable();
        }
    }
}
