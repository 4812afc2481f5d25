/*
 * Base for an identifier with its text, a code, and optional effective and end dates; its
 * validation label names the identifier text.
 */
using System;

namespace Eltatra.Models
{
    public abstract class Identifier : BaseIdentityModel
    {
        public virtual string IdentifierText { get; set; }

        public virtual string ProSysCode { get; set; }

        private DateTime? _EffectiveDate;
        public virtual DateTime? EffectiveDate
        {
            get
            {
                return _EffectiveDate;
            }
            set
            {
                _EffectiveDate = value;
            }
        }
        public virtual DateTime? EndDate { get; set; }

        public override void SetContext(string parentContext)
        {
            // A null IdentifierText leaves nothing after the colon, since string.Format writes
            // null arguments as empty.
            ValidationContxt = string.Format("{0} Identifier:{1}", parentContext, IdentifierText);
        } 
    }
}
