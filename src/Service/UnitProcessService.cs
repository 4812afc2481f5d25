/*
 * Defines an abstract unit-process service: subclasses supply the queries, loading, updating and
 * deleting of unit processes, and this base class adds the shared rules around them. Init checks
 * that the main data-access properties were injected before use. Update for a detail view runs
 * ValidateRules first and only then hands the item to the subclass's Update, so a failed rule
 * raises an ApplicationException before anything is written. CheckAndUpdateReleatedEmissions
 * compares an old and an updated unit process and asks ProcessEmissionService to recalculate
 * emissions when their control setup differs.
 */
using System;
using System.Collections.Generic;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.ViewModels;
using System.Web;
using System.Linq;
using NHibernate.Linq;

namespace Eltatra.Service
{
    public abstract class UnitProcessService : BaseService, IUnitProcessService
    {
        #region Properties

        private int reportId = -1;

        public IUnitProcessData UnitProcessData { get; set; }

        public IEmissionUnitData EmissionUnitData { get; set; }

        public IRegulationProgramData RegulationProgramData { get; set; }

        public IControlApproachData ControlApproachData { get; set; }

        public IControlDeviceData ControlDeviceData { get; set; }

        public IReleasePointData ReleasePointData { get; set; }

        public IUnitProcessReleasePointData UnitProcessReleasePointData { get; set; }

        public IEntityControlDeviceData EntityControlDeviceData { get; set; }

        public IUnitProcessIdentifierData UnitProcessIdentifierData { get; set; }

        public ICommentData CommentData { get; set; }

        public IProcessEmissionService ProcessEmissionService { get; set; }
        #endregion
        /// <summary>
        /// Calls the base setup first, then throws if one of the seven checked data-access
        /// properties is still null; the other injected properties, such as
        /// UnitProcessReleasePointData, CommentData and ProcessEmissionService, are not checked
        /// here.
        /// </summary>
        public override void Init()
        {
            base.Init();
            ArgumentValidationUtility.ThrowOnNull(UnitProcessData, "UnitProcessData");
            ArgumentValidationUtility.ThrowOnNull(EmissionUnitData, "EmissionUnitData");
            ArgumentValidationUtility.ThrowOnNull(RegulationProgramData, "RegulationProgramData");
            ArgumentValidationUtility.ThrowOnNull(ControlApproachData, "ControlApproachData");
            ArgumentValidationUtility.ThrowOnNull(ControlDeviceData, "ControlDeviceData");
            ArgumentValidationUtility.ThrowOnNull(ReleasePointData, "ReleasePointData");
            ArgumentValidationUtility.ThrowOnNull(EntityControlDeviceData, "EntityControlDeviceData");
        }

        /// <summary>
        /// The query, load and save members below have no body here; each concrete subclass decides
        /// how unit processes are read and written.
        /// </summary>
        public abstract List<UnitProcess> GetUnitProcessListByReport(int reportId);
        public abstract List<UnitProcess> GetUnitProcessListByFacility(int facility);
        public abstract List<UnitProcess> GetUnitProcessListByEmissionUnit(int emissionUnitId);
        public abstract UnitProcess GetUnitProcess(int unitProcessId);

        protected abstract void LoadModel(UnitProcess model);

        public List<ReleasePoint> GetUnitProcessReleasePointSelection(int reportId, int reportYear)
        {
            // Keeps release points whose status code is "OP" in any letter case, plus those whose
            // status-as-of date falls after the report year. For example, a point with status "PS"
            // dated 2019 stays in a 2018 list. A non-OP point with no status date is left out.
            var rp = this.ReleasePointData.GetReleasePointsByReport(reportId)
                .Where(x=> x.StatusCode.ToUpper() == "OP" || (x.StatusAsOfDate.HasValue && x.StatusAsOfDate.Value.Year > reportYear)).ToList();
            return rp;

        }

        public abstract List<SimpleEmissionUnit> GetEmissionUnitsByReport(int reportId);

        public abstract List<UnitProcessListItem> GetUnitProcessListItemsByReport(int reportId, int pageNum, int pageSize);

        public abstract List<SimpleEmissionUnit> GetEmissionUnitsByFacility(int facilityId);

        public abstract List<UnitProcessListItem> GetUnitProcessListItemsByFacility(int facilityId, int pageNum, int pageSize);

        public abstract int CountUnitProcessesByFacility(int facilityId);

        public abstract int CountUnitProcessesByReport(int reportId);

        public abstract List<UnitProcessListItem> GetUnitProcessListItemsByReport(int reportId);

        public abstract List<UnitProcessListItem> GetUnitProcessListItemsByFacility(int facilityId);

        public abstract List<UnitProcessListItem> GetUnitProcessListItemsByEmissionUnit(int emissionUnitId);

        public abstract void Delete(UnitProcess detail, List<CustomFieldView> customFields);

        /// <summary>
        /// Reached from Update(UnitProcessDetailView) after ValidateRules has passed.
        /// </summary>
        public abstract void Update(UnitProcess detail, List<CustomFieldView> customFields);

        /// <summary>
        /// Returns the count from RecalculateEmissionsByUnitProcess when a recalculation is
        /// triggered, otherwise 0. Nothing is compared, and 0 is returned, when either the old or
        /// the updated unit process has no ControlApproach.
        /// </summary>
        public int CheckAndUpdateReleatedEmissions(UnitProcess oldProc, UnitProcess updatedUp)
        {
            if (updatedUp.ControlApproach != null && oldProc.ControlApproach != null)
            {
                // A change in the not-controlled flag, in the number of control devices or in the
                // efficiency is enough to trigger recalculation without looking at individual
                // devices.
                if (updatedUp.ControlApproach.NotControlled != oldProc.ControlApproach.NotControlled
                || updatedUp.ControlApproach.EntityControlDevices.Count != oldProc.ControlApproach.EntityControlDevices.Count
                || updatedUp.ControlApproach.Efficency != oldProc.ControlApproach.Efficency)
                {
                    return this.ProcessEmissionService.RecalculateEmissionsByUnitProcess(updatedUp.Id);
                }
                // With equal device counts, a swapped device is still caught: old devices 5 and 7
                // against new devices 5 and 9 pass the count test, but 7 is not found in the new
                // list, so emissions are recalculated.
                foreach (var cd in oldProc.ControlApproach.EntityControlDevices)
                {
                    if (!updatedUp.ControlApproach.EntityControlDevices.Exists(c => c.ControlDeviceId == cd.ControlDeviceId))
                    {
                        return this.ProcessEmissionService.RecalculateEmissionsByUnitProcess(updatedUp.Id);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// ValidateRules must come first: it throws on a duplicate identifier, regulatory program,
        /// control device or release point, which stops the save from running.
        /// </summary>
        public void Update(UnitProcessDetailView dv)
        {
            ValidateRules(dv);
            Update(dv.Item, dv.CustomFields);
        }

        /// <summary>
        /// The checks run in a fixed order (identifier, regulatory programs, control devices,
        /// release points), and the first failing check throws, so later checks are not reported in
        /// the same message.
        /// </summary>
        private void ValidateRules(UnitProcessDetailView dv)
        {

            //Validation 2018 T10.1 check that Identifier must be unique for the unit process
            //Validation Identifier must be unique (2017 and previous years)
            //if new unitprocess then facility is from the report
            if (dv.Item.Id == 0)
            {
                //this is new UP so equals 0
                var currentUnitProcessList = this.UnitProcessData.GetUnitProcessesByFacility(dv.Item.Facility.Id); //list of current UPs for the facility
                // The list's Contains uses ordinary string equality, so identifiers that differ
                // only in letter case count as different. dv.Item.Facility must be set for new
                // unit processes, or reading its Id fails.
                var strCurrentUnitProcess = currentUnitProcessList.Select(d => d.Identifier).ToList(); //get the Identifier of the currentUnitProcess

                if (strCurrentUnitProcess.Contains(dv.Item.Identifier)) //if new UP, Identifiers are unique
                {
                    throw new ApplicationException(@"The Identifier value must be unique for a facility.");
                }
            }
            
            #region Check for duplicates
            //escape duplicates by turning regulationprograms into a hashset
            List<string> duplicates = new List<string>();
            HashSet<string> hashset = new HashSet<string>();
            // A null program list is treated as empty, and entries with a null or empty
            // ProgramCode are skipped. Each repeat after the first is recorded, so codes A, B, A,
            // A give the duplicate list "A, A".
            foreach (var t in (dv.Item.RegulationPrograms ?? new List<UnitProcessRegulationProgram>()).Where(p => !string.IsNullOrEmpty(p.ProgramCode)))
            {
                if (hashset.Contains(t.ProgramCode))
                {
                    duplicates.Add(t.ProgramCode);
                }
                else
                {
                    hashset.Add(t.ProgramCode);
                }
            }

            if (duplicates.Count > 0)
            {
                var joined_duplicates = string.Join(", ", duplicates.ToArray());
                // The message is chosen by the number of recorded repeats: one repeat uses the
                // singular sentence, two or more the plural, for example "A, A are duplicate
                // regulatory program codes...".
                joined_duplicates = string.Format("{0} {1}", joined_duplicates, duplicates.Count > 1 ? @"are duplicate regulatory program codes. The regulatory program must be unique for a unit process." : @"is a duplicate regulatory program code. The regulatory program must be unique for a unit process.");
                throw new ApplicationException(joined_duplicates);
            }

            //escape duplicates by turning controldevices into a hashset
            duplicates = new List<string>();
            hashset = new HashSet<string>();
            // The null-conditional operator lets a missing ControlApproach fall back to an empty
            // list; device ids of zero or below are skipped. Ids are compared as their string
            // forms, which works for integers since each id has one decimal form.
            foreach (var t in (dv.Item.ControlApproach?.EntityControlDevices ?? new List<EntityControlDevice>()).Where(d => d.ControlDeviceId > 0))
            {
                if (hashset.Contains(t.ControlDeviceId.ToString()))
                {
                    duplicates.Add(t.ControlDeviceId.ToString());
                }
                else
                {
                    hashset.Add(t.ControlDeviceId.ToString());
                }
            }

            if (duplicates.Count > 0)
            {
                var joined_duplicates = string.Join(", ", duplicates.ToArray());
                joined_duplicates = string.Format("{0} {1}", joined_duplicates, duplicates.Count > 1 ? @"are duplicate control device IDs. The control device must be unique for a unit process." : @"is a duplicate control device ID. The control device must be unique for a unit process.");
                throw new ApplicationException(joined_duplicates);
            }

            //escape duplicates by turning release points into a hashset
            duplicates = new List<string>();
            hashset = new HashSet<string>();
            // Same pattern for release points: a null list counts as empty, ids of zero or below
            // are ignored, and a repeated id such as 12, 12 yields "12 is a duplicate release
            // point...".
            foreach (var t in (dv.Item.UnitProcessReleasePoints ?? new List<UnitProcessReleasePoint>()).Where(r => r.ReleasePointId > 0))
            {
                if (hashset.Contains(t.ReleasePointId.ToString()))
                {
                    duplicates.Add(t.ReleasePointId.ToString());
                }
                else
                {
                    hashset.Add(t.ReleasePointId.ToString());
                }
            }

            if (duplicates.Count > 0)
            {
                var joined_duplicates = string.Join(", ", duplicates.ToArray());
                joined_duplicates = string.Format("{0} {1}", joined_duplicates, duplicates.Count > 1 ? @"are duplicate release points. The release point must be unique for a unit process." : @"is a duplicate release point. The release point must be unique for a unit process.");
                throw new ApplicationException(joined_duplicates);
            }
            #endregion
        }

        /// <summary>
        /// Load unit process list
        /// </summary>
        /// <param name="list">The unit process list that will be loading.</param>
        protected void LoadModel( List<UnitProcess> list)
        {
            // An empty list does nothing. For each unit process the subclass's single-model
            // LoadModel runs first, then its regulatory programs are loaded.
            foreach (var model in list)
            {
                this.LoadModel(model);
                this.LoadRegulationPrograms(model);
            }
        }

        protected abstract void LoadRegulationPrograms(UnitProcess model);

    }
}
