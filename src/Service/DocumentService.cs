using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Org.BouncyCastle.X509;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Pdf;
using Eltatra.Utility;
using Eltatra.ViewModels;
using Spring.Objects;
using iTextSharp.text.pdf;
using System.Dynamic;
using NHibernate;

namespace Eltatra.Service
{
    public class DocumentService : BaseService
    {
        public UserData UserData { get; set; }

        public IReportService ReportService { get; set; }

        public PdfMaker PdfMaker { get; set; }

        public SubmissionDocumentData SubmissionDocumentData { get; set; }

        public SubmissionCorData SubmissionCorData { get; set; }

        public RepudiateRequestData RepudiateRequestData { get; set; }

        public string RepudiationRequestEmailTemplate { get; set; }

        public string ReportRepudiatedEmailTemplate { get; set; }

        public void Init()
        {
            base.Init();

            ArgumentValidationUtility.ThrowOnNull(this.SubmissionDocumentData, "SubmissionDocumentData");
            ArgumentValidationUtility.ThrowOnNull(this.PdfMaker, "PdfMaker");
        }

        /// <summary>
        /// Loads a report's submission history, attaching the submitting user and the signed copy,
        /// and re-checks each signature so SignatureValid reflects the current check.
        /// </summary>
        public List<SubmissionDocumentModel> GetSubmissionDocumentHistory(int reportId)
        {
            var docs = this.SubmissionDocumentData.GetSubmissionDocumentHistory(reportId);

            foreach (var document in docs)
            {
                document.SubmittingUser = this.UserData.GetById(document.SubmittinguserId);
                document.SubmissionCor = this.SubmissionCorData.GetSingle (x => x.Submission.Id == document.Id );                

                if (document.SubmissionCor != null && document.SubmissionCor.SignedContent != null)
                {
                    this.VerifyPdfSignature(document.SubmissionCor);
                }
            }
            return docs;
        }

        /// <summary>
        /// Builds the unsigned PDF for a report and stores it as a new document in the Initiated
        /// state; the user must not be null.
        /// </summary>
        public SubmissionDocumentModel Make(int facilityId, int reportId, UserModel user)
        {
            Log.DebugFormat("Make(facilityId: {0} reportId: {1}", facilityId, reportId);
            ArgumentValidationUtility.ThrowOnNull(user, "user");

            var result = this.ReportService.GetCompleteReport(facilityId, reportId);

            if (result == null)
            {
                throw new ArgumentNullException("subject");
            }

            var content = this.PdfMaker.Make(new ObjectWrapper(result));
            var document = new SubmissionDocumentModel();

            document.ReportId = result.FacilityIdentity.Report.Id;
            document.UnsignedContent = content;
            document.Name = string.Format("{0}_{1}_Emissions_Report.pdf", result.FacilityIdentity.Report.Number, result.FacilityIdentity.Facility.FacilityIdentifier);
            document.ContenType = "application/pdf";
            document.GeneratedOn = DateTime.Now;
            // The number embeds the current time to the second, so two documents made for the same
            // report in the same second get the same number.
            document.Number = this.GenerateSubmissionId(result); 
            document.Status = SubmissionDocumentStatus.Initiated;
            document.SubmittinguserId = user.Id;

            return this.SubmissionDocumentData.Create(document);
        }

        /// <summary>
        /// Marks the document submitted, then saves it, its signed copy and the report's submitted
        /// state in one transaction so all three commit or none do.
        /// </summary>
        public SubmissionDocumentModel Sign(int documentId, UserModel user, Dictionary<string, string> args)
        {
            Log.DebugFormat("Sign(documentId: {0}, user: {1}", documentId, user);
            ArgumentValidationUtility.ThrowOnNull(user, "user");
            ArgumentValidationUtility.ThrowOnNull(args, "args");
            
            var document = this.SubmissionDocumentData.GetById(documentId);
            document.SignedOn = DateTime.Now;
            document.Status = SubmissionDocumentStatus.Submitted;
            document.SubmittinguserId = user.Id;

            using (ISession session = this.SubmissionDocumentData.GetSession())
            using (var transaction = session.BeginTransaction())
            {
                this.SubmissionDocumentData.Create(document, session);
                // The signed bytes come from the unsigned content stored by Make, with args passed
                // to the signer.
                this.SubmissionCorData.Create(new SubmissionCor(document, this.PdfMaker.Sign(document.UnsignedContent, args), DateTime.Now, user), session);
                this.ReportService.SetReportAsSubmitted(document.ReportId, document.SignedOn.Value, session);
                
                transaction.Commit();
            }

            return document;
        }

        /// <summary>
        /// Stores the check result on the given record as well as returning it.
        /// </summary>
        public bool VerifyPdfSignature(SubmissionCor submissionCor)
        {
            Log.Debug("Verifying Signature - Submission Cor - Id :" + submissionCor.Id);
            submissionCor.SignatureValid = this.VerifyPdfSignature(submissionCor.SignedContent);

            return submissionCor.SignatureValid;
        }

        /// <summary>
        /// Returns true only if the PDF has at least one signature, every signature covers the
        /// whole document, verifies, and chains to the signer's certificate chain; any exception
        /// yields false.
        /// </summary>
        public bool VerifyPdfSignature(byte[] pdfFile)
        {
            try
            {
                X509Certificate[] chain = this.PdfMaker.SignatureMaker.Cert.Chain;
                PdfReader reader = new PdfReader(pdfFile);
                AcroFields af = reader.AcroFields;
                List<string> names = af.GetSignatureNames();

                if (names.Count == 0)
                {
                    throw new InvalidOperationException("No Signature present in pdf file.");
                }

                foreach (string name in names)
                {
                    // A signature that does not cover the whole file would leave later appended
                    // changes unsigned.
                    if (!af.SignatureCoversWholeDocument(name))
                    {
                        throw new InvalidOperationException(string.Format("The signature: {0} does not covers the whole document.", name));
                    }

                    PdfPKCS7 pk = af.VerifySignature(name);
                    DateTime signDate = pk.SignDate;
                    X509Certificate[] _certificates = pk.Certificates;

                    if (!pk.Verify())
                    {
                        throw new InvalidOperationException("The signature could not be verified.");
                    }

                    // Certificates are checked against the chain at the signing date, not the
                    // current date; a non-null result means at least one failure.
                    Object[] fails = PdfPKCS7.VerifyCertificates(_certificates, new List<X509Certificate>(chain), null, signDate);

                    if (fails != null)
                    {
                        throw new InvalidOperationException("The file is not signed using the specified key-pair.");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }

            return true;
        }

        public SubmissionDocumentModel View(int documentId)
        {
            Log.DebugFormat("View(facilityId: {0} reportId: {1}", documentId);            
            var document = this.SubmissionDocumentData.GetById(documentId);
            document.SubmissionCor = this.SubmissionCorData.GetSingle (x => x.Submission.Id == documentId );

            return document;
        }

        private string GenerateSubmissionId(ReportValidationView model)
        {
            ArgumentValidationUtility.ThrowOnNull(model, "model");

            // Example: facility F01, report 2012, at 2013-03-05 14:22:10 gives
            // S20130305142210-FF01-R2012; spaces are removed from the whole string.
            return string.Format("S{0}-F{1}-R{2}", DateTime.Now.ToString("yyyyMMddHHmmss"), model.FacilityIdentity.Facility.FacilityIdentifier, model.FacilityIdentity.Report.Number).Replace(" ", string.Empty);
        }

        public void SetStatus(int Id, SubmissionDocumentStatus submissionDocumentStatus)
        {
            var document = this.SubmissionDocumentData.GetById(Id);
            document.Status = submissionDocumentStatus;
            this.SubmissionDocumentData.Update(document);
        }
        
        /// <summary>
        /// Saves the Repudiate Request and sends an email to user
        /// and to agency personn who created the submission.
        /// </summary>
        /// <param name="model">repudiate request info</param>
        public void SaveRepudiateRequest(RepudiateRequestModel model)
        {
            // The request is saved and the e-mail sent inside one transaction; if sending throws,
            // the request is not committed.
            using (var session = this.RepudiateRequestData.GetSession())
            using (var transaction = session.BeginTransaction())
            {
                //save request
                SubmissionDocumentModel submission = SubmissionDocumentData.GetById(model.SubmissionId);
                string emailTo = SessionUtility.CurrentUser.Email;                
                if (submission.SubmissionCor == null) submission.SubmissionCor = SubmissionCorData.GetSingle<SubmissionCor>(x => x.Submission.Id == model.SubmissionId);
                if (submission.SubmissionCor != null)
                {
                    submission.SubmissionCor.CreatedBy = this.UserData.GetById(submission.SubmissionCor.CreatedBy.Id);
                    // Mail goes to the current user, plus the signer when that address differs, as
                    // a comma-separated list.
                    if (emailTo != submission.SubmissionCor.CreatedBy.Email) emailTo = emailTo + "," + submission.SubmissionCor.CreatedBy.Email;
                }

                RepudiateRequestData.Create(model, session);
                
                //send email to user
                var fields = new Dictionary<string, object>();
                fields.Add("Name", SessionUtility.CurrentUser.FullName);
                fields.Add("ReportYear", model.Report.Number);
                fields.Add("ReportSubmissionDate", submission.GeneratedOn);
                fields.Add("SubmissionConfirmationNumber", submission.Number);                 
                EmailUtility.SendArgs(emailTo, RepudiationRequestEmailTemplate, fields );            

                transaction.Commit();
            }
        }

        /// <summary>
        /// Repudiate a submission by agency.
        /// </summary>
        /// <param name="submissionDocumentId">The submission document id.</param>
        /// <param name="user">The user.</param>
        public void RepudiateSubmissionByAgency(int submissionDocumentId, UserModel user)
        {
            // The status is set to Repudiated before the e-mail; a mail failure leaves the status
            // changed and no audit entry written.
            var submission = SubmissionDocumentData.GetById(submissionDocumentId);
            var report = SubmissionDocumentData.GetSingle<AgencyReport>(x => x.Id == submission.ReportId);
            SetStatus(submissionDocumentId, SubmissionDocumentStatus.Repudiated);

            //send email to submission signer and creator.
            string emailTo = SessionUtility.CurrentUser.Email;
            if (submission.SubmissionCor == null) submission.SubmissionCor = SubmissionCorData.GetSingle<SubmissionCor>(x => x.Submission.Id == submission.Id);
            if (submission.SubmissionCor != null)
            {
                submission.SubmissionCor.CreatedBy = this.UserData.GetById(submission.SubmissionCor.CreatedBy.Id);
                // The signer is added only when the address differs, so one person never gets the
                // notice twice.
                if (emailTo != submission.SubmissionCor.CreatedBy.Email) emailTo = emailTo +"," +submission.SubmissionCor.CreatedBy.Email;
            }
            var fields = new Dictionary<string, object>();
            fields.Add("Name", SessionUtility.CurrentUser.FullName);
            fields.Add("ReportYear", report.Number);
            fields.Add("ReportSubmissionDate", submission.GeneratedOn);
            fields.Add("SubmissionConfirmationNumber", submission.Number);                 
            EmailUtility.SendArgs(emailTo, ReportRepudiatedEmailTemplate, fields);

            this.Audit(new AppEventModel(EventType.Audit, SessionUtility.CurrentUser.Email, "Submission Repudiated.  Number: " + submission.Number, HttpContext.Current.Request.UserHostAddress));
        }
    }
}
