using System.Collections.Generic;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// The signing agreement shown to a user: the facility, the questions to agree to and legal text.
    /// </summary>
    public class AgreementView : BaseViewModel
    {
        public FacilityView Facility { get; set; }

        public List<string> AgreementQuestions { get; set; }

        public string AdditionalLegalText { get; set; }
    }
}
