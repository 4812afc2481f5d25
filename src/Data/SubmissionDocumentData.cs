/*
 * Reads one report's submission history: documents whose status is Submitted, Repudiated or
 * RepudiationRequested, copied into new models that hold only selected fields.
 */
using Eltatra.Models;
using System.Collections.Generic;
using System.Linq;

namespace Eltatra.Data
{
    public class SubmissionDocumentData : BaseData<SubmissionDocumentModel>
    {
        public List<SubmissionDocumentModel> GetSubmissionDocumentHistory(int reportId)
        {
            List<SubmissionDocumentModel> models = null;
            using (var session = GetSession())
            {
                // Projecting into new SubmissionDocumentModel instances fetches only the listed
                // fields; every other property of the returned models keeps its default value.
                models = (from d in Query<SubmissionDocumentModel>().Where(d => d.ReportId == reportId && (d.Status == SubmissionDocumentStatus.Submitted || d.Status == SubmissionDocumentStatus.Repudiated || d.Status == SubmissionDocumentStatus.RepudiationRequested))
                          select new SubmissionDocumentModel
                          {
                              Id = d.Id,
                              ContenType = d.ContenType,
                              SubmittinguserId = d.SubmittinguserId,
                              GeneratedOn = d.GeneratedOn,
                              Name = d.Name,
                              Number = d.Number,
                              ReportId = d.ReportId,
                              SignedOn = d.SignedOn,
                              Status = d.Status,
                          }
                          ).ToList();
            }
            
            // ToList never yields null, so a report with no matching documents returns an empty
            // list.
            return models;
        }
    }
}
