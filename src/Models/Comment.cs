/*
 * Holds a comment's date, text and author, with the author kept both as a user id and as a user
 * object.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web.UI.WebControls;

namespace Eltatra.Models
{
    /// <summary>
    /// The Model for the Comment
    /// </summary>
    public class Comment : BaseIdentityModel
    {
        public virtual DateTime Date { get; set; }
        public virtual string Text { get; set; }
        public virtual int UserId { get; set; }
        public virtual UserModel User { get; set; }

        public virtual string CommentBy
        {
            get
            {
                // A missing user, or a name that is empty or only whitespace, yields the fixed
                // label instead.
                return (User != null && !string.IsNullOrWhiteSpace(User.FullName)) ? User.FullName : "Report Editor";
            }
        }
    }
}
