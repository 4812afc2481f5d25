/*
 * Holds an agency report, its unit process list items and a master-records flag. SetContext passes
 * the parent context to each list item.
 */
using System.Collections.Generic;
using Eltatra.Models;
using System.ComponentModel.DataAnnotations;

namespace Eltatra.ViewModels
{
    public class UnitProcessView : BaseViewModel
    {
        
        private AgencyReport _Report;
        private List<UnitProcessListItem> _List;
        private bool _ShowMasterRecords;

        
        
        public virtual AgencyReport Report {
            get { return _Report; }
            set { _Report = value; }
        }
        
        public virtual List<UnitProcessListItem> List {
            get { return _List; }
            set { _List = value; }
        }

        public virtual bool ShowMasterRecords
        {
            get { return _ShowMasterRecords; }
            set { _ShowMasterRecords = value; }
        }


        public override void SetContext(string parentContext) {
            // A null List is skipped, so this is harmless before the list is loaded. The base
            // implementation is not called, so only the items receive the context.
            if (List != null) List.ForEach(x => x.SetContext(parentContext));
        }
    }
}
