using System;
using System.ComponentModel.DataAnnotations;

namespace Eltatra.Models
{
    /// <summary>
    /// Challenge question and answer of a user (SEC_USER_ANSWER); EndDate is set when retired.
    /// </summary>
    public class UserAnswerModel : BaseIdentityModel
    {
        public virtual int UserId { get; set; }
        public virtual string Question { get; set; }
        // A blank answer stays "", which marks where the answers end.
        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public virtual string Answer { get; set; }
        public virtual int Index { get; set; }
        public virtual DateTime? EndDate { get; set; }
    }
}
