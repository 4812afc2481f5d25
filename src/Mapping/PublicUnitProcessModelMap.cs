/*
 * Maps P_UNIT_PROC rows onto PublicUnitProcess. The BaseAuthoredModelMap constructor runs first,
 * and this constructor adds the process columns.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicUnitProcessModelMap : BaseAuthoredModelMap<PublicUnitProcess>
    {
        public PublicUnitProcessModelMap()
        {
            Table("P_UNIT_PROC");
            Id(x => x.Id).Column("UNIT_PROC_ID");
            Map(x => x.MasterUnitProcessId).Column("MSTR_UNIT_PROC_ID");
            Map(x => x.EmissionUnitId).Column("EMIS_UNIT_ID");
            // Stores the E_SRC_CLASS_CD code as a plain value that matches the assigned key of
            // E_SRC_CLASS, but it loads no EpaUnitProcessClass.
            Map(x => x.UnitProcessClassCode).Column("E_SRC_CLASS_CD");
            Map(x => x.Description).Column("PROC_DESC");
            Map(x => x.LastEmissionsYear).Column("FINAL_EMIS_YEAR");
            Map(x => x.Identifier).Column("UNIT_PROC_IDEN");
            Map(x => x.Comment).Column("PROC_CMNT");
            Map(x => x.IsAdd).Column("IS_ADD_IND");
        }
    }
}
