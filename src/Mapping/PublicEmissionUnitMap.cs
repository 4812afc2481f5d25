/*
 * Maps emission units from P_EMIS_UNIT, keyed by EMIS_UNIT_ID. Type, status and capacity unit are
 * held as raw codes, and the facility and master unit as raw ids, so none of them load related
 * rows. The BaseAuthoredModelMap constructor runs before this one, so its mappings also apply.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models;

namespace Eltatra.Mapping
{
    public class PublicEmissionUnitMap:BaseAuthoredModelMap<PublicEmissionUnit>
    {
        public PublicEmissionUnitMap()
        {
            Table("P_EMIS_UNIT");
            Id(x => x.Id).Column("EMIS_UNIT_ID");
            Map(x => x.FacilityId).Column("FAC_SITE_ID");
            Map(x => x.MasterEmissionUnitId).Column("MSTR_EMIS_UNIT_ID");
            Map(x => x.TypeCode).Column("E_UNIT_TYPE_CD");
            Map(x => x.StatusCode).Column("E_UNIT_STAT_CD");
            Map(x => x.Description).Column("UNIT_DESC");
            Map(x => x.Identifier).Column("EMIS_UNIT_IDEN");            
            Map(x => x.StatusEffectiveDate).Column("UNIT_STAT_CD_DATE");
            Map(x => x.DesignCapacity).Column("UNIT_DSGN_CAP");
            Map(x => x.OperationDate).Column("UNIT_OPER_DATE");
            Map(x => x.Comment).Column("UNIT_CMNT");
            Map(x => x.UomCode).Column("E_UNIT_DSGN_CAP_UOM_CD");
            Map(x => x.IsAdd).Column("IS_ADD_IND");
        }
    }
}
