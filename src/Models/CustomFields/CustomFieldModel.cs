namespace Eltatra.Models.CustomFields
{
    /// <summary>
    /// Definition of an agency-defined field (A_CSTM_FLD) shown on one kind of record.
    /// </summary>
    public class CustomFieldModel : BaseIdentityModel
    {
        public virtual string Name { get; set; }
        public virtual string Desc { get; set; }
        public virtual string Label { get; set; }
        public virtual CustomFieldEntityType Entity { get; set; }
        public virtual CustomFieldDataType Type { get; set; }
        public virtual CustomFieldDataStyleType ManagementStyle { get; set; }
        public virtual CustomFieldDataStyleType PublicStyle { get; set; }
        public virtual string Help { get; set; }

        /// <summary>
        /// Last inventory year the field applies to; 0 for no end.
        /// </summary>
        public virtual int LastReportingYear { get; set; }
        public virtual int Index { get; set; }

        /// <summary>
        /// Regular expression a value must match; used only when it starts with "^".
        /// </summary>
        public virtual string FormatExpression { get; set; }
    }
}
