/*
 * Maps a value object that has no table of its own. Its field id and value columns are added to
 * whichever table embeds a CustomFieldValue as a component.
 */
using FluentNHibernate.Mapping;

using Eltatra.Models.CustomFields;

namespace Eltatra.Mapping
{
    public class CustomFieldValueMap : ComponentMap<CustomFieldValue>
    {
        public CustomFieldValueMap()
        {
            // The id is a plain column value, not a mapped reference to CustomFieldMap's entity.
            Map(c => c.CustomFieldId).Column("A_CSTM_FLD_ID");
            Map(c => c.Value).Column("CSTM_FLD_VAL");
        }
    }
}
