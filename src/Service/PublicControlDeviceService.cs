/*
 * Loads, counts, saves and deletes public control devices and their pollutant rows, building on
 * ControlDeviceService. Queries by report first find the report's facility and then hand off to
 * the facility-based queries. Single-device reads attach pollutant lookups, the last updater and
 * the emission units of related unit processes. Update and Delete each run in one NHibernate
 * session and transaction, so the device, its pollutants and its custom field values are written
 * or removed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eltatra.Models;
using Eltatra.Data;
using Eltatra.ViewModels;
using NHibernate;
using Eltatra.Utility;

namespace Eltatra.Service
{
    public class PublicControlDeviceService : ControlDeviceService, IControlDeviceService
    {
        /// <summary>
        /// Unpaged report listing: for each device it runs a separate pollutant query and resolves
        /// each pollutant code through LookupUtility.
        /// </summary>
        public override List<ControlDeviceModel> GetControlDeviceListByReport(int reportId)
        {
            List<ControlDeviceModel> list = ControlDeviceData.GetControlDevicesByReport(reportId);
            LoadSimpleLookupItems(list);

            foreach (ControlDeviceModel cd in list) {
                cd.Pollutants = this.ControlDevicePollutantData.Get<PublicControlDevicePollutant>(p => p.ControlDeviceId == cd.Id).ToList<ControlDevicePollutant>();

                foreach (ControlDevicePollutant p in cd.Pollutants) {
                    p.Pollutant = LookupUtility.Get<EpaPollutant>(p.Code);
                }
            }

            return list;
        }

        /// <summary>
        /// The paged variant goes through the report's facility instead of querying by report; with
        /// no facility, or a facility Id of 0, it returns an empty list.
        /// </summary>
        public override List<ControlDeviceModel> GetControlDeviceListByReport(int reportId, int pageNum, int pageSize)
        {
            FacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);

            if (facility != null && facility.Id > 0)
            {
                return this.GetControlDeviceListByFacility(facility.Id, pageNum, pageSize);
            }
            else
            {
                return new List<ControlDeviceModel>();
            }
        }

        public override List<ControlDeviceModel> GetControlDeviceListByFacility(int facilityId)
        {
            return new List<ControlDeviceModel>();
        }

        public override int CountControlDevicesByFacility(int facilityId)
        {
            return this.ControlDeviceData.Count<PublicControlDevice>(x => x.FacilityId == facilityId);
        }

        /// <summary>
        /// Unlike the paged listing, a report without a facility throws here instead of yielding
        /// zero.
        /// </summary>
        public override int CountControlDevicesByReport(int reportId)
        {
            FacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);

            if (facility != null && facility.Id > 0)
            {
                return CountControlDevicesByFacility(facility.Id);
            }
            else
            {
                throw new Exception("No facility associated with current report.");
            }
        }

        /// <summary>
        /// Rows are sorted ascending by Identifier before paging, so the same pageNum returns the
        /// same slice. Only simple lookups are loaded here, not pollutants.
        /// </summary>
        public override List<ControlDeviceModel> GetControlDeviceListByFacility(int facilityId, int pageNum, int pageSize)
        {
            List<ControlDeviceModel> list;

            list = this.ControlDeviceData
                .Get<PublicControlDevice>(x => x.FacilityId == facilityId, o=> o.Asc(d => d.Identifier), pageNum, pageSize)
                .ToList<ControlDeviceModel>();

            LoadSimpleLookupItems(list);

            return list;
        }

        public override void Update(ControlDeviceModel controlDevice, List<CustomFieldView> customFields)
        {
            PublicControlDevice model = controlDevice as PublicControlDevice;
            // Read from storage before any change, so CheckAndRecalculateEmissions can compare the
            // prior state with the submitted one. For Id 0 this is a blank device.
            ControlDeviceModel pmodel = this.GetControlDevice(controlDevice.Id);

            using (ISession session = this.ControlDeviceData.GetSession())
            {
                using (ITransaction trans = session.BeginTransaction())
                {
                    controlDevice.LastUpdated = DateTime.Now;
                    controlDevice.LastUpdatedBy = SessionUtility.CurrentUser;

                    // Runs before trans.Begin and before any write, so a duplicate identifier
                    // aborts with nothing saved.
                    if (!this.ControlDeviceData.IsIdentifierUnique(controlDevice))
                    {
                        throw new UniqueIdentifierException("Control Device Identifier must be unique.");
                    }

                    trans.Begin();

                    // An Id of 0 means the device is new, and IsAdd is set before it is saved.
                    if (model.Id == 0)
                    {
                        model.IsAdd = true;
                    }

                    this.ControlDeviceData.SaveOrUpdate(model, session);
                    // Pollutants are replaced wholesale. Existing rows for the device are deleted,
                    // then each submitted row is reset to Id 0 so SaveOrUpdate treats it as new.
                    // Rows with an empty code are dropped.
                    this.ControlDevicePollutantData.DeleteAllByControlDevice(controlDevice.Id, session);

                    foreach (PublicControlDevicePollutant p in controlDevice.Pollutants)
                    {
                        p.Id = 0;
                        p.ControlDeviceId = controlDevice.Id;

                        if (!String.IsNullOrEmpty(p.Code))
                        {
                            this.ControlDevicePollutantData.SaveOrUpdate(p, session);
                        }
                    }

                    this.SaveCustomFields<Eltatra.Models.CustomFields.ControlDeviceCustomFieldValue>(customFields, controlDevice.Id, session);

                    trans.Commit();
                }
            }

            // Runs only after a successful commit, outside the session.
            this.CheckAndRecalculateEmissions(pmodel, controlDevice);
        }

        public override ControlDeviceModel GetControlDevice(int id)
        {
            // Any id of 0 or less returns this empty device unchanged, with no database reads.
            PublicControlDevice cd = new PublicControlDevice();

            if (id > 0)
            {
                cd = this.ControlDeviceData.GetSingle<PublicControlDevice>(c => c.Id == id);

                if (cd.LastUpdatedBy != null && cd.LastUpdatedBy.Id > 0)
                {
                    cd.LastUpdatedBy = this.UserData.GetById(cd.LastUpdatedBy.Id);
                }

                List<PublicControlDevicePollutant> pollutants = this.ControlDevicePollutantData
                    .Get<PublicControlDevicePollutant>(p => p.ControlDeviceId == cd.Id)
                    .ToList<PublicControlDevicePollutant>();

                // With no pollutant rows, Pollutants keeps whatever value the device already
                // holds.
                if (pollutants.Count > 0)
                {
                    cd.Pollutants = pollutants.ToList<ControlDevicePollutant>();

                    foreach (ControlDevicePollutant pp in cd.Pollutants)
                    {
                        pp.Pollutant = LookupUtility.Get<EpaPollutant>(pp.Code);
                    }
                }

                LoadSimpleLookupItems((ControlDeviceModel)cd);
                LoadModel(cd);

                // Each related unit process gets its emission unit loaded by EmissionUnitId, and
                // that unit's Identifier is copied onto it.
                foreach (var up in cd.RelatedUnitProcesses)
                {
                    up.EmissionUnit = this.EmissionUnitData.GetById<PublicEmissionUnit>(up.EmissionUnitId);
                    up.EmissionIdentifier = up.EmissionUnit.Identifier;
                }
            }

            return cd;
        }

        public override void Delete(ControlDeviceModel controlDevice, List<CustomFieldView> customFields)
        {
            using (ISession session = this.ControlDeviceData.GetSession())
            {
                using (ITransaction trans = session.BeginTransaction())
                {
                    // Child rows are deleted in order: pollutants first, then custom field values,
                    // then the device itself, all inside one transaction that commits at the end.
                    foreach (PublicControlDevicePollutant p in controlDevice.Pollutants)
                    {
                        this.ControlDevicePollutantData.Delete(p, session);
                    }

                    foreach (CustomFieldView fv in customFields)
                    {
                        // Each view is converted to a stored value keyed by this device's Id and
                        // the field's Id, so the delete targets that row.
                        Eltatra.Models.CustomFields.ControlDeviceCustomFieldValue value = fv.Value.Convert<Eltatra.Models.CustomFields.ControlDeviceCustomFieldValue>();

                        value.EntityId = controlDevice.Id;
                        value.FieldValue.CustomFieldId = fv.Field.Id;

                        this.CustomFieldValueData.Delete(session, value);
                    }

                    this.ControlDeviceData.Delete(controlDevice, session);

                    trans.Commit();
                }
            }
        }
    }
}
