/*
 * Maps signed content records from SER_COR, each linked to a submission and to the user who
 * created it, with an optional creation date.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class SubmissionCorMap : ClassMap<SubmissionCor>
    {
        public SubmissionCorMap()
        {
            Table("SER_COR");
            Id(x => x.Id).Column("SER_COR_ID");
            References(x => x.Submission).Column("SER_SUBM_ID").ForeignKey("SER_SUBM_ID");
            // The creating user is loaded eagerly through a join in the same query.
            References(x => x.CreatedBy).ForeignKey("CREATED_BY_USER_ID").Column("CREATED_BY_USER_ID").Fetch.Join().Not.LazyLoad();
            // The column is given the largest length int allows, and the content may be null.
            Map(x => x.SignedContent).Column("COR_CONT").Length(int.MaxValue).Nullable();
            Map(x => x.DateCreated).Column("CREATE_DATE").Nullable();
        }
    }
}
