/*
 * Base service for emissions reports that subclasses complete with their own facility loading,
 * deletion and complete-report building. Data access and sub-services arrive as settable
 * properties, and Init checks most of them before use. Routines cover the report lifecycle:
 * generating reports for selected facilities, starting, marking ready, submitting with a
 * confirmation email and audit entry, completing review, and saving the facility, its addresses,
 * contacts, NAICS code and custom fields in one transaction. Emissions totals come from agency
 * data for agency users and from public data for everyone else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eltatra.Models;
using Eltatra.ViewModels;
using Eltatra.Utility;
using NHibernate;
using Eltatra.Data;
using System.IO;
using System.Net.Mail;
using Eltatra.Models.CustomFields;

namespace Eltatra.Service
{
    public abstract class ReportService : BaseService, IReportService
    {
        public IReportData ReportData { get; set; }
        public IReportData PublicReportData { get; set; }
        public IFacilityNaicsData FacilityNaicsData { get; set; }
        public IFacilityMailAddressData FacilityMailAddressData { get; set; }
        public IFacilitySiteAddressData FacilitySiteAddressData { get; set; }
        public IFacilityContactData FacilityContactData { get; set; }
        public IFacilityContactMethodData FacilityContactMethodData { get; set; }

        public IReleasePointService ReleasePointService { get; set; }
        public ControlDeviceService ControlDeviceService { get; set; }
        public IEmissionUnitService EmissionUnitService { get; set; }
        public UnitProcessService UnitProcessService { get; set; }
        public ProcessEmissionService ProcessEmissionService { get; set; }

        public string ReportSubmissionSuccessEmailTemplate { get; set; }

        /// <summary>
        /// Run after the properties have been set; each listed dependency that is still null makes
        /// ThrowOnNull fail, before base.Init's own checks are lost.
        /// </summary>
        public void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(FacilityNaicsData, "FacilityNaicsData");
            ArgumentValidationUtility.ThrowOnNull(FacilityMailAddressData, "FacilityMailAddrData");
            ArgumentValidationUtility.ThrowOnNull(FacilitySiteAddressData, "FacilitySiteAddrData");
            ArgumentValidationUtility.ThrowOnNull(FacilityContactData, "FacilityContactData");
            ArgumentValidationUtility.ThrowOnNull(FacilityContactMethodData, "FacilityContactMethodData");
            ArgumentValidationUtility.ThrowOnNull(ReleasePointService, "ReleasePointService");
            ArgumentValidationUtility.ThrowOnNull(PublicReportData, "PublicReportData");
            ArgumentValidationUtility.ThrowOnNull(ControlDeviceService, "ControlDeviceService");
            ArgumentValidationUtility.ThrowOnNull(EmissionUnitService, "EmissionUnitService");
            ArgumentValidationUtility.ThrowOnNull(UnitProcessService, "UnitProcessService");
            ArgumentValidationUtility.ThrowOnNull(ProcessEmissionService, "ProcessEmissionService");
            ArgumentValidationUtility.ThrowOnNull(ReportSubmissionSuccessEmailTemplate, "ReportSubmissionSuccessEmailTemplate");
        }

        public abstract void DeleteReport(int reportId);

        /// <summary>
        /// Looks up the public copy of the report by its ReportId and writes the new ready value
        /// there, not on the agency report.
        /// </summary>
        public void SetReportReadyIndicator(int reportId, int readyIndicator)
        {
            PublicReportModel report = PublicReportData.GetSingle<PublicReportModel>(r => r.ReportId == reportId);
            report.ReadyIndicator = readyIndicator;

            PublicReportData.Update(report);
        }

        /// <summary>
        /// Marks the public report submitted and no longer ready, records the first received date
        /// on the agency report, then emails the user the signed copy of record and writes an audit
        /// entry. Both updates go through the caller's session, so the caller owns committing them.
        /// </summary>
        public void SetReportAsSubmitted(int reportId, DateTime submittedOn, ISession session)
        {
            PublicReportModel publicReport = PublicReportData.GetSingle<PublicReportModel>(r => r.ReportId == reportId);

            publicReport.SubmittedIndicator = 1;
            publicReport.ReadyIndicator = 0;
            publicReport.ReportSubmissionDate = submittedOn;

            PublicReportData.Update(publicReport, session);

            // The public facility is matched on the public report's own Id, not on the agency
            // report id passed in.
            PublicFacilityModel facility = FacilityData.GetSingle<PublicFacilityModel>(f => f.ReportId == publicReport.Id);
            AgencyReport agencyReport = ReportData.GetSingle<AgencyReport>(r=>r.Id == reportId);
            // ReceivedDate is set only when empty, so a later resubmission keeps the date of the
            // first submission.
            if (agencyReport.ReceivedDate == null || !agencyReport.ReceivedDate.HasValue)
            {
                agencyReport.ReceivedDate = submittedOn;
                ReportData.Update(agencyReport, session);
            }

            // The submission document id of this report comes from the user's session, so this must
            // run in the same web session that produced that document.
            int documentId = SessionUtility.Get<int>("LastDocumentId" + reportId);
            SubmissionDocumentModel submission = PublicReportData.GetSingle<SubmissionDocumentModel>(x => x.Id == documentId);
            // The copy of record is read in the caller's session, and its SignedContent bytes
            // become the email attachment named and typed after the submission document.
            SubmissionCor cor = PublicReportData.GetSingle<SubmissionCor>(session, x => x.Submission.Id == submission.Id);
            // Each key is a placeholder name filled in the email template from this dictionary.
            Dictionary<string, Object> targets = new Dictionary<string, Object>();
            targets.Add("Name", SessionUtility.CurrentUser.FullName);
            targets.Add("ReportYear", agencyReport.Number);
            targets.Add("FacilityName", facility.FacName);
            targets.Add("ReportSubmissionDate", submittedOn);
            targets.Add("SubmissionConfirmationNumber", submission.Number);
            EmailUtility.SendArgs(SessionUtility.CurrentUser.Email, ReportSubmissionSuccessEmailTemplate, targets, new Attachment(new MemoryStream(cor.SignedContent), submission.Name, submission.ContenType));

            //Audit Log
            Audit(new AppEventModel(EventType.Audit, SessionUtility.CurrentUser.Email, @"Successful report submission. Submission number: " + submission.Number, System.Web.HttpContext.Current.Request.UserHostAddress));
        }

        /// <summary>
        /// Promoting hands the whole review completion to ReportData; otherwise only CompleteDate
        /// is stamped with local server time and the call always reports success.
        /// </summary>
        public bool CompleteReview(int reportId, bool promote)
        {
            if (promote)
            {
                return ReportData.CompleteReview(reportId);
            }
            else
            {
                AgencyReport report;
                report = ReportData.GetSingle<AgencyReport>(x => x.Id == reportId);
                report.CompleteDate = DateTime.Now;
                ReportData.Update(report);
                return true;
            }
        }
        public bool StartReport(int reportId)
        {
            return ReportData.StartReport(reportId);
        }
        /// <summary>
        /// Agency users read totals from ReportData and other users from PublicReportData; an
        /// unknown report type returns null.
        /// </summary>
        public List<TotalEmissionsReportModel> GetTotalEmissionsReport(EmissionsReportType type, int reportId)
        {
            switch (type)
            {
                case EmissionsReportType.EmissionUnit:
                    return SessionUtility.CurrentUser.IsAgencyUser() ? ReportData.GetTotalEmissionsByEmissionUnit(reportId) : PublicReportData.GetTotalEmissionsByEmissionUnit(reportId);
                case EmissionsReportType.Facility:
                    return SessionUtility.CurrentUser.IsAgencyUser() ? ReportData.GetTotalEmissionsByFacility(reportId) : PublicReportData.GetTotalEmissionsByFacility(reportId);
                case EmissionsReportType.ReleasePoint:
                    return SessionUtility.CurrentUser.IsAgencyUser() ? ReportData.GetTotalEmissionsByReleasePoint(reportId) : PublicReportData.GetTotalEmissionsByReleasePoint(reportId);
                default:
                    return null;
            }
        }
        public int GetSubmittedReportsCount()
        {
            return ReportData.GetSubmittedReportsCount();
        }
        public List<SubmittedReports> GetSubmittedReports()
        {
            return ReportData.GetSubmittedReports();
        }

        /// <summary>
        /// Passes the selection straight to the data layer, which sets isError and returns the
        /// count it reports.
        /// </summary>
        public int LoadSubmittedReports(List<int> SelectedReports, out bool isError)
        {
            return ReportData.LoadSubmittedReports(SelectedReports, out isError);
        }

        /// <summary>
        /// All writes share one session and transaction and are committed together at the end; if
        /// any step throws, the transaction is disposed without Commit and none of the writes are
        /// kept.
        /// </summary>
        public void SaveReportFacility(FacilityView report)
        {
            using (ISession session = FacilityData.GetSession())
            using (ITransaction tx = session.BeginTransaction())
            {
                FacilityData.SaveOrUpdate<FacilityModel>(report.Facility, session);

                FacilitySiteAddressData.UpdateSiteAddress(session, report.Facility.Id, report.Facility.SiteAddress);
                FacilityMailAddressData.UpdateMailAddress(session, report.Facility.Id, report.Facility.MailAddress);

                // Existing contact methods for the facility are removed first, so the saves below
                // replace them rather than add to them.
                FacilityContactMethodData.DeleteContactMethodsByFacility(report.Facility.Id, session);

                FacilityContactData.SaveFacilityContacts(session, report.Facility.Id, report.EmissionContact, report.PermitContact, report.ComplianceContact);

                // Each contact's methods are saved only if that contact holds data, so an empty
                // contact ends up with no methods.
                if (report.EmissionContact.HasData)
                {
                    FacilityContactMethodData.SaveFacilityContactMethods(session, report.EmissionContact);
                }

                if (report.PermitContact.HasData)
                {
                    FacilityContactMethodData.SaveFacilityContactMethods(session, report.PermitContact);
                }

                if (report.ComplianceContact.HasData)
                {
                    FacilityContactMethodData.SaveFacilityContactMethods(session, report.ComplianceContact);
                }

                FacilityNaicsData.SaveOrUpdate(session, report.Facility.Id, report.Facility.Naics);
                // Custom fields are optional; each is converted, tied to this facility and field
                // id, and saved or updated in the same session.
                if (report.CustomFields != null)
                {
                    foreach (CustomFieldView view in report.CustomFields)
                    {
                        FacilityCustomFieldValue value = view.Value.Convert<FacilityCustomFieldValue>();
                        value.EntityId = report.Facility.Id;
                        value.FieldValue.CustomFieldId = view.Field.Id;
                        session.SaveOrUpdate(value);
                    }
                }

                tx.Commit();
            }
        }

        /// <summary>
        /// Builds a contact of one type, attaching its contact methods only when the contact holds
        /// data, as LoadViewModel does for each contact.
        /// </summary>
        private FacilityContact GetFacilityContact(int facilityId, FacilityContactType type)
        {
            FacilityContact c = new FacilityContact(FacilityContactData.GetFacilityContact(facilityId, type));
            if (c.HasData == true)
            {
                c.Contacts = FacilityContactMethodData.GetFacilityContactMethods(c.Id);
            }
            return c;
        }

        /// <summary>
        /// Creates the amendment request in its own transaction, committed right away.
        /// </summary>
        public void SaveAmendmentRequest(AmendmentRequestModel model)
        {
            using (ISession session = FacilityData.GetSession())
            using (ITransaction tx = session.BeginTransaction())
            {
                AmendmentRequestData.Create(model, session);
                tx.Commit();
            }
        }

        /// <summary>
        /// Creates one agency report per facility id in the comma-separated list, all with the same
        /// year, dates and published flag. For "12,15" two reports are generated for facilities 12
        /// and 15 and the returned total adds up what GenerateEmissionsReport returns for each; an
        /// empty or non-numeric entry makes int.Parse throw, leaving earlier facilities already
        /// processed.
        /// </summary>
        public int GenerateEmissionsReports(string selectedFacilities, bool repPublished, int repReportingYear
            , DateTime repDueDate, DateTime startDate, DateTime endDate)
        {
            string[] fac = selectedFacilities.Split(',');
            int result = 0;
            foreach (string facId in fac)
            {
                AgencyReport repToGen = new AgencyReport();
                repToGen.FacilityId = int.Parse(facId);
                // The flag is stored as 1 or 0 rather than as a bool.
                repToGen.IsPublished = (repPublished == true) ? 1 : 0;
                // Number holds the reporting year for the report.
                repToGen.Number = repReportingYear;
                repToGen.DueDate = repDueDate;
                repToGen.StartDate = startDate;
                repToGen.EndDate = endDate;

                result += ReportData.GenerateEmissionsReport(repToGen);
            }
            return result;
        }

        public abstract List<int> GetStageableReportingYears();

        public abstract FacilityView GetReportFacility(int facilityId, int reportId);
        protected abstract void LoadViewModel(FacilityView model);

        /// <summary>
        /// Returns null for a zero or negative report id. Otherwise the report must match both
        /// facility and id, and its status is loaded in a short-lived session before the matching
        /// public report is attached.
        /// </summary>
        public AgencyReport GetAgencyReport(int agencyFacilityId, int reportId)
        {
            if (reportId > 0)
            {
                AgencyReport report = ReportData.Get<AgencyReport>(x => x.FacilityId == agencyFacilityId && x.Id == reportId).FirstOrDefault();
                using (ISession session = FacilityData.GetSession())
                {
                    AgencyReport.LoadReportStatus(session, report);
                }
                //load the public report
                report.PublicReport = ReportData.GetSingle<PublicReportModel>(x => x.ReportId == report.Id);
                return report;
            }
            return null;
        }

        public abstract ReportValidationView GetCompleteReport(int facilityId, int reportId);

        /// <summary>
        /// Saves or updates the agency report in its own transaction, committed as soon as the save
        /// returns.
        /// </summary>
        public void SaveAgencyReport(AgencyReport report)
        {
            using (ISession session = ReportData.GetSession())
            using (ITransaction tx = session.BeginTransaction())
            {
                ReportData.SaveOrUpdate(report, session);
                tx.Commit();
            }
        }
    }
}
