/*
 * Base for a contact point: a method type, a required value and an index, with a validation label
 * built from the type.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Eltatra.Models
{
    ////Contact model class
    public abstract class ContactModel : BaseIdentityModel
    {
        public virtual ContactMethodType Type { get;set; } 
        [Required(ErrorMessage = "This field is required.")]
        public virtual string Value { get; set; }
        public virtual int Index { get; set; }
 	    public override void SetContext(string parentContext)
        {
            // A parent of "Site" gives "Site Contact Point Type:" followed by the Type value's
            // text, replacing any earlier label.
            ValidationContxt = string.Format("{0} Contact Point Type:{1}", parentContext, Type);
        } 
    }
}
