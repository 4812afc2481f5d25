/*
 * Holds an agency report, its release points and a master-records flag that defaults to false. It
 * has no SetContext override, so this class never gives its list items a context.
 */
using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels {
    public class ReleasePointView : BaseViewModel {

        private AgencyReport _Report;
        private List<ReleasePoint> _List;
        private bool _ShowMasterRecords = false;

        public virtual AgencyReport Report {
            get { return _Report; }
            set { _Report = value; }
        }

        public virtual List<ReleasePoint> List {
            get { return _List; }
            set { _List = value; }
        }

        public virtual bool ShowMasterRecords {
            get { return _ShowMasterRecords; }
            set { _ShowMasterRecords = value; }
        }

       
    }
}
