#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for FacilityData.
    /// </summary>
    public interface IFacilityData : IBaseData
    {
        /// <summary>
        /// Gets an instance of AgencyFacilityModel by the given facility id.
        /// </summary>
        /// <param name="id">the primary key of the facility</param>
        /// <returns>agency facility model</returns>
        AgencyFacilityModel GetAgencyFacility(int id);

        /// <summary>
        /// Gets an instance of facility by unit process id
        /// </summary>
        /// <param name="unitProcessId">unit process id</param>
        FacilityModel GetByUnitProcess(int unitProcessId);

        /// <summary>
        /// Gets a list of all agency reports by the given facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>list of reports</returns>
        List<AgencyReport> GetAgencyReportList(int facilityId);

        /// <summary>
        /// Gets a list of all master reports by the given facility id with status
        /// ReportStatus.InProcess.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>list of reports</returns>
        List<AgencyReport> GetReportsReadyForSubmissionList(int facilityId);

        /// <summary>
        /// Gets a list of all facility categories.
        /// </summary>
        /// <returns>list of facility categories</returns>
        List<EpaFacilityCategory> GetCategories();

        /// <summary>
        /// Gets a list of facilities by the given reporting years and inventory actions.
        /// </summary>
        /// <param name="categoryCodes">an array of strings of category codes such as CMV,
        /// MACT, or TRIBAL</param>
        /// <param name="years">integer array of years</param>
        /// <param name="hasNullCategoryCode">boolean value to specify whether clause to
        /// include null category codes</param>
        /// <param name="hasNoReportsSubmitted">boolean value to specify whether clause to
        /// include facilities without any submitted reports</param>
        /// <returns>list of agency facility models</returns>
        List<AgencyFacilityModel> GetFacilitiesByCategoriesAndYears(string[] categoryCodes,
            int[] years, bool hasNullCategoryCode, bool hasNoReportsSubmitted);

        /// <summary>
        /// Gets a list of anonymous objects for autocomplete.
        /// </summary>
        /// <param name="searchTerm">a part of an alternate name to be search on</param>
        /// <returns>a list of anonymous objects</returns>
        List<object> GetFacilitiesLookUp(string searchTerm);

        /// <summary>
        /// Gets an instance of FacilityAddressModel containing the given facility id
        /// and type of FacilityAdressType.Site.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>instance of FacilityAddressModel</returns>
        FacilityAddressModel GetFacilityAddress(int facilityId);

        /// <summary>
        /// Gets an instance of AgencyReport by the given facility and report ids.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <param name="reportId">the primary key of the report</param>
        /// <returns>instance of AgencyReport</returns>
        AgencyReport GetReport(int facilityId, int reportId);

        /// <summary>
        /// Gets a list of most recent 5 years in integer format.
        /// </summary>
        /// <returns>list of integers</returns>
        List<int> GetReportingYears();

        /// <summary>
        /// Returns the facility's reports; compare GetAgencyReportList for the agency view and
        /// GetReportsReadyForSubmissionList for those still in process.
        /// </summary>
        List<AgencyReport> GetReportList(int facilityId);

        /// <summary>
        /// Gets an instance of SimpleFacilityModel that contains key values needed for
        /// determining which emission factor look up strategy based on the given
        /// facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>instance of SimpleFacilityModel</returns>
        SimpleFacilityModel GetSimpleAgencyFacility(int facilityId);

        /// <summary>
        /// Gets an instance of SimpleFacilityModel that contains key values needed for
        /// determining which emission factor look up strategy based on the given
        /// facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>instance of SimpleFacilityModel</returns>
        SimpleFacilityModel GetSimpleFacility(int facilityId);

        /// <summary>
        /// Get the emission report submission version from the port.
        /// </summary>
        int GetVersionOfEmissionReportSubnission(int reportId);

        /// <summary>
        /// Gets the facility of the given report.
        /// </summary>
        /// <typeparam name="T">type that extends FacilityModel</typeparam>
        /// <param name="reportId">the primary key of the report</param>
        /// <returns>facility instance</returns>
        T GetReportFacility<T>(int reportId) where T : FacilityModel;

        /// <summary>
        /// Gets an agency facility by the given id.
        /// </summary>
        /// <typeparam name="T">type that extends AgencyFacilityModel</typeparam>
        /// <param name="id">the primary key of the facility</param>
        /// <param name="isMaster">whether the master facility is requested</param>
        /// <returns>facility instance</returns>
        T GetById<T>(int id, bool isMaster) where T : AgencyFacilityModel;

        /// <summary>
        /// Gets a list of facilities of the given user.
        /// </summary>
        /// <param name="userId">the primary key of the user</param>
        /// <returns>list of facilities</returns>
        List<FacilityModel> GetUserFacilities(int userId);
    }

    /// <summary>
    /// Typed variant of the facility data interface, so callers get the concrete facility subtype
    /// without casting.
    /// </summary>
    public interface IFacilityData<T> : IBaseData<T> where T : FacilityModel
    {
        /// <summary>
        /// Returns the facility that owns the given report, typed as T.
        /// </summary>
        T GetReportFacility(int reportId);
    }
}
