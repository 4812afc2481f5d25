/*
 * Reads process-emission rows (the M_RPT_PRD report-period records) and runs the database
 * procedures that estimate emissions and overall control efficiency. The read methods each open
 * their own NHibernate session from GetSession, run either a LINQ join or a raw SQL query mapped
 * onto an entity type, and materialise the results before the session is disposed. The results are
 * typed as the base ProcessEmission, although the rows are built as agency or public entity
 * subclasses. The calculation methods skip NHibernate: they build an AdoTemplate parameter set,
 * call a stored procedure, and read its output parameters back through GetOutParamValue. Both
 * procedures receive p_up_ind, which is derived from the same
 * app.use.emission.unit.control.approach property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NHibernate.Linq;
using NHibernate.Cfg.MappingSchema;
using NHibernate.Mapping;
using NHibernate.Type;

using Eltatra.Models;
using Eltatra.ViewModels;

using Spring.Data.Common;
using Spring.Data.Core;

using NH = NHibernate;

namespace Eltatra.Data
{
 /// <summary>
 /// Implements IProcessEmissionData over the agency-side tables. GetSession, AdoTemplate,
 /// Properties, GetOutParamValue and the GetNullableDb* helpers are not declared in this class. No
 /// method keeps state between calls; each call gets its own session or parameter set.
 /// </summary>
 public class AgencyProcessEmissionData: BaseData<AgencyProcessEmission>, IProcessEmissionData
 {

  /// <summary>
  /// Returns the process emissions of every unit process that belongs to the given emission unit.
  /// The inner join drops emissions whose UnitProcessId has no matching unit process.
  /// ToList&lt;ProcessEmission&gt; upcasts the AgencyProcessEmission results. An unknown unit id
  /// gives an empty list, not null.
  /// </summary>
  public List<ProcessEmission> GetProcessEmissionsByEmissionUnit(int emissionUnitId){
   using (NH.ISession session = GetSession())
   {
       // ToList runs the query inside the using block. A lazily enumerated query returned from
       // here would run against a disposed session.
       return (from pe in session.Query<AgencyProcessEmission>()
               join up in session.Query<AgencyUnitProcess>() 
               on pe.UnitProcessId equals up.Id
               where up.EmissionUnitId == emissionUnitId
               select pe).ToList<ProcessEmission>();
   }
  }

  /// <summary>
  /// Finds process emissions whose unit process is controlled by the given device through either
  /// path. The path can be the emission unit's control approach (euca/eucd) or the unit process's
  /// own control approach (upca/upcd). Left joins keep both paths open, so matching either side of
  /// the OR is enough. For example, if device 9 is attached only to emission unit 2's approach,
  /// every report period of every unit process in unit 2 is returned. That happens even when those
  /// unit processes have no control approach of their own.
  /// </summary>
  public List<ProcessEmission> GetProcessEmissionsByControlDevice(int controlDeviceId){
   using (NH.ISession session = GetSession())
   {
    // DISTINCT is needed because a unit process with several approaches or devices produces one
    // joined row per combination. The selected columns must line up with the PublicProcessEmission
    // mapping used below.
    var query = session.CreateSQLQuery(@"SELECT Distinct pe.RPT_PRD_ID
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
                                                        FROM M_RPT_PRD pe
	                                                    INNER JOIN M_UNIT_PROC up on pe.UNIT_PROC_ID = up.UNIT_PROC_ID
	                                                    LEFT OUTER JOIN M_UNIT_PROC_CTRL_APCH upca ON upca.UNIT_PROC_ID = up.UNIT_PROC_ID
	                                                    LEFT OUTER JOIN M_UNIT_PROC_CTRL_DEVC upcd ON upcd.UNIT_PROC_CTRL_APCH_ID = upca.UNIT_PROC_CTRL_APCH_ID
	
	                                                    INNER JOIN M_EMIS_UNIT eu on up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
	                                                    LEFT OUTER JOIN M_EMIS_UNIT_CTRL_APCH euca ON euca.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
	                                                    LEFT OUTER JOIN M_EMIS_UNIT_CTRL_DEVC eucd ON euca.EMIS_UNIT_CTRL_APCH_ID = eucd.EMIS_UNIT_CTRL_APCH_ID
	
                                                    WHERE eucd.CTRL_DEVC_ID = :ControlDeviceId or upcd.CTRL_DEVC_ID = :ControlDeviceId");

    // The named parameter appears twice in the SQL, once per control path. Setting it once binds
    // both occurrences.
    query.SetInt32("ControlDeviceId", controlDeviceId);
    // Rows are hydrated as PublicProcessEmission, not as the agency entity used by the other
    // queries.
    query.AddEntity(typeof(PublicProcessEmission));

    // The in-memory Distinct is a second de-duplication pass on the mapped objects, on top of the
    // SQL DISTINCT. The result is then upcast to the base type.
    return query.List<PublicProcessEmission>().Distinct().ToList<ProcessEmission>();
   }
  }

  /// <summary>
  /// Looks up emission factor values that match all four codes exactly: pollutant, calculation
  /// method, source classification and factor unit of measure. Several matching rows yield several
  /// strings, and no match yields an empty list. The method does not choose between multiple
  /// factors.
  /// </summary>
  public List<string> GetEmissionFactors(string pollutantCode, string calculationMethodCode, string sccCode, string emissionFactorUomCode)
  {
   using (NH.ISession session = GetSession())
   {
       var query = session.CreateSQLQuery(@"
					SELECT EMIS_FCTR
					FROM A_EMIS_FCTR
					WHERE	E_POLLUTANT_CD = :pollutantCode AND
							E_EMIS_CALC_MTHD_CD = :calculationMethodCode AND
							E_SRC_CLASS_CD = :sccCode AND
							E_EMIS_FCTR_DN_UOM_CD = :emissionFactorUomCode
				");

    query.SetString("pollutantCode", pollutantCode);
    query.SetString("calculationMethodCode", calculationMethodCode);
    query.SetString("sccCode", sccCode);
    query.SetString("emissionFactorUomCode", emissionFactorUomCode);

    // The single EMIS_FCTR column is read as a scalar string per row. List<string> already returns
    // a list, so the extra ToList only copies it.
    List<string> emissionFactors = query.List<string>().ToList<string>();
    return emissionFactors;
   }
  } 

  /// <summary>
  /// Calls P_GET_OVERALL_CTRL_PCT for one unit process, pollutant and report year, and returns the
  /// overall control percentage as a decimal. The public flag is always 0 here, so the procedure
  /// works on the agency-side data. A null or DBNull output becomes 0, so "no control" and "no
  /// result" are indistinguishable to callers. An output of 85.5 becomes 85.5m.
  /// </summary>
  public decimal CalculateControlEfficiency(int reportYear, int unitProcessId, string pollutantCode)
  {
   IDbParameters parms = AdoTemplate.CreateDbParameters();
   parms.Add("p_report_year", DbType.Int32).Value = reportYear;
   parms.Add("p_public_ind", DbType.Int32).Value = 0;
   parms.Add("p_unit_proc_id", DbType.Int32).Value = unitProcessId;
   parms.Add("p_pollutant_cd", DbType.AnsiString).Value = pollutantCode;
   // The comparison is exact and case-sensitive. Only the string "false" sets the flag to 1;
   // "False", a missing value or anything else gives 0. Unlike CalculateEmissions, this procedure
   // takes the flags as Int32.
   parms.Add("p_up_ind", DbType.Int32).Value = Properties.Get("app.use.emission.unit.control.approach") == "false" ? 1 : 0;
   // Declared InOut but given no input value, so only the value returned by the procedure matters.
   parms.AddInOut("p_overall_ctrl_pct", DbType.Double);
   AdoTemplate.ExecuteNonQuery(CommandType.StoredProcedure, "P_GET_OVERALL_CTRL_PCT", parms);

   var controlEfficiency = GetOutParamValue("p_overall_ctrl_pct", parms);
   if (controlEfficiency != null && controlEfficiency != DBNull.Value)
   {
    return Convert.ToDecimal(controlEfficiency);
   }
   return 0;
  }

  /// <summary>
  /// Sends the inputs from the given EmissionCalculation to P_GET_EST_EMIS and writes the
  /// procedure's outputs back into that same object, which is then returned. Callers therefore see
  /// their argument mutated. Nullable inputs go through the GetNullableDb* helpers, so empty fields
  /// reach the procedure through those helpers rather than directly.
  /// </summary>
  public EmissionCalculation CalculateEmissions(int reportYear, EmissionCalculation emission, NH.ISession session)
  {

   IDbParameters parms = AdoTemplate.CreateDbParameters();
   parms.Add("p_report_year", DbType.Int32).Value = reportYear;
   parms.Add("p_unit_proc_id", DbType.Int32).Value = emission.UnitProcessId;
   parms.Add("p_throughput", DbType.Decimal).Value = GetNullableDbParam(emission.AnnualThroughput);
   parms.Add("p_throughput_uom_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.AnnualThroughputUom);
   parms.Add("p_throughput_type_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.AnnualThroughputTypeCode);
   parms.Add("p_src_class_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.Scc);
   parms.Add("p_pct_ash_cont", DbType.Decimal).Value = GetNullableDbParam(emission.PercentAshContent);
   parms.Add("p_pct_sulfur_cont", DbType.Decimal).Value = GetNullableDbParam(emission.PercentSulfurContent);
   parms.Add("p_act_summer_seas_days", DbType.Decimal).Value = GetNullableDbParam(emission.ActualSummerSeasonDays);
   parms.Add("p_pct_summer_act", DbType.Decimal).Value = GetNullableDbParam(emission.PercentSummerActual);
   parms.Add("p_pct_ozone_season_act", DbType.Decimal).Value = GetNullableDbParam(emission.PercentOzoneSeasonActual);
   parms.Add("p_pollutant_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.PollutantCode);
   parms.Add("p_emis_calc_mthd_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.EmissionCalculationMethod);
   parms.Add("p_emis_fctr", DbType.Decimal).Value = GetNullableDbParam(emission.EmissionFactor);
   parms.Add("p_emis_fctr_dn_uom_cd", DbType.AnsiString).Value = GetNullableDbStringParam(emission.EmissionFactorUom);
   // Same property rule as in CalculateControlEfficiency: true only when the value is exactly
   // "false". Here the flag is sent as a Boolean.
   parms.Add("p_up_ind", DbType.Boolean).Value = (Properties.Get("app.use.emission.unit.control.approach") == "false");
   parms.Add("p_public_ind", DbType.Boolean).Value = false;
   // p_total_emis is in/out. The current TotalEmissions goes in, cast from decimal? to double?,
   // and the procedure's value replaces it below.
   parms.AddInOut("p_total_emis", DbType.Double).Value = GetNullableDbParam((double?)emission.TotalEmissions);
   parms.AddOut("p_overall_ctrl_pct", DbType.Decimal);
   parms.AddOut("p_summer_day_emis", DbType.Double);
   parms.AddOut("p_ozone_season_emis", DbType.Double);
   // The 1000 size caps the error text the procedure can return.
   parms.AddOut("p_err_text", DbType.AnsiString, 1000);
   parms.AddOut("p_err_code", DbType.Int32);

   var result = AdoTemplate.ExecuteNonQuery(CommandType.StoredProcedure, "P_GET_EST_EMIS", parms);
   // Each numeric output is fetched twice: once to test for DBNull, which maps to null, and once
   // to convert. A double output of 0.95 becomes 0.95m, while DBNull leaves OverallControlPercent
   // null rather than 0.
   emission.OverallControlPercent = GetOutParamValue("p_overall_ctrl_pct", parms) == System.DBNull.Value ? null : (decimal?) Convert.ToDecimal(GetOutParamValue("p_overall_ctrl_pct", parms));
   // The error code and text have no DBNull branch. These two reads assume the procedure sets both
   // outputs on every call.
   emission.CalculationResult = Convert.ToInt32(GetOutParamValue("p_err_code", parms));
   emission.ErrorMessage = GetOutParamValue("p_err_text", parms).ToString();
   // TotalEmissions is overwritten from the in/out parameter. If the procedure returns DBNull, the
   // value the caller passed in is replaced with null.
   emission.TotalEmissions = GetOutParamValue("p_total_emis", parms) == System.DBNull.Value ? null : (decimal?) Convert.ToDecimal(GetOutParamValue("p_total_emis", parms));
   emission.OzoneSeasonEmissions = GetOutParamValue("p_ozone_season_emis", parms) == System.DBNull.Value ? null : (decimal?) Convert.ToDecimal(GetOutParamValue("p_ozone_season_emis", parms));
   emission.SummerDayEmissions = GetOutParamValue("p_summer_day_emis", parms) == System.DBNull.Value ? null : (decimal?) Convert.ToDecimal(GetOutParamValue("p_summer_day_emis", parms));

   return emission;
  }

  /// <summary>
  /// Convenience overload that opens a session just for the duration of the call and disposes it
  /// afterwards. The calculation itself is done by the three-argument overload.
  /// </summary>
  public EmissionCalculation CalculateEmissions(int reportYear, EmissionCalculation emission)
  {
   using (NH.ISession session = GetSession())
   {
    return CalculateEmissions(reportYear, emission, session);
   }
  }

  /// <summary>
  /// Returns every report-period row for every unit process under an agency report. The rows are
  /// reached by walking unit process → emission unit → facility site → agency report. All joins are
  /// inner, so unit processes without an M_RPT_PRD row, or with a broken link in the chain, are
  /// omitted. An unknown report id gives an empty list.
  /// </summary>
  public List<ProcessEmission> GetProcessEmissions(int reportId)
  {
   using (NH.ISession session = GetSession())
   {
    var query = session.CreateSQLQuery(@"SELECT rp.RPT_PRD_ID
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
                                                                ,rp.ACTL_CO_SEAS_DAYS
                                                                ,rp.PCT_ASH_CONT
                                                                ,rp.PCT_SULFUR_CONT
                                                                ,rp.HEAT_CONT
                                                                ,rp.RPT_PRD_CMNT
                                                                ,rp.LAST_UPDATED_DATE
                                                                ,rp.LAST_UPDATED_BY_USER_ID
                                                            FROM
                                                                M_UNIT_PROC up
															INNER JOIN M_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
															INNER JOIN M_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
															INNER JOIN M_AGN_RPT ar ON fs.AGN_RPT_ID = ar.AGN_RPT_ID
															INNER JOIN M_RPT_PRD rp ON up.UNIT_PROC_ID = rp.UNIT_PROC_ID
                                                            WHERE
                                                                ar.AGN_RPT_ID = :reportId");
    // The report id is the only filter. A unit process with several report periods contributes one
    // entity per period.
    query.SetInt32("reportId", reportId);
    // Mapped as the agency entity, unlike the control-device query.
    query.AddEntity(typeof(AgencyProcessEmission));
    // The elements are AgencyProcessEmission instances, returned typed as the base class.
    return query.List<ProcessEmission>().ToList<ProcessEmission>();
   }
  }

  /// <summary>
  /// Fetches the report-period row for one unit process within one agency report, using the same
  /// join chain as GetProcessEmissions plus a unit-process filter. The report filter ensures the
  /// unit process is only found if it belongs to that report's facilities.
  /// </summary>
  public ProcessEmission GetProcessEmission(int reportId, int unitProcessId)
  {
   using (NH.ISession session = GetSession())
   {
    var query = session.CreateSQLQuery(@"SELECT rp.RPT_PRD_ID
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
                                                                ,rp.ACTL_CO_SEAS_DAYS
                                                                ,rp.PCT_ASH_CONT
                                                                ,rp.PCT_SULFUR_CONT
                                                                ,rp.HEAT_CONT
                                                                ,rp.RPT_PRD_CMNT
                                                                ,rp.LAST_UPDATED_DATE
                                                                ,rp.LAST_UPDATED_BY_USER_ID
                                                            FROM
                                                                M_UNIT_PROC up
                                                                INNER JOIN M_EMIS_UNIT eu ON up.EMIS_UNIT_ID = eu.EMIS_UNIT_ID
                                                                INNER JOIN M_FAC_SITE fs ON eu.FAC_SITE_ID = fs.FAC_SITE_ID
                                                                INNER JOIN M_AGN_RPT ar ON fs.AGN_RPT_ID = ar.AGN_RPT_ID
                                                                INNER JOIN M_RPT_PRD rp ON up.UNIT_PROC_ID = rp.UNIT_PROC_ID
                                                            WHERE
                                                                ar.AGN_RPT_ID = :reportId AND up.UNIT_PROC_ID = :unitProcessId");
    query.SetInt32("reportId", reportId);
    query.SetInt32("unitProcessId", unitProcessId);
    // The entity mapping must match the selected column list, which is identical to the one in
    // GetProcessEmissions.
    query.AddEntity(typeof(AgencyProcessEmission));
    // UniqueResult returns null when nothing matches. It throws if the unit process has more than
    // one report-period row in the report, so callers rely on at most one such row per pair.
    return query.UniqueResult<ProcessEmission>();
   }
  }
 }
}
