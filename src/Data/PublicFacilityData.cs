/*
 * Reads facility, report and submission data through NHibernate sessions from GetSession, mixing
 * LINQ queries, native SQL and criteria queries. Most methods open a session in a using block, run
 * one query and return a materialized result before the session is disposed. Report methods call
 * AgencyReport.LoadReportStatus on that same session for each report before it closes. The
 * filtered facility search first builds a detached criteria with two joins, lets three private
 * helpers add identifier, category and report-number restrictions, and only then binds it to a
 * session. The two SimpleFacilityModel lookups map native SQL rows onto that entity and expect at
 * most one row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Spring.Data.NHibernate;
using Eltatra.Models;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;
using Eltatra.Utility;

namespace Eltatra.Data
{
	/// <summary>
	/// Implements IFacilityData over BaseData&lt;FacilityModel&gt;, whose GetSession and GetSingle
	/// these methods use.
	/// </summary>
	public class PublicFacilityData : BaseData<FacilityModel>, IFacilityData
	{
		public override void Init() {
			base.Init();
		}

        /// <summary>
        /// Returns each distinct report Number among reports with a received date. ToList yields an
        /// empty list, not null, when no report qualifies. There is no OrderBy, so the order is
        /// whatever the database returns.
        /// </summary>
        public List<int> GetReportingYears()
		{
			List<int> years = null;

			using (ISession session = GetSession())
			{
				years = session.Query<AgencyReport>()
							.Where(d => d.ReceivedDate != null)
							.Select(d => d.Number)
							.Distinct()
							.ToList();

			}

			return years;
		}

		/// <summary>
		/// Loads every EpaFacilityCategory; the identity Select leaves the rows unchanged.
		/// </summary>
		public List<EpaFacilityCategory> GetCategories()
		{
			List<EpaFacilityCategory> categories = null;

			using (ISession session = GetSession())
			{
				categories = session.Query<EpaFacilityCategory>()
									.Select(x => x)
									.ToList();
			}

			return categories;
		}

		/// <summary>
		/// Matches on both id and master flag, so a facility with the same id but the other flag is
		/// not returned. SingleOrDefault gives null for no match and throws if more than one row
		/// matches.
		/// </summary>
		public T GetById<T>(int id, bool isMaster) 
            where T : AgencyFacilityModel 
        {
            return GetSession().Query<T>().SingleOrDefault(f => f.Id == id && f.IsMaster == isMaster);
		}

        public T GetReportFacility<T>(int reportId)
            where T : FacilityModel
        {
            // Matches the facility's ReportId to the public report's Id, then filters on the
            // public report's ReportId. Returns the first match, or null if there is none. Both
            // queries run on one session, which the data object holds while the query runs.
            var session = GetSession();
            return session.Query<T>()
                    .Join(session.Query<PublicReportModel>(),
                    d => d.ReportId,
                    pRpt => pRpt.Id,
                    (d, pRpt) => new { d, pRpt })
                    .Where(h => h.pRpt.ReportId == reportId)
                    .Select(h => h.d).FirstOrDefault();
        }

        /// <summary>
        /// Facilities the user holds at least one role on, found by joining each facility to the
        /// user-role rows on the facility id.
        /// </summary>
        public List<FacilityModel> GetUserFacilities(int userId)
        {
            using (ISession session = GetSession())
            {
				var results = 
                    session.Query<AgencyFacilityModel>()
					.Join( session.Query<UserRoleModel>(),
					     f => f.Id,
					     r => r.FacilityId,
					    (f, r) => new { f, r })
                    .Where(h => h.r.UserId == userId)
					.Select(h => h.f);
				// A user with two roles at the same facility yields two joined rows for it;
				// Distinct collapses them to one. ToList<FacilityModel> returns the agency
				// facilities typed as their base model.
				return results.Distinct<AgencyFacilityModel>().ToList<FacilityModel>();
            }   
        }

		public List<object> GetFacilitiesLookUp(string searchTerm)
		{
			using (ISession session = GetSession()) {
				ISQLQuery query = session.CreateSQLQuery(@"
							SELECT DISTINCT FAC_SITE_NAME, FAC_SITE_IDEN, M_FAC_SITE_ID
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

				query.SetString("term", searchTerm);
				query.SetDateTime("now", DateTime.Now);

				return new List<object>();
			}
		}
		

        /// <summary>
        /// Facility id, name and active ELTATRA identifier from native SQL; null when no row
        /// matches.
        /// </summary>
        public SimpleFacilityModel GetSimpleAgencyFacility(int facilityId)
        {
            SimpleFacilityModel facility = null;

            using (ISession session = GetSession())
            {
                // The WHERE conditions on i discard rows where the left join found no identifier.
                // A facility without a ELTATRA identifier that is active today yields null.
                ISQLQuery query = session.CreateSQLQuery(@"SELECT DISTINCT s.FAC_SITE_ID, s.FAC_SITE_NAME, i.FAC_SITE_IDEN 
																FROM           M_FAC_SITE s      
																LEFT JOIN      M_FAC_IDEN i      ON s.FAC_SITE_ID = i.FAC_SITE_ID 
																WHERE          i.A_PROG_SYS_CD = 'ELTATRA'
																				AND        i.EFF_DATE <= GETDATE()
																				AND        (i.END_DATE IS NULL OR i.END_DATE >= GETDATE())
																				AND		   s.FAC_SITE_ID=:facilityId");
                query.SetInt32("facilityId", facilityId);
                // AddEntity builds SimpleFacilityModel objects from the row columns, so the
                // selected column names have to match that entity's mapping.
                query.AddEntity(typeof(SimpleFacilityModel));
                // DISTINCT merges identical rows, but UniqueResult throws if more than one
                // distinct row remains, for example with several active ELTATRA identifiers.
                facility = query.UniqueResult<SimpleFacilityModel>();
            }
            return facility;
        }


        /// <summary>
        /// Unlike GetSimpleAgencyFacility, applies no identifier or date filter and reads all three
        /// columns from M_FAC_SITE alone. Null when no site has the id, and UniqueResult throws if
        /// more than one distinct row comes back.
        /// </summary>
        public SimpleFacilityModel GetSimpleFacility(int facilityId)
        {
            SimpleFacilityModel facility = null;

            using (ISession session = GetSession())
            {
                ISQLQuery query = session.CreateSQLQuery(@"SELECT DISTINCT FAC_SITE_ID, FAC_SITE_NAME, FAC_SITE_IDEN 
																 FROM M_FAC_SITE 
																WHERE FAC_SITE_ID=:facilityId");
                query.SetInt32("facilityId", facilityId);
                query.AddEntity(typeof(SimpleFacilityModel));
                facility = query.UniqueResult<SimpleFacilityModel>();
            }
            return facility;
        }

        public AgencyReport GetReport(int facilityId, int reportId)
        {
            using (ISession session = GetSession())
            {
                var models = from d in session.Query<AgencyReport>()
                             where d.FacilityId == facilityId && d.Id == reportId
                             select d;
                // First throws InvalidOperationException when no report has this id under this
                // facility, so a missing report is an exception here, not null.
                AgencyReport reportModel = models.First();

                // Runs while the session is still open, since the using block disposes it after
                // the return.
                AgencyReport.LoadReportStatus(session, reportModel);

                return reportModel;
            }
        }     		

        /// <summary>
        /// Only published reports (IsPublished == 1) of the facility, each with its status loaded
        /// and its matching public report attached.
        /// </summary>
        public List<AgencyReport> GetReportList(int facilityId)
        {
            List<AgencyReport> models = null;

            using (ISession session = GetSession())
            {
                models = session.Query<AgencyReport>().Where(d => d.FacilityId == facilityId && d.IsPublished == 1).ToList();              

                foreach (AgencyReport reportModel in models)
                {
                    //bring in published report status
                    AgencyReport.LoadReportStatus(session, reportModel);

                    // Looks up the public report whose ReportId is this report's Id; the result is
                    // stored on the report object returned to the caller.
                    reportModel.PublicReport = this.GetSingle<PublicReportModel>(x => x.ReportId == reportModel.Id);
                }
            }

            return models;
        }

        public List<AgencyReport> GetReportsReadyForSubmissionList(int facilityId)
        {
            List<AgencyReport> models = null;

            using (ISession session = GetSession())
            {
                // The inner join keeps only published reports that have a public report marked
                // ready; a report with no public report row is left out.
                models = (from d in session.Query<AgencyReport>()
                          join pr in session.Query<PublicReportModel>() on d.Id equals pr.ReportId
                          where (d.FacilityId == facilityId && d.IsPublished == 1)
                          where (pr.IsReady == true)
                          select d).ToList();

                foreach (AgencyReport reportModel in models)
                {
                    //bring in published report status
                    AgencyReport.LoadReportStatus(session, reportModel);
                }

            }

            return models;
        }


        /// <summary>
        /// Same as GetReportList without the published filter and without attaching public reports,
        /// so drafts are included.
        /// </summary>
        public List<AgencyReport> GetAgencyReportList(int facilityId)
        {
            List<AgencyReport> models = null;

            using (ISession session = GetSession())
            {
                models = session.Query<AgencyReport>().Where(d => d.FacilityId == facilityId).ToList();                              

                foreach (AgencyReport model in models)
                {
                    //bring in published report status
                    AgencyReport.LoadReportStatus(session, model);
                }

            }

            return models;
        }

        /// <summary>
        /// The facility of the unit process's emission unit; null when there is none.
        /// </summary>
        public FacilityModel GetByUnitProcess(int unitProcessId)
        {
            using (ISession session = GetSession())
            {
                return (from up in session.Query<PublicUnitProcess>()
                        where up.Id == unitProcessId
                        join eu in session.Query<PublicEmissionUnit>() on up.EmissionUnitId equals eu.Id
                        join f in session.Query<PublicFacilityModel>() on eu.FacilityId equals f.Id
                        select f).FirstOrDefault();
            }
        }

        public FacilityAddressModel GetFacilityAddress(int facilityId)
        {
            using (ISession session = GetSession())
            {
                // The first address row for the facility, or null when there is none; the
                // managment address model is returned as its FacilityAddressModel base.
                ManagmentFacilitySiteAddressModel address = session.Query<ManagmentFacilitySiteAddressModel>().Where(d => d.FacilityId == facilityId).FirstOrDefault();
                return address;
            }            
        }

		public int GetVersionOfEmissionReportSubnission(int reportId)
		{
			using (ISession session = GetSession()) {
				// Counts the report's submission documents in the Submitted, Repudiated or
				// RepudiationRequested states. With two Submitted and one Repudiated document the
				// result is 3; documents in any other status add nothing.
				return session.Query<SubmissionDocumentModel>().Where(d => d.ReportId == reportId && (d.Status == SubmissionDocumentStatus.Submitted || d.Status == SubmissionDocumentStatus.Repudiated || d.Status == SubmissionDocumentStatus.RepudiationRequested)).Select(d => d.Id).Count();
			}
		}

        /// <summary>
        /// Gets an AgencyFacilityModel based on id
        /// </summary>
        /// <param name="id"></param>
        /// <returns>an AgencyFacilityModel</returns>
        public AgencyFacilityModel GetAgencyFacility(int id)
        {
            using (ISession session = GetSession())
            {
                // Null when no facility has this id; SingleOrDefault throws if more than one does.
                return session.Query<AgencyFacilityModel>().SingleOrDefault(f => f.Id == id);
            }
        }

        /// <summary>
        /// Facility search filtered by category codes and report numbers. Each flag widens its
        /// filter to also accept rows with no value: no category, or no matched report. With empty
        /// arrays and both flags false, only the identifier validity checks apply.
        /// </summary>
        public List<AgencyFacilityModel> GetFacilitiesByCategoriesAndYears(string[] categoryCodes, int[] years, bool hasNullCategoryCode, bool hasNoReportsSubmitted)
        {
            // The criteria is detached, so it is built without a session and bound to one only
            // when it runs.
            var query = DetachedCriteria.For<AgencyFacilityModel>("facility");
            
            AgencyFacilityModel facAlias = null;
            // Projects five columns with Distinct, because the joins to identifiers and reports
            // repeat a facility once per joined row. Each projection is aliased to the matching
            // property name so the transformer can fill it.
            query.SetProjection(Projections.Distinct(Projections.ProjectionList()
					.Add(Projections.Property<AgencyFacilityModel>(f => f.Id).WithAlias(() => facAlias.Id))
					.Add(Projections.Property<AgencyFacilityModel>(f => f.FacName).WithAlias(() => facAlias.FacName))
					.Add(Projections.Property<AgencyFacilityModel>(f => f.FacilityStatus).WithAlias(() => facAlias.FacilityStatus))
					.Add(Projections.Property<AgencyFacilityModel>(f => f.FacilityStatusAsOfDate).WithAlias(() => facAlias.FacilityStatusAsOfDate))
					.Add(Projections.Property<AgencyFacilityModel>(f => f.FacilityCategory).WithAlias(() => facAlias.FacilityCategory))
				));
            
            // Inner join: a facility appears only if at least one identifier passes the
            // restrictions AddValidFacilityQuery puts on this join.
            query.CreateAlias("Identifiers", "identifiers", NHibernate.SqlCommand.JoinType.InnerJoin);
            // Left outer join keeps facilities with no reports, whose report columns come back
            // null; the no-reports filter depends on that null.
            query.CreateAlias("AgencyReports", "reports", NHibernate.SqlCommand.JoinType.LeftOuterJoin);

            // The helpers find the join sub-criteria by path, so the two aliases above must be
            // created before these calls.
            AddValidFacilityQuery(query);
            AddFacilityCategoriesQuery(query, categoryCodes, hasNullCategoryCode);
            AddReportDatesQuery(query, years, hasNoReportsSubmitted);
            
            // AliasToBean creates each result as a new AgencyFacilityModel with only the five
            // projected properties set; other properties keep their defaults.
            query.SetResultTransformer(Transformers.AliasToBean(typeof(AgencyFacilityModel)));
            using (ISession session = GetSession())
            {
                return query.GetExecutableCriteria(session).List<AgencyFacilityModel>().ToList<AgencyFacilityModel>();
            }
        }

        /// <summary>
        /// Restricts the identifier join. Because that join is inner, a facility with no identifier
        /// passing these checks drops out of the search.
        /// </summary>
        private void AddValidFacilityQuery(DetachedCriteria query) 
        {
            DetachedCriteria identifiers = null;
            //basic facility validity checks
            identifiers = query.GetCriteriaByPath("Identifiers");
            // An identifier still counts when it has no end date or its end date is now or later.
            identifiers.Add(
                Restrictions.Or(
                    Restrictions.IsNull("EndDate"), 
                    Restrictions.Ge("EndDate", DateTime.Now)));
            identifiers.Add(
                Restrictions.Or(
                    Restrictions.IsNotNull("EffectiveDate"),
                    Restrictions.Le("EffectiveDate", DateTime.Now)));
            // Only identifiers of the ELTATRA program system are considered.
            identifiers.Add(Restrictions.Eq("ProSysCode", "ELTATRA"));
        }

        /// <summary>
        /// Picks one of three report restrictions from whether years has entries and whether
        /// hasNoReportsSubmitted is set; with no years and the flag off, no report restriction is
        /// added.
        /// </summary>
        private void AddReportDatesQuery(DetachedCriteria query, int[] years, bool hasNoReportsSubmitted)
        {
            DetachedCriteria reports = null;

            // Built before any branch is chosen, so a null array is replaced by an empty one here.
            ICriterion yearCriteria = Restrictions.In("Number", years ?? new int[0]);
            ICriterion yearNullCriteria = Restrictions.IsNull("Number");


            // With years {1, 2} and the flag off, only facilities with a report whose Number is 1
            // or 2 remain.
            if (years != null && years.Count() > 0 && !hasNoReportsSubmitted)  //Submitted filter
            {
                reports = query.GetCriteriaByPath("AgencyReports");
                reports.Add(yearCriteria);
            }
            else if ((years == null || years.Count() == 0) && hasNoReportsSubmitted)  //No Reports filter
            {
                reports = query.GetCriteriaByPath("AgencyReports");
                // IsNull on Number matches the null row the left join produces for a facility
                // without reports.
                reports.Add(yearNullCriteria);
            }
            else if (years != null && years.Count() > 0 && hasNoReportsSubmitted)  //Submitted and No Reports
            {
                reports = query.GetCriteriaByPath("AgencyReports");
                // With years {1, 2} and the flag on, a facility passes with a report numbered 1 or
                // 2, or with no report at all.
                reports.Add(Restrictions.Or(yearCriteria, yearNullCriteria));
                
            }
        }

        /// <summary>
        /// Same three-way choice as AddReportDatesQuery, for category codes and
        /// hasNullCategoryCode; with no codes and the flag off, categories are not filtered.
        /// </summary>
        private void AddFacilityCategoriesQuery(DetachedCriteria query, string[] categoryCodes, bool hasNullCategoryCode)
        {
            DetachedCriteria reports = null;

            ICriterion byCategoryCodeNullCriteria = Restrictions.IsNull("FacilityCategory");
            ICriterion byCategoryCodeMatchCriteria = Restrictions.In("FacilityCategory", categoryCodes);


            if (categoryCodes != null && categoryCodes.Count() > 0 && !hasNullCategoryCode) //filter by code(s) not nula
            {
                // The restriction goes on the root facility criteria, not on a join, since
                // FacilityCategory is a facility property.
                reports = query;
                reports.Add(byCategoryCodeMatchCriteria);
            }
            else if ((categoryCodes == null || categoryCodes.Count() == 0) && hasNullCategoryCode) //filter by nulla
            {
                reports = query;
                reports.Add(byCategoryCodeNullCriteria);
            }
            else if (categoryCodes != null && categoryCodes.Count() > 0 && hasNullCategoryCode) //filter by code(s) and nulla
            {
                reports = query;
                // With codes {A} and the flag on, a facility passes when its category is A or it
                // has no category.
                reports.Add(Restrictions.Or(byCategoryCodeMatchCriteria, byCategoryCodeNullCriteria));
            }
        }
        

        private static Expression<Func<AgencyFacilityModel, bool>> ContainsCategoryCodes(string[] categoryCodes, bool hasNullCategoryCodes) 
        {
            var predicate = PredicateBuilder.False<AgencyFacilityModel>();

            foreach (string temp in categoryCodes) {
                predicate = predicate.Or(f => f.FacilityCategory.Contains(temp));
            }

            return predicate;
        }

        private static Expression<Func<AgencyFacilityModel, bool>> ContainsReportingYears(int[] years, bool hasNoReportsSubmitted) 
        {
            var predicate = PredicateBuilder.False<AgencyFacilityModel>();

            foreach (int year in years) 
            {
                int temp = year;
                predicate = predicate.Or(ContainsReportingYear(temp));
            }

            return predicate;
        }

        private static Expression<Func<AgencyFacilityModel, bool>> ValidFacility() 
        {
            // True when the facility has at least one ELTATRA identifier, with no date checks.
            return f => f.Identifiers.Where(i => i.ProSysCode == "ELTATRA").Count() > 0;
        }        

        private static Expression<Func<AgencyFacilityModel, bool>> ContainsReportingYear(int year) {
            return f => f.AgencyReports.Where(r => r.Number == year).Count() > 0;
        }        
    }
}
