/*
 * Serves the pages and actions for a report's attachments: listing, a JSON feed of attachments,
 * editing an attachment's description, deleting, uploading and downloading. Uploads are checked
 * for a description, a file, an allowed extension and a size under UploadFileMaxSixe, then
 * compressed with CompressionUtility and saved through ReportAttachmentService. Downloads
 * decompress the stored content before sending it. Outcomes are reported through a SimpleMessage
 * in TempData["GlobalMessage"], usually followed by a redirect to List with the report and
 * facility ids. SetIds copies those ids onto the edit views so that their post-backs can redirect
 * to the right list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.ViewModels;
using Eltatra.Service;
using Eltatra.Validation.Attribute;

namespace Eltatra.Controllers
{
    [HandleError]
    public class ReportAttachmentController : BaseController
    {
        #region Context 

        /// <summary>
        /// Report Attachment Service
        /// </summary>
        public IReportAttachmentService ReportAttachmentService { get; set; }
        
        /// <summary>
        /// Max file size for report attachment upload
        /// </summary>
        public int UploadFileMaxSixe { get; set; }

        #endregion

        #region Init 

        /// <summary>
        /// Init
        /// </summary>
        public override void Init()
        {
            // The base setup runs first, then ReportAttachmentService is checked, because every
            // action below reads it without a null check.
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(ReportAttachmentService, "ReportAttachmentService");            
        }
        
        #endregion

        #region List

        [Authorize]
        public ActionResult List(int id, int facilityId)
        {
            // set context 
            SetSelectedFacility(facilityId);
            
            // create and return list view
            var listView = new ReportAttachmentView();
            // The report comes from UserService.FacilityData, scoped by facility. The attachments
            // themselves are fetched separately through Get.
            listView.Report = UserService.FacilityData.GetReport(facilityId, id);
            return View(listView);
        }

        [HttpGet, Authorize]
        public JsonResult Get(int id = 0, int facilityId = 0)
        {
            // Attachments are looked up by report id alone, and the result is wrapped in a
            // ListView for the JSON payload. Missing parameters bind to 0.
            var view = new ListView<ReportAttachment>();
            view.List = ReportAttachmentService.ReportAttachmentData.GetReportAttachments(id);
            return Json(view, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Delete

        /// <summary>
        /// Delete accepts only POST and requires the FacilityEditor role for the facility.
        /// </summary>
        [HttpPost, Authorize, AppFacilityRoleValidation(AppUserRoleType.FacilityEditor)]
        public ActionResult Delete(int id, int reportId = 0, int facilityId = 0)
        {
            try
            {
                // The record is deleted as PublicReportAttachment, using only the attachment id.
                ReportAttachmentService.ReportAttachmentData.Delete<PublicReportAttachment>(id);
                TempData["GlobalMessage"] = new SimpleMessage("The report attachment was deleted successfully.");
            }
            catch (Exception ex)
            {
                Log.Error("Manage Report Attachment", ex);
                TempData["GlobalMessage"] = new SimpleMessage("Error while deleting data. Please see logs for details", true);
            }

            // The redirect runs after both success and failure, so the message set above is shown
            // on the list page.
            return RedirectToAction("List", "ReportAttachment", new { id = reportId, FacilityId = facilityId });
        } 

        #endregion

        #region Manage

        /// <summary>
        /// Manage Report Attachment
        /// </summary>
        [Authorize, AppFacilityRoleValidation(AppUserRoleType.FacilityEditor)]
        public ActionResult Manage(int id, int reportId = 0, int facilityId = 0)
        {
            // Both ids are copied onto the view so that the posted form carries them back for the
            // redirect.
            ReportAttachmentEditView view = new ReportAttachmentEditView();
            SetIds(reportId, facilityId, view);

            // An id of 0 or less means a new attachment, so Item keeps the view's default.
            if (id > 0)
            {
                view.Item = ReportAttachmentService.ReportAttachmentData.GetReportAttachment(id);                
            }

            return View(view);
        }

        /// <summary>
        /// Save
        /// </summary>
        [Authorize, HttpPost, AppFacilityRoleValidation(AppUserRoleType.FacilityEditor)]
        public ActionResult Manage(int id, ReportAttachmentEditView model)
        {
            // validate
            if (model.Item.Attachment.Description == null)
            {
                // Only a null description is rejected here. Upload also rejects empty and
                // whitespace-only descriptions.
                ModelState.AddModelError("Item.Attachment.Description", "This field is required");
            }

            if (ModelState.IsValid)
            {
                ReportAttachment item = model.Item;

                // save to db
                try
                {                    
                    // On success the action redirects. On an exception it falls through and
                    // redisplays the form with the error message.
                    ReportAttachmentService.ReportAttachmentData.Update(item);
                    TempData["GlobalMessage"] = new SimpleMessage("The report attachment was saved successfully.");
                    return RedirectToAction("List", "ReportAttachment", new { id = model.ReportId, FacilityId = model.FacilityId });
                }
                catch (Exception ex)
                {
                    Log.Error("Manage Report Attachment", ex);
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving data. Please see logs for details", true);
                }
            }

            // This is reached when validation fails or the save throws, and the posted model is
            // kept so the user's input survives.
            return View(model);
        }

        #endregion

        #region Upload

        [Authorize]
        public ActionResult Download(int id, int reportId = 0, int facilityId = 0)
        {
            try
            {
                // Content is stored compressed and is replaced with the decompressed bytes before
                // sending. The stored name becomes the download file name.
                var item = ReportAttachmentService.ReportAttachmentDetailData.GetReportAttachmentDetail(id);
                item.Content = CompressionUtility.Decompress(item.Content);
                return File(item.Content, item.Attachment.MimeType, item.Attachment.Name);
            }
            catch (Exception ex)
            {
                Log.Error("Download Report Attachment", ex);
                TempData["GlobalMessage"] = new SimpleMessage("Error while downloading Report Attachment. Please see logs for details", true);
                // On failure the action redirects to this controller's List with the ids passed
                // in.
                return RedirectToAction("List", new { id = reportId, FacilityId = facilityId });
            }
        }


        [Authorize, AppFacilityRoleValidation(AppUserRoleType.FacilityEditor)]
        public ActionResult Upload(int id, int reportId = 0, int facilityId = 0)
        {
            var view = new ReportAttachmentDetailView();
            SetIds(reportId, facilityId, view);
            // The attachment's ReportId is resolved through the service from the reportId passed
            // in, rather than assigned directly.
            view.Item.Attachment.ReportId = ReportAttachmentService.ReportAttachmentData.GetReportAttachmentReportId(reportId);
            // The view receives the allowed extensions. The POST action sets them again on
            // redisplay, because ViewData does not carry over between requests.
            ViewData["ValidFileExt"] = DocValidTypes;
            return View(view);
        }


        [Authorize, HttpPost, AppFacilityRoleValidation(AppUserRoleType.FacilityEditor)]
        public ActionResult Upload(int id, ReportAttachmentDetailView model, HttpPostedFileBase file)
        {
            if (String.IsNullOrWhiteSpace(model.Item.Attachment.Description))
            {
                ModelState.AddModelError("Item.Attachment.Description", "This field is required");
            }
            // A missing file is reported against the Name field, since the name is taken from the
            // uploaded file.
            if (file == null)
            {
                ModelState.AddModelError("Item.Attachment.Name", "This field is required");
            }

            if (ModelState.IsValid)
            {
                // One redirect result is built once and reused by every exit inside the valid
                // branch, including errors.
                var returnData = RedirectToAction("List", new { id = model.ReportId, FacilityId = model.FacilityId });

                try
                {
                    // check extension
                    string extension = Path.GetExtension(file.FileName).ToLower();

                    // The extension keeps its leading dot, so the text after the dot is what gets
                    // checked. For example, "Plan.PDF" becomes ".pdf" and then "pdf". A name
                    // without an extension yields "", IndexOf gives -1, and "" is checked.
                    if (!DocValidTypes.Contains(extension.Substring(extension.IndexOf('.') + 1)))
                    {
                        TempData["GlobalMessage"] = new SimpleMessage("Invalid file extension. Supported file types include doc, docx, pdf, jpg, jpeg, png, csv, xls, xlsx, ppt, and pptx.", true);
                        return returnData;
                    }

                    // check max size
                    if (file.ContentLength >= UploadFileMaxSixe)
                    {
                        // The test uses >=, so a file exactly at the limit is rejected. For
                        // example, with a limit of 1048576, a 1048576-byte file fails.
                        TempData["GlobalMessage"] = new SimpleMessage(string.Format("Upload file size {0} exceeds allowed max size {1}", file.ContentLength, UploadFileMaxSixe), true);
                        return returnData;
                    }

                    // set content
                    string fileName = file.FileName.Replace("-", string.Empty);
                    // Hyphens are stripped from the stored name, so "q1-report.pdf" is saved as
                    // "q1report.pdf". The buffer is sized from ContentLength.
                    var bytes = new byte[file.ContentLength];
                    
                    file.InputStream.Read(bytes, 0, file.ContentLength);

                    // The bytes are compressed before storage, and Download reverses this.
                    model.Item.Content = CompressionUtility.Compress(bytes);
                    model.Item.Attachment.Name = fileName;
                    // The MIME type is derived from the lowercased extension, including its dot.
                    model.Item.Attachment.MimeType = MimeExtenstionUtility.GetContentTypeByExtenstion(extension);

                    // New uploads go through Save, while metadata edits in Manage go through
                    // Update.
                    ReportAttachmentService.Save(model.Item);
                    TempData["GlobalMessage"] = new SimpleMessage("The report attachment was uploaded successfully.");
                    return returnData;
                }
                catch (Exception ex)
                {
                    Log.Error("Upload Report Attachment", ex);
                    TempData["GlobalMessage"] = new SimpleMessage("Error while saving report attachment content. Please see logs for details", true);
                    return returnData;
                }
            }
            
            ViewData["ValidFileExt"] = DocValidTypes;
            return View(model);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the ids
        /// </summary>
        private void SetIds(int reportId, int facilityId, ItemViewBase model)
        {
            // These ids are used only for routing back to the list. They are not read from the
            // attachment record.
            model.ReportId = reportId;
            model.FacilityId = facilityId;
        }

        #endregion
    }
}
