/*
 * Provides the shared part of an emission-unit service: subclasses supply the data-source-specific
 * fetch, count, update, delete and regulation-program lookups, and this class builds common
 * behaviour on top of them. Data access objects arrive through public properties, and Init must
 * run before use so the required ones are checked. Loaded units pass through LoadModel or
 * LoadList, which turn stored codes into lookup objects and optionally attach regulation programs
 * and unit processes. The operational-unit methods pick units by status code and status effective
 * year, and CheckAndUpdateReleatedEmissions asks the process emission service to recalculate when
 * a unit's control approach changes.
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
    /// <summary>
    /// Subclasses implement the abstract members. The year-0 branches below compare the runtime
    /// type with AgencyEmissionUnitService exactly, so only that type can ask for currently
    /// operational units.
    /// </summary>
    public abstract class EmissionUnitService : BaseService, IEmissionUnitService
    {
        #region Properties
        /// <summary>
        /// Each data object is expected to be set before Init is called. ProcessEmissionService is
        /// needed only by CheckAndUpdateReleatedEmissions.
        /// </summary>
        public IEmissionUnitData EmissionUnitData { get; set; }
        public IRegulationProgramData RegulationProgramData { get; set; }
        public IControlApproachData ControlApproachData { get; set; }
        public IUnitProcessData UnitProcessData { get; set; }
        public IControlDeviceData ControlDeviceData { get; set; }
        public IEntityControlDeviceData EntityControlDeviceData { get; set; }
        public IEmissionUnitIdentifierData EmissionUnitIdentifierData { get; set; }
        public IProcessEmissionService ProcessEmissionService { get; set; }
        #endregion

        #region Service Methods

        public abstract void Delete(EmissionUnit emissionUnit, List<CustomFieldView> customFields);

        public abstract EmissionUnit GetEmissionUnit(int emissionUnitId);
        
        public abstract void Update(EmissionUnit emissionUnit, List<CustomFieldView> customFields);

        /// <summary>
        /// Base initialisation runs first. Each ThrowOnNull stops initialisation at the first
        /// missing dependency.
        /// </summary>
        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(this.EmissionUnitData, "ReleasePointData");
            ArgumentValidationUtility.ThrowOnNull(this.ControlApproachData, "ControlApproachData");
            ArgumentValidationUtility.ThrowOnNull(this.UnitProcessData, "UnitProcessData");
            ArgumentValidationUtility.ThrowOnNull(this.ControlDeviceData, "ControlDeviceData");
            ArgumentValidationUtility.ThrowOnNull(this.EntityControlDeviceData, "EntityControlDeviceData");
            ArgumentValidationUtility.ThrowOnNull(this.RegulationProgramData, "EmissionUnitRegulationProgramData");
        }

        /// <summary>
        /// Returns the recalculation result, or 0 when either unit has no control approach or
        /// nothing relevant changed. A recalculation is triggered when the NotControlled flag
        /// differs, the efficiency differs, or the number of attached control devices differs.
        /// </summary>
        public int CheckAndUpdateReleatedEmissions(EmissionUnit oldEu, EmissionUnit updatedEu)
        {
            if (oldEu.ControlApproach != null && updatedEu.ControlApproach != null)
            {
                if ((oldEu.ControlApproach.NotControlled != updatedEu.ControlApproach.NotControlled
                    || !(oldEu.ControlApproach.Efficency == updatedEu.ControlApproach.Efficency)
                    || oldEu.ControlApproach.EntityControlDevices.Count != updatedEu.ControlApproach.EntityControlDevices.Count))
                {
                    return ProcessEmissionService.RecalculatemMissionsByEmissionUnit(updatedEu.Id);
                }
                else
                {
                    // Counts are equal here, so a changed device set is found by looking for a new
                    // device id missing from the old list. For example, old ids {5, 7} and new ids
                    // {5, 9}: 5 is found, 9 is not, so emissions are recalculated.
                    foreach (EntityControlDevice cd in updatedEu.ControlApproach.EntityControlDevices)
                    {
                        if (!oldEu.ControlApproach.EntityControlDevices.Exists(c => c.ControlDeviceId == cd.ControlDeviceId))
                        {
                            return ProcessEmissionService.RecalculatemMissionsByEmissionUnit(updatedEu.Id);
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Every returned unit has its lookups and regulation programs resolved but no unit
        /// processes.
        /// </summary>
        public List<EmissionUnit> GetEmissionUnitListByReport(int reportId)
        {
            var eius = this.EmissionUnitData.GetEmissionUnitsByReport(reportId);
            LoadModel(eius);
            return eius;
        }

        public List<EmissionUnit> GetEmissionUnitListByFacility(int facilityId)
        {
            var eius = this.EmissionUnitData.GetEmissionUnitsByFacility(facilityId);
            LoadModel(eius);
            return eius;
        }

        /// <summary>
        /// A positive reportId selects the report-scoped list, otherwise the facility list is used.
        /// Both results are sorted by Identifier. A reportYear of 0 throws unless this is the
        /// agency service.
        /// </summary>
        public List<EmissionUnitListItem> GetOperationalEmissionUnits(int facilityId, int reportId, int reportYear)
        {
            if(reportId > 0)
            {
                return GetOperationalEmissionUnitsByReport(reportId, reportYear).OrderBy(x => x.Identifier).ToList();
            }
            else
            {
                return GetOperationalEmissionUnits(facilityId, reportYear).OrderBy(x => x.Identifier).ToList();
            }            
        }

        /// <summary>
        /// Get operational emission units of a facility.
        /// When reportYear is greater than 0, get the emission units operating in that report year.
        /// When reportYear is 0, get the currently operational emission units for the ELTATRA agency service.
        /// Otherwise an InvalidOperationException is raised.
        /// </summary>
        /// <param name="facilityId"></param>
        /// <param name="reportYear"></param>
        /// <returns></returns>
        public List<EmissionUnitListItem> GetOperationalEmissionUnits(int facilityId, int reportYear)
        {
            // An OP unit is always kept. A PS or TS unit is kept only when its status took effect
            // in a year after reportYear, so it was still operating during that year. Because the
            // comparison is strict, a status taking effect within reportYear itself drops the
            // unit, and a PS or TS unit with no effective date is dropped.
            if (reportYear > 0)
            {
                var emission = GetEmissionUnitListItemsByFacility(facilityId);
                    return emission.Where(x => 
                        string.Equals(x.StatusCode, "OP", StringComparison.OrdinalIgnoreCase) 
                        || (x.StatusEffectiveDate.HasValue && x.StatusEffectiveDate.Value.Year > reportYear
                            && (string.Equals(x.StatusCode, "PS", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(x.StatusCode, "TS", StringComparison.OrdinalIgnoreCase)))).ToList();
            }
            else if (reportYear == 0 && this.GetType().Equals(typeof(AgencyEmissionUnitService)))
            {
                    // The same filter as above, using the current year from the local clock
                    // instead of a report year.
                    return GetEmissionUnitListItemsByFacility(facilityId).Where(x =>
                        string.Equals(x.StatusCode, "OP", StringComparison.OrdinalIgnoreCase)
                        || (x.StatusEffectiveDate.HasValue && x.StatusEffectiveDate.Value.Year > DateTime.Now.Year
                            && (string.Equals(x.StatusCode, "PS", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(x.StatusCode, "TS", StringComparison.OrdinalIgnoreCase)))).ToList();
            }
            else
            {
                // Reached for a negative reportYear, or for year 0 on any type other than
                // AgencyEmissionUnitService, including types derived from it, since the type check
                // is exact.
                throw new InvalidOperationException("Cannot fetch master inventory for public service.");
            }
        }

        /// <summary>
        /// Get operational emission units of a report.
        /// When reportYear is greater than 0, get the emission units operating in that report year.
        /// When reportYear is 0, get the currently operational emission units based on report for the ELTATRA agency service.
        /// Otherwise an InvalidOperationException is raised.
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="reportYear"></param>
        /// <returns></returns>
        public List<EmissionUnitListItem> GetOperationalEmissionUnitsByReport(int reportId, int reportYear)
        {
            // Same year rules as the facility overload, applied to the units of one report.
            if (reportYear > 0)
            {
                var emission = GetEmissionUnitListItemsByReport(reportId);
                    return emission.Where(x => 
                        string.Equals(x.StatusCode, "OP", StringComparison.OrdinalIgnoreCase)
                        || (x.StatusEffectiveDate.HasValue && x.StatusEffectiveDate.Value.Year > reportYear
                            && (string.Equals(x.StatusCode, "PS", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(x.StatusCode, "TS", StringComparison.OrdinalIgnoreCase)))).ToList();
            }
            else if (reportYear == 0 && this.GetType().Equals(typeof(AgencyEmissionUnitService)))
            {
                // Compares against the current local year, as in the facility version.
                return GetEmissionUnitListItemsByReport(reportId).Where(x =>
                        string.Equals(x.StatusCode, "OP", StringComparison.OrdinalIgnoreCase)
                        || (x.StatusEffectiveDate.HasValue && x.StatusEffectiveDate.Value.Year > DateTime.Now.Year
                            && (string.Equals(x.StatusCode, "PS", StringComparison.OrdinalIgnoreCase)
                                || string.Equals(x.StatusCode, "TS", StringComparison.OrdinalIgnoreCase)))).ToList();
            }
            else
            {
                throw new InvalidOperationException("Cannot fetch master inventory for public service.");
            }
        }

        /// <summary>
        /// Each unit gets the light load without unit processes. Regulation programs are then
        /// handled by LoadRegulationPrograms.
        /// </summary>
        protected void LoadModel(List<EmissionUnit> emissionUnits, bool fullLoaded=false)
        {
            foreach (var item in emissionUnits)
            {
                LoadModel(item, false);
                // Runs after LoadModel, so its outcome decides the final RegulationPrograms value.
                // When the setting is not "emissionUnit", the program list set by LoadModel is
                // cleared to null.
                LoadRegulationPrograms(item);
            }
        }

        /// <summary>
        /// Resolves status, type and design unit-of-measure codes through LookupUtility and always
        /// fetches the unit's regulation programs. LastUpdatedBy is replaced by the full user
        /// record only when it carries a positive id. With fullLoaded, the related unit processes
        /// are also loaded.
        /// </summary>
        protected void LoadModel(EmissionUnit model, bool fullLoaded=false)
        {
            model.Status = LookupUtility.Get<EpaEmissionUnitStatus>(model.StatusCode);
            model.Type = LookupUtility.Get<EpaEmissionUnitType>(model.TypeCode);
            model.RegulationPrograms = GetRegulationPrograms(model.Id);
            model.Uom = LookupUtility.Get<EpaUnitDesignUom>(model.UomCode);

            if (model.LastUpdatedBy != null && model.LastUpdatedBy.Id > 0)
            {
                model.LastUpdatedBy = this.UserData.GetById(model.LastUpdatedBy.Id);
            }

            if (fullLoaded)
            {
                model.RelatedUnitProcesses = this.UnitProcessData.GetUnitProcessesByEmissionUnit(model.Id);
                foreach (UnitProcess p in model.RelatedUnitProcesses)
                {
                    // Each process is stamped with its parent's Identifier so it can be shown
                    // without the parent unit.
                    p.EmissionIdentifier = model.Identifier;
                }
            }
        }

        /// <summary>
        /// A lighter load than LoadModel: only status and type are resolved, and no further data
        /// calls are made.
        /// </summary>
        protected void LoadList(List<EmissionUnitListItem> list)
        {
            foreach (EmissionUnitListItem model in list)
            {
                model.Status = LookupUtility.Get<EpaEmissionUnitStatus>(model.StatusCode);
                model.Type = LookupUtility.Get<EpaEmissionUnitType>(model.TypeCode);
            }
        }

        /// <summary>
        /// Load emission unit with RegulationPrograms from EMS-specific code mapping table from EmissionUnitRegulationProgram
        /// </summary>
        /// <param name="emissionUnit"></param>
        protected void LoadRegulationPrograms(EmissionUnit emissionUnit)
        {
            //check if regulatory program is enabled in property file
            if (Properties.Get("app.enable.regulatory.program.in") == "emissionUnit")
            {
                List<EmissionUnitRegulationProgram> regulationPrograms = new List<EmissionUnitRegulationProgram>();
                regulationPrograms = this.GetRegulationPrograms(emissionUnit.Id);

                // For a null or empty result, RegulationPrograms keeps the value LoadModel already
                // assigned.
                if ((regulationPrograms != null)  && (regulationPrograms.Count > 0))
                {
                    emissionUnit.RegulationPrograms = regulationPrograms;
                    foreach (var rp in regulationPrograms)
                    {
                        SimpleLookupItem item = LookupUtility.Get<EpaRegulationProgram>(rp.ProgramCode);

                        // A new item is built so that rewriting Value does not change the lookup
                        // item returned by LookupUtility.
                        SimpleLookupItem simpleItem = new SimpleLookupItem();
                        simpleItem.Code = item.Code;
                        simpleItem.Year = item.Year;
                        simpleItem.Value = item.Value;
                        // The display value combines both parts, for example code "X" with value
                        // "Name" becomes "X - Name".
                        simpleItem.Value = string.Format("{0} - {1}", simpleItem.Code, simpleItem.Value);
                        emissionUnit.EpaRegulationPrograms.Add(simpleItem);
                    }
                }
            }
            else
            {
                emissionUnit.RegulationPrograms = null;
                emissionUnit.EpaRegulationPrograms = null;
            }
        }

        protected abstract List<EmissionUnitRegulationProgram> GetRegulationPrograms(int emissionUnitId);

        /// <summary>
        /// Throws ApplicationException on the first rule that fails: first the identifier check for
        /// new units, then the duplicate regulatory program check.
        /// </summary>
        protected void ValidateRules(EmissionUnitDetailView dv)
        {
            // Id 0 marks a unit that has not been saved yet. Its Identifier must not equal any
            // PublicEmissionUnit identifier of the report's facility. The match is exact and
            // case-sensitive, as List.Contains is used.
            if (dv.Item.Id == 0)
            {
                // The cast needs Get to return a List<PublicEmissionUnit>, otherwise an
                // InvalidCastException is thrown.
                var overrideEUs = (List<PublicEmissionUnit>)EmissionUnitData
                    .Get<PublicEmissionUnit>(eu => eu.FacilityId == dv.Report.FacilityId);

                var overrideIds = overrideEUs.Select(d => d.Identifier).ToList();
                if (overrideIds.Contains(dv.Item.Identifier))
                {
                    throw new ApplicationException("The Identifier value must be unique for a facility.");
                }
            }

            var emissionTypes = new List<string>();
            var emissionTypeSet = new HashSet<string>();
            // The first time a code is seen, it goes into the set. Each later occurrence is added
            // to the duplicate list. For codes A, B, A, A, the duplicate list becomes [A, A].
            foreach (EmissionUnitRegulationProgram s in dv.Item.RegulationPrograms)
            {
                if (emissionTypeSet.Contains(s.ProgramCode))
                {
                    emissionTypes.Add(s.ProgramCode);
                }
                else
                {
                    emissionTypeSet.Add(s.ProgramCode);
                }
            }

            if (emissionTypes.Count > 0)
            {
                string msg = string.Join(", ", emissionTypes.ToArray());
                // With the list [A, A] the message reads "A, A are duplicate regulatory program
                // codes...". A single duplicate uses the singular wording.
                msg = string.Format("{0} {1}", msg,
                    emissionTypes.Count > 1 ? "are duplicate regulatory program codes. The regulatory program must be unique for an emission unit."
                    : "is a duplicate regulatory program code. The regulatory program must be unique for an emission unit.");
                throw new ApplicationException(msg);
            }
        }
        #endregion

        /// <summary>
        /// Implemented per data source. The non-paged report and facility variants feed the
        /// operational filters above.
        /// </summary>
        public abstract List<EmissionUnitListItem> GetEmissionUnitListItemsByReport(int reportId);

        public abstract List<EmissionUnitListItem> GetEmissionUnitListItemsByFacility(int facilityId);

        public abstract List<EmissionUnitListItem> GetEmissionUnitListItemsByFacility(int facilityId, int pageNum, int pageSize);

        public abstract List<EmissionUnitListItem> GetEmissionUnitListItemsByReport(int reportId, int pageNum, int pageSize);

        /// <summary>
        /// Count methods are declared alongside the paged list methods.
        /// </summary>
        public abstract int CountEmissionUnitsByFacility(int facilityId);

        public abstract int CountEmissionUnitsByReport(int reportId);
    }
}
