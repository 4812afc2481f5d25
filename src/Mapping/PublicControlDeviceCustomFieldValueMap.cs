/*
 * Stores custom field values for control devices in P_CTRL_DEVC_CSTM_FLD_VAL, one row for each
 * device and field value.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
	public class PublicControlDeviceCustomFieldValueMap : ClassMap<ControlDeviceCustomFieldValue>
	{
		public PublicControlDeviceCustomFieldValueMap()
		{
			Table("P_CTRL_DEVC_CSTM_FLD_VAL");

			Id(x => x.Id).Column("CTRL_DEVC_CSTM_FLD_VAL_ID");
            			// EntityId holds the owning device's CTRL_DEVC_ID.
            			Map(x => x.EntityId).Column("CTRL_DEVC_ID");

            // The ComponentMap registered for FieldValue's type supplies the remaining columns of
            // this table.
            Component(x => x.FieldValue);
		}
	}
}
