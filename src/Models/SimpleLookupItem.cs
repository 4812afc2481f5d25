using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Code and display value of a lookup; Year is the last inventory year, 0 for no limit.
    /// </summary>
    public class SimpleLookupItem : BaseIdentityModel
    {
        public virtual string Code { get; set; }
        public virtual string Value { get; set; }
        public virtual int Year { get; set; }

        /// <summary>
        /// The code and its value, as the select lists show them.
        /// </summary>
        public virtual string CodeDescription { get { return Code + " - " + Value; } }

        public SimpleLookupItem()
        {
        }

        /// <summary>
        /// Takes the code, description and last inventory year of a code list row.
        /// </summary>
        public SimpleLookupItem(EpaBaseObject item)
        {
            Code = item.Code;
            Value = item.Description;
            Year = item.Epa != null && item.Epa.Year.HasValue ? item.Epa.Year.Value : 0;
        }

        /// <summary>
        /// True when the code or the value contains the text, ignoring case.
        /// </summary>
        public virtual bool Contains(string code)
        {
            return (Code != null && Code.IndexOf(code, StringComparison.OrdinalIgnoreCase) > -1)
                   || (Value != null && Value.IndexOf(code, StringComparison.OrdinalIgnoreCase) > -1);
        }
    }
}
