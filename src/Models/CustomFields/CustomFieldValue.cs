namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Field id and value stored inline in a custom field value row.
    /// </summary>
    public class CustomFieldValue : BaseModel
    {
        public virtual int CustomFieldId { get; set; }
        public virtual string Value { get; set; }
    }
}
