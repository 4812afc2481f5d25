using Eltatra.Models.CustomFields;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// One custom field of an entity together with the entity's value for it.
    /// </summary>
    public class CustomFieldView : BaseViewModel
    {
        public CustomFieldView()
        {
        }

        public CustomFieldView(CustomFieldModel field)
        {
            Field = field;
        }

        public CustomFieldModel Field { get; set; }

        public CustomFieldEntityValue Value { get; set; }

        /// <summary>
        /// True when there is no value, or its text is empty.
        /// </summary>
        public bool ValueIsNullOrEmpty
        {
            get { return Value == null || Value.FieldValue == null || string.IsNullOrEmpty(Value.FieldValue.Value); }
        }
    }
}
