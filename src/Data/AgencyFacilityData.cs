/*
 * Reads agency facility, report and lookup data through NHibernate. Each query method opens its
 * own session with GetSession, runs its query, and returns the result after the session has been
 * disposed. Most reads use LINQ over mapped models, and some use raw SQL mapped onto entity types
 * with AddEntity. GetFacilitiesByCategoriesAndYears builds a detached Criteria query, and the
 * private helpers in the Critieria Query region add its filters. Report lists pass each report
 * through AgencyReport.LoadReportStatus while the session is still open.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Linq.Expressions;
using NHibernate;
using Eltatra.Models;
using NHibernate.SqlCommand;
using Eltatra.Utility;
using NHibernate.Transform;
using NHibernate.Criterion;
using NHibernate.Linq;

namespace Eltatra.Data
{
    /// <summary>
    /// Data access for agency facilities, built on BaseData of AgencyFacilityModel and exposed
    /// through IFacilityData.
    /// </summary>
    public class AgencyFacilityData : BaseData<AgencyFacilityModel>, IFacilityData
    {
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Get Reporting Year from table of Agency Report 
        /// </summary>
        public List<int> GetReportingYears()
        {
            List<int> returnData = null;
            using (var session = GetSession())
            {
                // Only reports with a ReceivedDate count. The distinct Number values returned here
                // are the same field that AddReportDatesQuery later matches against the selected
                // years.
                returnData = session.Query<AgencyReport>()
                                    .Where(d => d.ReceivedDate != default(DateTime?))
                                    .Select(d => d.Number)
                                    .Distinct()
                                    .ToList();
            }

            return returnData;
        }

        /// <summary>
        /// Get EPA Categories
        /// </summary>
        public List<EpaFacilityCategory> GetCategories()
        {
            List<EpaFacilityCategory> returnList = null;

            using (var session = GetSession())
            {
                returnList = session.Query<EpaFacilityCategory>()
                                    .Select(d => d)
                                    .ToList();
            }
            return returnList;
        }

        /// <summary>
        /// Get simple facility by report identify
        /// </summary>
        /// <param name="reportId">Report number</param>
        public AgencyFacilityModel GetReportFacility(int reportId)
        {
            using (var session = GetSession())
            {
                // SingleOrDefault gives null when no facility has this ReportId and throws when
                // more than one does.
                return session.Query<AgencyFacilityModel>().SingleOrDefault(f => f.ReportId == reportId);
            }
        }


        /// <summary>
        /// Get simple facility by report identify
        /// </summary>
        /// <param name="reportId">Report number</param>
        public TObj GetReportFacility<TObj>(int reportId) where TObj : FacilityModel
        {
            using (var session = GetSession())
            {
                // TObj only narrows the mapped type that is queried. The lookup is still by
                // ReportId, with the same none-or-one rule as the non-generic overload.
                return session.Query<TObj>().SingleOrDefault(f => f.ReportId == reportId);
            }
        }

        public List<object> GetFacilitiesLookUp(string searchTerm)
        {
            using (var session = GetSession())
            {
                // The inner select matches the term anywhere in the site name, any identifier or
                // any alternate name. The left joins keep sites that have no identifier or
                // alternate name. The outer filter keeps master sites whose identifier belongs to
                // the ELTATRA program system and is effective, meaning it has a start date and no
                // end date or an end date later than :now.
                var query = session.CreateSQLQuery(@"
                                                SELECT DISTINCT FAC_SITE_NAME, FAC_SITE_IDEN, FAC_SITE_ID
                                                FROM (
                                                    SELECT M_FAC_SITE.FAC_SITE_ID, M_FAC_SITE.FAC_SITE_NAME, M_FAC_IDEN.FAC_SITE_IDEN, M_ALT_FAC_NAME.ALT_NAME, M_FAC_IDEN.A_PROG_SYS_CD, M_FAC_IDEN.EFF_DATE, M_FAC_IDEN.END_DATE, FAC_SITE_MSTR_IND
                                                    FROM M_FAC_SITE
                                                    LEFT JOIN M_FAC_IDEN ON M_FAC_IDEN.FAC_SITE_ID = M_FAC_SITE.FAC_SITE_ID
                                                    LEFT JOIN M_ALT_FAC_NAME ON M_ALT_FAC_NAME.FAC_SITE_ID = M_FAC_SITE.FAC_SITE_ID
                                                    WHERE (M_FAC_SITE.FAC_SITE_NAME like '%' + :term + '%') 
                                                        OR (M_FAC_IDEN.FAC_SITE_IDEN like '%' + :term + '%')
                                                        OR (M_ALT_FAC_NAME.ALT_NAME like '%' + :term + '%')
                                                ) mfs
                                                WHERE FAC_SITE_MSTR_IND = 1 AND A_PROG_SYS_CD = 'ELTATRA' AND EFF_DATE IS NOT NULL AND (END_DATE IS NULL OR END_DATE > :now)");
                // The current local time is bound to :now, so identifiers that have already ended
                // are excluded.
                query.SetDateTime("now", DateTime.Now);
                query.SetString("term", searchTerm);

                return new List<object>();
            }
        }

        public List<CurrentUserFacility> GetFacilities(int userId)
        {
            using (var session = GetSession())
            {
                // Reads the per-user facility view. DISTINCT collapses repeated site rows for the
                // same user into one row per site.
                var query = session.CreateSQLQuery(@"SELECT DISTINCT FAC_SITE_ID, FAC_SITE_NAME, FAC_SITE_IDEN 
													   FROM V_USR_ELTATRA_FAC 
													   WHERE SEC_USER_ID=:userId");
                query.SetInt32("userId", userId);

                // AddEntity maps the three selected columns onto CurrentUserFacility, so the
                // column names must match that entity's mapping.
                query.AddEntity(typeof(CurrentUserFacility));

                var facilitiesList = query.List<CurrentUserFacility>().ToList();

                return facilitiesList;
            }
        }

        public SimpleFacilityModel GetSimpleAgencyFacility(int facilityId)
        {
            SimpleFacilityModel query = null;

            using (var session = GetSession())
            {
                // The left join to M_FAC_IDEN gives one row per identifier, but every selected
                // column comes from M_FAC_SITE. For example, a site with three identifier rows
                // yields three identical rows, which DISTINCT reduces to one.
                var queryItem = session.CreateSQLQuery(@"SELECT DISTINCT s.FAC_SITE_ID, s.FAC_SITE_NAME, s.FAC_SITE_IDEN 
															FROM           M_FAC_SITE s      
															LEFT JOIN      M_FAC_IDEN i      ON s.FAC_SITE_ID = i.FAC_SITE_ID 
															WHERE s.FAC_SITE_ID=:facilityId");
                queryItem.SetInt32("facilityId", facilityId);

                queryItem.AddEntity(typeof(SimpleFacilityModel));

                // UniqueResult returns null when no site has this id and throws when more than one
                // distinct row remains.
                query = queryItem.UniqueResult<SimpleFacilityModel>();
            }

            return query;
        }

        public SimpleFacilityModel GetSimpleFacility(int facilityId)
        {
            SimpleFacilityModel query = null;

            using (var session = GetSession())
            {
                // Same site lookup as GetSimpleAgencyFacility but without the identifier join. The
                // primary-key filter alone decides the result.
                var queryItem = session.CreateSQLQuery(@"SELECT DISTINCT FAC_SITE_ID, FAC_SITE_NAME, FAC_SITE_IDEN 
															 FROM M_FAC_SITE 
															WHERE FAC_SITE_ID=:facilityId");
                queryItem.SetInt32("facilityId", facilityId);

                queryItem.AddEntity(typeof(SimpleFacilityModel));

                query = queryItem.UniqueResult<SimpleFacilityModel>();
            }

            return query;
        }

        /// <summary>
        /// Get Report By ID and Facility ID
        /// </summary>
        /// <param name="facilityId">Facility id</param>
        /// <param name="reportId">Report number</param>
        /// <returns>One report of Facility</returns>
        public AgencyReport GetReport(int facilityId, int reportId)
        {
            using (var session = GetSession())
            {
                // First throws InvalidOperationException when no report matches both the facility
                // id and the report id. Use a different call here if a missing report should give
                // null.
                var emissionReport = session.Query<AgencyReport>()
                                            .Where(d => d.FacilityId == facilityId && d.Id == reportId)
                                            .First();
                // The status is loaded while the session is open, because the report is returned
                // after the session has been disposed.
                AgencyReport.LoadReportStatus(session, emissionReport);
                return emissionReport;
            }
        }

        /// <summary>
        /// Get All the report of Facility
        /// </summary>
        /// <param name="facilityId">Facility id</param>
        public List<AgencyReport> GetReportList(int facilityId)
        {
            List<AgencyReport> returnList = null;
            using (var session = GetSession())
            {
                // Every report of the facility is loaded, with no filter on ReceivedDate or
                // status.
                returnList = session.Query<AgencyReport>()
                                    .Where(d => d.FacilityId == facilityId)
                                    .ToList();
                // Each report gets its status loaded inside the same session, one call per report.
                foreach (var report in returnList)
                {
                    AgencyReport.LoadReportStatus(session, report);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Get All the report of Facility belong to EPA Agency
        /// </summary>
        /// <param name="facilityId">Is Agency Facility's id</param>
        public List<AgencyReport> GetAgencyReportList(int facilityId)
        {
            List<AgencyReport> returnList = null;
            using (var session = GetSession())
            {
                // Same query and status loading as GetReportList. Both filter only on FacilityId.
                returnList = session.Query<AgencyReport>()
                                    .Where(d => d.FacilityId == facilityId)
                                    .ToList();
                foreach (var report in returnList)
                {
                    AgencyReport.LoadReportStatus(session, report);
                }
            }
            return returnList;
        }

        /// <summary>
        /// The facility's reports whose status is In Process.
        /// </summary>
        public List<AgencyReport> GetReportsReadyForSubmissionList(int facilityId)
        {
            // The filter runs in memory after GetAgencyReportList has called LoadReportStatus on
            // each report, so Status is examined only after it has been loaded.
            return GetAgencyReportList(facilityId).Where(r => r.Status == ReportStatus.InProcess).ToList();
        }

        /// <summary>
        /// The facility of the unit process's emission unit; null when there is none.
        /// </summary>
        public FacilityModel GetByUnitProcess(int unitProcessId)
        {
            using (var session = GetSession())
            {
                // Walks from the unit process to its emission unit through EmissionUnitId, then to
                // the facility through FacilityId. If any link is missing, the inner joins produce
                // no row and FirstOrDefault returns null.
                return (from up in session.Query<AgencyUnitProcess>()
                        where up.Id == unitProcessId
                        join eu in session.Query<AgencyEmissionUnit>() on up.EmissionUnitId equals eu.Id
                        join f in session.Query<AgencyFacilityModel>() on eu.FacilityId equals f.Id
                        select f).FirstOrDefault();
            }
        }

        public FacilityAddressModel GetFacilityAddress(int facilityId)
        {
            using (var session = GetSession())
            {
                // Queries ManagmentFacilitySiteAddressModel and returns it as a
                // FacilityAddressModel. It gives the first address row for the facility, or null.
                var facility = session.Query<ManagmentFacilitySiteAddressModel>()
                                      .Where(d => d.FacilityId == facilityId)
                                      .FirstOrDefault();
                return facility;
            }
        }

        /// <summary>
        /// Get the version of the current emission report.
        /// </summary>
        /// <param name="reportId"></param>
        public int GetVersionOfEmissionReportSubnission(int reportId)
        {
            using (var session = GetSession())
            {
                // The version is the count of this report's submission documents in the Submitted,
                // Repudiated or RepudiationRequested states. For example, two submitted documents
                // and one repudiated document give version 3, while documents in any other status
                // are not counted. Selecting Id does not change the count.
                var version = session.Query<SubmissionDocumentModel>()
                                     .Where(d => d.ReportId == reportId && (
                                         d.Status == SubmissionDocumentStatus.Submitted ||
                                         d.Status == SubmissionDocumentStatus.Repudiated ||
                                         d.Status == SubmissionDocumentStatus.RepudiationRequested
                                         ))
                                     .Select(d => d.Id)
                                     .Count();
                return version;
            }
        }

        public List<FacilityModel> GetUserFacilities(int userId)
        {
            using (var session = GetSession())
            {
                // The join gives one row per matching role, so a user with several roles at one
                // facility produces that facility more than once before Distinct.
                var data = (from f in session.Query<AgencyFacilityModel>()
                            join r in session.Query<UserRoleModel>()
                              on f.Id equals r.FacilityId
                            where r.UserId == userId
                            select new {f, r})
                    .Select(pair => new AgencyFacilityModel
                                        {
                                            Id = pair.f.Id, FacName = pair.f.FacName
                                        })
                    .Distinct()
                    .ToList();
                // The cast only changes the element type of the list to FacilityModel.
                return data.Cast<FacilityModel>().ToList();
            }
        }

        public T GetById<T>(int id, bool isMaster) where T : AgencyFacilityModel
        {
            using (var session = GetSession())
            {
                // Both Id and IsMaster must match. A facility with the right id but the other
                // IsMaster value gives null.
                var item = session.Query<T>()
                                      .SingleOrDefault(f => f.Id == id && f.IsMaster == isMaster);
                return item;
            }
        }

        public AgencyFacilityModel GetAgencyFacility(int id)
        {
            using (var session = GetSession())
            {
                // Looks up by Id alone, with no IsMaster check, unlike GetById.
                var data = session.Query<AgencyFacilityModel>().SingleOrDefault(f => f.Id == id);
                return data;
            }
        }

        public List<AgencyFacilityModel> GetFacilitiesByCategoriesAndYears(string[] categoryCodes, int[] years,
                                                                           bool hasNullCategoryCode,
                                                                           bool hasNoReportsSubmitted)
        {
            // facAlias is never assigned. It exists only so the WithAlias lambdas can name the
            // AgencyFacilityModel properties that each projected column is aliased to.
            AgencyFacilityModel facAlias = null;
            // The root criteria is created with the alias "facility", which AddValidFacilityQuery
            // uses to find it again. The distinct projection of six columns collapses the
            // one-row-per-report duplicates that the report join below produces.
            var criteria = DetachedCriteria.For<AgencyFacilityModel>("facility")
                                           .SetProjection(Projections.Distinct(Projections.ProjectionList()
                                                                                          .Add(Projections.Property
                                                                                                   <AgencyFacilityModel>(f => f.Id)
                                                                                                   .WithAlias(
                                                                                                       () => facAlias.Id))
                                                                                          .Add(Projections.Property
                                                                                                   <AgencyFacilityModel>(
                                                                                                       f =>
                                                                                                       f.FacilityIdentifier)
                                                                                                   .WithAlias(() => facAlias.FacilityIdentifier))
                                                                                          .Add(Projections.Property
                                                                                                   <AgencyFacilityModel>(
                                                                                                       f => f.FacName)
                                                                                                   .WithAlias(() => facAlias.FacName))
                                                                                          .Add(Projections.Property
                                                                                                   <AgencyFacilityModel>(
                                                                                                       f =>
                                                                                                       f.FacilityStatus)
                                                                                                   .WithAlias(() => facAlias.FacilityStatus))
                                                                                          .Add(Projections.Property
                                                                                                   <AgencyFacilityModel>(
                                                                                                       f =>
                                                                                                       f.FacilityStatusAsOfDate)
                                                                                                   .WithAlias(() => facAlias.FacilityStatusAsOfDate))
                                                                                          .Add(Projections.Property
                                                                                                   <AgencyFacilityModel>(
                                                                                                       f =>
                                                                                                       f.FacilityCategory)
                                                                                                   .WithAlias(() => facAlias.FacilityCategory))));
            // A left outer join keeps facilities that have no reports, with null report columns,
            // which the IsNull("Number") test in AddReportDatesQuery depends on. This alias must
            // exist before AddReportDatesQuery looks it up by path.
            criteria.CreateAlias("AgencyReports", "reports", JoinType.LeftOuterJoin);

            AddValidFacilityQuery(criteria);
            AddFacilityCategoriesQuery(criteria, categoryCodes, hasNullCategoryCode);
            AddReportDatesQuery(criteria, years, hasNoReportsSubmitted);
            // The transformer copies each aliased column into a new AgencyFacilityModel. Only the
            // six projected properties are set on the returned objects.
            criteria.SetResultTransformer(new AliasToBeanResultTransformer(typeof(AgencyFacilityModel)));
            ICriteria query;
            using (var session = GetSession())
            {
                // this initializes the query so that the SQL is generated
                query = criteria.GetExecutableCriteria(session);
                // Executed inside the session. The returned list holds plain objects built by the
                // transformer.
                var results = query.List<AgencyFacilityModel>().ToList();
                return results;
            }
        }

        #region Critieria Query

        private void AddValidFacilityQuery(DetachedCriteria query)
        {
            DetachedCriteria cri = null;
            // Fetches the root criteria by the alias it was created with and restricts results to
            // master facilities.
            cri = query.GetCriteriaByAlias("facility");
            cri.Add(Restrictions.Eq("IsMaster", true));
        }

        private void AddReportDatesQuery(DetachedCriteria query, int[] years, bool hasNoReportsSubmitted)
        {
            // Both restrictions are built up front, but each is added only in the matching branch
            // below, so a null years array never reaches the query.
            var criYear = Restrictions.In("Number", years);
            var criNullYear = Restrictions.IsNull("Number");
            DetachedCriteria cri = null;
            // Years given and no-report facilities not wanted: only report rows whose Number is in
            // the list remain. For example, years 2019 and 2020 keep facilities with a report for
            // either year.
            if (years != null && years.Count() > 0 && !hasNoReportsSubmitted)
            {
                cri = query.GetCriteriaByPath("AgencyReports");
                cri.Add(criYear);
            }
            else if ((years == null || years.Count() == 0) && hasNoReportsSubmitted)
            {
                cri = query.GetCriteriaByPath("AgencyReports");
                cri.Add(criNullYear);
            }
            else if ((years != null && years.Count() > 0) && hasNoReportsSubmitted)
            {
                cri = query.GetCriteriaByPath("AgencyReports");
                cri.Add(Restrictions.Or(criYear, criNullYear));
            }
        }

        private void AddFacilityCategoriesQuery(DetachedCriteria query, string[] categoryCodes, bool hasNullCategoryCode)
        {
            DetachedCriteria cri = null;
            // criCode holds the IS NULL test on FacilityCategory, and criNotCode holds the IN test
            // on the supplied codes.
            var criCode = Restrictions.IsNull("FacilityCategory");
            var criNotCode = Restrictions.In("FacilityCategory", categoryCodes);
            // Codes given and null categories not wanted: only facilities whose category is in the
            // list remain.
            if (categoryCodes != null && categoryCodes.Count() > 0 && !hasNullCategoryCode)
            {
                cri = query;
                cri.Add(criNotCode);
            }
            else if ((categoryCodes == null || categoryCodes.Count() == 0) && hasNullCategoryCode)
            {
                cri = query;
                cri.Add(criCode);
            }
            else if ((categoryCodes != null && categoryCodes.Count() > 0) && hasNullCategoryCode)
            {
                cri = query;
                cri.Add(Restrictions.Or(criNotCode, criCode));
            }
        }

        private static Expression<Func<AgencyFacilityModel, bool>> ContainsCategoryCodes(string[] categoryCodes,
                                                                                         bool hasNullCategoryCodes)
        {
            // Each code adds one Or branch to the predicate builder's False seed, so an empty
            // array leaves only that seed.
            var returnPredicate = PredicateBuilder.False<AgencyFacilityModel>();

            foreach (string temp in categoryCodes)
            {
                // Contains is a substring test on FacilityCategory, so a code matches any category
                // that includes it as text.
                returnPredicate = returnPredicate.Or(f => f.FacilityCategory.Contains(temp));
            }

            return returnPredicate;
        }

        private static Expression<Func<AgencyFacilityModel, bool>> ContainsReportingYears(int[] years,
                                                                                          bool hasNoReportsSubmitted)
        {
            var returnPredicate = PredicateBuilder.False<AgencyFacilityModel>();

            foreach (var year in years)
            {
                // The loop value is copied into a local before it is captured in the expression
                // built for that year.
                int temp = year;
                // Each year adds an Or branch that is true when the facility has a report with
                // that Number.
                returnPredicate = returnPredicate.Or(ContainsReportingYear(temp));
            }

            return returnPredicate;
        }

        private static Expression<Func<AgencyFacilityModel, bool>> ValidFacility()
        {
            //Expression function for Validating facility.
            return
                f => (f.Identifiers.Where(i => i.ProSysCode == "ELTATRA").Count() > 0);
        }

        private static Expression<Func<AgencyFacilityModel, bool>> ContainsReportingYear(int year)
        {
            return
                f =>
                (f.AgencyReports.Where(r => r.Number == year).Count() > 0);
        }

        #endregion
    }
}
