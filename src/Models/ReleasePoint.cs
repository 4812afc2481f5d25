/*
 * Extends the basic release point with stack, gas, fugitive-area and fence-line measurements, the
 * owning facility, a location and the related unit processes. SetContext labels this point and
 * passes that label to every related unit process and to the location.
 */
using System.Collections.Generic;

namespace Eltatra.Models
{
    public abstract class ReleasePoint : SimpleReleasePointModel
    {
        public virtual int? MasterReleasePointId { get; set; }
        public virtual string Comment { get; set; }
        public virtual FacilityModel Facility { get; set; }

        /// <summary>
        /// Each measurement is paired with the unit-of-measure code property that follows it.
        /// FugitiveAngle and GasTemp have no paired code.
        /// </summary>
        public virtual double? StackHeightMeasurement { get; set; }
        public virtual string StackHeightUomCode { get; set; }

        public virtual double? StackDiameterMeasurement { get; set; }
        public virtual string StackDiameterUomCode { get; set; }

        public virtual double? GasTemp { get; set; }

        public virtual double? GasFlowRate { get; set; }
        public virtual string GasFlowRateUomCode { get; set; }

        public virtual double? GasVel { get; set; }
        public virtual string GasVelUomCode { get; set; }

        public virtual GeographicLocation Location { get; set; }

        public virtual double? FugitiveHeight { get; set; }
        public virtual string FugitiveHeightUom { get; set; }

        public virtual double? FugitiveWidth { get; set; }
        public virtual string FugitiveWidthUom { get; set; }

        public virtual double? FugitiveLength { get; set; }
        public virtual string FugitiveLengthUom { get; set; }

        public virtual double? FugitiveAngle { get; set; }

        public virtual double? FenceLineDistance { get; set; }
        public virtual string FenceLineDistanceUomCode { get; set; }

        public virtual List<UnitProcess> RelatedUnitProcesses { get; set; }

        public virtual bool UsesFacilitySiteLocation { get; set; }

        /// <summary>
        /// The location and the list of related processes start as non-null, empty objects.
        /// </summary>
        public ReleasePoint()
        {
            Location = new GeographicLocation();
            RelatedUnitProcesses = new List<UnitProcess>();
        }

        /// <summary>
        /// With parentContext "Facility A" and Identifier "RP1", the label is "Facility A Release
        /// Point:RP1", with no space after the colon.
        /// </summary>
        public override void SetContext(string parentContext)
        {
            ValidationContxt = string.Format("{0} Release Point:{1}", parentContext, Identifier);

            if (RelatedUnitProcesses != null) RelatedUnitProcesses.ForEach(x => x.SetContext(ValidationContxt));
            if (Location != null) Location.SetContext(ValidationContxt);
        }

    }
}
