/*
 * Shared base for control device services: it holds the injected data access objects, declares the
 * operations each variant must supply, and implements helpers they reuse. Init checks that four of
 * the data dependencies were set; ProcessEmissionService and ControlDeviceIdentifierData are not
 * checked there. Subclasses call LoadSimpleLookupItems and LoadModel to fill lookup and
 * related-record fields after reading devices. After saving, they call
 * CheckAndRecalculateEmissions, which recalculates emissions only when the pollutants differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    public abstract class ControlDeviceService : BaseService, IControlDeviceService
    {
        public IProcessEmissionService ProcessEmissionService { get; set; }
        public IControlDeviceData ControlDeviceData { get; set; }
        public IControlDevicePollutantData ControlDevicePollutantData { get; set; }
        public IEmissionUnitData EmissionUnitData { get; set; }
        public IUnitProcessData UnitProcessData { get; set; }
        public IControlDeviceIdentifierData ControlDeviceIdentifierData { get; set; }

        /// <summary>
        /// Must run after the properties are assigned. It throws through ArgumentValidationUtility
        /// when any of the checked data objects is null.
        /// </summary>
        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(ControlDeviceData, "ControlDeviceData");
            ArgumentValidationUtility.ThrowOnNull(ControlDevicePollutantData, "ControlDevicePollutantData");
            ArgumentValidationUtility.ThrowOnNull(EmissionUnitData, "EmissionUnitData");
            ArgumentValidationUtility.ThrowOnNull(UnitProcessData, "UnitProcessData");
        }

        public abstract List<ControlDeviceModel> GetControlDeviceListByReport(int reportId);
        public abstract List<ControlDeviceModel> GetControlDeviceListByFacility(int facilityId);
        public abstract List<ControlDeviceModel> GetControlDeviceListByReport(int reportId, int pageNum, int pageSize);
        public abstract List<ControlDeviceModel> GetControlDeviceListByFacility(int facilityId, int pageNum, int pageSize);
        public abstract Int32 CountControlDevicesByFacility(int facilityId);
        public abstract Int32 CountControlDevicesByReport(int reportId);
        public abstract ControlDeviceModel GetControlDevice(int id);
        public abstract void Delete(ControlDeviceModel controlDevice, List<CustomFieldView> customFields);
        public abstract void Update(ControlDeviceModel controlDevice, List<CustomFieldView> customFields);

        /// <summary>
        /// Forwards the view's item and custom fields to the variant's Update.
        /// </summary>
        public void Update(ControlDeviceDetailView dv)
        {
            Update(dv.Item, dv.CustomFields);      
        }

        /// <summary>
        /// Returns the recalculation result when the pollutants differ, else 0. A change in count
        /// triggers recalculation at once; otherwise each new pollutant must match an old one on
        /// both Code and Efficency. For example, old {A at 90} and new {A at 85} have equal counts
        /// but no match for A at 85, so emissions are recalculated.
        /// </summary>
        public int CheckAndRecalculateEmissions(ControlDeviceModel oldCd, ControlDeviceModel cd)
        {
            if(oldCd.Pollutants.Count != cd.Pollutants.Count)
                return ProcessEmissionService.RecalculateEmissionsByControlDevice(cd.Id);

            foreach (var pollutant in cd.Pollutants)
            {
                if (!oldCd.Pollutants.Exists(p => p.Code == pollutant.Code && p.Efficency == pollutant.Efficency))
                {
                    return ProcessEmissionService.RecalculateEmissionsByControlDevice(cd.Id);
                }
            }

            return 0;
        }

        public List<ControlDeviceModel> GetControlDevicesByUnitProcess(int unitProcessId)
        {
            return ControlDeviceData.GetControlDevicesByUnitProcess(unitProcessId);
        }

        public List<ControlDeviceModel> GetControlDevicesByEmissionUnit(int emissionUnitId)
        {
            return ControlDeviceData.GetControlDevicesByEmissionUnit(emissionUnitId);
        }

        protected void LoadSimpleLookupItems(List<ControlDeviceModel> devices)
        {
            foreach (var controlDevice in devices)
            {
                LoadSimpleLookupItems(controlDevice);
            }
        }
        /// <summary>
        /// Resolves the status and measure codes to their EPA lookup entries and copies MeasureCode
        /// into TypeCode, so Type and TypeCode both come from the measure code.
        /// </summary>
        protected void LoadSimpleLookupItems(ControlDeviceModel model)
        {
            model.Status = LookupUtility.Get<EpaControlDeviceStatus>(model.StatusCode);
            model.Type = LookupUtility.Get<EpaControlDeviceMeasure>(model.MeasureCode);
            model.TypeCode = model.MeasureCode;
        }

        /// <summary>
        /// Loads the emission units and unit processes linked to the device by its id.
        /// GetControlDevice relies on RelatedUnitProcesses being filled here before it walks them.
        /// </summary>
        protected void LoadModel(ControlDeviceModel controlDevice)
        {
            controlDevice.RelatedEmissionUnits = EmissionUnitData.GetEmissionUnitsByControlDevice(controlDevice.Id);
            controlDevice.RelatedUnitProcesses = UnitProcessData.GetUnitProcessesByControlDevice(controlDevice.Id);
        }

        /// <summary>
        /// Rejects a new device whose identifier already appears among public devices on the same
        /// report. It then looks for pollutant codes that appear more than once on the item.
        /// </summary>
        private void ValidateRules(ControlDeviceDetailView dv)
        {
            // make sure the identifier is unique

            if (dv.Item.Id == 0)
            {  //check that the value is unique for a new control device
                List<PublicControlDevice> existingDevices = ControlDeviceData.Get<PublicControlDevice>(c => c.Facility.ReportId == dv.ReportId).ToList();

                List<string> existingIdentifiers = existingDevices.Select(d => d.Identifier).ToList();
                if (existingIdentifiers.Contains(dv.Item.Identifier))
                {
                    throw new ApplicationException("The Identifier value must be unique for a facility.");
                }
            }

            // The first sighting of a code goes into the set, and each later repeat is appended to
            // the list. A code appearing three times is therefore listed twice in the message.
            List<string> existingPollutantCodes = new List<string>(); // duplicates
            HashSet<string> existingPollutants = new HashSet<string>(); // unique values

            // make sure the pollutant codes are unique otherwise throw an exception
            foreach (PublicControlDevicePollutant item in dv.Item.Pollutants)
            {
                if (existingPollutants.Contains(item.Code)) existingPollutantCodes.Add(item.Code);
                else existingPollutants.Add(item.Code);
            }

            if (existingPollutantCodes.Count > 0)
            {
                string msg = string.Join(", ", existingPollutantCodes.ToArray());
                // The wording switches between singular and plural by the number of repeats found.
                // For example, codes X and Y each repeated once give the plural sentence after "X,
                // Y".
                msg = string.Format("{0} {1}", msg, existingPollutantCodes.Count > 1 ? "are duplicate Pollutant Codes. The Pollutant Code must be unique." : "is duplicate Pollutant Code. The Pollutant Code must be unique.");
                throw new ApplicationException(msg);
            }
        }
    }
}
