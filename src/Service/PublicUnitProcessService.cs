/*
 * Loads, lists, counts, saves and deletes unit process records and their dependent rows: emission
 * unit, classification, release points, control approach with ordered control devices, regulation
 * programs and custom fields. Report-based queries first resolve the report's facility and then
 * filter by that facility id. Update reads the stored model before saving, writes the unit process
 * and replaces its child rows inside one NHibernate session and transaction, then passes the old
 * and new models to CheckAndUpdateReleatedEmissions after commit. Configuration properties decide
 * whether regulation programs and unit-process-level control approaches are loaded and saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.Models.CustomFields;
using Eltatra.Data;
using NHibernate;
using Eltatra.ViewModels;

namespace Eltatra.Service {
    public class PublicUnitProcessService : UnitProcessService, IUnitProcessService {
        /// <summary>
        /// Fills related objects with separate lookups keyed on the model's ids; Type and Scc both
        /// come from UnitProcessClassCode, one through LookupUtility and one through a data query.
        /// </summary>
        protected override void LoadModel(UnitProcess model) {
            model.Type = LookupUtility.Get<EpaUnitProcessClass>(model.UnitProcessClassCode);
            model.EmissionUnit = EmissionUnitData.GetSingle<PublicEmissionUnit>(eu => eu.Id == model.EmissionUnitId);
            model.Scc = EmissionUnitData.GetSingle<EpaUnitProcessClass>(x => x.Code == model.UnitProcessClassCode);
            // The user is reloaded only when a positive id is present, so an unsaved or missing
            // user reference is left as it was.
            if(model.LastUpdatedBy != null && model.LastUpdatedBy.Id > 0) {
                model.LastUpdatedBy = UserData.GetById(model.LastUpdatedBy.Id);
            }

            // EmissionUnit is dereferenced here, so a unit process must have an emission unit that
            // exists for its EmissionUnitId.
            model.EmissionIdentifier = model.EmissionUnit.Identifier;
            model.UnitProcessReleasePoints = UnitProcessReleasePointData.GetUnitProcessReleasePoints<PublicUnitProcessReleasePoint>(model.Id).ToList<UnitProcessReleasePoint>();
            model.ControlApproach = ControlApproachData.GetSingle<PublicUnitProcessControlApproach>(x => x.UnitProcessId == model.Id);
            // A blank approach is substituted when none is stored, so callers and Update can
            // always read ControlApproach without a null check.
            if(model.ControlApproach == null) {
                model.ControlApproach = new PublicUnitProcessControlApproach();
            }
            else {
                // Devices are ordered by SequenceNumber, then each device's ControlDevice is
                // fetched with its own query.
                model.ControlApproach.EntityControlDevices = ControlApproachData.Get<PublicUnitProcessControlDevice>(cd => cd.ControlApproachId == model.ControlApproach.Id).OrderBy(x => x.SequenceNumber).ToList<EntityControlDevice>();
                foreach(PublicUnitProcessControlDevice cd in model.ControlApproach.EntityControlDevices) {
                    cd.ControlDevice = ControlDeviceData.GetSingle<PublicControlDevice>(c => c.Id == cd.ControlDeviceId);
                }
            }
        }

        /// <summary>
        /// Paged listing by report: returns an empty list, not an error, when the report has no
        /// facility or the facility id is not positive.
        /// </summary>
        public override List<UnitProcessListItem> GetUnitProcessListItemsByReport(int reportId, int pageNum, int pageSize) {
            FacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            if(facility != null && facility.Id > 0) {
                return GetUnitProcessListItemsByFacility(facility.Id, pageNum, pageSize);
            }
            else {
                return new List<UnitProcessListItem>();
            }
        }

        /// <summary>
        /// Rows are sorted by emission unit identifier and then by unit process identifier before
        /// pageNum and pageSize are applied by the data layer.
        /// </summary>
        public override List<UnitProcessListItem> GetUnitProcessListItemsByFacility(int facilityId, int pageNum, int pageSize) {
            return UnitProcessData.Get<PublicUnitProcessListItem>(x => x.EmissionUnit.FacilityId == facilityId, o => o.Asc(p => p.EmissionUnit.Identifier, d => d.Identifier), pageNum, pageSize).ToList<UnitProcessListItem>();
        }

        public override List<SimpleEmissionUnit> GetEmissionUnitsByFacility(int facilityId) {
            return EmissionUnitData
                .Get<PublicEmissionUnit>(e => e.FacilityId == facilityId)
                .Select(d => new SimpleEmissionUnit() { Id = d.Id, Identifier = d.Identifier, Description = d.Description })
                .ToList();
        }

        public override int CountUnitProcessesByFacility(int facilityId) {
            return UnitProcessData.Count<PublicUnitProcessListItem>(x => x.EmissionUnit.FacilityId == facilityId);
        }

        /// <summary>
        /// Unlike the report listing methods, this count throws when the report has no facility
        /// instead of returning zero.
        /// </summary>
        public override int CountUnitProcessesByReport(int reportId) {
            FacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            if(facility != null && facility.Id > 0) {
                return CountUnitProcessesByFacility(facility.Id);
            }
            else {
                throw new Exception("No facility associated with current report.");
            }
        }

        /// <summary>
        /// The list overload of LoadModel is used here, so each returned model has its related data
        /// filled.
        /// </summary>
        public override List<UnitProcess> GetUnitProcessListByReport(int reportId) {
            List<UnitProcess> models = UnitProcessData.GetUnitProcessesByAgencyReport(reportId);
            LoadModel(models);
            return models;
        }

        public override List<UnitProcess> GetUnitProcessListByFacility(int facilityId) {
            List<UnitProcess> models = UnitProcessData.GetUnitProcessesByFacility(facilityId);
            LoadModel(models);
            return models;
        }

        /// <summary>
        /// Returns stored entities only; no LoadModel call, so related objects are not filled.
        /// </summary>
        public override List<UnitProcess> GetUnitProcessListByEmissionUnit(int emissionUnitId) {
            List<UnitProcess> models;

            models = UnitProcessData.Get<PublicUnitProcess>(x => x.EmissionUnitId == emissionUnitId).ToList<UnitProcess>();

            return models;
        }

        /// <summary>
        /// Unpaged variant of the report listing, with the same empty-list result when no facility
        /// is found.
        /// </summary>
        public override List<UnitProcessListItem> GetUnitProcessListItemsByReport(int reportId) {
            FacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            if(facility != null && facility.Id > 0) {
                return UnitProcessData.Get<PublicUnitProcessListItem>(x => x.EmissionUnit.FacilityId == facility.Id).ToList<UnitProcessListItem>();
            }
            else {
                return new List<UnitProcessListItem>();
            }
        }

        public override List<UnitProcessListItem> GetUnitProcessListItemsByFacility(int facilityId) {
            return UnitProcessData.Get<PublicUnitProcessListItem>(x => x.EmissionUnit.FacilityId == facilityId).ToList<UnitProcessListItem>();
        }

        /// <summary>
        /// Filters through the EmissionUnit navigation rather than the EmissionUnitId column used
        /// by GetUnitProcessListByEmissionUnit.
        /// </summary>
        public override List<UnitProcessListItem> GetUnitProcessListItemsByEmissionUnit(int emissionUnitId) {
            return UnitProcessData.Get<PublicUnitProcessListItem>(x => x.EmissionUnit.Id == emissionUnitId).ToList<UnitProcessListItem>();
        }

        /// <summary>
        /// Builds the full model: related data first, then regulation programs, then ReleasePoints,
        /// which is filled separately from UnitProcessReleasePoints.
        /// </summary>
        public override UnitProcess GetUnitProcess(int unitProcessId) {
            UnitProcess model = UnitProcessData.GetUnitProcess(unitProcessId);
            LoadModel(model);
            LoadRegulationPrograms(model);
            model.ReleasePoints = ReleasePointData.GetReleasePointsByUnitProcess(unitProcessId);
            return model;
        }

        public override List<SimpleEmissionUnit> GetEmissionUnitsByReport(int reportId) {
            // No facility check here, so the report must have a facility or reading Id throws.
            var facilityId = FacilityData.GetReportFacility<PublicFacilityModel>(reportId).Id;
            return EmissionUnitData.Get<PublicEmissionUnit>(u => u.FacilityId == facilityId)
                .Select(d => new SimpleEmissionUnit { Id = d.Id, Identifier = d.Identifier, Description = d.Description }).ToList<SimpleEmissionUnit>();
        }

        /// <summary>
        /// The current stored model is read before any change so that it can be compared with
        /// detail after commit; a new PublicUnitProcess stands in when detail has no id yet.
        /// </summary>
        public override void Update(UnitProcess detail, List<CustomFieldView> customFields) {
            var currentModel = detail.Id > 0 ? GetUnitProcess(detail.Id) : new PublicUnitProcess();

            using(ISession session = UnitProcessData.GetSession()) {
                using(ITransaction tx = session.BeginTransaction()) {
                    // Audit fields are stamped before the uniqueness check, so a rejected save
                    // still leaves them changed on detail.
                    detail.LastUpdated = DateTime.Now;
                    detail.LastUpdatedBy = SessionUtility.CurrentUser;

                    if(!UnitProcessData.IsIdentifierUnique(detail)) {
                        throw new UniqueIdentifierException("Unit Process Identifier must be unique.");
                    }

                    bool isNew = false;
                    // An id of 0 marks a new record; the cast requires detail to be a
                    // PublicUnitProcess.
                    if(detail.Id == 0) {
                        ((PublicUnitProcess)detail).IsAdd = 1M;
                        isNew = true;
                    }

                    // Later steps use detail.Id as the foreign key for every child row, so this
                    // save must come before them.
                    UnitProcessData.SaveOrUpdate<UnitProcess>(detail, session);

                    // Each new unit process gets one default process emission, marked reported and
                    // not CBI.
                    if(isNew) {
                        // Add Process Emission
                        var processEmission = new PublicProcessEmission() {
                            UnitProcessId = detail.Id,
                            TypeCode = "A",
                            OperatingTypeCode = "R",
                            IsReported = true,
                            IsCbi = false
                        };

                        UnitProcessData.SaveOrUpdate<PublicProcessEmission>(processEmission, session);
                    }
                    // Programs are replaced, not merged: all stored rows are deleted, then each
                    // one is inserted again as new (Id reset to 0); an entry with a blank
                    // ProgramCode is skipped, which removes that program.
                    if(Properties.Get("app.enable.regulatory.program.in") == "unitProcess") {
                        RegulationProgramData.DeleteAllByUnitProcess(detail.Id, session);
                        foreach(PublicUnitProcessRegulationProgram program in detail.RegulationPrograms) {
                            program.UnitProcessId = detail.Id;
                            program.Id = 0;
                            if(!string.IsNullOrWhiteSpace(program.ProgramCode)) {
                                RegulationProgramData.SaveOrUpdate<PublicUnitProcessRegulationProgram>(program, session);
                            }
                        }
                    }

                    // Unit-process control approaches are saved only when this property is exactly
                    // "false"; any other value leaves the approach and devices untouched.
                    if(Properties.Get("app.use.emission.unit.control.approach") == "false") {
                        // Marking the approach not controlled zeroes its efficiency and empties
                        // its device list, so the delete below removes every stored device.
                        if(detail.ControlApproach.NotControlled) {
                            detail.ControlApproach.Efficency = 0;
                            detail.ControlApproach.EntityControlDevices = new List<EntityControlDevice>();
                        }
                        detail.ControlApproach.UnitProcessId = detail.Id;
                        ControlApproachData.SaveOrUpdate<PublicUnitProcessControlApproach>(detail.ControlApproach as PublicUnitProcessControlApproach, session);

                        // Existing device links are deleted before the new ones are inserted;
                        // resetting Id to 0 makes each one a new row.
                        EntityControlDeviceData.DeleteAllUnitProcessRelatedByControlApproach(detail.ControlApproach.Id, session);
                        foreach(PublicUnitProcessControlDevice device in detail.ControlApproach.EntityControlDevices) {
                            device.ControlApproachId = detail.ControlApproach.Id;
                            device.Id = 0;
                            if(device.ControlDeviceId > 0) { // Only save a new entity if a control device was selected.
                                EntityControlDeviceData.SaveOrUpdate<PublicUnitProcessControlDevice>(device, session);
                            }
                        }
                    }



                    // Release point links are replaced on every update whatever the configuration;
                    // entries without a selected release point are dropped.
                    UnitProcessReleasePointData.DeleteAllByUnitProcess(detail.Id, session);
                    foreach(PublicUnitProcessReleasePoint relPoint in detail.UnitProcessReleasePoints) {
                        relPoint.UnitProcessId = detail.Id;
                        relPoint.Id = 0;
                        if(relPoint.ReleasePointId > 0) { // Only save a new entity if a release point was selected.
                            UnitProcessReleasePointData.SaveOrUpdate<PublicUnitProcessReleasePoint>(relPoint, session);
                        }
                    }

                    // Custom field values are written in the same session, so they commit or roll
                    // back with the unit process.
                    this.SaveCustomFields<UnitProcessCustomFieldValue>(customFields, detail.Id, session);

                    tx.Commit();
                }
            }
            // Runs after the transaction has committed and the session is closed, so a failure
            // here does not undo the save.
            CheckAndUpdateReleatedEmissions(currentModel, detail);
        } // End update.

        /// <summary>
        /// Child rows are removed before the unit process itself, and everything except the process
        /// emission uses the shared session and commits together.
        /// </summary>
        public override void Delete(UnitProcess detail, List<CustomFieldView> customFields) {
            using(ISession session = UnitProcessData.GetSession()) {
                using(ITransaction tx = session.BeginTransaction()) {
                    // The process emission is looked up and deleted through
                    // ProcessEmissionService, which does not receive this session.
                    ProcessEmissionService.DeleteProcessEmission(ProcessEmissionService.GetProcessEmission(0, detail.Id));
                    UnitProcessReleasePointData.DeleteAllByUnitProcess(detail.Id, session);
                    // Regulation programs are deleted one by one only when the list is present on
                    // detail.
                    if(detail.RegulationPrograms != null) {
                        foreach(PublicUnitProcessRegulationProgram program in detail.RegulationPrograms) {
                            RegulationProgramData.Delete<PublicUnitProcessRegulationProgram>(program, session);
                        }
                    }
                    // Devices are taken from detail.EntityControlDevice, not from
                    // ControlApproach.EntityControlDevices.
                    if(detail.EntityControlDevice != null) {
                        foreach(PublicUnitProcessControlDevice device in detail.EntityControlDevice.EntityControlDevices) {
                            EntityControlDeviceData.Delete<PublicUnitProcessControlDevice>(device, session);
                        }
                    }
                    ControlApproachData.Delete<PublicUnitProcessControlApproach>(detail.ControlApproach as PublicUnitProcessControlApproach, session);
                    // Each custom field view is turned into a value keyed by this unit process id
                    // and the field id so that the stored value can be deleted.
                    foreach(CustomFieldView customField in customFields) {
                        UnitProcessCustomFieldValue value = customField.Value.Convert<UnitProcessCustomFieldValue>();
                        value.EntityId = detail.Id;
                        value.FieldValue.CustomFieldId = customField.Field.Id;
                        CustomFieldValueData.Delete<UnitProcessCustomFieldValue>(session, value);
                    }

                    UnitProcessData.Delete<UnitProcess>(detail, session);
                    tx.Commit();
                }
            }
        } // End delete.

        /// <summary>
        /// When programs are enabled at unit process level and some are stored, replaces
        /// RegulationPrograms and rebuilds EpaRegulationPrograms from the lookup; when none are
        /// stored, both lists keep their current contents; when the feature is off, both are set to
        /// null.
        /// </summary>
        protected override void LoadRegulationPrograms(UnitProcess model) {
            if(Properties.Get("app.enable.regulatory.program.in") == "unitProcess") {
                var programs = new List<UnitProcessRegulationProgram>();
                using(var session = RegulationProgramData.GetSession()) {
                    programs = RegulationProgramData.Get<PublicUnitProcessRegulationProgram>(p => p.UnitProcessId == model.Id).ToList<UnitProcessRegulationProgram>();
                }

                if(programs != null && programs.Count > 0) {
                    model.EpaRegulationPrograms.Clear();
                    model.RegulationPrograms.Clear();
                    model.RegulationPrograms = programs;
                    foreach(UnitProcessRegulationProgram item in programs) {
                        var lookupItem = LookupUtility.Get<EpaRegulationProgram>(item.ProgramCode);
                        var regulatoryItem = new SimpleLookupItem();
                        regulatoryItem.Code = lookupItem.Code;
                        regulatoryItem.Value = lookupItem.Value;
                        regulatoryItem.Year = lookupItem.Year;
                        // Value is overwritten with code and description joined, e.g. Code "X" and
                        // Value "Y" give "X - Y".
                        regulatoryItem.Value = string.Format("{0} - {1}", regulatoryItem.Code, regulatoryItem.Value);
                        model.EpaRegulationPrograms.Add(regulatoryItem);
                    }
                }
            }
            else {
                model.EpaRegulationPrograms = null;
                model.RegulationPrograms = null;
            }
        }
    } // End class.
} // End namespace.
