/*
 * Reads and changes agency reports through two channels: NHibernate sessions for LINQ and
 * native-SQL reads, and AdoTemplate stored-procedure calls for workflow steps. Each
 * stored-procedure call reports success by an in/out error code, where zero means success. Reports
 * received but not loaded can be listed, counted and then loaded in bulk. Emission totals for one
 * report are summed per pollutant by facility, by emission unit or by release point.
 * GenerateEmissionsReport inserts a report only when none exists for the same Number and
 * FacilityId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;
using Eltatra.Models;
using Spring.Data.Common;

namespace Eltatra.Data
{
	public class ReportData : BaseData<AgencyReport>, IReportData
	{
		/// <summary>
		/// Returns each distinct Number across all reports, with no ordering applied.
		/// </summary>
		public List<int> GetStageableReportingYears()
		{
			using (var session = GetSession())
			{
				return (from a in session.Query<AgencyReport>() select a.Number).Distinct().ToList();
			}
		}

		/// <summary>
		/// Reports received but not yet loaded, the ones LoadSubmittedReports can load.
		/// </summary>
		public List<SubmittedReports> GetSubmittedReports()
		{
			using (var session = GetSession())
			{
				// The inner join leaves out any report whose FacilityId has no matching facility
				// row.
				return (from a in session.Query<AgencyReport>()
					join f in session.Query<AgencyFacilityModel>() on a.FacilityId equals f.Id
					where a.ReceivedDate != null && a.LoadDate == null
					select new SubmittedReports { Id = a.Id, Number = a.Number, FacilityId = a.FacilityId, FacilityName = f.FacName, ReceivedDate = a.ReceivedDate })
					.ToList();
			}
		}

		/// <summary>
		/// Runs P_PROMOTE_RPT for the report and returns true only when its error code comes back
		/// as zero.
		/// </summary>
		public bool CompleteReview(int reportId)
		{
			IDbParameters parameters = AdoTemplate.CreateDbParameters();
			parameters.Add("p_agn_rpt_id", DbType.Int32).Value = reportId;
			parameters.AddInOut("p_err_code", DbType.Decimal);
			AdoTemplate.ExecuteNonQuery(CommandType.StoredProcedure, "P_PROMOTE_RPT", parameters);
			object errorCode = GetOutParamValue("p_err_code", parameters);
			return Convert.ToInt32(errorCode) == 0;
		}

		public bool StartReport(int reportId)
		{
			IDbParameters parameters = AdoTemplate.CreateDbParameters();
			parameters.Add("p_agn_rpt_id", DbType.Int32).Value = reportId;
			// Fixed at zero for this call, the only place that sets this flag.
			parameters.Add("p_is_public_report", DbType.Int32).Value = 0;
			parameters.AddInOut("p_err_code", DbType.Decimal);
			AdoTemplate.ExecuteNonQuery(CommandType.StoredProcedure, "P_START_AGN_RPT", parameters);
			object errorCode = GetOutParamValue("p_err_code", parameters);
			BaseData.Log.Debug("P_START_ARGN_RPT - P_ERR_CODE = " + errorCode.ToString());
			return Convert.ToInt32(errorCode) == 0;
		}

		/// <summary>
		/// Counts distinct reports that are either received but not loaded, or loaded with a public
		/// submission date. The inner join to PublicReportModel requires a matching public row, so
		/// this count is not necessarily the length of GetSubmittedReports' list.
		/// </summary>
		public int GetSubmittedReportsCount()
		{
			using (var session = GetSession())
			{
				var IsSubmittedReportCount =
					from a in session.Query<AgencyReport>()
						join p in session.Query<PublicReportModel>() on a.Id equals p.ReportId
						where
							(a.ReceivedDate != null && a.LoadDate == null) ||
							(a.LoadDate != null && p.ReportSubmissionDate != null)
						select a;

				// Distinct is needed because a report with several PublicReportModel rows appears
				// once per row.
				return IsSubmittedReportCount.Distinct().Count();

			}
		}

		/// <summary>
		/// Runs P_LOAD_PUB_RPT once per id and keeps going after a failure. It returns how many
		/// succeeded and sets isError if any failed. For ids 5, 6 and 7 with 6 failing, it returns
		/// 2 with isError true, and an empty list gives 0 and false.
		/// </summary>
		public int LoadSubmittedReports(List<int> SelectedReports, out bool isError)
		{
			var countLoads = 0;
			isError = false;

			foreach (int reportId in SelectedReports)
			{
				// New parameters each pass so one report's in/out error code does not carry into
				// the next call.
				IDbParameters parameters = AdoTemplate.CreateDbParameters();
				parameters.Add("p_agn_rpt_id", DbType.Int32).Value = reportId;
				parameters.AddInOut("p_err_code", DbType.Decimal);
				AdoTemplate.ExecuteNonQuery(CommandType.StoredProcedure, "P_LOAD_PUB_RPT", parameters);
				object errorCode = GetOutParamValue("p_err_code", parameters);
				if (Convert.ToInt32(errorCode) == 0)
				{
					countLoads++;
				}
				else
				{
					isError = true;
				}
			}

			return countLoads;
		}

		/// <summary>
		/// Sums TOTAL_EMIS per pollutant by following the joins from period emissions up to the
		/// report, ordered by pollutant description.
		/// </summary>
		public List<TotalEmissionsReportModel> GetTotalEmissionsByFacility(int reportId)
		{
			using (var session = GetSession())
			{
				var sql = @"
					SELECT
						rpe.E_POLLUTANT_CD AS PollutantCode,
						p.POLLUTANT_DESC AS PollutantDescription,
						SUM(rpe.TOTAL_EMIS) AS TotalEmissions
					FROM
						M_RPT_PRD_EMIS rpe
						INNER JOIN M_RPT_PRD rp ON rpe.RPT_PRD_ID = rp.RPT_PRD_ID
						INNER JOIN M_UNIT_PROC up ON rp.UNIT_PROC_ID = up.UNIT_PROC_ID
						INNER JOIN M_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
						INNER JOIN M_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
						INNER JOIN M_AGN_RPT ar ON fs.AGN_RPT_ID = ar.AGN_RPT_ID
	
						INNER JOIN E_POLLUTANT p ON rpe.E_POLLUTANT_CD = p.E_POLLUTANT_CD
					WHERE
						ar.AGN_RPT_ID = :reportId
					GROUP BY
						rpe.E_POLLUTANT_CD,
						p.POLLUTANT_DESC
					ORDER BY
						p.POLLUTANT_DESC";

				var query = session.CreateSQLQuery(sql);
				query.SetInt32("reportId", reportId);
				// Declaring scalar types lets AliasToBean set the model properties named by the
				// SQL aliases.
				query.AddScalar("PollutantCode", NHibernateUtil.String);
				query.AddScalar("PollutantDescription", NHibernateUtil.String);
				query.AddScalar("TotalEmissions", NHibernateUtil.Double);
				query.SetResultTransformer(Transformers.AliasToBean(typeof(TotalEmissionsReportModel)));

				return query.List<TotalEmissionsReportModel>().ToList();
			}
		}

		/// <summary>
		/// Each emission is split across release points by AVG_PCT_EMIS as a percentage. For
		/// example, 200 with 25 gives 50 at that point. Processes with no release-point link drop
		/// out of the inner join.
		/// </summary>
		public List<TotalEmissionsReportModel> GetTotalEmissionsByReleasePoint(int reportId)
		{
			using (var session = GetSession())
			{
				var sql = @"
					SELECT
						rel.REL_PT_IDEN AS Identifier,
						rel.REL_PT_DESC AS Description,
						rpe.E_POLLUTANT_CD AS PollutantCode,
						p.POLLUTANT_DESC AS PollutantDescription,
						SUM(rpe.TOTAL_EMIS * (uprp.AVG_PCT_EMIS / 100)) AS TotalEmissions
					FROM
						M_RPT_PRD_EMIS rpe
						INNER JOIN M_RPT_PRD rp ON rpe.RPT_PRD_ID = rp.RPT_PRD_ID
						INNER JOIN M_UNIT_PROC up ON rp.UNIT_PROC_ID = up.UNIT_PROC_ID
						INNER JOIN M_UNIT_PROC_REL_PT uprp ON up.UNIT_PROC_ID = uprp.UNIT_PROC_ID
						INNER JOIN M_REL_PT rel ON uprp.REL_PT_ID = rel.REL_PT_ID
						INNER JOIN M_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
						INNER JOIN M_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
						INNER JOIN M_AGN_RPT ar ON fs.AGN_RPT_ID = ar.AGN_RPT_ID
	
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
						p.POLLUTANT_DESC";

				var query = session.CreateSQLQuery(sql);
				query.SetInt32("reportId", reportId);
				query.AddScalar("PollutantCode", NHibernateUtil.String);
				query.AddScalar("PollutantDescription", NHibernateUtil.String);
				query.AddScalar("TotalEmissions", NHibernateUtil.Double);
				// Identifier and Description are declared here too, so the model gets them as well
				// as the pollutant columns.
				query.AddScalar("Description", NHibernateUtil.String);
				query.AddScalar("Identifier", NHibernateUtil.String);
				query.SetResultTransformer(Transformers.AliasToBean(typeof(TotalEmissionsReportModel)));

				return query.List<TotalEmissionsReportModel>().ToList();
			}
		}

        /// <summary>
        /// Same sums as by facility but grouped per emission unit, with no release-point split.
        /// </summary>
        public List<TotalEmissionsReportModel> GetTotalEmissionsByEmissionUnit(int reportId)
        {
            using (var session = GetSession())
            {
                var sql = @"
					SELECT
						eu.EMIS_UNIT_IDEN AS Identifier,
						eu.UNIT_DESC AS Description,
						rpe.E_POLLUTANT_CD AS PollutantCode,
						p.POLLUTANT_DESC AS PollutantDescription,
						SUM(rpe.TOTAL_EMIS) AS TotalEmissions
					FROM
						M_RPT_PRD_EMIS rpe
						INNER JOIN M_RPT_PRD rp ON rpe.RPT_PRD_ID = rp.RPT_PRD_ID
						INNER JOIN M_UNIT_PROC up ON rp.UNIT_PROC_ID = up.UNIT_PROC_ID
						INNER JOIN M_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
						INNER JOIN M_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
						INNER JOIN M_AGN_RPT ar ON fs.AGN_RPT_ID = ar.AGN_RPT_ID
	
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
						p.POLLUTANT_DESC";

                var query = session.CreateSQLQuery(sql);
                query.SetInt32("reportId", reportId);
                query.AddScalar("PollutantCode", NHibernateUtil.String);
                query.AddScalar("PollutantDescription", NHibernateUtil.String);
                query.AddScalar("TotalEmissions", NHibernateUtil.Double);
                query.AddScalar("Description", NHibernateUtil.String);
                query.AddScalar("Identifier", NHibernateUtil.String);
                query.SetResultTransformer(Transformers.AliasToBean(typeof(TotalEmissionsReportModel)));

                return query.List<TotalEmissionsReportModel>().ToList();
            }
        }

		/// <summary>
		/// Returns 1 when the report was inserted and 0 when one with the same Number and
		/// FacilityId already exists.
		/// </summary>
		public int GenerateEmissionsReport(AgencyReport report)
		{
			var loadedReportCount = 0;

			using (var session = GetSession())
			using (var transaction = session.BeginTransaction())
			{
				var reportInDatabase = session.Query<AgencyReport>().Where(r => r.Number == report.Number && r.FacilityId == report.FacilityId).FirstOrDefault();
				
				if (reportInDatabase == null)
				{
					// Create gets the same session that holds the open transaction. If no insert
					// is made, the transaction is disposed without a commit.
					Create(report, session);
					transaction.Commit();
					loadedReportCount++;
				}
			}
			return loadedReportCount;
		}
	}
}
