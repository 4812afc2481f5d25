using Eltatra.Models;

namespace Eltatra.ViewModels {
    /// <summary>
    /// Holds only the report for the process emission page.
    /// </summary>
    public class ProcessEmissionView : BaseViewModel {
        
        private AgencyReport _Report;

       

      
        public virtual AgencyReport Report {
            get { return _Report; }
            set { _Report = value; }
        }

        
    }
}
