using System.ComponentModel.DataAnnotations;

namespace Eltatra.Models
{
    /// <summary>
    /// New password, entered twice, of the password reset form.
    /// </summary>
    public class ResetPasswordModel : BaseModel
    {
        [Required(ErrorMessage = "This field is required.")]
        public virtual string Password1 { get; set; }

        [Required(ErrorMessage = "This field is required.")]
        [System.Web.Mvc.Compare("Password1", ErrorMessage = "The passwords do not match.")]
        public virtual string Password2 { get; set; }
    }
}
