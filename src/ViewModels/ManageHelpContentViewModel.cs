using System.Collections.Generic;
using System.Web.Mvc;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Help text editor: the pages to choose from, and the page and field help posted back.
    /// </summary>
    public class ManageHelpContentViewModel : BaseViewModel
    {
        public List<SelectListItem> Pages { get; set; }

        public int SelectedPage { get; set; }

        public string PageHelpText { get; set; }

        public int SelectedField { get; set; }

        public string FieldHelpText { get; set; }
    }
}
