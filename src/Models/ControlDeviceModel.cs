using System;
using System.Collections.Generic;

namespace Eltatra.Models
{
    /// <summary>
    /// A control device of a facility with the pollutants it controls; TypeCode mirrors
    /// MeasureCode.
    /// </summary>
    public abstract class ControlDeviceModel : BaseAuthoredModel
    {
        public virtual int FacilityId { get; set; }
        public virtual FacilityModel Facility { get; set; }
        public virtual int? MasterControlDeviceId { get; set; }
        public virtual string Identifier { get; set; }
        public virtual string Description { get; set; }
        public virtual string Comment { get; set; }
        public virtual string StatusCode { get; set; }
        public virtual DateTime? StatusEffectiveDate { get; set; }
        public virtual string MeasureCode { get; set; }
        public virtual string TypeCode { get; set; }
        public virtual SimpleLookupItem Status { get; set; }
        public virtual SimpleLookupItem Type { get; set; }

        public virtual List<ControlDevicePollutant> Pollutants { get; set; }
        public virtual List<EmissionUnit> RelatedEmissionUnits { get; set; }
        public virtual List<UnitProcess> RelatedUnitProcesses { get; set; }

        /// <summary>
        /// The lists start empty so pollutants can be added to a new device.
        /// </summary>
        public ControlDeviceModel()
        {
            Pollutants = new List<ControlDevicePollutant>();
            RelatedEmissionUnits = new List<EmissionUnit>();
            RelatedUnitProcesses = new List<UnitProcess>();
        }

        /// <summary>
        /// Labels the device, e.g. "Facility F1 Control Device:CD1", and passes that to its
        /// pollutants.
        /// </summary>
        public override void SetContext(string parentContext)
        {
            ValidationContxt = string.Format("{0} Control Device:{1}", parentContext, Identifier);
            if (Pollutants != null) Pollutants.ForEach(x => x.SetContext(ValidationContxt));
        }
    }
}
