using System.ComponentModel.DataAnnotations;

namespace Eltatra.Models
{
    /// <summary>
    /// E-mail address of the forgotten password form.
    /// </summary>
    public class SimpleEmailModel : BaseModel
    {
        [Required(ErrorMessage = "This field is required.")]
        public virtual string EmailAddress { get; set; }
    }
}
