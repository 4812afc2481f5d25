/*
 * Loads, saves and deletes agency unit processes together with their dependent rows: emission
 * unit, class lookup, release point links, control approach and devices, regulation programs,
 * identifiers, comments and custom field values. Reads fill navigation data through LoadModel, and
 * GetUnitProcess adds regulation programs, facility, release points and, for master records,
 * comments and identifiers. Update first loads the stored record, then writes the record and its
 * child rows in one NHibernate session and transaction, and after commit passes the old and new
 * versions to CheckAndUpdateReleatedEmissions. Report-based queries first resolve the report's
 * facility. Configuration properties decide whether regulation programs and unit-process-level
 * control approaches are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.ViewModels;
using Eltatra.Utility;
using Eltatra.Models.ErrorHandling;
using Eltatra.Models.CustomFields;
using NHibernate;

namespace Eltatra.Service
{
    public class AgencyUnitProcessService : UnitProcessService, IUnitProcessService
    {
        #region Overrides

        /// <summary>
        /// Fills navigation properties from the stored foreign keys, so the model must already
        /// carry EmissionUnitId, UnitProcessClassCode and Id.
        /// </summary>
        protected override void LoadModel(UnitProcess model)
        {
            model.Type = LookupUtility.Get<EpaUnitProcessClass>(model.UnitProcessClassCode);
            model.EmissionUnit = EmissionUnitData.GetSingle<AgencyEmissionUnit>(eu => eu.Id == model.EmissionUnitId);
            model.Scc = EmissionUnitData.GetSingle<EpaUnitProcessClass>(x => x.Code == model.UnitProcessClassCode);
            model.UnitProcessReleasePoints = UnitProcessReleasePointData.GetUnitProcessReleasePoints<AgencyUnitProcessReleasePoint>(model.Id).ToList<UnitProcessReleasePoint>();

            // A stub user with only an Id is replaced by the full user record; a missing stub or
            // an Id of 0 leaves LastUpdatedBy as it is.
            if (model.LastUpdatedBy != null && model.LastUpdatedBy.Id > 0)
            {
                model.LastUpdatedBy = UserData.GetById(model.LastUpdatedBy.Id);
            }

            model.EmissionIdentifier = model.EmissionUnit.Identifier;

            // When no approach is stored, an empty one is attached, so Update and Delete can use
            // ControlApproach and its devices without a null check.
            model.ControlApproach = ControlApproachData.GetSingle<AgencyUnitProcessControlApproach>(x => x.UnitProcessId == model.Id);
            if (model.ControlApproach == null)
                model.ControlApproach = new AgencyUnitProcessControlApproach();
            else {
                // Devices come back sorted by SequenceNumber, and each one then gets its
                // ControlDevice through its own query, so a list of n devices costs n extra
                // queries.
                model.ControlApproach.EntityControlDevices = ControlApproachData.Get<AgencyUnitProcessControlDevice>(cd => cd.ControlApproachId == model.ControlApproach.Id).OrderBy(x => x.SequenceNumber).ToList<EntityControlDevice>();

                foreach (AgencyUnitProcessControlDevice cd in model.ControlApproach.EntityControlDevices) {
                    cd.ControlDevice = ControlDeviceData.GetSingle<AgencyControlDevice>(c => c.Id == cd.ControlDeviceId);
                }
            }
        }

        /// <summary>
        /// Hands the whole list to the LoadModel overload that takes a list.
        /// </summary>
        public override List<UnitProcess> GetUnitProcessListByReport(int reportId)
        {
            var unitProcessList = UnitProcessData.GetUnitProcessesByAgencyReport(reportId);

            LoadModel(unitProcessList);

            return unitProcessList;
        }

        public override List<UnitProcess> GetUnitProcessListByFacility(int facilityId)
        {
            var unitProcessList = UnitProcessData.GetUnitProcessesByFacility(facilityId);

            LoadModel(unitProcessList);

            return unitProcessList;
        }

        /// <summary>
        /// Unlike the report and facility variants, this returns the records without calling
        /// LoadModel, so navigation properties stay as the data layer returns them.
        /// </summary>
        public override List<UnitProcess> GetUnitProcessListByEmissionUnit(int emissionUnitId)
        {
            var unitProcessList = UnitProcessData
                .Get<AgencyUnitProcess>(x => x.EmissionUnitId == emissionUnitId)
                .ToList<UnitProcess>();

            return unitProcessList;
        }

        /// <summary>
        /// Projects each emission unit to a SimpleEmissionUnit with only Id, Identifier and
        /// Description.
        /// </summary>
        public override List<SimpleEmissionUnit> GetEmissionUnitsByFacility(int facilityId)
        {
            return EmissionUnitData
                .Get<AgencyEmissionUnit>(e => e.FacilityId == facilityId)
                .Select(d => new SimpleEmissionUnit() { Id = d.Id, Identifier = d.Identifier, Description = d.Description })
                .ToList();
        }

        public override List<SimpleEmissionUnit> GetEmissionUnitsByReport(int reportId)
        {
            var eus = EmissionUnitData.GetEmissionUnitsByReport(reportId).Select(d => new SimpleEmissionUnit 
            {
                Id = d.Id,
                Identifier = d.Identifier,
                Description = d.Description
            }).ToList();

            return eus;
        }

        /// <summary>
        /// A report with no facility, or a facility with Id 0, gives an empty list instead of an
        /// error.
        /// </summary>
        public override List<UnitProcessListItem> GetUnitProcessListItemsByReport(int reportId, int pageNum, int pageSize)
        {
            var agencyFacility = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

            if (agencyFacility != null && agencyFacility.Id > 0)
            {
                return GetUnitProcessListItemsByFacility(agencyFacility.Id, pageNum, pageSize);
            }

            return new List<UnitProcessListItem>();
        }

        /// <summary>
        /// Sorted by the emission unit's identifier and then by the process identifier, so pages
        /// stay stable between calls; pageNum and pageSize go straight to the data layer.
        /// </summary>
        public override List<UnitProcessListItem> GetUnitProcessListItemsByFacility(int facilityId, int pageNum, int pageSize)
        {
            return UnitProcessData
                .Get<AgencyUnitProcessListItem>(x => x.EmissionUnit.FacilityId == facilityId, 
                o => o.Asc(p => p.EmissionUnit.Identifier, d => d.Identifier),
                pageNum, pageSize)
                .ToList<UnitProcessListItem>();
        }

        public override int CountUnitProcessesByFacility(int facilityId)
        {
            return UnitProcessData
                .Count<AgencyUnitProcessListItem>(x => x.EmissionUnit.FacilityId == facilityId);
        }

        /// <summary>
        /// Unlike the list methods, a report without a facility throws here instead of giving zero.
        /// </summary>
        public override int CountUnitProcessesByReport(int reportId)
        {
            var agencyFacility = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

            if (agencyFacility != null && agencyFacility.Id > 0)
            {
                return CountUnitProcessesByFacility(agencyFacility.Id);
            }

            throw new Exception("No facility associated with current report.");
        }

        /// <summary>
        /// Unpaged and with no sort order; as with the paged form, a missing facility gives an
        /// empty list.
        /// </summary>
        public override List<UnitProcessListItem> GetUnitProcessListItemsByReport(int reportId)
        {
            var agencyFacility = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

            if (agencyFacility != null && agencyFacility.Id > 0)
            {
                return UnitProcessData
                        .Get<AgencyUnitProcessListItem>(x => x.EmissionUnit.FacilityId == agencyFacility.Id)
                        .ToList<UnitProcessListItem>();
            }

            return new List<UnitProcessListItem>();
        }

        public override List<UnitProcessListItem> GetUnitProcessListItemsByFacility(int facilityId)
        {
            return UnitProcessData
                .Get<AgencyUnitProcessListItem>(x => x.EmissionUnit.FacilityId == facilityId)
                .ToList<UnitProcessListItem>();
        }

        public override List<UnitProcessListItem> GetUnitProcessListItemsByEmissionUnit(int emissionUnitId)
        {
            return UnitProcessData.Get<AgencyUnitProcessListItem>(x => x.EmissionUnit.Id == emissionUnitId).ToList<UnitProcessListItem>();
        } 

        /// <summary>
        /// LastUpdatedBy is resolved here and again inside LoadModel; regulation programs are
        /// loaded after LoadModel.
        /// </summary>
        public override UnitProcess GetUnitProcess(int unitProcessId)
        {
            var unitProcess = UnitProcessData.GetUnitProcess(unitProcessId) as AgencyUnitProcess;
            if (unitProcess.LastUpdatedBy != null && unitProcess.LastUpdatedBy.Id > 0)
            {
                unitProcess.LastUpdatedBy = UserData.GetById(unitProcess.LastUpdatedBy.Id);
            }
            LoadModel(unitProcess);
            LoadRegulationPrograms(unitProcess);

            unitProcess.Facility = FacilityData.GetByUnitProcess(unitProcessId);
            unitProcess.ReleasePoints = ReleasePointData
                .GetReleasePointsByUnitProcess(unitProcessId);

            // Comments and identifier history are loaded only for master records; each comment's
            // author is fetched one at a time.
            if (unitProcess.IsMaster)
            {
                unitProcess.MasterRecordComments = UnitProcessData.Get<AgencyUnitProcessComment>(c => c.UnitProcessId == unitProcess.Id).ToList<Comment>();
                foreach (var comment in unitProcess.MasterRecordComments)
                {
                    comment.User = UserData.GetSingle(u => u.Id == comment.UserId);
                }
                unitProcess.Identifiers = UnitProcessData.Get<AgencyUnitProcessIdentifier>(i => i.UnitProcessId == unitProcess.Id).ToList<Identifier>();
            }

            return unitProcess;
        }

        /// <summary>
        /// The stored version is read before the session opens so that
        /// CheckAndUpdateReleatedEmissions can compare it with the new values after commit; a new
        /// record is compared against an empty AgencyUnitProcess.
        /// </summary>
        public override void Update(UnitProcess detail, List<CustomFieldView> customFields)
        {
            UnitProcess pastUnitProcessVersion = detail.Id > 0 ? GetUnitProcess(detail.Id) : new AgencyUnitProcess();
            bool isNewRecord = (detail.Id < 1);

            using (ISession session = UnitProcessData.GetSession())
            {
                using (var transaction = session.BeginTransaction())
                {
                    // New non-master records get a default process emission row; the master branch
                    // below clears this flag.
                    bool shouldCreateEuProcess = detail.Id < 1;

                    detail.LastUpdated = DateTime.Now;
                    detail.LastUpdatedBy = SessionUtility.CurrentUser;

                    // For a master record the free-text comment is moved out of the record and
                    // saved later as its own AgencyUnitProcessComment row, so the stored record
                    // keeps an empty Comment.
                    string comment = "";
                    if (((AgencyUnitProcess)detail).IsMaster)
                    {
                        comment = detail.Comment;
                        detail.Comment = "";
                        shouldCreateEuProcess = false;
                    }

                    // The uniqueness check runs before any write, so a duplicate identifier throws
                    // inside the using block and the transaction is disposed without commit.
                    if (!UnitProcessData.IsIdentifierUnique(detail))
                        throw new UniqueIdentifierException("Unit Process Identifier must be unique.");

                    // Every step after this reads detail.Id, so for a new record the child rows
                    // depend on the Id set by this save.
                    UnitProcessData.SaveOrUpdate(detail, session);

                    if (shouldCreateEuProcess)
                    {
                        // The fixed codes and flags are the defaults for a newly created process
                        // emission row.
                        var emissionUnitProcess = new AgencyProcessEmission
                        {
                            UnitProcessId = detail.Id,
                            TypeCode = "A",
                            OperatingTypeCode = "R",
                            IsReported = true,
                            IsCbi = false
                        };

                        UnitProcessData.SaveOrUpdate(emissionUnitProcess, session);
                    }

                    // Regulation programs are replaced as a whole: all stored rows are deleted,
                    // then each incoming row gets Id 0 so it is saved as a new row; rows with a
                    // blank ProgramCode are dropped, so three incoming rows with one blank leave
                    // two stored.
                    if (Properties.Get("app.enable.regulatory.program.in") == "unitProcess")
                    {
                        RegulationProgramData.DeleteAllByUnitProcess(detail.Id, session);
                        foreach (AgencyUnitProcessRegulationProgram rp in detail.RegulationPrograms)
                        {
                            rp.Id = 0;
                            rp.UnitProcessId = detail.Id;
                            if (!string.IsNullOrWhiteSpace(rp.ProgramCode))
                                RegulationProgramData.SaveOrUpdate(rp, session);
                        }
                    }

                    // A property value of "false" means control approaches are kept per unit
                    // process, so the approach and its devices are written here.
                    if (Properties.Get("app.use.emission.unit.control.approach") == "false")
                    {
                        // Marking the process as not controlled forces efficiency to 0 and empties
                        // the device list, so the delete below leaves it with no devices.
                        if (detail.ControlApproach.NotControlled)
                        {
                            detail.ControlApproach.Efficency = 0;
                            detail.ControlApproach.EntityControlDevices = new List<EntityControlDevice>();
                        }

                        detail.ControlApproach.UnitProcessId = detail.Id;
                        // The approach is saved before its devices so that ControlApproach.Id is
                        // set for the delete and for each device's ControlApproachId.
                        ControlApproachData.SaveOrUpdate(detail.ControlApproach as AgencyUnitProcessControlApproach, session);
                        
                        EntityControlDeviceData.DeleteAllUnitProcessRelatedByControlApproach(detail.ControlApproach.Id, session);

                        // Devices are reinserted as new rows; entries with ControlDeviceId 0 or
                        // less are skipped, so an unselected device row in the form is not stored.
                        foreach (AgencyUnitProcessControlDevice controlDevice in detail.ControlApproach.EntityControlDevices) {
                            controlDevice.Id = 0;
                            controlDevice.ControlApproachId = detail.ControlApproach.Id;

                            if (controlDevice.ControlDeviceId > 0)
                                EntityControlDeviceData.SaveOrUpdate(controlDevice, session);
                        }
                    }

                    // Release point links follow the same delete-then-reinsert pattern; links
                    // without a ReleasePointId above 0 are dropped.
                    UnitProcessReleasePointData.DeleteAllAgencyByUnitProcess(detail.Id, session);
                    foreach (AgencyUnitProcessReleasePoint rp in detail.UnitProcessReleasePoints)
                    {
                        rp.UnitProcessId = detail.Id;
                        rp.Id = 0;
                        if (rp.ReleasePointId > 0)
                            UnitProcessReleasePointData.SaveOrUpdate(rp, session);
                    }

                    // Only a newly created master record gets an initial identifier row, holding
                    // its current Identifier and stamped with the current time.
                    if (((AgencyUnitProcess)detail).IsMaster && isNewRecord)
                    {
                        var identifier = new AgencyUnitProcessIdentifier
                        {
                            UnitProcessId = detail.Id,
                            IdentifierText = detail.Identifier,
                            ProSysCode = "ELTATRA",
                            EffectiveDate = DateTime.Now
                        };
                        UnitProcessIdentifierData.SaveOrUpdate(identifier, session);
                    }

                    // Saves the comment captured earlier, so a blank comment adds no row.
                    if (((AgencyUnitProcess)detail).IsMaster && !string.IsNullOrWhiteSpace(comment))
                    {
                        var unitProcessComment = new AgencyUnitProcessComment();
                        unitProcessComment.Text = comment;
                        unitProcessComment.UnitProcessId = detail.Id;
                        unitProcessComment.UserId = SessionUtility.CurrentUser.Id;
                        unitProcessComment.Date = DateTime.Now;
                        ReleasePointData.SaveOrUpdate(unitProcessComment, session);
                    }

                    // Custom field values are written in the same session, so they commit or roll
                    // back with the record.
                    SaveCustomFields<AgencyUnitProcessCustomFieldValue>(customFields, detail.Id, session);

                    // All writes above become durable together here; an exception thrown before
                    // this line leaves none of them committed.
                    transaction.Commit();
                }
            }

            // Runs after the transaction has been committed and disposed.
            CheckAndUpdateReleatedEmissions(pastUnitProcessVersion, detail);
        }

        /// <summary>
        /// Regulation programs are loaded only when the property is "unitProcess"; under any other
        /// value both lists are set to null.
        /// </summary>
        protected override void LoadRegulationPrograms(UnitProcess model)
        {
            if (Properties.Get("app.enable.regulatory.program.in") == "unitProcess")
            {
                List<UnitProcessRegulationProgram> regPrograms = new List<UnitProcessRegulationProgram>();
                using (ISession session = RegulationProgramData.GetSession())
                {
                    regPrograms = RegulationProgramData
                        .Get<AgencyUnitProcessRegulationProgram>(p => p.UnitProcessId == model.Id).ToList<UnitProcessRegulationProgram>();

                }
                // When no programs are stored, the model's existing lists are left as they were.
                if (regPrograms != null && regPrograms.Count > 0)
                {
                    model.EpaRegulationPrograms.Clear();
                    model.RegulationPrograms.Clear();
                    model.RegulationPrograms = regPrograms;

                    foreach (var rp in regPrograms)
                    {
                        // Each program code is resolved through the lookup, and its display value
                        // becomes "Code - Value", so a code "X" with value "Y" shows as "X - Y".
                        var lookup = LookupUtility.Get<EpaRegulationProgram>(rp.ProgramCode);
                        var item = new SimpleLookupItem();
                        item.Code = lookup.Code;
                        item.Value = lookup.Value;
                        item.Year = lookup.Year;
                        item.Value = string.Format("{0} - {1}", item.Code, item.Value);;
                        model.EpaRegulationPrograms.Add(item);
                    }
                }
            }
            else
            {
                model.RegulationPrograms = null;
                model.EpaRegulationPrograms = null;
            }
        }

        /// <summary>
        /// A record is refused when the data layer reports that it cannot be deleted, or when it
        /// has a MasterUnitProcessId, which marks it as a child record.
        /// </summary>
        public override void Delete(UnitProcess detail, List<CustomFieldView> customFields)
        {
            if (!UnitProcessData.CanDelete(detail.Id) ||
                detail.MasterUnitProcessId.HasValue /* Cannot delete child unit process */)
            {
                throw new CannotDeleteException(Properties.Get("agency.unitprocess.cannot.delete.message"));
            }

            using (var session = UnitProcessData.GetSession())
            {
                using (var transaction = session.BeginTransaction())
                {
                    // Dependent rows are removed before the unit process row itself: identifiers,
                    // comments, release point links, the process emission, regulation programs,
                    // devices and then their approach, and custom field values.
                    UnitProcessIdentifierData.DeleteAllByUnitProcess(detail.Id, session);
                    CommentData.DeleteUnitProcessComments(detail.Id, session);
                    UnitProcessReleasePointData.DeleteAllAgencyByUnitProcess(detail.Id, session);
                    
                    // Only non-master records get a default process emission in Update, so only
                    // they have one to remove here; this call is made without the session.
                    if (!((AgencyUnitProcess)detail).IsMaster)
                        ProcessEmissionService.DeleteProcessEmission(ProcessEmissionService.GetProcessEmission(0, detail.Id));

                    if (detail.RegulationPrograms != null)
                    {
                        foreach (AgencyUnitProcessRegulationProgram rp in detail.RegulationPrograms)
                        {
                            RegulationProgramData.Delete(rp, session);
                        }
                    }

                    // Devices are deleted before the approach that they reference; ControlApproach
                    // itself must be non-null, which LoadModel guarantees for records loaded
                    // through it.
                    if (detail.ControlApproach.EntityControlDevices != null)
                    {
                        foreach (AgencyUnitProcessControlDevice controlDevice in detail.ControlApproach.EntityControlDevices)
                        {
                            EntityControlDeviceData.Delete(controlDevice, session);
                        }
                    }
                    ControlApproachData.Delete(detail.ControlApproach as AgencyUnitProcessControlApproach, session);
                    
                    // Each custom field view is turned into a value row keyed by this record's Id
                    // and the field's Id, so the data layer can find the stored row to delete.
                    foreach (var customField in customFields)
                    {
                        var cfValue = customField.Value.Convert<AgencyUnitProcessCustomFieldValue>();
                        cfValue.EntityId = detail.Id;
                        cfValue.FieldValue.CustomFieldId = customField.Field.Id;
                        CustomFieldValueData.Delete(session, cfValue);
                    }
                    UnitProcessData.Delete(detail, session);

                    transaction.Commit();
                }
            }
        }
        #endregion
    }
}
