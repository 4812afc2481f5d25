/*
 * View model for a control-device page. It carries the agency report, the list of public control
 * devices shown, and a flag for showing master records, along with the Fields and validation
 * context inherited from BaseViewModel.
 */
using System.Web;
using System.Collections.Generic;
using Spring.Validation;
using Spring.Context;
using Spring.Context.Support;
using Eltatra.Utility;
using Eltatra.Models;
using Eltatra.Validation.Spring;
using System.ComponentModel.DataAnnotations;


namespace Eltatra.ViewModels
{
    public class ControlDeviceView : BaseViewModel
    {
        private AgencyReport report;
        public virtual AgencyReport Report { get { return report; } set { report = value; } }

        private List<PublicControlDevice> list;
        public virtual List<PublicControlDevice> List { get { return list; } set { list = value; } }

        private bool showMasterRecords;
        public bool ShowMasterRecords { get { return showMasterRecords; } set { showMasterRecords = value; } }

    }
}
