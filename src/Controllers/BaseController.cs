#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using log4net;
using Eltatra.Models;
using Eltatra.Models.ErrorHandling;
using Eltatra.Service;
using Eltatra.Utility;
using Eltatra.ViewModels;
using System.Dynamic;
using Eltatra.Validation.Spring;
using Eltatra.Models.CustomFields;

#endregion

namespace Eltatra.Controllers {
    public abstract class BaseController : Controller {
        internal static ILog Log;

        public BaseController() {
            Log = LogManager.GetLogger(GetType());
        }
		
		public IPropertyPlaceholder Properties {get; set;}
		
		public UserService UserService { get; set; }
		
		public PageService PageService { get; set; }
		
		public IFacilityService FacilityService { get; set; }
		
		public EncryptionUtility EncryptionUtility { get; set; }
		
		public UserView AppUser {
		    get { return SessionUtility.CurrentUserView; }
		    private set { SessionUtility.CurrentUserView = value; }
		}
		
		public string BaseUri { get; set; }
		
		public string DocValidTypes { get; set; }
		
		public string ErrorOnSave { get; set; }
		
		public ObjectValidator Validator { get; set; }
		
		public string PageKey { get; set; }

        public virtual void Init() {
            ArgumentValidationUtility.ThrowOnNull(Properties, "Properties");
			
			ArgumentValidationUtility.ThrowOnNull(UserService, "UserService");
						
			ArgumentValidationUtility.ThrowOnNull(PageService, "PageService");
			
			ArgumentValidationUtility.ThrowOnNull(FacilityService, "FacilityService");
			
			ArgumentValidationUtility.ThrowOnNull(EncryptionUtility, "EncryptionUtility");
			
			ArgumentValidationUtility.ThrowOnEmpty(BaseUri, "BaseUri");
			
			ArgumentValidationUtility.ThrowOnEmpty(DocValidTypes, "DocValidTypes");
			
            foreach (KeyValuePair<string, string> prop in Properties.ExposedProps) {
                ViewData[prop.Key] = prop.Value;
            }
        }
		
		public string GetPageContext(string controller, string action) {
			if(String.IsNullOrEmpty(PageKey)) {
				PageKey = string.Format("/{0}/{1}", controller, action);
				return PageKey;
			} else {
				return PageKey;
			}
		}

        public UserView ReloadUserContext(int userId) {
            Log.Debug(String.Format("Reloading User Context for user: {0}", userId));
            AppUser = new UserView();
            AppUser.User = UserService.GetUser(userId);

            Session.Remove(UserModel.SESSION_USER_KEY);
            Session.Add(UserModel.SESSION_USER_KEY, AppUser);
			
			ViewData["PageKey"] = PageKey;

            return AppUser;
        }

        protected override void OnActionExecuting(ActionExecutingContext filterContext) {
            base.OnActionExecuting(filterContext);
			ViewData["PageKey"] = PageKey;
            SetSelectedFacility(filterContext.HttpContext.Request.QueryString["facilityId"]);
            SetAgencyReport(filterContext.HttpContext.Request.QueryString["reportId"]);
        }
		
		protected override void OnAuthorization(AuthorizationContext filterContext) {
            base.OnAuthorization(filterContext);

            AppUser = filterContext.HttpContext.Session[UserModel.SESSION_USER_KEY] as UserView;
            if (AppUser == null) {
                SessionUtility.RestoreUserSession(UserService);
            }
            if (AppUser != null && (AppUser.SelectedFacility == null || AppUser.SelectedFacility.Id < 1)) {
                SetSelectedFacility(filterContext.HttpContext.Request.QueryString["facilityId"]);
            }
            Session[UserModel.SESSION_USER_KEY] = AppUser;

        }	

        public T GetTempData<T>(string key) {
            var obj = TempData[key];
            if (obj == null) {
                return default(T);
            }
            return (T)obj;
        }

        public void SetTempData<T>(string key, T value) {

            if (value == null) {
                TempData.Remove(key);
            }
            else {
                TempData[key] = value;
            }
        }

        public void SetSelectedAgencyFacility(int facilityId)
        {
            if (AppUser == null)
            {
                throw new ArgumentNullException("Null AppUser");
            }

            if (AppUser.SelectedFacility == null || AppUser.SelectedFacility.Facility == null || AppUser.SelectedFacility.Facility.Id != facilityId)
            {
                AppUser.SelectedFacility = new SelectedFacilityView(FacilityService.FacilityData.GetSimpleAgencyFacility(facilityId),
                    FacilityService.FacilityData.GetFacilityAddress(facilityId), UserService.RoleData.GetFacilityRoles(AppUser.User.Id, facilityId), UserService.RoleData.GetAgencyRoles(AppUser.User.Id, facilityId), UserService.UserData.GetAuthorizedUsers(AppUser.User.Id, facilityId));
            }

            Session[UserModel.SESSION_USER_KEY] = AppUser;
        }

        public void SetSelectedFacility(int facilityId) {
            if (AppUser == null) {
			    EltatraVisit currentIdentity = (EltatraVisit)User.Identity;
                if (currentIdentity != null && currentIdentity.IsAuthenticated && !currentIdentity.Expired && currentIdentity.Id > 0) {
                    AppUser = ReloadUserContext(currentIdentity.Id);
                } else {
                    Response.Redirect("~/Account/Login");
                }
            }
			
            if (AppUser.SelectedFacility == null || AppUser.SelectedFacility.Facility == null || AppUser.SelectedFacility.Facility.Id != facilityId) {
                AppUser.SelectedFacility = new SelectedFacilityView(FacilityService.FacilityData.GetSimpleFacility(facilityId),
                    FacilityService.FacilityData.GetFacilityAddress(facilityId), UserService.RoleData.GetFacilityRoles(AppUser.User.Id, facilityId), UserService.RoleData.GetAgencyRoles(AppUser.User.Id, facilityId), UserService.UserData.GetAuthorizedUsers(AppUser.User.Id, facilityId));
            }
        }

        public override string ToString() {
            return ReflectionUtility.GetPublicPropertiesString(this);
        }
        
        public List<CustomFieldView> GetCustomFields(int entityId, int reportingYear, CustomFieldEntityType fieldEntityType) {
        
        switch(fieldEntityType) {
            case CustomFieldEntityType.Facility:
                return SessionUtility.CurrentUser.IsAgencyUser() ? FacilityService.GetCustomFields<AgencyFacilityCustomFieldValue>(entityId, reportingYear, fieldEntityType) : FacilityService.GetCustomFields<FacilityCustomFieldValue>(entityId, reportingYear, fieldEntityType);
            case CustomFieldEntityType.ControlDevice:
                return SessionUtility.CurrentUser.IsAgencyUser() ? FacilityService.GetCustomFields<AgencyControlDeviceCustomFieldValue>(entityId, reportingYear, fieldEntityType) : FacilityService.GetCustomFields<ControlDeviceCustomFieldValue>(entityId, reportingYear, fieldEntityType);
            case CustomFieldEntityType.EmissionUnit:
                return SessionUtility.CurrentUser.IsAgencyUser() ? FacilityService.GetCustomFields<AgencyEmissionUnitCustomFieldValue>(entityId, reportingYear, fieldEntityType) : FacilityService.GetCustomFields<EmissionUnitCustomFieldValue>(entityId, reportingYear, fieldEntityType);
            case CustomFieldEntityType.UnitProcess:
                return SessionUtility.CurrentUser.IsAgencyUser() ? FacilityService.GetCustomFields<AgencyUnitProcessCustomFieldValue>(entityId, reportingYear, fieldEntityType) : FacilityService.GetCustomFields<UnitProcessCustomFieldValue>(entityId, reportingYear, fieldEntityType);
            case CustomFieldEntityType.ReleasePoint:
                return SessionUtility.CurrentUser.IsAgencyUser() ? FacilityService.GetCustomFields<AgencyReleasePointCustomFieldValue>(entityId, reportingYear, fieldEntityType) : FacilityService.GetCustomFields<ReleasePointCustomFieldValue>(entityId, reportingYear, fieldEntityType);
            case CustomFieldEntityType.ProcessEmission:
                return FacilityService.GetCustomFields<ProcessEmissionCustomFieldValue>(entityId, reportingYear, fieldEntityType);
            case CustomFieldEntityType.AgencyFacility:
                return FacilityService.GetCustomFields<AgencyFacilityCustomFieldValue>(entityId, reportingYear, CustomFieldEntityType.Facility);
            default:
                throw new ApplicationException(fieldEntityType + " not defined yet");
        }
    }

		protected override void OnException(ExceptionContext filterContext) {
			if (filterContext.Exception is AccountLockedException) {
				filterContext.ExceptionHandled = true;
				TempData["GlobalMessage"] = new SimpleMessage(filterContext.Exception.Message, true);
				filterContext.Result = RedirectToAction("Home", "Public");
			}

			base.OnException(filterContext);
		}

		[HttpPost]
        [Authorize]
		public ActionResult Toggle(string actionType, string filterVal, int selectedRecordId, int facilityId, int[] recordId, List<ToggleRecord> records, int reportId = 0, string altIdKey = "", string altIdValue = "") {
			var info = new ToggleInfo(selectedRecordId, recordId, filterVal, records) { ReportId = reportId, FacilityId = facilityId};
            
            ToggleRecord selected = new ToggleRecord();
            
            if (records.Count(r => r.RecordId == 0) > 1) {
              selected =  records.SingleOrDefault(r => r.UrlParams[altIdKey] == altIdValue);
            }
            else {
              selected = records.SingleOrDefault(r => r.RecordId == selectedRecordId);
            }
            
			var routeValues = new RouteValueDictionary();
			routeValues.Add("id", selectedRecordId);
			routeValues.Add("reportId", reportId);
			routeValues.Add("facilityId", facilityId);
			routeValues.Add("toggleIndex", info.CurrentIndex);

			if (selected.UrlParams != null && selected.UrlParams.Count > 0) {
				foreach (string key in selected.UrlParams.Keys) {
					routeValues.Add(key, selected.UrlParams[key]);
				}
			}

			SetTempData<ToggleInfo>("ToggleInfo", info);

			switch (actionType) {
				case "details":
					return RedirectToAction("Details", routeValues);
				case "edit":
					return RedirectToAction("Edit", routeValues);
				default:
					throw new NotSupportedException(String.Format("{0} is an unsupported command.", actionType));
			}
		}
		
		protected override void OnActionExecuted(ActionExecutedContext filterContext) {
			if (!String.IsNullOrWhiteSpace(PageKey)) {
				TempData["PageFields"] = PageService.GetPageFields(PageKey);
			}

			if (Convert.ToBoolean(Properties.Get("enable.detailed.error.message"))) {	
				if (TempData["GlobalErrorMessage"] != null) {
					string baseErrorMessage = TempData["GlobalErrorMessage"] as String;
					foreach (var provider in ViewData.ModelState) {
						foreach (var error in provider.Value.Errors) {
							baseErrorMessage += "  " + error.ErrorMessage + " Provider: " + provider.Key;
						}
					}
					TempData["GlobalErrorMessage"] = baseErrorMessage;
				}
			}
		}

		protected override void OnResultExecuting(ResultExecutingContext filterContext) {
			base.OnResultExecuting(filterContext);
		}

		public string RenderPartialViewToString(string viewName, object model) {
			ViewData.Model = model;
			using (var sw = new StringWriter()) {
				var viewResult = ViewEngines.Engines.FindPartialView(ControllerContext, viewName);
				var viewContext = new ViewContext(ControllerContext, viewResult.View, ViewData, TempData, sw);
				viewResult.View.Render(viewContext, sw);
				return sw.GetStringBuilder().ToString();
			}
		}

        private void SetSelectedFacility(string facilityId) {
            int id = 0;
            int.TryParse(facilityId, out id);

            if (id > 0) {
                SetSelectedFacility(id);
            }
        }

        private void SetAgencyReport(string reportId) {
            int id = 0;
            int.TryParse(reportId, out id);

            if (id > 0) {
                if (SessionUtility.CurrentReport == null || id != SessionUtility.CurrentReport.Id)
                    SessionUtility.CurrentReport = FacilityService.FacilityEmissionReportData.GetById<AgencyReport>(id);
            }
        }
    }
}
