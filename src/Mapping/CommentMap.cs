/*
 * Maps the date, text and author id shared by all comment tables. The author is stored as a plain
 * id value, and subclasses add the table, id and owner key.
 */
using System.Linq.Expressions;
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class CommentMap<T> : ClassMap<T> where T : Comment
    {
        public CommentMap()
        {
            Map(x => x.Date).Column("CMNT_DATE");
            Map(x => x.Text).Column("CMNT_TXT");
            Map(x => x.UserId).Column("CMNT_BY_USER_ID");
        }
    }
}
