/*
 * Login credentials checked by data annotations only: each field is required, with no format rule.
 */
using System.ComponentModel.DataAnnotations;

namespace Eltatra.Models
{
    /// <summary>
    /// Credentials of the login form.
    /// </summary>
    public class SimpleAuthModel : BaseModel
    {
        [Required(ErrorMessage = "This field is required.")]
        public virtual string EmailAddress { get; set; }

        /// <summary>
        /// Same message as the e-mail field.
        /// </summary>
        [Required(ErrorMessage = "This field is required.")]
        public virtual string Password { get; set; }
    }
}
