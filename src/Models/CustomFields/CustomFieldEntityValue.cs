using System;

namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Value of a custom field for one record (EntityId); each kind of record has its own table.
    /// </summary>
    public class CustomFieldEntityValue : BaseIdentityModel
    {
        public virtual int EntityId { get; set; }
        public virtual CustomFieldValue FieldValue { get; set; }

        public CustomFieldEntityValue()
        {
            FieldValue = new CustomFieldValue();
        }

        /// <summary>
        /// Copies id, record id and value into a new value of the given kind.
        /// </summary>
        public virtual T Convert<T>() where T : CustomFieldEntityValue
        {
            var value = (T)Activator.CreateInstance(typeof(T));
            value.Id = Id;
            value.EntityId = EntityId;
            value.FieldValue.CustomFieldId = FieldValue.CustomFieldId;
            value.FieldValue.Value = FieldValue.Value;
            return value;
        }
    }
}
