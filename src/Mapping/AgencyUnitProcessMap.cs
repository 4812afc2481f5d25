/*
 * Maps agency unit processes onto table M_UNIT_PROC on top of the base authored-model columns,
 * holding the master and parent unit keys, source class code, description, identifier, last
 * emissions year and comment.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyUnitProcessMap : BaseAuthoredModelMap<AgencyUnitProcess>
    {
        public AgencyUnitProcessMap()
            : base()
        {
            Table("M_UNIT_PROC");
            Id(x => x.Id).Column("UNIT_PROC_ID");
            Map(x => x.MasterUnitProcessId).Column("MSTR_UNIT_PROC_ID");
            // The parent emission unit is held as a plain key, not a reference.
            Map(x => x.EmissionUnitId).Column("EMIS_UNIT_ID");
            Map(x => x.UnitProcessClassCode).Column("E_SRC_CLASS_CD");
            Map(x => x.Description).Column("PROC_DESC");
            Map(x => x.LastEmissionsYear).Column("FINAL_EMIS_YEAR");
            Map(x => x.Identifier).Column("UNIT_PROC_IDEN");
            Map(x => x.Comment).Column("PROC_CMNT");
        }
    }
}
