/*
 * Stores one custom field value per row, linked to a control device through EntityId.
 */
using FluentNHibernate.Mapping;
using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
    public class AgencyControlDeviceCustomFieldValueMap : ClassMap<AgencyControlDeviceCustomFieldValue>
    {
        public AgencyControlDeviceCustomFieldValueMap()
        {
            Table("M_CTRL_DEVC_CSTM_FLD_VAL");
            Id(x => x.Id).Column("CTRL_DEVC_CSTM_FLD_VAL_ID");
            Map(x => x.EntityId).Column("CTRL_DEVC_ID");
            // FieldValue sits in the same row as the id and device key. No parts are listed here,
            // so its columns come from the component mapping of its type.
            Component(x => x.FieldValue);
        }
    }
}
