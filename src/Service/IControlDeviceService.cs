#region Using Directives

using System.Collections.Generic;
using Eltatra.Models;
using Eltatra.ViewModels;

#endregion

namespace Eltatra.Service
{
    /// <summary>
    /// Interface for ControlDeviceService
    /// </summary>
    public interface IControlDeviceService
    {
        #region Properties

        /// <summary>
        /// Gets or sets the ControlDeviceData property.
        /// </summary>
        Data.IControlDeviceData ControlDeviceData
        {
            // Injected.
            get; set;
        }

        /// <summary>
        /// Gets or sets the ControlDevicePollutantData property.
        /// </summary>
        Data.IControlDevicePollutantData ControlDevicePollutantData
        {
            // Injected.
            get; set;
        }

        /// <summary>
        /// Gets or sets the EmissionUnitData property.
        /// </summary>
        Data.IEmissionUnitData EmissionUnitData
        {
            // Injected.
            get; set;
        }

        /// <summary>
        /// Gets or sets the UnitProcessData property.
        /// </summary>
        Data.IUnitProcessData UnitProcessData
        {
            // Injected.
            get; set;
        }

        /// <summary>
        /// Gets or sets the ControlDeviceIdentifierData property.
        /// </summary>
        Data.IControlDeviceIdentifierData ControlDeviceIdentifierData
        {
            // Injected.
            get; set;
        }

        /// <summary>
        /// Gets or sets the ProcessEmissionService property.
        /// </summary>
        IProcessEmissionService ProcessEmissionService
        {
            // Injected.
            get; set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialization method called after dom injection
        /// </summary>
        void Init();

        /// <summary>
        /// Fetches one control device by id.
        /// </summary>
        ControlDeviceModel GetControlDevice(int id);

        /// <summary>
        /// Returns the whole list without paging.
        /// </summary>
        List<ControlDeviceModel> GetControlDeviceListByReport(int reportId);

        /// <summary>
        /// Paged version; pair it with CountControlDevicesByReport to get the page count.
        /// </summary>
        List<ControlDeviceModel> GetControlDeviceListByReport(int reportId, int pageNum, int pageSize);

        /// <summary>
        /// Returns the whole list without paging.
        /// </summary>
        List<ControlDeviceModel> GetControlDeviceListByFacility(int facilityId);

        /// <summary>
        /// Paged version; pair it with CountControlDevicesByFacility.
        /// </summary>
        List<ControlDeviceModel> GetControlDeviceListByFacility(int facilityId, int pageNum, int pageSize);

        /// <summary>
        /// Total count used for paging.
        /// </summary>
        int CountControlDevicesByFacility(int facilityId);

        /// <summary>
        /// Total count used for paging.
        /// </summary>
        int CountControlDevicesByReport(int reportId);

        /// <summary>
        /// Devices of one unit process.
        /// </summary>
        List<ControlDeviceModel> GetControlDevicesByUnitProcess(int unitProcessId);

        /// <summary>
        /// Devices of one emission unit.
        /// </summary>
        List<ControlDeviceModel> GetControlDevicesByEmissionUnit(int emissionUnitId);
        /// <summary>
        /// Update the control device without cascade all the entire model object.
        /// The user first select the control device list, choose one edit it in lightbox, however
        /// if the other user remove the control device under the parent report, still cannot create
        /// the control device since the parent report is removed, resulting persited and transient
        /// object not matched exception. This is why we are using session.LoadaByID instead should
        /// the object is removed from database, then throw exception rather than let cascte to work
        /// In case of local variable sesson not managed, make sure the session object gets in scope.
        /// </summary>
        /// <param name="dv">ControlDevice Entity Model object</param>
        void Update(ControlDeviceModel dv, List<CustomFieldView> customFields);

        /// <summary>
        /// Deletes the device along with its custom field values; check CanDelete first, since its
        /// data can be shared with other reports.
        /// </summary>
        void Delete(ControlDeviceModel controlDevice, List<CustomFieldView> customFields);
      
        #endregion
    }
}
