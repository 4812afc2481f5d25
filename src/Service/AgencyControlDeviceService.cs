/*
 * Implements the agency variant of the control device service on top of the shared base class. It
 * reads and writes AgencyControlDevice records and their pollutants, identifiers, comments and
 * custom field values through the injected data objects. Reads fetch devices by report, facility
 * or id, then fill lookup-backed fields such as status, measure type and pollutant details from
 * LookupUtility. Report-based paging and counting first resolve the report's facility and delegate
 * to the facility-based methods. Update and Delete each open one NHibernate session and
 * transaction and pass that session to every data call, so related rows change together. After
 * saving, Update compares the old and new pollutants to decide whether emissions are recalculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.CustomFields;
using Eltatra.Models.ErrorHandling;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    public class AgencyControlDeviceService : ControlDeviceService, IControlDeviceService
    {
        /// <summary>
        /// Loads the report's devices and fills their status and type lookups. It then replaces
        /// each device's pollutant list with a fresh query by device id and resolves each pollutant
        /// code to its EPA pollutant lookup, which costs one pollutant query per device.
        /// </summary>
        public override List<ControlDeviceModel> GetControlDeviceListByReport(int reportId)
        {
            var model = ControlDeviceData.GetControlDevicesByReport(reportId);

            LoadSimpleLookupItems(model);

            foreach(var cd in model)
            { 
                cd.Pollutants = ControlDevicePollutantData.Get<AgencyControlDevicePollutant>(p => p.ControlDeviceId == cd.Id).ToList<ControlDevicePollutant>();

                foreach (var p in cd.Pollutants)
                {
                    p.Pollutant = LookupUtility.Get<EpaPollutant>(p.Code);
                }  
            }

            return model;
        }

        /// <summary>
        /// Pages over the facility tied to the report. A missing facility, or one with a
        /// non-positive id, yields an empty list rather than an error, unlike
        /// CountControlDevicesByReport, which throws.
        /// </summary>
        public override List<ControlDeviceModel> GetControlDeviceListByReport(int reportId, int pageNum, int pageSize)
        {
           FacilityModel f = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

           if (f != null && f.Id > 0)
           {
               return GetControlDeviceListByFacility(f.Id, pageNum, pageSize);
           }
           else
               return new List<ControlDeviceModel>();
         }

        public override List<ControlDeviceModel> GetControlDeviceListByFacility(int facilityId, int pageNum, int pageSize)
        {
            // Orders by Identifier ascending before paging so consecutive pages follow the same
            // order. Only status and type lookups are filled here; pollutants are not loaded.
            List<ControlDeviceModel> devices = ControlDeviceData.Get<AgencyControlDevice>(x => x.FacilityId == facilityId, o => o.Asc(d => d.Identifier), pageNum, pageSize).ToList<ControlDeviceModel>();
            LoadSimpleLookupItems(devices);
            return devices;
        }

        public override Int32 CountControlDevicesByFacility(int facilityId)
        {
            return ControlDeviceData.Count<AgencyControlDevice>(x => x.FacilityId == facilityId);
        }

        /// <summary>
        /// Throws when the report has no facility with a positive id, so callers that page by
        /// report must handle this even though the matching list method returns an empty list.
        /// </summary>
        public override Int32 CountControlDevicesByReport(int reportId)
        {
            FacilityModel f = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

            if (f != null && f.Id > 0)
            {
                return CountControlDevicesByFacility(f.Id);
            }
            else
                throw new Exception("No facility associated with report.");
        }

        public override List<ControlDeviceModel> GetControlDeviceListByFacility(int facilityId)
        {
            List<ControlDeviceModel> devices = ControlDeviceData.GetControlDevicesByFacility(facilityId);
            LoadSimpleLookupItems(devices);
            return devices;
        }

        public override void Update(ControlDeviceModel controlDevice, List<CustomFieldView> customFields)
        {
            // A device with an Id below 1 has not been saved yet. This flag is captured before
            // anything is saved, so the initial identifier record is written only on the first
            // save of a master device.
            bool firstMaster = (controlDevice.Id < 1);
            AgencyControlDevice gcd = controlDevice as AgencyControlDevice;
            // The stored version is loaded before any change so that CheckAndRecalculateEmissions
            // can compare the old and new pollutants afterwards. A new device is compared against
            // a fresh AgencyControlDevice.
            ControlDeviceModel orig = (controlDevice.Id > 0) ? GetControlDevice(controlDevice.Id) : new AgencyControlDevice();

            using (ISession session = ControlDeviceData.GetSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    controlDevice.LastUpdated = DateTime.Now;
                    controlDevice.LastUpdatedBy = SessionUtility.CurrentUser;

                    // For master devices, a non-blank Comment is moved out of the entity and
                    // cleared before saving. The text is then stored as a separate comment record
                    // instead of on the device row.
                    string comment = "";
                    if (gcd.IsMaster && !string.IsNullOrWhiteSpace(gcd.Comment))
                    {
                        comment = gcd.Comment;
                        gcd.Comment = "";
                    }

                    // The uniqueness check runs before any save call in this transaction, so a
                    // duplicate identifier stops the update before the device or its pollutants
                    // are written.
                    if (!ControlDeviceData.IsIdentifierUnique(controlDevice))
                    {
                        throw new UniqueIdentifierException("Control Device Identifier must be unique.");
                    }

                    transaction.Begin();
                    ControlDeviceData.SaveOrUpdate<AgencyControlDevice>(gcd, session);

                    // Pollutants are replaced rather than merged: all stored rows for the device
                    // are deleted, then each incoming pollutant is reset to Id 0 and reinserted
                    // under the device's id. Entries with an empty code are dropped.
                    ControlDevicePollutantData.DeleteAllByControlDevice(controlDevice.Id, session);
                    foreach (AgencyControlDevicePollutant pol in controlDevice.Pollutants)
                    {
                        pol.Id = 0;
                        pol.ControlDeviceId = controlDevice.Id;
                        if (!string.IsNullOrEmpty(pol.Code))
                            ControlDevicePollutantData.SaveOrUpdate<AgencyControlDevicePollutant>(pol, session);
                    }

                    // For a master device saved for the first time, records its current identifier
                    // as the first identifier entry, with the ELTATRA system code and the current
                    // time.
                    if (((AgencyControlDevice)controlDevice).IsMaster && firstMaster)
                    {
                        AgencyControlDeviceIdentifier identifier = new AgencyControlDeviceIdentifier() { ControlDeviceId = controlDevice.Id, IdentifierText = controlDevice.Identifier, ProSysCode = "ELTATRA", EffectiveDate = DateTime.Now };
                        ControlDeviceIdentifierData.SaveOrUpdate<AgencyControlDeviceIdentifier>(identifier, session);
                    }

                    // Saves the comment captured earlier as its own comment row, stamped with the
                    // current user's id and the current time.
                    if (gcd.IsMaster && !string.IsNullOrWhiteSpace(comment))
                    {
                        AgencyControlDeviceComment communication = new AgencyControlDeviceComment();
                        communication.Text = comment;
                        communication.ControlDeviceId = gcd.Id;
                        communication.UserId = SessionUtility.CurrentUser.Id;
                        communication.Date = DateTime.Now;
                        ControlDeviceData.SaveOrUpdate(communication, session);
                        gcd.Comment = "";
                    }

                    SaveCustomFields<AgencyControlDeviceCustomFieldValue>(customFields, controlDevice.Id, session);

                    transaction.Commit();
                }
            }
            // Runs after the transaction has committed and the session has closed, so any
            // emissions recalculation happens outside that transaction.
            CheckAndRecalculateEmissions(orig, controlDevice);
        }

        /// <summary>
        /// Returns a blank AgencyControlDevice for a non-positive id. Otherwise it loads the device
        /// with its facility, lookups, pollutants, related emission units and unit processes, and
        /// last-updated user, plus identifiers and comments for master devices.
        /// </summary>
        public override ControlDeviceModel GetControlDevice(int id)
        {
            AgencyControlDevice cd = new AgencyControlDevice();

            if (id > 0)
            {
                cd = ControlDeviceData.GetSingle<AgencyControlDevice>(c => c.Id == id);
                cd.Facility = FacilityData.GetById<AgencyFacilityModel>(cd.FacilityId);

                LoadSimpleLookupItems(cd);

                List<AgencyControlDevicePollutant> pollutants = ControlDevicePollutantData.Get<AgencyControlDevicePollutant>(p => p.ControlDeviceId == cd.Id).ToList<AgencyControlDevicePollutant>();
                // When the device has no pollutant rows, Pollutants is left as the loaded entity
                // supplied it.
                if (pollutants.Count > 0)
                {
                    cd.Pollutants = pollutants.ToList<ControlDevicePollutant>();
                    foreach (var p in cd.Pollutants)
                    {
                        p.Pollutant = LookupUtility.Get<EpaPollutant>(p.Code);
                    }
                }

                LoadModel(cd);

                // Loads each related unit process's emission unit by id so its identifier can be
                // copied onto the unit process. This costs one query per unit process.
                foreach (var up in cd.RelatedUnitProcesses)
                {
                    up.EmissionUnit = EmissionUnitData.GetById<AgencyEmissionUnit>(up.EmissionUnitId);
                    up.EmissionIdentifier = up.EmissionUnit.Identifier;
                }

                // Replaces the stored user reference with the full user record fetched by its id.
                if (cd.LastUpdatedBy != null && cd.LastUpdatedBy.Id > 0)
                {
                    cd.LastUpdatedBy = UserData.GetById(cd.LastUpdatedBy.Id);
                }

                if (cd.IsMaster)
                {
                    LoadMasterData(cd);
                }
            }

            return cd;
        }

        /// <summary>
        /// Fills the identifier history and the master record comments for a device. Each comment's
        /// user is loaded one at a time by UserId.
        /// </summary>
        public void LoadMasterData(AgencyControlDevice cd)
        {
            cd.Identifiers = ControlDeviceData.Get<AgencyControlDeviceIdentifier>(i => i.ControlDeviceId == cd.Id).ToList<Identifier>();
            cd.MasterRecordComments = ControlDeviceData.Get<AgencyControlDeviceComment>(c => c.ControlDeviceId == cd.Id).ToList<Comment>();
            foreach (var comment in cd.MasterRecordComments)
            {
                comment.User = UserData.GetSingle(u => u.Id == comment.UserId);
            }
        }

        public override void Delete(ControlDeviceModel controlDevice, List<CustomFieldView> customFields)
        {
            // Deletion is refused when the data layer reports that the device cannot be deleted,
            // or when the device is linked to a master device through MasterControlDeviceId.
            if (!ControlDeviceData.CanDelete(controlDevice.Id) || controlDevice.MasterControlDeviceId != null)
            {
                throw new CannotDeleteException(Properties.Get("agency.controldevice.cannot.delete.message"));
            }
            else
            {
                using (ISession session = ControlDeviceData.GetSession())
                {
                    using (ITransaction transaction = session.BeginTransaction())
                    {
                        // Dependent rows are removed first in the same transaction: identifiers,
                        // comments, pollutants and custom field values. The device row itself is
                        // deleted last.
                        ControlDeviceIdentifierData.DeleteAllByControlDevice(controlDevice.Id, session);

                        // Only comments present on the passed model are deleted. Callers therefore
                        // need the master data loaded, as GetControlDevice does for master
                        // devices, for comments to be removed.
                        if (((AgencyControlDevice)controlDevice).MasterRecordComments != null)
                        {
                            foreach (AgencyControlDeviceComment comment in ((AgencyControlDevice)controlDevice).MasterRecordComments)
                            {
                                ControlDeviceData.Delete(comment, session);
                            }
                        }

                        foreach (AgencyControlDevicePollutant pollutant in controlDevice.Pollutants)
                        {
                            ControlDevicePollutantData.Delete(pollutant, session);
                        }

                        //delete custom field values
                        foreach (var item in customFields)
                        {
                            // Converts each view's value to the agency value type and tags it with
                            // the device id and the field id. This lets the data layer find the
                            // stored value to delete.
                            AgencyControlDeviceCustomFieldValue customFieldValue = item.Value.Convert<AgencyControlDeviceCustomFieldValue>();
                            customFieldValue.EntityId = controlDevice.Id;
                            customFieldValue.FieldValue.CustomFieldId = item.Field.Id;
                            CustomFieldValueData.Delete<AgencyControlDeviceCustomFieldValue>(session, customFieldValue);
                        }

                        ControlDeviceData.Delete(controlDevice, session);

                        transaction.Commit();
                    }
                }
            }
        }
    }
}
