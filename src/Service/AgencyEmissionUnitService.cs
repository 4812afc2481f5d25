/*
 * Loads, saves, deletes, lists and counts emission units using the agency-specific entity types.
 * GetEmissionUnit assembles a unit from separate queries for its facility, control approach,
 * control devices, identifiers and comments. Update first takes that loaded form as a snapshot of
 * the old state. It then writes the unit and its child rows inside one NHibernate session and
 * transaction, replacing control devices and regulation programs by deleting and re-inserting
 * them. After the commit it passes the old and new units to CheckAndUpdateReleatedEmissions.
 * Configuration properties decide whether control approaches and regulation programs are written
 * at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NHibernate;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.Models.CustomFields;
using Spring.Data.NHibernate;
using Eltatra.ViewModels;
using Eltatra.Models.ErrorHandling;

namespace Eltatra.Service
{
    public class AgencyEmissionUnitService : EmissionUnitService, IEmissionUnitService
    {

        /// <summary>
        /// For an id of zero or less this returns a new, unloaded AgencyEmissionUnit. Otherwise
        /// each related collection is filled by its own query.
        /// </summary>
        public override EmissionUnit GetEmissionUnit(int emissionUnitId)
        {
            AgencyEmissionUnit emissionUnit = new AgencyEmissionUnit();
            if (emissionUnitId > 0)
            {
                emissionUnit = EmissionUnitData.GetById<AgencyEmissionUnit>(emissionUnitId);
                emissionUnit.Facility = FacilityData.GetById<AgencyFacilityModel>(emissionUnit.FacilityId);

                LoadModel(emissionUnit, true);
                LoadRegulationPrograms(emissionUnit);
                emissionUnit.ControlApproach = ControlApproachData.GetSingle<AgencyEmissionUnitControlApproach>(a => a.EmissionUnitId == emissionUnit.Id);
                // Devices are loaded only for a stored control approach with a positive Id.
                // Otherwise the device list keeps whatever the approach object already holds.
                if (emissionUnit.ControlApproach != null && emissionUnit.ControlApproach.Id > 0)
                {
                    // Devices are sorted ascending by SequenceNumber, so Update later re-inserts
                    // them in that order.
                    emissionUnit.ControlApproach.EntityControlDevices = ControlApproachData.Get<AgencyEmissionUnitControlDevice>(cd => cd.ControlApproachId == emissionUnit.ControlApproach.Id).OrderBy(x => x.SequenceNumber).ToList<EntityControlDevice>();
                    foreach (AgencyEmissionUnitControlDevice cd in emissionUnit.ControlApproach.EntityControlDevices)
                    {
                        // This runs one lookup per device to attach its ControlDevice record.
                        cd.ControlDevice = this.ControlDeviceData.GetSingle<AgencyControlDevice>(c => c.Id == cd.ControlDeviceId);
                    }
                }
                emissionUnit.UnitProcessIdentifiers = UnitProcessData.GetUnitProcessIdentifiers(emissionUnitId);

                emissionUnit.Identifiers = EmissionUnitIdentifierData.Get<AgencyEmissionUnitIdentifier>(x => x.EmissionUnitId == emissionUnit.Id).ToList<Identifier>();
                
                emissionUnit.MasterRecordComments = UnitProcessData.Get<AgencyEmissionUnitComment>(c => c.EmissionUnitId == emissionUnit.Id).ToList<Comment>();
                foreach (Comment comment in emissionUnit.MasterRecordComments)
                {
                    // This runs one user lookup per comment, so each comment carries its author.
                    comment.User = UserData.GetSingle(u => u.Id == comment.UserId);
                }
            }

            return emissionUnit;
        }

        public override void Update(EmissionUnit emissionUnit, List<CustomFieldView> customFields)
        {
            // The snapshot is read before anything is written, because the comparison after the
            // commit needs the stored state. For a new unit it is an empty unit.
            EmissionUnit oldEmissionUnit = GetEmissionUnit(emissionUnit.Id);
            // This is captured before SaveOrUpdate, because the save gives a new unit its Id and
            // the check would then be false.
            bool addMasterIdentifier = emissionUnit.Id < 1;

            using (var session = EmissionUnitData.GetSession())
            {
                using (var trans = session.BeginTransaction())
                {
                    emissionUnit.LastUpdated = DateTime.Now;
                    emissionUnit.LastUpdatedBy = SessionUtility.CurrentUser;
                    string comment = "";
                    // On a master unit, a non-empty Comment is taken off the unit before saving
                    // and stored later as a separate comment row. Non-master units keep the text
                    // on the unit itself.
                    if (((AgencyEmissionUnit)emissionUnit).IsMaster && !String.IsNullOrEmpty(emissionUnit.Comment))
                    {
                        comment = emissionUnit.Comment;
                        emissionUnit.Comment = "";
                    }

                    // The check runs before any write. The exception leaves the transaction
                    // uncommitted when the using blocks dispose it.
                    if (!EmissionUnitData.IsIdentifierUnique(emissionUnit))
                        throw new UniqueIdentifierException("Emission Unit Identifier must be unique.");

                    // Every child row below uses emissionUnit.Id, which is set here for a new
                    // unit.
                    EmissionUnitData.SaveOrUpdate<AgencyEmissionUnit>(emissionUnit as AgencyEmissionUnit, session);

                    //Check whether emission unit control appoach should be enabled on master record
                    if (Properties.Get("app.use.emission.unit.control.approach") == "true")
                    {
                        // When this property is "true", ControlApproach must be non-null. Marking
                        // it not controlled sets efficiency to zero and empties the device list,
                        // so the delete below leaves the approach with no devices.
                        if (emissionUnit.ControlApproach.NotControlled)
                        {
                            emissionUnit.ControlApproach.Efficency = 0.0M;
                            emissionUnit.ControlApproach.EntityControlDevices = new List<EntityControlDevice>();
                        }
                        (emissionUnit.ControlApproach as AgencyEmissionUnitControlApproach).EmissionUnitId = emissionUnit.Id;
                        this.ControlApproachData.SaveOrUpdate<AgencyEmissionUnitControlApproach>(emissionUnit.ControlApproach as AgencyEmissionUnitControlApproach, session);

                        // Existing device links are deleted and then rebuilt from the submitted
                        // list. Setting Id to 0 below makes each save insert a new row instead of
                        // updating an old one.
                        EntityControlDeviceData.DeleteAllEmissionUnitRelatedByControlApproach(emissionUnit.ControlApproach.Id, session);

                        foreach (AgencyEmissionUnitControlDevice ecd in emissionUnit.ControlApproach.EntityControlDevices)
                        {
                            ecd.Id = 0;
                            ecd.ControlApproachId = emissionUnit.ControlApproach.Id;
                            // Entries with no chosen device (ControlDeviceId of 0 or less) are
                            // dropped and not re-inserted.
                            if (ecd.ControlDeviceId > 0)
                            {
                                this.EntityControlDeviceData.SaveOrUpdate<AgencyEmissionUnitControlDevice>(ecd, session);
                            }
                        }
                    }
                    // Regulation programs are saved here only when the property names the emission
                    // unit level.
                    if (Properties.Get("app.enable.regulatory.program.in") == "emissionUnit")
                    {
                        //delete existing regulatory programs
                        RegulationProgramData.DeleteAllByEmissionUnit(emissionUnit.Id, session);

                        //Save new regulatory programs
                        foreach (AgencyEmissionUnitRegulationProgram rp in emissionUnit.RegulationPrograms)
                        {
                            // This uses the same delete-then-insert pattern as the devices.
                            // Entries with a blank ProgramCode are dropped.
                            rp.Id = 0;
                            rp.EmissionUnitId = emissionUnit.Id;
                            if(!string.IsNullOrWhiteSpace(rp.ProgramCode))
                                this.RegulationProgramData.SaveOrUpdate<AgencyEmissionUnitRegulationProgram>(rp, session);
                        }
                    }

                    // A master unit gets an identifier row only when it is first created, using
                    // its Identifier text and the current time as the effective date.
                    if (((AgencyEmissionUnit)emissionUnit).IsMaster && addMasterIdentifier)
                    {
                        var emuIdentifier = new AgencyEmissionUnitIdentifier()
                        {
                            EmissionUnitId = emissionUnit.Id,
                            IdentifierText = emissionUnit.Identifier,
                            ProSysCode = "ELTATRA",
                            EffectiveDate = DateTime.Now
                        };
                        this.EmissionUnitIdentifierData.SaveOrUpdate<AgencyEmissionUnitIdentifier>(emuIdentifier, session);
                    }

                    // This stores the comment text taken off the unit above as a dated row tied to
                    // the current user.
                    if (((AgencyEmissionUnit)emissionUnit).IsMaster && !String.IsNullOrWhiteSpace(comment))
                    {

                        AgencyEmissionUnitComment mrComment = new AgencyEmissionUnitComment();
                        mrComment.Text = comment;
                        mrComment.EmissionUnitId = emissionUnit.Id;
                        mrComment.UserId = SessionUtility.CurrentUser.Id;
                        mrComment.Date = DateTime.Now;
                        EmissionUnitData.SaveOrUpdate<AgencyEmissionUnitComment>(mrComment, session);
                    }

                    //Save custom fields
                    SaveCustomFields<AgencyEmissionUnitCustomFieldValue>(customFields, emissionUnit.Id, session);

                    // Nothing is committed unless every step above succeeds.
                    trans.Commit();
                }
            }

            // This runs after the commit, outside the transaction, using the snapshot taken before
            // saving.
            CheckAndUpdateReleatedEmissions(oldEmissionUnit, emissionUnit);        
        }

        /// <summary>
        /// Deletion uses the collections already on the passed unit (comments, control approach
        /// with its devices, regulation programs), so the unit should be loaded as GetEmissionUnit
        /// loads it. Child rows are removed before the unit row, all in one transaction.
        /// </summary>
        public override void Delete(EmissionUnit emissionUnit, List<CustomFieldView> customFields)
        {
            // A unit that fails CanDelete or that points to a master unit is refused with a
            // configured message.
            if (!EmissionUnitData.CanDelete(emissionUnit.Id) || emissionUnit.MasterEmissionUnitId != null)
                throw new CannotDeleteException(Properties.Get("agency.emissionunit.cannot.delete.message"));

            var facility = FacilityData.GetById<AgencyFacilityModel>(emissionUnit.FacilityId);
            using (ISession session = EmissionUnitData.GetSession())
            {
                using (ITransaction trans = session.BeginTransaction())
                {
                    EmissionUnitIdentifierData.DeleteAllByEmissionUnit(emissionUnit.Id, session);
                    foreach(AgencyEmissionUnitComment emiComment in ((AgencyEmissionUnit)emissionUnit).MasterRecordComments) 
                    {
                        EmissionUnitData.Delete<AgencyEmissionUnitComment>(emiComment, session);
                    }
                    if (emissionUnit.ControlApproach != null)
                    {
                        foreach (AgencyEmissionUnitControlDevice ecd in emissionUnit.ControlApproach.EntityControlDevices)
                        {
                            EntityControlDeviceData.Delete<AgencyEmissionUnitControlDevice>(ecd, session);
                        }
                        ControlApproachData.Delete<AgencyEmissionUnitControlApproach>(emissionUnit.ControlApproach as AgencyEmissionUnitControlApproach, session);
                    }
                    if (emissionUnit.RegulationPrograms != null)
                    {
                        foreach (AgencyEmissionUnitRegulationProgram erp in emissionUnit.RegulationPrograms)
                        {
                            RegulationProgramData.Delete<AgencyEmissionUnitRegulationProgram>(erp, session);
                        }
                    }

                    //Delete custom fields
                    AgencyEmissionUnitCustomFieldValue customFieldValue;
                    // Each custom field value is rebuilt from its view and keyed to this unit and
                    // field id so that it can be deleted.
                    foreach (CustomFieldView customField in customFields)
                    {
                        customFieldValue = customField.Value.Convert<AgencyEmissionUnitCustomFieldValue>();
                        customFieldValue.EntityId = emissionUnit.Id;
                        customFieldValue.FieldValue.CustomFieldId = customField.Field.Id;
                        CustomFieldValueData.Delete<AgencyEmissionUnitCustomFieldValue>(session, customFieldValue);
                    }
                    
                    // The unit row is deleted last, after every dependent row is gone.
                    EmissionUnitData.Delete<EmissionUnit>(emissionUnit, session);
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// This returns the unit's agency regulation programs widened to the base type.
        /// </summary>
        protected override List<EmissionUnitRegulationProgram> GetRegulationPrograms(int emissionUnitId)
        {
            using (ISession session = RegulationProgramData.GetSession())
            {
                return RegulationProgramData.Get<AgencyEmissionUnitRegulationProgram>(p => p.EmissionUnitId == emissionUnitId)
                    .Select(d => d).ToList<EmissionUnitRegulationProgram>();
            }
        }

        /// <summary>
        /// Unlike the paged overload, this unpaged list does not pass the items through LoadList.
        /// </summary>
        public override List<EmissionUnitListItem> GetEmissionUnitListItemsByFacility(int facilityId)
        {
            return EmissionUnitData.Get<AgencyEmissionUnitListItem>(x => x.FacilityId == facilityId).ToList<EmissionUnitListItem>();
        }

        public override List<EmissionUnitListItem> GetEmissionUnitListItemsByReport(int reportId)
        {
            // The report is resolved to its facility, and that facility's units are listed.
            AgencyFacilityModel facility = FacilityData.GetSingle<AgencyFacilityModel>(x => x.ReportId == reportId);
            return GetEmissionUnitListItemsByFacility(facility.Id);
        }

        public override List<EmissionUnitListItem> GetEmissionUnitListItemsByFacility(int facilityId, int pageNum, int pageSize)
        {
            // Items are sorted ascending by Identifier before paging by pageNum and pageSize.
            // LoadList then fills in further data on the page.
            var models = EmissionUnitData.Get<AgencyEmissionUnitListItem>(x => x.FacilityId == facilityId, o => o.Asc<String>(rp => rp.Identifier), pageNum, pageSize).ToList<EmissionUnitListItem>();

            // populate model list function
            LoadList(models);
            return models;
        }

        public override List<EmissionUnitListItem> GetEmissionUnitListItemsByReport(int reportId, int pageNum, int pageSize)
        {
            var facility = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

            // When the report has no facility, this returns an empty list instead of failing.
            if (facility != null && facility.Id > 0)
                return GetEmissionUnitListItemsByFacility(facility.Id, pageNum, pageSize);
            else
                return new List<EmissionUnitListItem>();
        }

        public override int CountEmissionUnitsByFacility(int facilityId)
        {
            return EmissionUnitData.Count<AgencyEmissionUnitListItem>(x => x.FacilityId == facilityId);
        }

        public override int CountEmissionUnitsByReport(int reportId)
        {
            var facility = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);
            if (facility != null && facility.Id > 0)
                return CountEmissionUnitsByFacility(facility.Id);

            // Unlike the paged list, the count throws when the report has no facility.
            throw new Exception("No facility associated with current report.");
        }
    }
}
