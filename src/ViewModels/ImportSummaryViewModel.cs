using System.Collections.Generic;
using Eltatra.Models;
using Eltatra.Models.ErrorHandling;
using Eltatra.Validation.Spring;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Outcome of a CSV import of processes and process emissions: what was read, saved, and the errors.
    /// </summary>
    public class ImportSummaryViewModel : BaseViewModel
    {
        private readonly ListView<RuleError> errors = new ListView<RuleError>();

        public int ReportId { get; set; }

        public int FacilityId { get; set; }

        public AgencyReport Report { get; set; }

        public List<ProcessEmission> ProcessEmissions { get; set; } = new List<ProcessEmission>();

        public List<Emission> Emissions { get; set; } = new List<Emission>();

        public int NumOfProcessesImported { get; set; }

        public int NumOfEmissionsImported { get; set; }

        public ListView<RuleError> Errors { get { return errors; } }

        /// <summary>
        /// Adds the line errors of a parse to Errors.
        /// </summary>
        public void AddErrors(CsvParserError error)
        {
            errors.List.AddRange(error.ToRuleErrorList());
        }
    }
}
