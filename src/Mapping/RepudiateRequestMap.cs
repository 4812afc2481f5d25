/*
 * Maps repudiation requests against a submission from SER_REPUD_RQST: who asked, when and why,
 * plus when and by whom the request was closed, with an agency comment.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class RepudiateRequestMap : ClassMap<RepudiateRequestModel>
    {
        public RepudiateRequestMap()
        {
            Table("SER_REPUD_RQST");
            Id(x => x.Id).Column("SER_REPUD_RQST_ID");
            // The submission and user links are plain ID values, not references, so loading a
            // request fetches no related rows.
            Map(x => x.SubmissionId).Column("SER_SUBM_ID");
            Map(x => x.RequestByUserId).Column("RQST_BY_USER_ID");
            Map(x => x.RequestDate).Column("RQST_DATE");
            Map(x => x.RequestReason).Column("RQST_REASON_TXT");
            Map(x => x.ClosedDate).Column("RQST_CLOSED_DATE");
            Map(x => x.Comment).Column("RQST_AGN_CMNT");
            Map(x => x.ClosedByUserId).Column("RQST_CLOSED_BY_USER_ID");
        }
    }
}
