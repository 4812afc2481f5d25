/*
 * Reads process emission records from the P_ tables and estimates emissions and control efficiency
 * through stored procedures. The query methods each open their own NHibernate session in a using
 * block and build the list before the session is disposed, so callers get loaded objects, not a
 * live query. Calculations go through Spring's AdoTemplate rather than an NHibernate session:
 * parameters are built in the order the procedures expect, the procedure is run, and its output
 * parameters are read back. The setting app.use.emission.unit.control.approach chooses whether
 * control approaches are taken from the unit process or from the emission unit, and both
 * calculation methods read it on every call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Models;
using System.Data;
using Spring.Data.Common;
using Eltatra.ViewModels;

namespace Eltatra.Data
{
	/// <summary>
	/// Serves the IProcessEmissionData contract from the public tables, taking sessions,
	/// AdoTemplate, Properties and the parameter helpers from BaseData. Results are typed as
	/// ProcessEmission, so PublicProcessEmission objects are returned through their base type.
	/// </summary>
	public class PublicProcessEmissionData : BaseData<PublicProcessEmission>, IProcessEmissionData
	{
        /// <summary>
        /// Returns every reporting period whose unit process belongs to the given emission unit.
        /// The LINQ join from PublicProcessEmission to PublicUnitProcess on UnitProcessId supplies
        /// the EmissionUnitId filter. If no process matches, the result is an empty list, not null.
        /// </summary>
        public List<ProcessEmission> GetProcessEmissionsByEmissionUnit(int emissionUnitId)
        {
            using (var session = GetSession())
            {
                // ToList runs the query while the session is still open, and
                // ToList<ProcessEmission> upcasts each PublicProcessEmission so the return type
                // matches the interface.
                return (from pe in session.Query<PublicProcessEmission>()
                        join up in session.Query<PublicUnitProcess>() on pe.UnitProcessId equals up.Id
                        where up.EmissionUnitId == emissionUnitId
                        select pe).ToList<ProcessEmission>();
            }
        }

        /// <summary>
        /// Finds reporting periods tied to a control device at either level: through a control
        /// approach on the unit process (upca/upcd), or through one on its parent emission unit
        /// (euca/eucd). The control joins are LEFT OUTER so a process with no approach at one level
        /// can still match through the other. The WHERE clause then keeps only rows where one of
        /// the two device columns equals the id.
        /// </summary>
        public List<ProcessEmission> GetProcessEmissionsByControlDevice(int controlDeviceId)
        {
            using (var session = GetSession())
            {
                // A process linked to the device through several approaches, or at both levels,
                // yields one joined row per path. SELECT DISTINCT over the P_RPT_PRD columns
                // collapses these rows into one per reporting period.
                var sqlQuery = session.CreateSQLQuery(
                                                        @"SELECT Distinct pe.RPT_PRD_ID
                                                            ,pe.UNIT_PROC_ID
                                                            ,pe.E_RPT_PRD_TYPE_CD
                                                            ,pe.E_EMIS_OPER_TYPE_CD
                                                            ,pe.UNIT_PROC_REPORTED_IND
                                                            ,pe.UNIT_PROC_CBI_IND
                                                            ,pe.START_DATE
                                                            ,pe.END_DATE
                                                            ,pe.E_CALC_PARM_TYPE_CD
                                                            ,pe.CALC_PARM_VAL
                                                            ,pe.E_CALC_PARM_UOM_CD
                                                            ,pe.E_CALC_MTRL_TYPE_CD
                                                            ,pe.CALC_PARM_JAN_VAL
                                                            ,pe.CALC_PARM_FEB_VAL
                                                            ,pe.CALC_PARM_MAR_VAL
                                                            ,pe.CALC_PARM_APR_VAL
                                                            ,pe.CALC_PARM_MAY_VAL
                                                            ,pe.CALC_PARM_JUN_VAL
                                                            ,pe.CALC_PARM_JUL_VAL
                                                            ,pe.CALC_PARM_AUG_VAL
                                                            ,pe.CALC_PARM_SEP_VAL
                                                            ,pe.CALC_PARM_OCT_VAL
                                                            ,pe.CALC_PARM_NOV_VAL
                                                            ,pe.CALC_PARM_DEC_VAL
                                                            ,pe.ACTL_HOURS_PER_PRD
                                                            ,pe.AVG_DAYS_PER_WEEK
                                                            ,pe.AVG_HOURS_PER_DAY
                                                            ,pe.AVG_WEEKS_PER_PRD
                                                            ,pe.PCT_WINTER_ACT
                                                            ,pe.PCT_SPRING_ACT
                                                            ,pe.PCT_SUMMER_ACT
                                                            ,pe.PCT_FALL_ACT
                                                            ,pe.ACTL_OZONE_SEAS_DAYS
                                                            ,pe.ACTL_SUMMER_SEAS_DAYS
                                                            ,pe.ACTL_CO_SEAS_DAYS
                                                            ,pe.PCT_ASH_CONT
                                                            ,pe.PCT_SULFUR_CONT
                                                            ,pe.HEAT_CONT
                                                            ,pe.RPT_PRD_CMNT
                                                            ,pe.LAST_UPDATED_DATE
                                                            ,pe.LAST_UPDATED_BY_USER_ID
                                                        FROM P_RPT_PRD pe
	                                                    INNER JOIN P_UNIT_PROC up on pe.UNIT_PROC_ID = up.UNIT_PROC_ID
	                                                    LEFT OUTER JOIN P_UNIT_PROC_CTRL_APCH upca ON upca.UNIT_PROC_ID = up.UNIT_PROC_ID
	                                                    LEFT OUTER JOIN P_UNIT_PROC_CTRL_DEVC upcd ON upcd.UNIT_PROC_CTRL_APCH_ID = upca.UNIT_PROC_CTRL_APCH_ID
	
	                                                    INNER JOIN P_EMIS_UNIT eu on up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
	                                                    LEFT OUTER JOIN P_EMIS_UNIT_CTRL_APCH euca ON euca.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
	                                                    LEFT OUTER JOIN P_EMIS_UNIT_CTRL_DEVC eucd ON euca.EMIS_UNIT_CTRL_APCH_ID = eucd.EMIS_UNIT_CTRL_APCH_ID
	
                                                    WHERE eucd.CTRL_DEVC_ID = :ControlDeviceId or upcd.CTRL_DEVC_ID = :ControlDeviceId");
                // The named parameter appears twice in the SQL, and this single binding fills both
                // places with the same id.
                sqlQuery.SetInt32("ControlDeviceId", controlDeviceId);
                // AddEntity maps the selected columns onto PublicProcessEmission through its
                // NHibernate mapping, so the select list must supply the columns that mapping
                // reads.
                sqlQuery.AddEntity(typeof(PublicProcessEmission));

                // The in-memory Distinct acts as a second guard after the SQL DISTINCT. Within one
                // session NHibernate returns the same instance for the same identifier, so
                // repeated rows come back as one object.
                return sqlQuery.List<PublicProcessEmission>().Distinct().ToList<ProcessEmission>();
            }
                
        }

        /// <summary>
        /// Looks up emission factors in A_EMIS_FCTR that match all four codes at once: pollutant,
        /// calculation method, SCC and denominator unit of measure. All matching values are
        /// returned, duplicates included, and an empty list means no factor fits the combination.
        /// </summary>
        public List<string> GetEmissionFactors(string pollutantCode, string calculationMethodCode, string sccCode, string emissionFactorUomCode)
        {
            using (var session = GetSession())
            {
                var sqlQuery = session.CreateSQLQuery(@"
					SELECT EMIS_FCTR
					FROM A_EMIS_FCTR
					WHERE	E_POLLUTANT_CD = :pollutantCode AND
							E_EMIS_CALC_MTHD_CD = :calculationMethodCode AND
							E_SRC_CLASS_CD = :sccCode AND
							E_EMIS_FCTR_DN_UOM_CD = :emissionFactorUomCode
				");

                // Each code is bound as a named string parameter rather than pasted into the SQL.
                // A null argument is compared with = in the WHERE clause, so it matches no row.
                sqlQuery.SetString("pollutantCode", pollutantCode);
                sqlQuery.SetString("calculationMethodCode", calculationMethodCode);
                sqlQuery.SetString("sccCode", sccCode);
                sqlQuery.SetString("emissionFactorUomCode", emissionFactorUomCode);

                return sqlQuery.List<string>().ToList<string>();
            }
        }

        /// <summary>
        /// Asks the stored procedure P_GET_OVERALL_CTRL_PCT for the overall control percentage of
        /// one unit process and pollutant in a report year. The procedure returns its answer
        /// through the in/out parameter p_overall_ctrl_pct, which is read back after the call.
        /// </summary>
        public decimal CalculateControlEfficiency(int reportYear, int unitProcessId, string pollutantCode)
        {
            IDbParameters parameters = AdoTemplate.CreateDbParameters();

            parameters.Add("p_report_year", DbType.Int32).Value = reportYear;
            // p_public_ind is fixed at 1, which points the procedure at the public tables like the
            // rest of this class. Here it is sent as an Int32, while CalculateEmissions sends the
            // flag to its own procedure as a Boolean.
            parameters.Add("p_public_ind", DbType.Int32).Value = 1;
            parameters.Add("p_unit_proc_id", DbType.Int32).Value = unitProcessId;
            parameters.Add("p_pollutant_cd", DbType.AnsiString).Value = pollutantCode;
            // Only the exact string "false" gives 1, meaning control approaches are taken at the
            // unit-process level. Any other value, including "False" or a missing setting, gives
            // 0.
            parameters.Add("p_up_ind", DbType.Int32).Value = Properties.Get("app.use.emission.unit.control.approach") == "false" ? 1 : 0;
            // The in/out parameter is added with no input value. Only its value after the call is
            // used.
            parameters.AddInOut("p_overall_ctrl_pct", DbType.Double);
            
            AdoTemplate.ExecuteNonQuery(System.Data.CommandType.StoredProcedure, "P_GET_OVERALL_CTRL_PCT", parameters);

            string efficiencyRecordName = CreateParameterName("p_overall_ctrl_pct");
            // The output is read by name from the same parameter collection that was passed to
            // ExecuteNonQuery.
            object overallEfficiency = GetOutParamValue("p_overall_ctrl_pct", parameters);

            // A null or DBNull output returns 0, so a caller cannot tell "no result" apart from a
            // control efficiency of zero. For example, an output of 85.5 gives 85.5m, and DBNull
            // gives 0m.
            if (overallEfficiency != null && overallEfficiency != DBNull.Value)
            {
                return Convert.ToDecimal(overallEfficiency);
            }
            else
            {
                return 0;
            } 

        }
        /// <summary>
        /// Runs the stored procedure P_GET_EST_EMIS for one EmissionCalculation and writes its
        /// outputs back onto that same object, which is then returned. The caller's instance is
        /// changed in place. The call goes through AdoTemplate, and the session argument is not
        /// used in the body.
        /// </summary>
        public EmissionCalculation CalculateEmissions(int reportYear, EmissionCalculation emission, ISession session)
        {
            IDbParameters parameters = AdoTemplate.CreateDbParameters();

            parameters.Add("p_report_year", DbType.Int32).Value = reportYear;
            parameters.Add("p_unit_proc_id", DbType.Int32).Value = emission.UnitProcessId;
            // Nullable inputs pass through GetNullableDbParam, and string inputs through
            // GetNullableDbStringParam, before they are bound. An unset field of the calculation
            // therefore reaches the procedure as a database null, not as a default value.
            parameters.Add("p_throughput", DbType.Decimal).Value = GetNullableDbParam(emission.AnnualThroughput);
            parameters.Add("p_throughput_uom_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.AnnualThroughputUom);
            parameters.Add("p_throughput_type_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.AnnualThroughputTypeCode);
            parameters.Add("p_src_class_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.Scc);
            parameters.Add("p_pct_ash_cont", DbType.Decimal).Value = GetNullableDbParam(emission.PercentAshContent);
            parameters.Add("p_pct_sulfur_cont", DbType.Decimal).Value = GetNullableDbParam(emission.PercentSulfurContent);
            parameters.Add("p_act_summer_seas_days", DbType.Decimal).Value = GetNullableDbParam(emission.ActualSummerSeasonDays);
            parameters.Add("p_pct_summer_act", DbType.Decimal).Value = GetNullableDbParam(emission.PercentSummerActual);
            parameters.Add("p_pct_ozone_season_act", DbType.Decimal).Value = GetNullableDbParam(emission.PercentOzoneSeasonActual);
            parameters.Add("p_pollutant_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.PollutantCode);
            parameters.Add("p_emis_calc_mthd_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.EmissionCalculationMethod);
            parameters.Add("p_emis_fctr", DbType.Decimal).Value = GetNullableDbParam(emission.EmissionFactor);
            parameters.Add("p_emis_fctr_dn_uom_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.EmissionFactorUom);
            // The same configuration test as in CalculateControlEfficiency, sent here as a
            // Boolean: true only when the setting is exactly "false".
            parameters.Add("p_up_ind", DbType.Boolean).Value = (Properties.Get("app.use.emission.unit.control.approach") == "false");
            // True marks the calculation as running against the public tables.
            parameters.Add("p_public_ind", DbType.Boolean).Value = true;
            // Total emissions go both ways. The caller's current TotalEmissions is cast from
            // decimal? to double? and sent in, and the procedure's value replaces it afterwards.
            // The cast can lose decimal precision on the way in.
            parameters.AddInOut("p_total_emis", DbType.Double).Value = GetNullableDbParam((double?)emission.TotalEmissions);
            // These outputs carry only results. The 1000 passed for p_err_text sets the size of
            // the text buffer the procedure can fill.
            parameters.AddOut("p_overall_ctrl_pct", DbType.Decimal);
            parameters.AddOut("p_summer_day_emis", DbType.Double);
            parameters.AddOut("p_ozone_season_emis", DbType.Double);
            parameters.AddOut("p_err_text", DbType.AnsiString, 1000);
            parameters.AddOut("p_err_code", DbType.Int32);

            object result = AdoTemplate.ExecuteNonQuery(System.Data.CommandType.StoredProcedure, "P_GET_EST_EMIS", parameters);

			// Each amount is read from its output parameter and becomes null when the procedure
			// returns DBNull. Otherwise it is converted to decimal; for example, an ozone-season
			// output of 12.75 becomes 12.75m. Each parameter is read twice, once for the DBNull
			// test and once for the conversion.
			emission.OverallControlPercent = GetOutParamValue("p_overall_ctrl_pct", parameters) == DBNull.Value ? (decimal?)null : Convert.ToDecimal(GetOutParamValue("p_overall_ctrl_pct", parameters));
			// The error code and error text are the procedure's status report. The caller inspects
			// CalculationResult and ErrorMessage to decide whether the amounts can be used.
			emission.CalculationResult = Convert.ToInt32(GetOutParamValue("p_err_code", parameters));
			emission.ErrorMessage = GetOutParamValue("p_err_text", parameters).ToString();
			// TotalEmissions is overwritten with the procedure's output, replacing the value sent
			// in through p_total_emis. If the procedure returns DBNull, the input total is lost
			// and the field becomes null.
			emission.TotalEmissions = GetOutParamValue("p_total_emis", parameters) == DBNull.Value ? (decimal?)null : Convert.ToDecimal(GetOutParamValue("p_total_emis", parameters));
			emission.OzoneSeasonEmissions = GetOutParamValue("p_ozone_season_emis", parameters) == DBNull.Value ? (decimal?)null : Convert.ToDecimal(GetOutParamValue("p_ozone_season_emis", parameters));
			emission.SummerDayEmissions = GetOutParamValue("p_summer_day_emis", parameters) == DBNull.Value ? (decimal?)null : Convert.ToDecimal(GetOutParamValue("p_summer_day_emis", parameters));
            
            return emission;
        }


        /// <summary>
        /// A convenience overload for callers without a session. It opens one, delegates to the
        /// three-argument version, and disposes the session once that method returns.
        /// </summary>
        public EmissionCalculation CalculateEmissions(int reportYear, EmissionCalculation emission)
        {
            using (var session = GetSession())
            {
                return CalculateEmissions(reportYear, emission, session);
            }
            
        }

        /// <summary>
        /// Loads every reporting period in one agency report by walking up the hierarchy. Each unit
        /// process is joined to its emission unit, then its facility site, then the facility
        /// emission report, and finally M_AGN_RPT, which is filtered by id. Because every join is
        /// INNER, a process missing any link in that chain is left out of the result.
        /// </summary>
        public List<ProcessEmission> GetProcessEmissions(int reportId)
        {
            using (var session = GetSession())
            {
                // UNIT_PROC_ID is taken from up instead of rp. The value is the same, since the
                // last join matches the two on it.
                var sqlQuery = session.CreateSQLQuery(@"SELECT rp.RPT_PRD_ID
                                                                ,up.UNIT_PROC_ID
                                                                ,rp.E_RPT_PRD_TYPE_CD
                                                                ,rp.E_EMIS_OPER_TYPE_CD
                                                                ,rp.UNIT_PROC_REPORTED_IND
                                                                ,rp.UNIT_PROC_CBI_IND
                                                                ,rp.[START_DATE]
                                                                ,rp.END_DATE
                                                                ,rp.E_CALC_PARM_TYPE_CD
                                                                ,rp.CALC_PARM_VAL
                                                                ,rp.E_CALC_PARM_UOM_CD
                                                                ,rp.E_CALC_MTRL_TYPE_CD
                                                                ,rp.CALC_PARM_JAN_VAL
                                                                ,rp.CALC_PARM_FEB_VAL
                                                                ,rp.CALC_PARM_MAR_VAL
                                                                ,rp.CALC_PARM_APR_VAL
                                                                ,rp.CALC_PARM_MAY_VAL
                                                                ,rp.CALC_PARM_JUN_VAL
                                                                ,rp.CALC_PARM_JUL_VAL
                                                                ,rp.CALC_PARM_AUG_VAL
                                                                ,rp.CALC_PARM_SEP_VAL
                                                                ,rp.CALC_PARM_OCT_VAL
                                                                ,rp.CALC_PARM_NOV_VAL
                                                                ,rp.CALC_PARM_DEC_VAL
                                                                ,rp.ACTL_HOURS_PER_PRD
                                                                ,rp.AVG_DAYS_PER_WEEK
                                                                ,rp.AVG_HOURS_PER_DAY
                                                                ,rp.AVG_WEEKS_PER_PRD
                                                                ,rp.PCT_WINTER_ACT
                                                                ,rp.PCT_SPRING_ACT
                                                                ,rp.PCT_SUMMER_ACT
                                                                ,rp.PCT_FALL_ACT
                                                                ,rp.ACTL_OZONE_SEAS_DAYS
                                                                ,rp.ACTL_SUMMER_SEAS_DAYS
                                                                ,rp.ACTL_CO_SEAS_DAYS
                                                                ,rp.PCT_ASH_CONT
                                                                ,rp.PCT_SULFUR_CONT
                                                                ,rp.HEAT_CONT
                                                                ,rp.RPT_PRD_CMNT
                                                                ,rp.LAST_UPDATED_DATE
                                                                ,rp.LAST_UPDATED_BY_USER_ID
                                                            FROM
                                                                P_UNIT_PROC up
                                                                INNER JOIN P_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
                                                                INNER JOIN P_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
                                                                INNER JOIN P_FAC_EMIS_RPT fer ON fs.FAC_EMIS_RPT_ID = fer.FAC_EMIS_RPT_ID
                                                                INNER JOIN M_AGN_RPT ar ON fer.AGN_RPT_ID = ar.AGN_RPT_ID
                                                                INNER JOIN P_RPT_PRD rp ON up.UNIT_PROC_ID = rp.UNIT_PROC_ID
                                                            WHERE
                                                                ar.AGN_RPT_ID = :reportId");
                sqlQuery.SetInt32("reportId", reportId);
                // This query maps onto ProcessEmission, not PublicProcessEmission as the other
                // queries do.
                sqlQuery.AddEntity(typeof(ProcessEmission));

                // The list is built while the session is still open. An agency report with no
                // matching processes yields an empty list.
                return sqlQuery.List<ProcessEmission>().ToList<ProcessEmission>();
            }
        }

        /// <summary>
        /// Uses the same report-hierarchy join as GetProcessEmissions, narrowed to a single unit
        /// process, and maps the row onto PublicProcessEmission. No matching row returns null.
        /// </summary>
        public ProcessEmission GetProcessEmission(int reportId, int unitProcessId)
        {
            using (var session = GetSession())
            {
                var sqlQuery = session.CreateSQLQuery(@"SELECT rp.RPT_PRD_ID
                                                                ,up.UNIT_PROC_ID
                                                                ,rp.E_RPT_PRD_TYPE_CD
                                                                ,rp.E_EMIS_OPER_TYPE_CD
                                                                ,rp.UNIT_PROC_REPORTED_IND
                                                                ,rp.UNIT_PROC_CBI_IND
                                                                ,rp.START_DATE
                                                                ,rp.END_DATE
                                                                ,rp.E_CALC_PARM_TYPE_CD
                                                                ,rp.CALC_PARM_VAL
                                                                ,rp.E_CALC_PARM_UOM_CD
                                                                ,rp.E_CALC_MTRL_TYPE_CD
                                                                ,rp.CALC_PARM_JAN_VAL
                                                                ,rp.CALC_PARM_FEB_VAL
                                                                ,rp.CALC_PARM_MAR_VAL
                                                                ,rp.CALC_PARM_APR_VAL
                                                                ,rp.CALC_PARM_MAY_VAL
                                                                ,rp.CALC_PARM_JUN_VAL
                                                                ,rp.CALC_PARM_JUL_VAL
                                                                ,rp.CALC_PARM_AUG_VAL
                                                                ,rp.CALC_PARM_SEP_VAL
                                                                ,rp.CALC_PARM_OCT_VAL
                                                                ,rp.CALC_PARM_NOV_VAL
                                                                ,rp.CALC_PARM_DEC_VAL
                                                                ,rp.ACTL_HOURS_PER_PRD
                                                                ,rp.AVG_DAYS_PER_WEEK
                                                                ,rp.AVG_HOURS_PER_DAY
                                                                ,rp.AVG_WEEKS_PER_PRD
                                                                ,rp.PCT_WINTER_ACT
                                                                ,rp.PCT_SPRING_ACT
                                                                ,rp.PCT_SUMMER_ACT
                                                                ,rp.PCT_FALL_ACT
                                                                ,rp.ACTL_OZONE_SEAS_DAYS
                                                                ,rp.ACTL_SUMMER_SEAS_DAYS
                                                                ,rp.ACTL_CO_SEAS_DAYS
                                                                ,rp.PCT_ASH_CONT
                                                                ,rp.PCT_SULFUR_CONT
                                                                ,rp.HEAT_CONT
                                                                ,rp.RPT_PRD_CMNT
                                                                ,rp.LAST_UPDATED_DATE
                                                                ,rp.LAST_UPDATED_BY_USER_ID
                                                            FROM
                                                                P_UNIT_PROC up
                                                                INNER JOIN P_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
                                                                INNER JOIN P_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
                                                                INNER JOIN P_FAC_EMIS_RPT fer ON fs.FAC_EMIS_RPT_ID = fer.FAC_EMIS_RPT_ID
                                                                INNER JOIN M_AGN_RPT ar ON fer.AGN_RPT_ID = ar.AGN_RPT_ID
                                                                INNER JOIN P_RPT_PRD rp ON up.UNIT_PROC_ID = rp.UNIT_PROC_ID
                                                            WHERE
                                                                ar.AGN_RPT_ID = :reportId AND up.UNIT_PROC_ID = :unitProcessId");

                // Both filters must hold: the unit process has to sit under the given agency
                // report, so an id from another report finds nothing.
                sqlQuery.SetInt32("reportId", reportId);
                sqlQuery.SetInt32("unitProcessId", unitProcessId);
                sqlQuery.AddEntity(typeof(PublicProcessEmission));

                // UniqueResult expects at most one row. If the unit process has more than one
                // P_RPT_PRD row in the report, NHibernate throws instead of returning one of them.
                return sqlQuery.UniqueResult<PublicProcessEmission>();
            }
        }

	}
}
