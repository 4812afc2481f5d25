#region

using System.Collections.Generic;
using System.Linq;
using NHibernate;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.Data;
using Eltatra.ViewModels;

#endregion

namespace Eltatra.Service
{
    /// <summary>
    /// Common Service class for Facilities
    /// </summary>
    public abstract class FacilityService : BaseService, IFacilityService
    {
        #region IFacilityService Members

        /// <summary>
        /// Every data dependency below is assigned by property injection, so none is guaranteed to
        /// be set until Init has checked it.
        /// </summary>
        public IFacilityEmissionReportData FacilityEmissionReportData { get; set; }
        public IRoleData RoleData { get; set; }
        public IFacilitySiteAddressData FacilitySiteAddressData { get; set; }
        public IFacilityMailAddressData FacilityMailAddressData { get; set; }
        public IFacilityNaicsData FacilityNaicsData { get; set; }
        public IFacilityContactData FacilityContactData { get; set; }
        public IFacilityCommentData AgencyFacilityCommentData { get; set; }
        public IFacilityIdentifierData AgencyFacilityIdentifierData { get; set; }
        public IFacilityContactMethodData FacilityContactMethodData { get; set; }
        public IAlternateNameData AlternateNameData { get; set; }
        public IControlDeviceData ControlDeviceData { get; set; }
        public IReleasePointData ReleasePointData { get; set; }
        public IEmissionUnitData EmissionUnitData { get; set; }

        #region Abstract Methods

        /// <summary>
        /// Gets the facility.
        /// </summary>
        /// <param name="id">The facility id.</param>
        /// <returns></returns>
        public abstract FacilityModel GetFacility(int id);


        /// <summary>
        /// Updates all facility details
        /// </summary>
        /// <param name="facility"> </param>
        /// <param name="siteAddress"> </param>
        /// <param name="mailAddress"> </param>
        /// <param name="customFields"> </param>
        public abstract void SaveFacility(FacilityModel facility,
                                          FacilityAddressModel siteAddress, FacilityAddressModel mailAddress, List<CustomFieldView> customFields);

        /// <summary>
        /// Gets the facility.
        /// </summary>
        /// <param name="reportId">The report id.</param>
        /// <returns></returns>
        public abstract FacilityModel GetFacilityByReport(int reportId);


        /// <summary>
        /// Loads the the facility.
        /// </summary>
        /// <param name="facility">The facility.</param>
        public abstract void LoadFacility(FacilityModel facility);


        #endregion

        #endregion
        #region Spring Management Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Init()
        {
            // Init checks most injected dependencies, but FacilityMailAddressData and
            // AlternateNameData are not checked here, so a missing one surfaces only when
            // SaveFacility first uses it.
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(FacilityEmissionReportData, "FacEmisReportData");
            ArgumentValidationUtility.ThrowOnNull(RoleData, "RoleData");
            ArgumentValidationUtility.ThrowOnNull(UserData, "UserData");
            ArgumentValidationUtility.ThrowOnNull(FacilitySiteAddressData, "FacilitySiteAddressData");
            ArgumentValidationUtility.ThrowOnNull(FacilityNaicsData, "AgencyFacilityNaicsData");
            ArgumentValidationUtility.ThrowOnNull(AgencyFacilityCommentData, "AgencyFacilityCommentData");
            ArgumentValidationUtility.ThrowOnNull(AgencyFacilityIdentifierData, "AgencyFacilityIdentifierData");
            ArgumentValidationUtility.ThrowOnNull(FacilityContactData, "FacilityContactData");
            ArgumentValidationUtility.ThrowOnNull(FacilityContactMethodData, "FacilityContactMethodData");
            ArgumentValidationUtility.ThrowOnNull(ControlDeviceData, "ControlDeviceData");
            ArgumentValidationUtility.ThrowOnNull(ReleasePointData, "ReleasePointData");
            ArgumentValidationUtility.ThrowOnNull(EmissionUnitData, "EmissionUnitData");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Save (creates or saves) agency owned facility.
        /// </summary>
        /// <param name="facility">The facility.</param>
        /// <param name="userId"> </param>
        public void SaveAgencyFacility(AgencyFacilityModel facility, int userId)
        {
            // The audit stamp is set before the uniqueness check, so the caller's model is changed
            // even when the check throws.
            facility.LastUpdated = System.DateTime.Now;
            facility.LastUpdatedBy = SessionUtility.CurrentUser;

            // Only master records take part in the uniqueness check, so a non-master facility may
            // share an identifier with a master one.
            AgencyFacilityModel temp =
                FacilityData.Get<AgencyFacilityModel>(x => x.FacilityIdentifier == facility.Identifier && x.IsMaster == true).FirstOrDefault();

            // The check runs outside the transaction below, so two saves with the same identifier
            // at the same time can both pass it.
            if (temp != null && temp.Id > 0 && temp.Id != facility.Id)
            {
                throw new UniqueIdentifierException("Facility Identifier must be unique.");
            }

            // The facility, its comment, its identifier and its industry code are written in one
            // transaction; any exception before Commit leaves none of them saved.
            using (ISession session = FacilityData.GetSession())
            {
                using (ITransaction trans = session.BeginTransaction())
                {
                    // IsMaster is forced to true before the save, so the branch below always runs
                    // for facilities saved through this method.
                    facility.IsMaster = true;
                    // The facility is saved first because the rows written after it need
                    // facility.Id, which is only known once a new record has been saved.
                    FacilityData.SaveOrUpdate(facility, session);
                    // Comments must hold at least one element and the first must be an
                    // AgencyFacilityCommentModel; otherwise facilityComment is null and reading
                    // Text throws.
                    var facilityComment = facility.Comments.FirstOrDefault() as AgencyFacilityCommentModel;
                    if (!string.IsNullOrWhiteSpace(facilityComment.Text))
                    {
                        facilityComment.FacilityId = facility.Id;
                        facilityComment.UserId = userId;
                        AgencyFacilityCommentData.SaveOrUpdate(facilityComment, session);
                    }
                    // Identifiers must hold at least one element, because its CountyStateFips is
                    // copied to the new identifier row.
                    if (facility.IsMaster)
                    {
                        var originalId = facility.Identifiers[0] as AgencyFacilityIdentifierModel;
                        // A new identifier row is written on every call, tagged with the fixed
                        // code "ELTATRA" and stamped with the current time.
                        var id = new AgencyFacilityIdentifierModel() {
                            FacilityId = facility.Id,
                            IdentifierText = facility.Identifier,
                            ProSysCode = "ELTATRA",
                            EffectiveDate = System.DateTime.Now,
                            CountyStateFips = originalId.CountyStateFips
                        };
                        AgencyFacilityIdentifierData.SaveOrUpdate(id, session);
                        // When both the first comment and facility.Comment are filled in, the same
                        // comment object is saved twice and ends up holding facility.Comment.
                        if (!string.IsNullOrWhiteSpace(facility.Comment))
                        {
                            facilityComment.FacilityId = facility.Id;
                            facilityComment.UserId = userId;
                            facilityComment.Text = facility.Comment;
                            AgencyFacilityCommentData.SaveOrUpdate(facilityComment, session);
                        }
                    }

                    // The industry code is only written when one is given, so a null Naics leaves
                    // any stored codes unchanged.
                    if (facility.Naics != null)
                    {
                        FacilityNaicsData.SaveOrUpdate(session, facility.Id, facility.Naics);
                    }
                    trans.Commit();
                }

            }
        }

        /// <summary>
        /// Gets the facilities by categories and years.
        /// </summary>
        /// <param name="categoryCodes">The category codes.</param>
        /// <param name="years">The years.</param>
        /// <param name="hasNullCategoryCode">if set to <c>true</c> [has null category code].</param>
        /// <param name="hasNoReportsSubmitted">if set to <c>true</c> [has no reports submitted].</param>
        /// <returns></returns>
        public List<AgencyFacilityModel> GetFacilitiesByCategoriesAndYears(string[] categoryCodes, int[] years,
                                                                          bool hasNullCategoryCode,
                                                                          bool hasNoReportsSubmitted)
        {
            // The lookups below resolve the category and status codes into display objects; they
            // make one LookupUtility call per facility.
            List<AgencyFacilityModel> facilities = FacilityData.GetFacilitiesByCategoriesAndYears(categoryCodes, years,
                                                                                                hasNullCategoryCode,
                                                                                                hasNoReportsSubmitted);

            foreach (var facility in facilities)
            {
                facility.Category = LookupUtility.Get<EpaFacilityCategory>(facility.FacilityCategory);
                facility.Status = LookupUtility.Get<EpaFacilityStatus>(facility.FacilityStatus);
            }

            return facilities;
        }

        /// <summary>
        /// Gets the agency's facility specified by the id
        /// </summary>
        /// <param name="id">Facility Id</param>
        /// <param name="isMaster">if set to <c>true</c> [is master].</param>
        /// <returns></returns>
        public FacilityModel GetFacility(int id, bool isMaster)
        {
            // The facility is always loaded as an agency model; isMaster is passed on to the data
            // layer unchanged.
            return FacilityData.GetById<AgencyFacilityModel>(id, isMaster);

        }

        /// <summary>
        /// Gets the facilities.
        /// </summary>
        /// <param name="where">The where.</param>
        /// <param name="select">The select.</param>
        /// <returns></returns>
        public List<FacilityModel> GetFacilities(System.Linq.Expressions.Expression<System.Func<AgencyFacilityModel, bool>> where, System.Linq.Expressions.Expression<System.Func<AgencyFacilityModel, AgencyFacilityModel>> select)
        {
            // Both expressions are passed on to the data layer, and the results are treated as the
            // base FacilityModel type.
            return FacilityData.Get(where, select).ToList<FacilityModel>();
        }


        /// <summary>
        /// Gets the agency facilities that are associated with this user
        /// </summary>
        /// <param name="userId">
        /// The user Id.
        /// </param>
        /// <returns>
        /// </returns>
        public List<FacilityModel> GetFacilitiesByUserId(int userId)
        {
            return FacilityData.GetUserFacilities(userId);
        }

        /// <summary>
        /// Gets the list of CurrentUserFacilities by the given userId
        /// </summary>
        /// <param name="userId">
        /// The user Id.
        /// </param>
        /// <returns>
        /// The <see cref="T:List<CurrentUserFacility>"/>.
        /// </returns>
        public List<CurrentUserFacility> GetFacilities(int userId)
        {
            // Each facility costs two more queries, one for its reports and one for the user's
            // roles on it, so the time grows with the number of facilities.
            List<FacilityModel> userFacilities = GetFacilitiesByUserId(userId);

            var currentUserFacilities = new List<CurrentUserFacility>();
            foreach (FacilityModel facility in userFacilities)
            {
                currentUserFacilities.Add(new CurrentUserFacility
                {
                    Report = FacilityData.GetReportList(facility.Id),
                    Roles = RoleData.GetFacilityRoles(userId, facility.Id),
                    FacilityIdentifier = facility.FacilityIdentifier,
                    Id = facility.Id,
                    FacName = facility.FacName
                });
            }

            return currentUserFacilities;
        }


        /// <summary>
        /// Gets the a list of users associated with the Facility Id
        /// </summary>
        /// <param name="facilityId"></param>
        /// <returns></returns>
        public List<UserModel> GetFacilityUsers(int facilityId)
        {
            var users = new List<UserModel>();

            foreach (UserModel user in UserData.GetFacilityUsers(facilityId))
            {
                // Roles are loaded for this facility only, so a user's Roles list holds just the
                // roles on facilityId.
                user.Roles = RoleData.GetFacilityRoles(user.Id, facilityId);
                user.Status = user.Status;
                users.Add(user);
            }
            return users;
        }

        /// <summary>
        /// Gets the facility emission report.
        /// </summary>
        /// <param name="facilityId">The facility id.</param>
        /// <param name="reportId">The report id.</param>
        /// <returns></returns>
        public AgencyReport GetFacilityEmissionReport(int facilityId, int reportId)
        {
            // Ids of zero or below are treated as "no report" and give null without a query.
            if (facilityId > 0 && reportId > 0)
            {
                return FacilityData.GetReport(facilityId, reportId);
            }
            return null;
        }

        /// <summary>
        /// Starts an emission report: only a report in NotStarted gets a public report row; for any
        /// other status this method does nothing.
        /// </summary>
        public void AddFacilityEmissionReport(AgencyReport report)
        {

            if (report.Status == ReportStatus.NotStarted)
            {
                using (NHibernate.ISession session = FacilityEmissionReportData.GetSession())
                {
                    using (NHibernate.ITransaction trans = session.BeginTransaction())
                    {
                        var newReport = new PublicReportModel();
                        newReport.ReportId = report.Id;

                        // The row is saved through the repository, not through the local session,
                        // so it is not clear that the transaction below covers this write.
                        FacilityEmissionReportData.SaveOrUpdate(newReport);
                        trans.Commit();
                        // The status changes only on the in-memory report after the commit; it is
                        // not saved here, so the caller has to save it.
                        report.Status = ReportStatus.InProcess;
                    }
                }

            }
        }


        #endregion
    }
}
