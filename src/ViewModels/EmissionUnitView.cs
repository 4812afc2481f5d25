/*
 * Holds an agency report, its emission units and a flag for showing master records, which starts
 * false. SetContext hands the parent context to each unit in the list.
 */
using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels {
    public class EmissionUnitView : BaseViewModel {
        private AgencyReport _Report;
        private List<EmissionUnit> _List;
        private bool _ShowMasterRecords = false;

        public virtual AgencyReport Report {
            get { return _Report; }
            set { _Report = value; }
        }

        public virtual List<EmissionUnit> List {
            get { return _List; }
            set { _List = value; }
        }

        public virtual bool ShowMasterRecords
        {
            get { return _ShowMasterRecords ; }
            set { _ShowMasterRecords = value; }
        }

        public override void SetContext(string parentContext) {
            // A null List is skipped, so calling this before List is assigned does nothing. This
            // override does not call the base implementation.
            if (List != null) List.ForEach(x => x.SetContext(parentContext));
        }
        

    }
}
