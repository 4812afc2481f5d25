using System;
using System.Collections.Generic;

namespace Eltatra.Models
{
    /// <summary>
    /// An emission unit of a facility with its design capacity, control approach and regulation
    /// programs.
    /// </summary>
    public abstract class EmissionUnit : ListItemModel
    {
        public virtual int? MasterEmissionUnitId { get; set; }
        public virtual string Comment { get; set; }
        public virtual decimal? DesignCapacity { get; set; }
        public virtual string UomCode { get; set; }
        public virtual SimpleLookupItem Uom { get; set; }
        public virtual DateTime? OperationDate { get; set; }

        public virtual EmissionUnitControlApproach ControlApproach { get; set; }
        public virtual List<EmissionUnitRegulationProgram> RegulationPrograms { get; set; }
        public virtual List<SimpleLookupItem> EpaRegulationPrograms { get; set; }
        public virtual List<UnitProcess> RelatedUnitProcesses { get; set; }
        public virtual List<string> UnitProcessIdentifiers { get; set; }

        /// <summary>
        /// The program lists start empty so items can be added to a new unit.
        /// </summary>
        public EmissionUnit()
        {
            RegulationPrograms = new List<EmissionUnitRegulationProgram>();
            EpaRegulationPrograms = new List<SimpleLookupItem>();
        }

        /// <summary>
        /// Labels the unit, e.g. "Facility F1 Emission Unit:EU1", and passes that to its
        /// regulation programs.
        /// </summary>
        public override void SetContext(string parentContext)
        {
            ValidationContxt = string.Format("{0} Emission Unit:{1}", parentContext, Identifier);
            if (RegulationPrograms != null) RegulationPrograms.ForEach(x => x.SetContext(ValidationContxt));
        }
    }
}
