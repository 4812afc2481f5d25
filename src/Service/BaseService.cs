using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using log4net;
using NHibernate;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.CustomFields;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    /// <summary>
    /// Plumbing shared by every service: injected data objects, audit log, custom fields,
    /// amendment and repudiation requests, zip and lookups.
    /// </summary>
    public abstract class BaseService : IBaseService
    {
        /// <summary>
        /// Shared by every subclass; each constructor sets it to a logger of its own type.
        /// </summary>
        public static ILog Log { get; set; }

        public BaseService()
        {
            Log = LogManager.GetLogger(this.GetType());
        }

        #region Properties

        public EmailUtility EmailUtility { get; set; }
        public string AgencyResponseToRepudiationEmailTemplate { get; set; }
        public string AgencyResponseToAmendmentEmailTemplate { get; set; }
        public AmendmentRequestData AmendmentRequestData { get; set; }
        public IUserData UserData { get; set; }
        public CustomFieldData CustomFieldData { get; set; }
        public CustomFieldValueData CustomFieldValueData { get; set; }
        public EncryptionUtility EncryptionUtility { get; set; }
        public EpaData EpaData { get; set; }
        public EventData EventData { get; set; }
        public IFacilityData FacilityData { get; set; }
        public RepudiationData RepudiationData { get; set; }
        public IPropertyPlaceholder Properties { get; set; }
        public SimpleLookupItemData SimpleLookupItemData { get; set; }
        public PageService PageService { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Called by Spring after injection; Properties is needed for the page size.
        /// </summary>
        public virtual void Init()
        {
            ArgumentValidationUtility.ThrowOnNull(Properties, "Properties");
        }

        /// <summary>
        /// Writes the event to the event log table at once.
        /// </summary>
        public void Audit(AppEventModel audit)
        {
            EventData.SaveOrUpdate(audit);
        }

        /// <summary>
        /// Each stream becomes one entry named after its file.
        /// </summary>
        public void GenerateZip(FileStream[] fileStreams, Stream outputStream)
        {
            using (var zip = new ZipFile())
            {
                foreach (var fileStream in fileStreams)
                {
                    zip.AddEntry(Path.GetFileName(fileStream.Name), fileStream);
                }

                zip.Save(outputStream);
            }
        }

        /// <summary>
        /// The entity type's fields with the entity's values; a field whose last reporting year is
        /// before reportYear is kept only if it holds a value. Missing values become empty ones.
        /// </summary>
        public List<CustomFieldView> GetCustomFields<T>(int id, int reportYear, CustomFieldEntityType entityType)
            where T : CustomFieldEntityValue
        {
            var customFields = new List<CustomFieldView>();

            foreach (var field in CustomFieldData.Get(entityType))
            {
                var view = new CustomFieldView(field);
                view.Value = CustomFieldValueData.Get<T>(id, field.Id);

                if (field.LastReportingYear == 0 || field.LastReportingYear >= reportYear || !view.ValueIsNullOrEmpty)
                {
                    if (view.Value == null)
                    {
                        view.Value = new CustomFieldEntityValue();
                    }

                    customFields.Add(view);
                }
            }

            return customFields;
        }

        /// <summary>
        /// Stores the values for the entity in the caller's session; an empty value that was never
        /// stored is skipped.
        /// </summary>
        public void SaveCustomFields<T>(List<CustomFieldView> customFields, int entityId, ISession session)
            where T : CustomFieldEntityValue
        {
            if (customFields == null)
            {
                return;
            }

            foreach (var item in customFields)
            {
                if (item.Value == null || (item.ValueIsNullOrEmpty && item.Value.Id == 0))
                {
                    continue;
                }

                T value = item.Value.Convert<T>();
                value.EntityId = entityId;
                value.FieldValue.CustomFieldId = item.Field.Id;
                CustomFieldValueData.UpdateOrSave<T>(session, value);
            }
        }

        /// <summary>
        /// Marks every custom field value of the entity for deletion in the caller's session.
        /// </summary>
        public void DeleteCustomFieldsForEntity<T>(int entityId, int reportId, CustomFieldEntityType entityType, ISession session)
            where T : CustomFieldEntityValue
        {
            CustomFieldValueData.Delete<T>(session, entityId);
        }

        /// <summary>
        /// The "default.list.page.size" setting; 0 when missing or not a number.
        /// </summary>
        public int GetDefaultPageSize()
        {
            int pageSize = 0;
            int.TryParse(Properties.Get("default.list.page.size"), out pageSize);
            return pageSize;
        }

        public int GetPendingRepudiationsCount()
        {
            return RepudiationData.GetPendingRepudiationsCount();
        }

        public int GetPendingRequestsCount()
        {
            return AmendmentRequestData.GetPendingRequestsCount();
        }

        /// <summary>
        /// Open amendment requests with requester and report filled in.
        /// </summary>
        public List<AmendmentRequestModel> GetPendingAmendmentRequests()
        {
            var requests = AmendmentRequestData.GetPendingRequests();
            requests.ForEach(r => LoadRequest(r, r.ReportId, false));
            return requests;
        }

        /// <summary>
        /// Open repudiation requests with requester and report filled in.
        /// </summary>
        public List<RepudiateRequestModel> GetPendingRepudiations()
        {
            var requests = RepudiationData.GetPendingRepudiations();
            requests.ForEach(r => LoadRequest(r, GetSubmission(r).ReportId, false));
            return requests;
        }

        /// <summary>
        /// Null when no request has this id.
        /// </summary>
        public AmendmentRequestModel GetAmendmentRequest(int id)
        {
            var request = AmendmentRequestData.GetById<AmendmentRequestModel>(id);
            if (request != null)
            {
                LoadRequest(request, request.ReportId, true);
            }
            return request;
        }

        /// <summary>
        /// Null when no request has this id.
        /// </summary>
        public RepudiateRequestModel GetRepudiationRequest(int id)
        {
            var request = RepudiationData.GetById<RepudiateRequestModel>(id);
            if (request != null)
            {
                LoadRequest(request, GetSubmission(request).ReportId, true);
            }
            return request;
        }

        /// <summary>
        /// Closes the request by the current user, reopening the facility's report when approved, and
        /// mails the decision to the requester.
        /// </summary>
        public bool CloseAmendment(AmendmentRequestModel amendment, bool approved, string comment)
        {
            try
            {
                using (ISession session = AmendmentRequestData.GetSession())
                using (ITransaction tx = session.BeginTransaction())
                {
                    amendment.RequestApprovedIndicator = approved;
                    Close(amendment, comment);
                    AmendmentRequestData.Update(amendment, session);
                    if (approved)
                    {
                        // An allowed amendment reopens the facility's report, also when the agency has loaded it.
                        var publicReport = AmendmentRequestData.GetSingle<PublicReportModel>(session, r => r.ReportId == amendment.ReportId);
                        publicReport.SubmittedIndicator = 0;
                        AmendmentRequestData.Update(publicReport, session);
                        var agencyReport = AmendmentRequestData.GetSingle<AgencyReport>(session, r => r.Id == amendment.ReportId);
                        agencyReport.LoadDate = null;
                        AmendmentRequestData.Update(agencyReport, session);
                    }
                    tx.Commit();
                }

                SendDecision(amendment, approved, AgencyResponseToAmendmentEmailTemplate, new Dictionary<string, object>());
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Closes the request by the current user; the submission becomes Repudiated when approved,
        /// Submitted again when denied. The requester is mailed the decision.
        /// </summary>
        public bool CloseRepudiation(RepudiateRequestModel repudiation, bool approved, string comment)
        {
            try
            {
                var submission = GetSubmission(repudiation);
                using (ISession session = RepudiationData.GetSession())
                using (ITransaction tx = session.BeginTransaction())
                {
                    Close(repudiation, comment);
                    RepudiationData.Update(repudiation, session);
                    submission.Status = approved ? SubmissionDocumentStatus.Repudiated : SubmissionDocumentStatus.Submitted;
                    RepudiationData.Update(submission, session);
                    tx.Commit();
                }

                var fields = new Dictionary<string, object>();
                fields.Add("SubmissionConfirmationNumber", submission.Number);
                SendDecision(repudiation, approved, AgencyResponseToRepudiationEmailTemplate, fields);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        public List<SimpleLookupItem> GetSimpleLookupItemByCustomQuery(string queryName, string searchTerm, int facilityId = 0, int reportId = 0)
        {
            return SimpleLookupItemData.GetByCustomQuery(queryName, searchTerm, facilityId, reportId);
        }

        public override string ToString()
        {
            return ReflectionUtility.GetPublicPropertiesString(this);
        }

        private SubmissionDocumentModel GetSubmission(RepudiateRequestModel request)
        {
            return RepudiationData.GetById<SubmissionDocumentModel>(request.SubmissionId);
        }

        /// <summary>
        /// Fills the requester and report, and the facility when asked (its lazy lists don't
        /// serialize).
        /// </summary>
        private void LoadRequest(IRequestModel request, int reportId, bool withFacility)
        {
            request.RequestedByUser = UserData.GetById(request.RequestByUserId);
            request.Report = AmendmentRequestData.GetById<AgencyReport>(reportId);
            if (withFacility && request.Report != null)
            {
                request.Facility = FacilityData.GetById<AgencyFacilityModel>(request.Report.FacilityId);
            }
        }

        private void Close(IRequestModel request, string comment)
        {
            request.ClosedByUserId = SessionUtility.CurrentUser.Id;
            request.ClosedDate = DateTime.Now;
            request.Comment = comment;
        }

        /// <summary>
        /// Template fields: Name, ReportYear, Decision ("approved" or "denied"), Comment, plus the given ones.
        /// </summary>
        private void SendDecision(IRequestModel request, bool approved, string template, Dictionary<string, object> fields)
        {
            var user = request.RequestedByUser ?? UserData.GetById(request.RequestByUserId);
            fields.Add("Name", user.FullName);
            fields.Add("ReportYear", request.Report != null ? request.Report.Number : 0);
            fields.Add("Decision", approved ? "approved" : "denied");
            fields.Add("Comment", request.Comment);
            EmailUtility.SendArgs(user.Email, template, fields);
        }

        #endregion
    }
}
