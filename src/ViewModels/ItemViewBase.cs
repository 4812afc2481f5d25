/*
 * Base view model for one report item, holding report and facility ids, custom fields, the report
 * and toggle info. Filter keeps no per-instance value: it reads and writes a session variable, so
 * every ItemViewBase in the same session shares one filter.
 */
using System.Web;
using System.Collections.Generic;
using Eltatra.Models;
using Eltatra.Utility;
using Spring.Objects.Factory;
using Spring.Validation;

namespace Eltatra.ViewModels
{
    public class ItemViewBase : BaseViewModel, ICustomField
    {
        private int reportId;
        public virtual int ReportId { get { return reportId; } set { reportId = value; } }

        private int facilityId;
        public virtual int FacilityId { get { return facilityId; } set { facilityId = value; } }

        private List<CustomFieldView> customFields;
        /// <summary>
        /// FieldValidator checks this list and reports its errors under CustomFields[i], matched by
        /// index.
        /// </summary>
        public virtual List<CustomFieldView> CustomFields { get { return customFields; } set { customFields = value; } }

        private AgencyReport report;
        public AgencyReport Report { get { return report; } set { report = value; } }

        private ToggleInfo toggleInfo;
        public ToggleInfo ToggleInfo { get { return toggleInfo; } set { toggleInfo = value; } }

        private static string LastControlDeviceListFilter = "LastControlDeviceListFilter";

        public string Filter
        {
            get
            {
                return SessionUtility.Get<string>(LastControlDeviceListFilter);
            }
            set
            {
                SessionUtility.SetSessionVar<string>(LastControlDeviceListFilter, value);
            }
        }
    }
}
