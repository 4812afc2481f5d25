/*
 * Gathers the facility identity and the detail views for each kind of report component, so that a
 * whole report can be checked as one model. The constructor creates a facility view and empty
 * lists so that SetContext can walk them without null checks. SetContext derives the validation
 * context from the facility and then hands that same context to every child.
 */
using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels {
    public class ReportValidationView : BaseViewModel {
        private FacilityView _FacilityIdentity;
        private List<ReleasePointDetailView> _ReleasePoints;
        private List<ControlDeviceDetailView> _ControlDevices;
        private List<EmissionUnitDetailView> _EmissionUnits;
        private List<UnitProcessDetailView> _UnitProcesses;
        private List<ProcessEmission> _ProcessEmissions;


        public virtual FacilityView FacilityIdentity
        {
            get { return _FacilityIdentity; }
            set { _FacilityIdentity = value; }
        }

        public virtual List<ReleasePointDetailView> ReleasePoints
        {
            get { return _ReleasePoints; }
            set { _ReleasePoints = value; }
        }

        public virtual List<ControlDeviceDetailView> ControlDevices
        {
            get { return _ControlDevices; }
            set { _ControlDevices = value; }
        }

        public virtual List<EmissionUnitDetailView> EmissionUnits
        {
            get { return _EmissionUnits; }
            set { _EmissionUnits = value; }
        }

        public virtual List<UnitProcessDetailView> UnitProcesses
        {
            get { return _UnitProcesses; }
            set { _UnitProcesses = value; }
        }

        public virtual List<ProcessEmission> ProcessEmissions
        {
            get { return _ProcessEmissions; }
            set { _ProcessEmissions = value; }
        }


        /// <summary>
        /// Every collection starts empty rather than null. A caller that assigns null through a
        /// setter makes the matching ForEach in SetContext throw.
        /// </summary>
        public ReportValidationView() {
            FacilityIdentity = new FacilityView();
            ReleasePoints = new List<ReleasePointDetailView>();
            ControlDevices = new List<ControlDeviceDetailView>();
            EmissionUnits = new List<EmissionUnitDetailView>();
            UnitProcesses = new List<UnitProcessDetailView>();
            ProcessEmissions = new List<ProcessEmission>();

        }

        /// <summary>
        /// The facility must be set up first, because its ValidationContxt is the value that every
        /// later line passes on. The parentContext argument reaches only the facility itself.
        /// </summary>
        public override void SetContext(string parentContext) {
            FacilityIdentity.SetContext(parentContext);
            // Custom fields are optional, so a null list is skipped. When present, they get the
            // facility's derived context rather than parentContext.
            if (FacilityIdentity.CustomFields != null) FacilityIdentity.CustomFields.ForEach(x => x.SetContext(FacilityIdentity.ValidationContxt));
            ValidationContxt = FacilityIdentity.ValidationContxt;
            // Each release point view receives the facility context as its parent. Its own
            // override then pushes that context down to its release point and custom fields.
            ReleasePoints.ForEach(x => x.SetContext(FacilityIdentity.ValidationContxt));
            ControlDevices.ForEach(x => x.SetContext(FacilityIdentity.ValidationContxt));
            EmissionUnits.ForEach(x => x.SetContext(FacilityIdentity.ValidationContxt));
            UnitProcesses.ForEach(x => x.SetContext(FacilityIdentity.ValidationContxt));
            // Process emissions are model objects rather than detail views, but they take the
            // context the same way.
            ProcessEmissions.ForEach(x => x.SetContext(FacilityIdentity.ValidationContxt));
        }
    }
}
