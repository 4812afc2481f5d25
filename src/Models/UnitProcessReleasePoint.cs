/*
 * Abstract link model pairing a release point, by id and object, with a unit process id and an
 * optional average emission percentage.
 */
using System;

namespace Eltatra.Models
{
    /// <summary>
    /// Represents the relationship between Emissions Unit Processes and Release Points
    /// </summary>
    public abstract class UnitProcessReleasePoint : BaseIdentityModel
    {
        public virtual Int32 ReleasePointId { get; set; }
        public virtual ReleasePoint ReleasePoint { get; set; }
        public virtual Int32 UnitProcessId { get; set; }
        public virtual Decimal? AvgPctEmission { get; set; }

        /// <summary>
        /// Takes the parent context unchanged and adds no text of its own, unlike
        /// UnitProcess.SetContext.
        /// </summary>
        public override void SetContext(string parentContext)
        {
            ValidationContxt = parentContext;
            base.ValidationContxt = ValidationContxt;
        }
    }
}
