/*
 * Holds a process emission for editing together with five dropdown option lists. The constructor
 * builds each list from its own lookup table, with "Code" as the option value and
 * "CodeDescription" as the text shown. A caller assigns ProcessEmission separately.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;

namespace Eltatra.ViewModels {
    /// <summary>
    /// The ItemView type argument is this class itself, not ProcessEmission. The emission record is
    /// held apart from the base item, in the ProcessEmission property.
    /// </summary>
    public class ProcessEmissionDetailView : ItemView<ProcessEmissionDetailView> {

        private ProcessEmission _ProcessEmission;
        private SelectList _ThroughputUomTypes;
        private SelectList _ThroughputTypes;
        private SelectList _OperatingTypes;
        private SelectList _CalculationMethods;
        private SelectList _FactorDenomenatorUomTypes;

        public ProcessEmission ProcessEmission
        {
            get { return _ProcessEmission; }
            set { _ProcessEmission = value; }
        }
        
        public SelectList ThroughputUomTypes
        {
            get { return _ThroughputUomTypes; }
            set { _ThroughputUomTypes = value; }
        }
        
        public SelectList ThroughputTypes
        {
            get { return _ThroughputTypes; }
            set { _ThroughputTypes = value; }
        }
        
        public SelectList OperatingTypes
        {
            get { return _OperatingTypes; }
            set { _OperatingTypes = value; }
        }
        
        public SelectList CalculationMethods
        {
            get { return _CalculationMethods; }
            set { _CalculationMethods = value; }
        }
        
        public SelectList FactorDenomenatorUomTypes
        {
            get { return _FactorDenomenatorUomTypes; }
            set { _FactorDenomenatorUomTypes = value; }
        }
        

        /// <summary>
        /// Every instance runs all five lookups as it is constructed, whether or not its lists are
        /// ever rendered.
        /// </summary>
        public ProcessEmissionDetailView() {
            // No selected value is passed to SelectList, so no option starts out preselected. A
            // view that needs to mark the current value must do that itself.
            ThroughputUomTypes = new SelectList(LookupUtility.Get<EpaProcessEmissionCalculationUom>(), "Code", "CodeDescription");
            ThroughputTypes = new SelectList(LookupUtility.Get<EpaProcessEmissionCalculationParameterType>(), "Code", "CodeDescription");
            OperatingTypes = new SelectList(LookupUtility.Get<EpaEmissionOperatingType>(), "Code", "CodeDescription");
            CalculationMethods = new SelectList(LookupUtility.Get<EpaEmissionCalculationMethod>(), "Code", "CodeDescription");
            FactorDenomenatorUomTypes = new SelectList(LookupUtility.Get<EpaEmissionFactorDenomenatorUom>(), "Code", "CodeDescription");
        }
    }
}
