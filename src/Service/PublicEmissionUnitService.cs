using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.CustomFields;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    /// <summary>
    /// Public-side emission unit service that reads and writes the Public* entity types and keeps
    /// every save and delete inside one NHibernate transaction.
    /// </summary>
    public class PublicEmissionUnitService : EmissionUnitService, IEmissionUnitService
    {
        /// <summary>
        /// Gets a emission unit by id.
        /// </summary>
        /// <param name="emissionUnitId">The emission unit id.</param>
        /// <returns>Returns the specified emission unit.</returns>
        public override EmissionUnit GetEmissionUnit(int emissionUnitId)
        {
            // An id of zero or less returns this empty unit with nothing loaded, which the edit
            // page can treat as a new unit.
            PublicEmissionUnit emissionUnit = new PublicEmissionUnit();

            if (emissionUnitId > 0)
            {
                emissionUnit = EmissionUnitData.GetSingle<PublicEmissionUnit>(x => x.Id == emissionUnitId);
                LoadModel(emissionUnit);
                LoadRegulationPrograms(emissionUnit);

                //Load control approach and control devices for public side
                emissionUnit.ControlApproach = ControlApproachData.GetSingle<PublicEmissionUnitControlApproach>(a => a.EmissionUnitId == emissionUnit.Id);
                // A unit may have no control approach, and one with Id 0 has no devices to look
                // up.
                if (emissionUnit.ControlApproach != null && emissionUnit.ControlApproach.Id > 0)
                {
                    // Devices are kept sorted by SequenceNumber so the network shows in its saved
                    // order, then stored as the base EntityControlDevice list the approach holds.
                    emissionUnit.ControlApproach.EntityControlDevices = ControlDeviceData.Get<PublicEmissionUnitControlDevice>(cd => cd.ControlApproachId == emissionUnit.ControlApproach.Id).OrderBy(x => x.SequenceNumber).ToList<EntityControlDevice>();
                    foreach (PublicEmissionUnitControlDevice cd in emissionUnit.ControlApproach.EntityControlDevices)
                    {
                        // Each device is fetched by its own query, so a unit with five devices
                        // makes five extra round trips.
                        cd.ControlDevice = ControlDeviceData.GetSingle<PublicControlDevice>(c => c.Id == cd.ControlDeviceId);
                    }
                }

                //Load the available emissionUnitProcessIds to be used to filter the emission unit process list on the edit page.
                //Note - there is no model for emissionUnitProcessIds, thus a separate call to load the data.
                emissionUnit.UnitProcessIdentifiers = UnitProcessData.GetUnitProcessIdentifiers(emissionUnitId);
            }

            return emissionUnit;
        }

        /// <summary>
        /// Updates a emission unit.
        /// </summary>
        /// <param name="emissionUnit">The emission unit.</param>
        public override void Update(EmissionUnit emissionUnit, List<CustomFieldView> customFields)
        {
            // The facility is loaded but not used again in this method.
            FacilityModel facility = FacilityData.GetById<PublicFacilityModel>(emissionUnit.FacilityId);
            // The stored copy is read before the save, so CheckAndUpdateReleatedEmissions can
            // compare the old values with the new ones.
            EmissionUnit orginalEmissionUnit = GetEmissionUnit(emissionUnit.Id);

            // The unit, control approach, devices, regulatory programs and custom fields all save
            // in one transaction, so a failure at any step leaves none of them written.
            using (ISession s = this.EmissionUnitData.GetSession())
            {
                using (ITransaction t = s.BeginTransaction())
                {
                    //Update the last updated for the emission unit.
                    emissionUnit.LastUpdated = System.DateTime.Now;
                    // The stamp is set before the uniqueness check, but a failed check throws
                    // before anything is saved.
                    emissionUnit.LastUpdatedBy = SessionUtility.CurrentUser;

                    //Can not save unless the identifier is unique.
                    if (!EmissionUnitData.IsIdentifierUnique(emissionUnit))
                    {
                        // Thrown inside the using blocks, so the transaction is disposed without a
                        // commit.
                        throw new UniqueIdentifierException("Emission Unit Identifier must be unique.");
                    }

                    // Id 0 means the unit has not been saved yet, so IsAdd marks it as an insert.
                    // The flag is read before SaveOrUpdate gives the unit its new id.
                    if (emissionUnit.Id == 0)
                        ((PublicEmissionUnit)emissionUnit).IsAdd = 1;
                    //Save the emission unit.
                    EmissionUnitData.SaveOrUpdate<PublicEmissionUnit>(emissionUnit as PublicEmissionUnit, s);

                    // The control approach is saved only when the setting is exactly the lowercase
                    // string "true". Any other value or a missing setting skips this whole block.
                    bool enableControlApproach = false;
                    if (Properties.Get("app.use.emission.unit.control.approach") == "true")
                        enableControlApproach = true;

                    // Runs after the unit save, so a new unit already has its generated Id to copy
                    // onto the approach.
                    if (enableControlApproach)
                    {
                        //Get the emission unit id from the new entity emission unit that is technically not the parent.
                        emissionUnit.ControlApproach.EmissionUnitId = emissionUnit.Id;

                        //Save the network.
                        if (emissionUnit.ControlApproach.NotControlled)
                        {
                            // A not-controlled approach is saved with 0 efficiency and an empty
                            // device list, so the delete below removes every device and none are
                            // inserted again.
                            emissionUnit.ControlApproach.Efficency = 0;
                            emissionUnit.ControlApproach.EntityControlDevices = new List<EntityControlDevice>();
                        }

                        // The approach must be saved before its devices so that ControlApproach.Id
                        // exists for the delete and for the ControlApproachId set on each device.
                        ControlApproachData.SaveOrUpdate<PublicEmissionUnitControlApproach>(emissionUnit.ControlApproach as PublicEmissionUnitControlApproach, s);

                        //Deleting approach devices
                        EntityControlDeviceData.DeleteAllEmissionUnitRelatedByControlApproach(emissionUnit.ControlApproach.Id, s);

                        //Insert approach devices
                        foreach (PublicEmissionUnitControlDevice d in emissionUnit.ControlApproach.EntityControlDevices)
                        {
                            // Devices are replaced as a whole set: all old rows are deleted above,
                            // then each row is written again with the current approach id.
                            d.Id = 0;
                            d.ControlApproachId = emissionUnit.ControlApproach.Id;

                            // A row with no chosen device (ControlDeviceId 0 or less) is dropped
                            // rather than saved.
                            if (d.ControlDeviceId > 0)
                                EntityControlDeviceData.SaveOrUpdate<PublicEmissionUnitControlDevice>(d, s);
                        }
                    }

                    // save the regulatory programs
                    if (Properties.Get("app.enable.regulatory.program.in") == "emissionUnit")
                    {
                        // Programs are replaced as a whole set: delete everything for the unit,
                        // then write the posted list again.
                        this.RegulationProgramData.DeleteAllByEmissionUnit(emissionUnit.Id, s);

                        // The cast to PublicEmissionUnitRegulationProgram throws if the list holds
                        // any other program type.
                        foreach (PublicEmissionUnitRegulationProgram regProgram in emissionUnit.RegulationPrograms)
                        {
                            // this needs to be the updated emission unit's id, and needs to be set here because all the saving of reg programs happens here and not somewhere else like on the Regulatory Program tab like other entities
                            regProgram.Id = 0;
                            regProgram.EmissionUnitId = emissionUnit.Id; 

                            // Blank rows from the form are skipped, so removing a program on the
                            // page deletes it.
                            if (!String.IsNullOrWhiteSpace(regProgram.ProgramCode))
                                this.RegulationProgramData.SaveOrUpdate(regProgram, s);
                        }
                    }

                    //Update the custom fields.
                    SaveCustomFields<EmissionUnitCustomFieldValue>(customFields, emissionUnit.Id, s);

                    // Related emissions are updated only after this commit, and outside the
                    // transaction.
                    t.Commit();
                }
            }

            // If this call fails, the unit changes are already committed and are not rolled back.
            CheckAndUpdateReleatedEmissions(orginalEmissionUnit, emissionUnit);
        }

        /// <summary>
        /// Removes child rows (control devices, control approach, regulatory programs, custom
        /// fields) before the unit itself, in one transaction.
        /// </summary>
        public override void Delete(EmissionUnit emissionUnit, List<CustomFieldView> customFields)
        {
            // facility.ReportId.Value below throws if the facility has no report.
            FacilityModel facility = FacilityData.GetById<PublicFacilityModel>(emissionUnit.FacilityId);
            using (ISession s = this.EmissionUnitData.GetSession())
            {
                using (ITransaction t = s.BeginTransaction())
                {
                    // delete any control approach and related control devices   
                    if (emissionUnit.ControlApproach != null)
                    {
                        // Only the devices held on the passed unit are deleted, so the caller must
                        // pass a fully loaded unit, such as one from GetEmissionUnit.
                        foreach (PublicEmissionUnitControlDevice d in emissionUnit.ControlApproach.EntityControlDevices)
                        {
                            EntityControlDeviceData.Delete<PublicEmissionUnitControlDevice>(d, s);
                        }

                        // The approach is deleted after its devices because the device rows point
                        // at it.
                        ControlApproachData.Delete<PublicEmissionUnitControlApproach>(emissionUnit.ControlApproach as PublicEmissionUnitControlApproach, s);
                    }

                    //Delete regulations
                    if (emissionUnit.RegulationPrograms != null)
                    {
                        foreach (var r in emissionUnit.RegulationPrograms)
                        {
                            // Only the programs held on the passed unit are deleted.
                            RegulationProgramData.Delete<EmissionUnitRegulationProgram>(r, s);
                        }
                    }

                    //Delete custom fields
                    DeleteCustomFieldsForEntity<EmissionUnitCustomFieldValue>(emissionUnit.Id, facility.ReportId.Value, CustomFieldEntityType.EmissionUnit, s);

                    //Delete emission unit
                    EmissionUnitData.Delete<EmissionUnit>(emissionUnit, s);

                    // Nothing is deleted unless every step above succeeds.
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the public-side programs as the base type, so shared code that works on base
        /// lists can use them.
        /// </summary>
        protected override List<EmissionUnitRegulationProgram> GetRegulationPrograms(int emissionUnitId)
        {
            using (NHibernate.ISession s = this.RegulationProgramData.GetSession())
            {
                // Note: This seems like a pointless conversion, but nothing gets the derived class but the derived classes.
                // but TransformListItems relies on the base class list having all the fields we want, including the derived classes, so we need to really make it a base class. Sooo...
                return RegulationProgramData.Get<PublicEmissionUnitRegulationProgram>(p => p.EmissionUnitId == emissionUnitId)
                    .Select(d => (PublicEmissionUnitRegulationProgram)d).ToList<EmissionUnitRegulationProgram>(); // no idea why it will only do a cast and not a .cast<>                    
                
            }
        }

        /// <summary>
        /// Get list of emission units by facility
        /// </summary>
        /// <param name="facilityId"></param>
        /// <returns></returns> 
        public override List<EmissionUnitListItem> GetEmissionUnitListItemsByFacility(int facilityId)
        {
            // Returns every unit with no paging and no sort order.
            return EmissionUnitData.Get<PublicEmissionUnitListItem>(x => x.FacilityId == facilityId).ToList<EmissionUnitListItem>();
        }

        public override List<EmissionUnitListItem> GetEmissionUnitListItemsByReport(int reportId)
        {
            // A report with no facility makes facility.Id throw here, while the paged overload
            // returns an empty list instead.
            PublicFacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            return GetEmissionUnitListItemsByFacility(facility.Id);
        }

        /// <summary>
        /// Gets the emission unit list items by facility.
        /// </summary>
        /// <param name="facilityId">The facility id.</param>
        /// <param name="pageNum">The page number.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>Returns a list of emission unit list items.</returns>
        public override List<EmissionUnitListItem> GetEmissionUnitListItemsByFacility(int facilityId, int pageNum, int pageSize)
        {
            List<EmissionUnitListItem> data;

            // Sorted by Identifier so the pages stay in a stable order.
            data = EmissionUnitData.Get<PublicEmissionUnitListItem>(x => x.FacilityId == facilityId, (o => o.Asc(rp => rp.Identifier)), pageNum, pageSize).ToList<EmissionUnitListItem>();

            // LoadList fills in the extra display data for the current page only.
            LoadList(data);

            return data;
        }

        public override List<EmissionUnitListItem> GetEmissionUnitListItemsByReport(int reportId, int pageNum, int pageSize)
        {
            // Which Facility?
            PublicFacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);

            // A report with no facility gives an empty page rather than an error.
            if (facility != null && facility.Id > 0)
            {
                return GetEmissionUnitListItemsByFacility(facility.Id, pageNum, pageSize);                
            }
            else return new List<EmissionUnitListItem>();
        }

        /// <summary>
        /// Counts with the same list-item type and filter as the list, so paging totals match the
        /// rows shown.
        /// </summary>
        public override int CountEmissionUnitsByFacility(int facilityId)
        {
            return this.EmissionUnitData.Count<PublicEmissionUnitListItem>(x => x.FacilityId == facilityId);
        }

        /// <summary>
        /// Unlike the paged list, a report with no facility is an error here.
        /// </summary>
        public override int CountEmissionUnitsByReport(int reportId)
        {
            PublicFacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);

            if (facility != null && facility.Id > 0)
            {
                return CountEmissionUnitsByFacility(facility.Id);
            }
            else throw new Exception("No facility assoicated with current report.");
        }
    }
}
