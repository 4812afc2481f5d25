using System;
using System.Collections.Generic;
using System.Data;
using NHibernate.Linq;
using Eltatra.EIS4Eltatra;
using Eltatra.Models;
using System.Linq;

namespace Eltatra.Data
{
    public class CersData : BaseData
    {
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Converts EISCategory to a string.
        /// EISCategory is an enum so it has to be converted to a string to be put into a DB query.
        /// </summary>
        /// <param name="category">EISCategory enum value.</param>
        /// <returns>String representing the document category.</returns>
        public string EisCategoryToString(EISCategory category)
        {
            // Point emissions (Point or PointSource) map to Point, any other category to FacilityInventory.
            string str = "FacilityInventory";
            if (category == EISCategory.Point || category == EISCategory.PointSource) str = "Point";
            return str;
        }


        /// <summary>
        /// Overload: Stores master Facility value if one is selected
        /// </summary>
        /// <param name="selectedFacility">Master Facility Site ID or Local Facility Site ID (integer)</param>
        /// <param name="useMasterFacility">A boolean indicator to tell us to use the Master Facility</param>
        /// <param name="emissionYear">The selected Emission year</param>
        /// <param name="userEmail">The user's email address for the record</param>
        /// <param name="category">FacilityInventory or PointSource</param>
        /// <param name="cersId">To be determined according to documentation and tracking data nuances</param>
        /// <returns> 0 on SUCCESS, or some Exception based error code</returns>
        public int PopulateStagingTables(int selectedFacility, bool useMasterFacility, int emissionYear, 
            string userEmail, EISCategory category, ref string cersId)
        {
            // Parameter names must match those of P_CERS_LOAD.
            var dbParams = AdoTemplate.CreateDbParameters();
            dbParams.Add("p_mstr_fac_site_id", DbType.Int32).Value = selectedFacility;
            dbParams.Add("p_use_mstr_ind", DbType.Boolean).Value = useMasterFacility;
            dbParams.Add("p_emis_year", DbType.Int32).Value = emissionYear;
            // Throws if userEmail is null, since Trim is called on it.
            dbParams.Add("p_user_iden", DbType.AnsiString).Value = userEmail.Trim();
            dbParams.Add("p_category", DbType.AnsiString).Value = EisCategoryToString(category).Trim();
            // An empty or null id is sent as a database null; otherwise trimmed and limited to 40
            // characters.
            dbParams.AddInOut("p_cers_id", DbType.AnsiStringFixedLength, 40).Value = GetNullableDbParam(string.IsNullOrEmpty(cersId) ? null : cersId.Trim());
            dbParams.AddOut("p_err_code", DbType.Int32);

            AdoTemplate.ExecuteNonQuery(CommandType.StoredProcedure, "P_CERS_LOAD", dbParams);

            // The procedure may replace the id, so the caller's reference receives the returned
            // value.
            cersId = GetOutParamValue("p_cers_id", dbParams).ToString();
            // The error code comes from an output parameter; the summary gives 0 as success.
            return Convert.ToInt32(GetOutParamValue("p_err_code", dbParams));
        }


        public List<ReportingPeriodType> GetReportingPeriodTypes()
        {
            using (var session = GetSession())
            {
                // Reporting period types without an EPA code are left out.
                return session.Query<ReportingPeriodType>().Where(r => r.EpaCode != null).ToList();
            }
        }


       /// <summary>
        /// Returns available emission years
        /// </summary>
        public List<int> GetEmissionYears(EISCategory dataCategory)
        {
            using (var session = GetSession())
            {
                // Years are not made distinct, so a year appears once per matching row.
                return session.Query<Cers>()
                .Where(r => r.DataCategory == EisCategoryToString(dataCategory))
                .Select(r => r.EmissionYear).ToList();
            }
        }

    }
}
