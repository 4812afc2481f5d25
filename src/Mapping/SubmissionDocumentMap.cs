using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    /// <summary>
    /// Report document generated for submission; the user and the signed copy are loaded
    /// separately.
    /// </summary>
    public class SubmissionDocumentMap : ClassMap<SubmissionDocumentModel>
    {
        public SubmissionDocumentMap()
        {
            Table("SER_SUBM");
            Id(x => x.Id).Column("SER_SUBM_ID");
            Map(x => x.ReportId).Column("AGN_RPT_ID");
            Map(x => x.Number).Column("SUBM_NUM");
            Map(x => x.Name).Column("DOC_NAME");
            Map(x => x.ContenType).Column("DOC_CONT_TYPE");
            Map(x => x.UnsignedContent).Column("UNSIGNED_CONT").Length(int.MaxValue);
            Map(x => x.GeneratedOn).Column("GENERATED_DATE");
            Map(x => x.SignedOn).Column("SIGNED_DATE").Nullable();
            Map(x => x.Status).Column("SUBM_STATUS");
            Map(x => x.SubmittinguserId).Column("SUBM_BY_USER_ID");
        }
    }
}
