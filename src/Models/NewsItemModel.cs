using System;

namespace Eltatra.Models
{
    /// <summary>
    /// News item shown from StartDate until EndDate (open-ended when EndDate is empty).
    /// </summary>
    public class NewsItemModel : BaseIdentityModel
    {
        public virtual string Title { get; set; }
        public virtual string Text { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
    }
}
