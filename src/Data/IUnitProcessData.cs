#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;

#endregion

namespace Eltatra.Data
{
    /// <summary>
    /// Data interface for UnitProcessData
    /// </summary>
    public interface IUnitProcessData : IBaseData
    {
        #region Methods

        /// <summary>
        /// Gets an instance of UnitProcess by the given identifier and emission unit identifier.
        /// 
        /// Translates to
        /// SELECT fields 
        /// FROM UnitProcessModel 
        /// WHERE Identifier = @identifier 
        /// AND EmissionUnitModel.Identifier = @emissionUnitIdentifier
        /// AND AgencyReportModel.Id = @agencyReportId;
        /// 
        /// </summary>
        /// <param name="identifier">unit process identifier</param>
        /// <param name="emissionUnitIdentifier">emission unit identifier</param>
        /// <returns>instance of UnitProcess</returns>
        UnitProcess GetByIdentifierAndEmissionUnitIdentifier(string identifier,
            string emissionUnitIdentifier, int agencyReportId);

        /// <summary>
        /// Gets a list of unit processes by the given report id and release point id.
        /// It filters on the following properties: 
        /// ReportId = @reportId AND 
        /// ReleasePoint.Id = @releasePointId AND
        /// UnitProcess.CreateReportId = @createReportId
        /// </summary>
        /// <param name="reportId">report id</param>
        /// <param name="releasePointId">release point id</param>
        /// <returns>list of unit processes</returns>
        List<UnitProcess> GetReleasePointUnitProcesses(int reportId, int releasePointId);

        /// <summary>
        /// Gets an instance of UnitProcess by the given unit process id.
        /// </summary>
        /// <param name="id">unit process id</param>
        /// <returns>instance of UnitProcess</returns>
        UnitProcess GetUnitProcess(int id);

        /// <summary>
        /// Gets a list of unit processes by the given facility id.
        /// </summary>
        /// <param name="facilityId">the primary key of the facility</param>
        /// <returns>list of unit processes</returns>
        List<UnitProcess> GetUnitProcessesByFacility(int facilityId);

        /// <summary>
        /// Gets a list of unit processes by the given report id.
        /// </summary>
        /// <param name="reportId">the primary key of the report</param>
        /// <returns>list of unit processes</returns>
        List<UnitProcess> GetUnitProcessesByAgencyReport(int reportId);

        /// <summary>
        /// Identifiers of the unit processes linked to the given control device.
        /// </summary>
        List<string> GetRelatedUnitProcessIdentifiers(int controlDeviceId);

        /// <summary>
        /// Unit processes linked to the given control device.
        /// </summary>
        List<UnitProcess> GetUnitProcessesByControlDevice(int controlDeviceId);

        /// <summary>
        /// Identifiers of the unit processes under the given emission unit.
        /// </summary>
        List<string> GetUnitProcessIdentifiers(int emissionUnitId);

        /// <summary>
        /// Unit processes under the given emission unit.
        /// </summary>
        List<UnitProcess> GetUnitProcessesByEmissionUnit(int emissionUnitId);

        /// <summary>
        /// True when the unit process may be deleted, since its data can be shared with other
        /// reports; check before calling Delete.
        /// </summary>
        bool CanDelete(int id);

        /// <summary>
        /// True when no other unit process in the same scope already uses this identifier.
        /// </summary>
        bool IsIdentifierUnique(UnitProcess detail);

        #endregion
    }
}
