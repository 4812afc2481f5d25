/*
 * Reads and writes report data kept in the public copy of the schema. The three totals queries run
 * raw SQL that climbs from reporting-period emissions through unit process, emission unit,
 * facility site and facility emission report to the agency report, groups by pollutant, and maps
 * the aliased columns onto TotalEmissionsReportModel. StartReport calls a stored procedure through
 * AdoTemplate. Listing received reports, completing reviews and loading reports are handed to a
 * ReportData built on the same session factory and template. Methods that query through a session
 * open and dispose their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using Eltatra.Models;
using NHibernate.Linq;
using NHibernate.Transform;
using Spring.Data.Common;
using Spring.Data.Core;
using NHibernate.Type;
using System.Data;
using NHibernate.Impl;

namespace Eltatra.Data
{
	public class PublicReportData : BaseData<PublicReportModel>, IReportData
	{
		#region IReportData Members

		/// <summary>
		/// Counts agency reports that have a received date but no load date, i.e. received and not
		/// yet loaded.
		/// </summary>
		public int GetSubmittedReportsCount()
		{
			using (var session = GetSession())
			{
				return session.CreateSQLQuery(" SELECT COUNT (1) as count\r\n" +
																													"\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tFROM M_AGN_RPT \r\n" +
																													"\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE RPT_RCVD_DATE IS NOT NULL AND RPT_LOAD_DATE IS NULL")
														.UniqueResult<int>();
			}
		}

		public bool StartReport(int reportId)
		{
			// The stored procedure takes the report id and a flag set to 1 for the public side,
			// and reports its status through p_err_code.
			IDbParameters parms = AdoTemplate.CreateDbParameters();
			parms.Add("p_agn_rpt_id", DbType.Int32).Value = reportId;
			parms.Add("p_is_public_report", DbType.Int32).Value = 1;
			parms.AddInOut("p_err_code", DbType.Decimal);

			AdoTemplate.ExecuteNonQuery(CommandType.StoredProcedure, "P_START_PUB_RPT", parms);
			var result = GetOutParamValue("p_err_code", parms);

			Log.Debug("P_START_PUB_RPT - P_ERR_CODE = " + result);
			// An error code of 0 means success; any other value returns false.
			return Convert.ToInt32(result) == 0;
		}

		public List<TotalEmissionsReportModel> GetTotalEmissionsByFacility(int reportId)
		{
			using (var session = GetSession())
			{
				var query =
						session.CreateSQLQuery(@"
					SELECT                        
						rpe.E_POLLUTANT_CD as PollutantCode,                        
						p.POLLUTANT_DESC as PollutantDescription,
						SUM(rpe.TOTAL_EMIS) as TotalEmissions
					FROM
						P_RPT_PRD_EMIS rpe
						INNER JOIN P_RPT_PRD rp ON rpe.RPT_PRD_ID = rp.RPT_PRD_ID
						INNER JOIN P_UNIT_PROC up ON rp.UNIT_PROC_ID = up.UNIT_PROC_ID
						INNER JOIN P_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
						INNER JOIN P_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
						INNER JOIN P_FAC_EMIS_RPT fer ON fs.FAC_EMIS_RPT_ID = fer.FAC_EMIS_RPT_ID
						INNER JOIN M_AGN_RPT ar ON fer.AGN_RPT_ID = ar.AGN_RPT_ID
	
						INNER JOIN E_POLLUTANT p ON rpe.E_POLLUTANT_CD = p.E_POLLUTANT_CD
					WHERE
						ar.AGN_RPT_ID = :reportId
					GROUP BY
						rpe.E_POLLUTANT_CD,
						p.POLLUTANT_DESC
					ORDER BY
						p.POLLUTANT_DESC");
				// The id is bound as a named parameter rather than concatenated into the SQL text.
				query.SetInt32("reportId", reportId);
				// AliasToBean sets properties whose names match these aliases; Identifier and
				// Description are not selected here, so they keep their default values.
				query.AddScalar("PollutantCode", NHibernateUtil.String)
								.AddScalar("PollutantDescription", NHibernateUtil.String)
								.AddScalar("TotalEmissions", NHibernateUtil.Double);
				return query.SetResultTransformer(Transformers.AliasToBean(typeof(TotalEmissionsReportModel)))
								.List<TotalEmissionsReportModel>().ToList();
			}
		}

		/// <summary>
		/// One row per release point and pollutant, ordered by release point identifier and then by
		/// pollutant description.
		/// </summary>
		public List<TotalEmissionsReportModel> GetTotalEmissionsByReleasePoint(int reportId)
		{
			using (var session = GetSession())
			{
				// Each emission is split by the share the release point takes from its unit
				// process. For example, TOTAL_EMIS 200 with AVG_PCT_EMIS 25 adds 200 * 25 / 100 =
				// 50 to that release point's sum.
				var query =
						session.CreateSQLQuery(@"
					SELECT
						rel.REL_PT_IDEN AS Identifier,
						rel.REL_PT_DESC AS Description,
						rpe.E_POLLUTANT_CD AS PollutantCode,
						p.POLLUTANT_DESC as PollutantDescription,
						SUM(rpe.TOTAL_EMIS * (uprp.AVG_PCT_EMIS / 100)) AS TotalEmissions
					FROM
						P_RPT_PRD_EMIS rpe
						INNER JOIN P_RPT_PRD rp ON rpe.RPT_PRD_ID = rp.RPT_PRD_ID
						INNER JOIN P_UNIT_PROC up ON rp.UNIT_PROC_ID = up.UNIT_PROC_ID
						INNER JOIN P_UNIT_PROC_REL_PT uprp ON up.UNIT_PROC_ID = uprp.UNIT_PROC_ID
						INNER JOIN P_REL_PT rel ON uprp.REL_PT_ID = rel.REL_PT_ID
						INNER JOIN P_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
						INNER JOIN P_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
						INNER JOIN P_FAC_EMIS_RPT fer ON fs.FAC_EMIS_RPT_ID = fer.FAC_EMIS_RPT_ID
						INNER JOIN M_AGN_RPT ar ON fer.AGN_RPT_ID = ar.AGN_RPT_ID
	
						INNER JOIN E_POLLUTANT p ON rpe.E_POLLUTANT_CD = p.E_POLLUTANT_CD
					WHERE
						ar.AGN_RPT_ID = :reportId
					GROUP BY
						rel.REL_PT_IDEN,
						rel.REL_PT_DESC,
						rpe.E_POLLUTANT_CD,
						p.POLLUTANT_DESC
					ORDER BY
						rel.REL_PT_IDEN,
						p.POLLUTANT_DESC");
				query.SetInt32("reportId", reportId);
				// The two extra scalars fill the release point's identifier and description on
				// each result row.
				query.AddScalar("PollutantCode", NHibernateUtil.String)
								.AddScalar("PollutantDescription", NHibernateUtil.String)
								.AddScalar("TotalEmissions", NHibernateUtil.Double)
								.AddScalar("Description", NHibernateUtil.String)
								.AddScalar("Identifier", NHibernateUtil.String);
				return query.SetResultTransformer(Transformers.AliasToBean(typeof(TotalEmissionsReportModel)))
								.List<TotalEmissionsReportModel>().ToList();
			}
		}

		/// <summary>
		/// Same sums as the facility totals, but grouped and ordered by emission unit identifier,
		/// then by pollutant description.
		/// </summary>
		public List<TotalEmissionsReportModel> GetTotalEmissionsByEmissionUnit(int reportId)
		{
			using (var session = GetSession())
			{
				var query =
						session.CreateSQLQuery(@"
					SELECT
						eu.EMIS_UNIT_IDEN AS Identifier,
						eu.UNIT_DESC AS Description,
						rpe.E_POLLUTANT_CD as PollutantCode,
						p.POLLUTANT_DESC as PollutantDescription,
						SUM(rpe.TOTAL_EMIS) as TotalEmissions
					FROM
						P_RPT_PRD_EMIS rpe
						INNER JOIN P_RPT_PRD rp ON rpe.RPT_PRD_ID = rp.RPT_PRD_ID
						INNER JOIN P_UNIT_PROC up ON rp.UNIT_PROC_ID = up.UNIT_PROC_ID
						INNER JOIN P_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
						INNER JOIN P_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
						INNER JOIN P_FAC_EMIS_RPT fer ON fs.FAC_EMIS_RPT_ID = fer.FAC_EMIS_RPT_ID
						INNER JOIN M_AGN_RPT ar ON fer.AGN_RPT_ID = ar.AGN_RPT_ID
	
						INNER JOIN E_POLLUTANT p ON rpe.E_POLLUTANT_CD = p.E_POLLUTANT_CD
					WHERE
						ar.AGN_RPT_ID = :reportId
					GROUP BY
						eu.EMIS_UNIT_IDEN,
						eu.UNIT_DESC,
						rpe.E_POLLUTANT_CD,
						p.POLLUTANT_DESC
					ORDER BY
						eu.EMIS_UNIT_IDEN,
						p.POLLUTANT_DESC");
				query.SetInt32("reportId", reportId);
				query.AddScalar("PollutantCode", NHibernateUtil.String)
								.AddScalar("PollutantDescription", NHibernateUtil.String)
								.AddScalar("TotalEmissions", NHibernateUtil.Double)
								.AddScalar("Description", NHibernateUtil.String)
								.AddScalar("Identifier", NHibernateUtil.String);
				return query.SetResultTransformer(Transformers.AliasToBean(typeof(TotalEmissionsReportModel)))
								.List<TotalEmissionsReportModel>().ToList();
			}
		}

		/// <summary>
		/// Returns 1 when the report was created and 0 when one already exists for that Number and
		/// FacilityId.
		/// </summary>
		public int GenerateEmissionsReport(AgencyReport report)
		{
			int newRecordsCount = 0;

			// check whether the Agency Report already exists in the Staging Version, if not then save it
			using (ISession session = this.GetSession())
			using (ITransaction transaction = session.BeginTransaction())
			{
				// A report counts as existing when it matches on both Number and FacilityId, so
				// the same Number under another facility is still created.
				AgencyReport existingReport = session.Query<AgencyReport>().Where(d => d.Number == report.Number && d.FacilityId == report.FacilityId).FirstOrDefault();

				if (existingReport == null)
				{
					// The commit is reached only on this branch; when a match is found, the
					// transaction is disposed without any write.
					Create<AgencyReport>(report, session);
					transaction.Commit();
					newRecordsCount++;
				}
			}

			return newRecordsCount;
		}


		/// <summary>
		/// Years that have a public report.
		/// </summary>
		public List<int> GetStageableReportingYears()
		{
			using (var session = GetSession())
			{
				// Returns the distinct Number values of agency reports whose Id appears as a
				// ReportId in the public reports.
				return (from a in session.Query<AgencyReport>()
						join p in session.Query<PublicReportModel>() on a.Id equals p.ReportId
						select a.Number).Distinct().ToList();
			}
		}

		/// <summary>
		/// The agency copy's data on the same session factory and provider, for the members of
		/// IReportData that only the agency side uses (received reports, loading and promoting).
		/// </summary>
		private ReportData AgencyReportData
		{
			// A new ReportData is built on every access, sharing this object's SessionFactory and
			// AdoTemplate.
			get { return new ReportData { SessionFactory = SessionFactory, AdoTemplate = AdoTemplate }; }
		}

		public List<SubmittedReports> GetSubmittedReports()
		{
			return AgencyReportData.GetSubmittedReports();
		}

		public bool CompleteReview(int reportId)
		{
			return AgencyReportData.CompleteReview(reportId);
		}

		public int LoadSubmittedReports(List<int> SelectedReports, out bool isError)
		{
			return AgencyReportData.LoadSubmittedReports(SelectedReports, out isError);
		}

		#endregion
	}
}
