/*
 * Report states with explicit values from NotPublished = 0 to Completed = 6, each with a display
 * text.
 */
using System.ComponentModel;

namespace Eltatra.Models
{
    /// <summary>
    /// Enumeration of report statuses
    /// </summary>
    public enum ReportStatus
    {
        [Description("Not Published")]
        NotPublished = 0,
        [Description("Not Started")]
        NotStarted = 1,
        [Description("In Process")]
        InProcess = 2,
        [Description("Submitted")]
        Submitted = 3,
        [Description("Being Amended")]
        BeingAmended = 4,
        [Description("Under Review")]
        UnderReview = 5,
        /// <summary>
        /// C# allows the trailing comma after the last member, and it adds no extra value.
        /// </summary>
        [Description("Completed")]
        Completed = 6,
        }
}
