/*
 * Maps custom field definitions to A_CSTM_FLD, one row per field, holding its name, label, owning
 * entity type, control type, management and public styles, help text and format expression. Value
 * rows refer to a definition by storing its A_CSTM_FLD_ID.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
    public class CustomFieldMap : ClassMap<CustomFieldModel>
    {
        public CustomFieldMap()
        {
            Table("A_CSTM_FLD");

            Id(x => x.Id).Column("A_CSTM_FLD_ID");

            Map(x => x.Name).Column("FLD_NAME");
            Map(x => x.Desc).Column("FLD_DESC");
            Map(x => x.Label).Column("FLD_LABEL");
            Map(x => x.Entity).Column("FLD_ENT_TYPE");
            Map(x => x.Type).Column("FLD_CTRL_TYPE");
            Map(x => x.ManagementStyle).Column("M_FLD_STYLE");
            Map(x => x.PublicStyle).Column("P_FLD_STYLE");
            Map(x => x.Help).Column("FLD_HLP_TXT");
            Map(x => x.LastReportingYear).Column("LAST_INV_YEAR");
            // Index is read from SEQ_NUM; this map applies no ordering itself.
            Map(x => x.Index).Column("SEQ_NUM");
            Map(x => x.FormatExpression).Column("FLD_FRMT_EXP");

        }
    }
}
