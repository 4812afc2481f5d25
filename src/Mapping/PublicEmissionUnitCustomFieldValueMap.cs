/*
 * Stores custom field values for emission units in P_EMIS_UNIT_CSTM_FLD_VAL, one row for each unit
 * and field value.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
	public class PublicEmissionUnitCustomFieldValueMap : ClassMap<EmissionUnitCustomFieldValue>
	{
		public PublicEmissionUnitCustomFieldValueMap()
		{
			Table("P_EMIS_UNIT_CSTM_FLD_VAL");

			Id(x => x.Id).Column("EMIS_UNIT_CSTM_FLD_VAL_ID");
            			// EntityId holds the owning unit's EMIS_UNIT_ID.
            			Map(x => x.EntityId).Column("EMIS_UNIT_ID");

            // The field id and value columns come from the component map for FieldValue's type.
            Component(x => x.FieldValue);
		}
	}
}
