/*
 * Maps header rows of CERS_CERS, one per id, carrying the reporting year, model details and a
 * submission comment.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping;

public class CersMap : ClassMap<Cers>
{
    public CersMap()
    {
        Table("CERS_CERS");

        Id(x => x.Id).Column("CERS_ID");

        this.Map(x => x.DataCategory).Column("DATA_CATEGORY");
        // The UserEmail property reads and writes the USER_IDEN column, so raw SQL must use that
        // column name.
        this.Map(x => x.UserEmail).Column("USER_IDEN");
        this.Map(x => x.ProgSysCode).Column("PROG_SYS_CODE");
        this.Map(x => x.EmissionYear).Column("EMIS_YEAR");
        this.Map(x => x.Model).Column("MODEL");
         this.Map(x => x.ModelVersion).Column("MODEL_VERS");
        this.Map(x => x.EmissionCreationDate).Column("EMIS_CRTN_DATE");
        this.Map(x => x.SubmissionComment).Column("SUBM_CMNT");
    }
}
