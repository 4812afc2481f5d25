/*
 * Maps amendment requests against agency reports, recording the request side, its approval flag,
 * and the closing side with an agency comment.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class AmendmentRequestModelMap : ClassMap<AmendmentRequestModel>
{
    public AmendmentRequestModelMap()
    {
        Table("M_AMEND_RQST");

        Id(x => x.Id).Column("AMEND_RQST_ID");
        // The report, requester and closer are stored as plain id values, not mapped references,
        // so loading a request does not load them.
        this.Map(x => x.ReportId).Column("AGN_RPT_ID");
        this.Map(x => x.RequestByUserId).Column("RQST_BY_USER_ID");
        this.Map(x => x.RequestApprovedIndicator).Column("RQST_APPR_IND");
        this.Map(x => x.RequestDate).Column("RQST_DATE");
        this.Map(x => x.RequestReason).Column("RQST_REASON_TXT");
        this.Map(x => x.ClosedByUserId).Column("RQST_CLOSED_BY_USER_ID");
        this.Map(x => x.ClosedDate).Column("RQST_CLOSED_DATE");
        this.Map(x => x.Comment).Column("RQST_AGN_CMNT");
    }
}
