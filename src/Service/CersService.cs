using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eltatra.Data;
using Eltatra.EIS4Eltatra;
using Eltatra.EIS4Eltatra.Internal;
using Eltatra.Models;
using Eltatra.Models.Cers;

namespace Eltatra.Service
{
    public class CersService : BaseService
    {
        public CersData CersData { get; set; }

        /// <summary>
        /// Stages each comma-separated facility id in order and returns the total row count; a
        /// positive result from the data layer stops the loop and is returned negated as an error
        /// flag.
        /// </summary>
        public int PopulateStagingTables(string selectedFacilities, bool useMasterFacility, int emissionYear, string userEmail, EISCategory category)
        {
            // A null string throws here; an empty string yields one empty entry, which int.Parse
            // below rejects with a FormatException.
            var selFacilitves = selectedFacilities.Split(',');
            // The count starts at the number of ids, so a fully successful run returns that count
            // plus every result added below.
            var recordCount = selFacilitves.Length;

            var result = 0;
            string errorMessage = null;
            foreach (var selFacility in selFacilitves)
            {
                result = CersData.PopulateStagingTables(int.Parse(selFacility), useMasterFacility, emissionYear, userEmail, category, out errorMessage);
                if (result > 0)
                {

                    // Negation turns a positive data-layer code into a negative return, e.g. code
                    // 3 becomes -3, so callers can tell failure from a record count.
                    recordCount = result * -1;
                    break;
                }
                recordCount += result;
            }
            return recordCount;
        }

        public List<ReportingPeriodType> GetReportingPeriodTypes()
        {
            return CersData.GetReportingPeriodTypes();
        }

        public List<int> GetEmissionYears(EISCategory dataCategory)
        {
            return CersData.GetEmissionYears(dataCategory);
        }

        /// <summary>
        /// Sends staged data to the node and always persists a submission record, whether the send
        /// succeeds or throws; the record is returned through the out parameter.
        /// </summary>
        public void SubmitToEpa(DatabaseParameters databaseParamters, NodeEndpointParameters endpointParameters, SubmissionParameters submissionParameters,  out EisSubmission submission)
        {
            var eisService = new EIS4Eltatra.EIS4Eltatra();
            var submissionResults = new SubmissionResults();

            // Built before the try so the finally block has a record to save even when the
            // exchange call fails.
            submission = new EisSubmission();
            submission.AuthorName = submissionParameters.AuthorName;
            submission.DataCategory = submissionParameters.Category.ToString();
            submission.Date = DateTime.Now;
            submission.NodeEndpointUrl = endpointParameters.Url;
            submission.OrganizationName = submissionParameters.OrganizationName;
            submission.ReportYear = submissionParameters.EmissionsYear;
            submission.ReportPeriodTypeCode = "A";
            submission.Type = submissionParameters.IsProductionSubmission ? "Production" : "Quality Assurance";

            try
            {
                submissionResults = eisService.SubmitEISData(databaseParamters, endpointParameters, submissionParameters);
                submission.TransactionId = submissionResults.TransactionId;
                submission.Status = TransactionStatusCode.Pending.ToString();
            }
            catch(EIS4EltatraException ex)
            {
                //log
                Log.Error(ex);
                // Keeps the zipped XML produced before the failure on the saved record when the
                // exception carries its path.
                if (!String.IsNullOrWhiteSpace(ex.GeneratedZippedXmlFilePath))
                {
                    submission.GeneratedXmlZip = File.ReadAllBytes(ex.GeneratedZippedXmlFilePath);
                }
                submission.Status = TransactionStatusCode.Failed.ToString();

                // Rethrown after the status is set, so the caller still sees the failure while the
                // finally block saves the failed record.
                throw;
            }
            finally
            {
                CersData.SaveOrUpdate(submission);                
            }
        }

        /// <summary>
        /// Returns every submission with a transaction id, refreshing the status of each one not
        /// yet completed against the node and saving it.
        /// </summary>
        public List<EisSubmission> GetAll()
        {
            var eisService = new EIS4Eltatra.EIS4Eltatra();
            List<EisSubmission> submissions = CersData.Get<EisSubmission>(x => (x.TransactionId != null)).ToList();

            foreach (var submission in submissions)
            {
                // Completed submissions are skipped, so only unfinished ones cost a status call;
                // the comparison ignores case.
                if (!"Completed".Equals(submission.Status, StringComparison.OrdinalIgnoreCase))
                {
                    // Node settings are read per submission; an unknown node type in configuration
                    // makes Enum.Parse throw.
                    var endpointParameters = new NodeEndpointParameters(
                        (NodeType)Enum.Parse(typeof(NodeType), this.Properties.Get("node.type"), true),
                        this.Properties.Get("node.endpoint.url"),
                        this.Properties.Get("node.endpoint.username"),
                        this.Properties.Get("node.endpoint.password"));

                    var result = eisService.CheckEISSubmissionStatus(submission.TransactionId, endpointParameters);
                    submission.Status = result.Status.ToString();
                    CersData.SaveOrUpdate(submission);
                }
            }

            return submissions;
        }

        /// <summary>
        /// Fetches the node's documents for one transaction using the configured endpoint settings.
        /// </summary>
        public DownloadResults GetSubmissionDocument(string transactionId)
        {
            var eisService = new EIS4Eltatra.EIS4Eltatra();
            var endpointParameters = new NodeEndpointParameters(
                        (NodeType)Enum.Parse(typeof(NodeType), this.Properties.Get("node.type"), true),
                        this.Properties.Get("node.endpoint.url"),
                        this.Properties.Get("node.endpoint.username"),
                        this.Properties.Get("node.endpoint.password"));

            return eisService.DownloadEISSubmissionDocuments(transactionId, endpointParameters);           
        }
    }
}
