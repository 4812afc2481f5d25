/*
 * Maps agency emission units onto table M_EMIS_UNIT, adding these columns to what the base
 * authored-model map registers in its constructor, which runs first.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class AgencyEmissionUnitMap : BaseAuthoredModelMap<AgencyEmissionUnit>
    {
        public AgencyEmissionUnitMap()
            : base()
        {
            Table("M_EMIS_UNIT");
            Id(x => x.Id).Column("EMIS_UNIT_ID");
            // The master unit ID and the facility ID are stored as plain values, not references.
            // The unit's own key column EMIS_UNIT_ID has the same name as the EmissionUnitId
            // column in AgencyUnitProcessMap.
            Map(x => x.MasterEmissionUnitId).Column("MSTR_EMIS_UNIT_ID");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.TypeCode).Column("E_UNIT_TYPE_CD");
            Map(x => x.StatusCode).Column("E_UNIT_STAT_CD");
            Map(x => x.Description).Column("UNIT_DESC");
            Map(x => x.Identifier).Column("EMIS_UNIT_IDEN");
            Map(x => x.StatusEffectiveDate).Column("UNIT_STAT_CD_DATE");
            Map(x => x.DesignCapacity).Column("UNIT_DSGN_CAP");
            Map(x => x.OperationDate).Column("UNIT_OPER_DATE");
            Map(x => x.Comment).Column("UNIT_CMNT");
            Map(x => x.UomCode).Column("E_UNIT_DSGN_CAP_UOM_CD");
        }
    }
}
