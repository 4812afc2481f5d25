using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Master record comment on an agency facility.
    /// </summary>
    public class AgencyFacilityCommentModel : Comment
    {
        public virtual int FacilityId { get; set; }

        public AgencyFacilityCommentModel()
        {
        }

        public AgencyFacilityCommentModel(int facilityId, DateTime date, string text, int userId)
        {
            FacilityId = facilityId;
            Date = date;
            Text = text;
            UserId = userId;
        }
    }
}
