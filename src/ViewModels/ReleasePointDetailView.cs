/*
 * Holds one release point for editing, with four dropdown lists from lookup tables that use "Code"
 * as the value and "Value" as the text. The report-aware constructor first runs the default one.
 * It then rebuilds the type list, narrowed by the point's current type code and the report number.
 * SetContext passes the context to the release point and reuses the point's resulting validation
 * context for the custom fields.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;
namespace Eltatra.ViewModels {
    /// <summary>
    /// The ItemView type argument is this class itself. Report, ValidationContxt and CustomFields
    /// are inherited from the base class.
    /// </summary>
    public class ReleasePointDetailView : ItemView<ReleasePointDetailView> {



        private ReleasePoint _CurrentReleasePoint;
        private SelectList _ReleasePointStatusTypes;
        private SelectList _ExitGasFlowRateUomTypes;
        private SelectList _ExitGasVelocityUomTypes;
        private SelectList _ReleasePointTypes;

        public ReleasePoint CurrentReleasePoint {
            get { return _CurrentReleasePoint; }
            set { _CurrentReleasePoint = value; }
        }

        public SelectList ReleasePointStatusTypes {
            get { return _ReleasePointStatusTypes; }
            private set { _ReleasePointStatusTypes = value; }
        }

        public SelectList ExitGasFlowRateUomTypes {
            get { return _ExitGasFlowRateUomTypes; }
            private set { _ExitGasFlowRateUomTypes = value; }
        }

        public SelectList ExitGasVelocityUomTypes {
            get { return _ExitGasVelocityUomTypes; }
            private set { _ExitGasVelocityUomTypes = value; }
        }

        public SelectList ReleasePointTypes
        {
            get { return _ReleasePointTypes; }
            private set { _ReleasePointTypes = value; }
        }


        public ReleasePointDetailView() {

            // The explicit null selected value has the same effect as the three-argument overloads
            // below: no option is preselected.
            ReleasePointStatusTypes = new SelectList(LookupUtility.Get<EpaReleasePointStatus>(), "Code", "Value",null);
            ExitGasFlowRateUomTypes = new SelectList(LookupUtility.Get<EpaReleasePointGasFlowRate>(), "Code", "Value");
            ExitGasVelocityUomTypes = new SelectList(LookupUtility.Get<EpaReleasePointGasVel>(), "Code", "Value");
            ReleasePointTypes = new SelectList(LookupUtility.Get<EpaReleasePointType>(), "Code", "Value");

        }
        public ReleasePointDetailView(AgencyReport report , ReleasePoint currentReleasePoint) : this() {
            Report = report;
            CurrentReleasePoint = currentReleasePoint;            
            // CurrentReleasePoint must not be null here, or reading TypeCode throws. A null report
            // passes 0 as the number. This replaces the unfiltered type list built by the default
            // constructor.
            ReleasePointTypes = new SelectList(LookupUtility.Get<EpaReleasePointType>(CurrentReleasePoint.TypeCode, Report != null ? Report.Number : 0), "Code", "Value");
        }

        /// <summary>
        /// Order matters. The base class runs first. The release point then derives its own
        /// ValidationContxt, and that value is copied here so that the custom fields get the
        /// point's context rather than the raw parent string. When CurrentReleasePoint is null,
        /// only the base step runs.
        /// </summary>
        public override void SetContext(string parentContext) {
            base.SetContext(parentContext);
            if(CurrentReleasePoint != null) {
                CurrentReleasePoint.SetContext(parentContext);
                ValidationContxt = CurrentReleasePoint.ValidationContxt;
                if (CustomFields != null) CustomFields.ForEach(x => x.SetContext(ValidationContxt));
            }

            
        }
        
    }
}
