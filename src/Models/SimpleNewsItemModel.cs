using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Id, title and start date of a news item, for news lists.
    /// </summary>
    public class SimpleNewsItemModel : BaseModel
    {
        public virtual int Id { get; set; }
        public virtual string Title { get; set; }
        public virtual DateTime StartDate { get; set; }

        public SimpleNewsItemModel(int id, string title, DateTime startDate)
        {
            Id = id;
            Title = title;
            StartDate = startDate;
        }
    }
}
