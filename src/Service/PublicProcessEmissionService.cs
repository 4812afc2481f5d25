/*
 * Reads, builds, saves and deletes process emission records for public facilities, using the
 * Public variants of the process emission, unit process, emission unit and emission types. The
 * listing methods first resolve the facility that belongs to the report. Most of them then keep
 * only items whose facility or emission unit had status "OP" before the report year, and whose
 * last emissions year is unset or not earlier than that year. The single-record methods fetch or
 * create a PublicProcessEmission and then attach its unit process, emission unit, lookup type and
 * emissions through LoadModel, LoadCompleteModel, LoadEmissions and LoadUnitProcessDetails. Save
 * and delete run their emission and process emission writes in one NHibernate session and
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Linq;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.ViewModels;

namespace Eltatra.Service
{
    public class PublicProcessEmissionService : ProcessEmissionService, IProcessEmissionService
    {
        #region Public

        /// <summary>
        /// Returns one PublicProcessEmission for each qualifying unit process of the report's
        /// facility. It uses the stored record for that process when one exists and a new empty one
        /// otherwise. The result is an empty list when the facility is null or its Id is not
        /// positive.
        /// </summary>
        public override List<ProcessEmission> GetProcessEmissionList(int reportId)
        {
            PublicFacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            // The report's Number is compared with calendar years in the filter below, so it acts
            // as the report year.
            AgencyReport report = ProcessEmissionData.GetSingle<AgencyReport>(x => x.Id == reportId);
            var list = new List<ProcessEmission>();
            if (facility != null && facility.Id > 0)
            {
                // With report.Number 2020, a facility whose status is "op" as of 2019 qualifies
                // because of ToUpper, but one with status as of 2020 does not, since the
                // comparison is strictly less. A LastEmissionsYear of 2020 is kept and 2019 is
                // dropped.
                var unitProcesses = ProcessEmissionData.Get<PublicUnitProcessListItem>(p => p.EmissionUnit.FacilityId == facility.Id && 
										((p.EmissionUnit.Facility.FacilityStatus.ToUpper() == "OP" && p.EmissionUnit.Facility.FacilityStatusAsOfDate.Value.Year < report.Number) || 
                            			(p.EmissionUnit.StatusCode.ToUpper() == "OP" && p.EmissionUnit.StatusEffectiveDate.Value.Year < report.Number)) && 
                            			(p.LastEmissionsYear.HasValue == false || p.LastEmissionsYear.Value >= report.Number)).ToList();
                // Each unit process is handled on a parallel worker, so the order of the returned
                // list need not follow unitProcesses and can differ between calls.
                Parallel.ForEach(unitProcesses, up =>
                                         {
                                             PublicProcessEmission pe = ProcessEmissionData.GetSingle<PublicProcessEmission>(p => p.UnitProcessId == up.Id);
                                             if (pe == null)
                                                 pe = new PublicProcessEmission();
                                             // The unit process is rebuilt from the list item,
                                             // replacing whatever the stored record held.
                                             pe.UnitProcess = new PublicUnitProcess(up);
                                             // The projection copies only Id, Identifier,
                                             // Description, StatusCode and StatusEffectiveDate of
                                             // the emission unit.
                                             pe.UnitProcess.EmissionUnit =
                                                 EmissionUnitData.GetSingle<PublicEmissionUnit>(
                                                     e => e.Id == pe.UnitProcess.EmissionUnitId, e =>
                                                                                    new PublicEmissionUnit
                                                                                        {
                                                                                            Id = e.Id,
                                                                                            Identifier = e.Identifier,
                                                                                            Description = e.Description,
                                                                                            StatusCode = e.StatusCode,
                                                                                            StatusEffectiveDate = e.StatusEffectiveDate
                                                                                        });
                                             // The identifier is copied onto the unit process so
                                             // it can be read without going through EmissionUnit.
                                             pe.UnitProcess.EmissionIdentifier = pe.UnitProcess.EmissionUnit.Identifier;
                                             pe.UnitProcess.Type =
                                                 LookupUtility.Get<EpaUnitProcessClass>(pe.UnitProcess.UnitProcessClassCode);
                                             // LoadModel runs only after the unit process,
                                             // emission unit and type are attached.
                                             LoadModel(pe);
                                             // List<T> is not thread-safe, so appends are
                                             // serialized. Only the Add is locked, so the queries
                                             // above still run concurrently.
                                             lock (list)
                                             {
                                                 list.Add(pe);
                                             }
                                         });
            }
		    return list;
        }

        /// <summary>
        /// Counts every stored process emission whose emission unit belongs to the facility, with
        /// no status or year filter. The number therefore need not match the length of the lists
        /// built above.
        /// </summary>
        public override int CountProcessEmissions(int reportId)
        {
            PublicFacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            return ProcessEmissionData.Count<PublicProcessEmissionListItem>(x => x.UnitProcess.EmissionUnit.FacilityId == facility.Id);
        }

        /// <summary>
        /// With fullyLoad false this returns exactly what the one-argument overload returns. With
        /// true, LoadCompleteModel is applied to each item one after another, after the parallel
        /// build has finished.
        /// </summary>
        public override List<ProcessEmission> GetProcessEmissionList(int reportId, bool fullyLoad)
        {
            List<ProcessEmission> list = GetProcessEmissionList(reportId);
            if (fullyLoad)
            {
                foreach (ProcessEmission pe in list)
                {
                    // These Debug.Write calls are compiled only when DEBUG is defined and only
                    // produce diagnostic output; they leave the list unchanged.
                    decimal testVal = 2.3M;
                    Debug.Write(String.Format("Test default ToString(): {0}",testVal));
                    Debug.Write(pe.WinterActivityPercent.ToString());
                    LoadCompleteModel(pe);
                }
            }
            return list;
        }

        /// <summary>
        /// The caller supplies the year, and IsOperational on the list item decides inclusion; the
        /// report record itself is not read here.
        /// </summary>
        public override List<ProcessEmissionListItem> GetProcessEmissionListItemsByReport(int reportId, int reportYear)
        {
            PublicFacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
            if (facility != null && facility.Id > 0)
                return ProcessEmissionData.Get<PublicProcessEmissionListItem>(p => p.UnitProcess.EmissionUnit.FacilityId == facility.Id && p.IsOperational(reportYear)).ToList<ProcessEmissionListItem>();
            return new List<ProcessEmissionListItem>();
        }

        /// <summary>
        /// Applies the same status and year filter as GetProcessEmissionList, but to stored process
        /// emission records only. Results are sorted by emission unit identifier, then unit process
        /// identifier, before pageNum and pageSize select a page.
        /// </summary>
        public override List<ProcessEmissionListItem> GetProcessEmissionListItemsByReport(int reportId, int pageNum, int pageSize)
        {
            AgencyReport report = ProcessEmissionData.GetSingle<AgencyReport>(x => x.Id == reportId);
			//Check for negative or zero page size.  If so, use the default page size from config settings.
			if (pageSize < 1)
			{
				pageSize = GetDefaultPageSize();
			}
            // A reportId of zero or below, or a report without a facility, yields an empty list.
            if (reportId > 0)
            {
                PublicFacilityModel facility = FacilityData.GetReportFacility<PublicFacilityModel>(reportId);
                var list = new List<ProcessEmissionListItem>();
                if (facility != null && facility.Id > 0)
                    return ProcessEmissionData.Get<PublicProcessEmissionListItem>(p => p.UnitProcess.EmissionUnit.FacilityId == facility.Id && 
				((p.UnitProcess.EmissionUnit.Facility.FacilityStatus.ToUpper() == "OP" && p.UnitProcess.EmissionUnit.Facility.FacilityStatusAsOfDate.Value.Year < report.Number) || 
					(p.UnitProcess.EmissionUnit.StatusCode.ToUpper() == "OP" && p.UnitProcess.EmissionUnit.StatusEffectiveDate.Value.Year < report.Number)) && 
				(p.UnitProcess.LastEmissionsYear.HasValue == false || p.UnitProcess.LastEmissionsYear.Value >= report.Number), 
                        o=>o.Asc(p=>p.UnitProcess.EmissionUnit.Identifier,d=>d.UnitProcess.Identifier), 
                        pageNum, pageSize).ToList<ProcessEmissionListItem>();
            }
            return new List<ProcessEmissionListItem>();
        }

        /// <summary>
        /// Returns every stored process emission of the given emission unit, with no status or year
        /// filter.
        /// </summary>
        public override List<ProcessEmissionListItem> GetProcessEmissionListItems(int reportId, int emissionUnitId)
        {
            return
                ProcessEmissionData.Get<PublicProcessEmissionListItem>(x => x.UnitProcess.EmissionUnit.Id == emissionUnitId).
                    ToList<ProcessEmissionListItem>();
        }

        public override List<ProcessEmissionListItem> GetProcessEmissionListItemsByUnitProcess(int unitProcessId)
        {
            // The projection fills only ids, SCC, identifiers and the emission unit description,
            // so every other field of the returned items keeps its default.
            return ProcessEmissionData.Get<PublicProcessEmissionListItem>(x => x.UnitProcess.Id == unitProcessId, x => new PublicProcessEmissionListItem
                                                                                         {
                                                                                             Id = x.Id,
                                                                                             UnitProcess =
                                                                                                 new UnitProcessListItem
                                                                                                     {
                                                                                                         Id = x.UnitProcess.Id,
                                                                                                         Scc = x.UnitProcess.Scc,
                                                                                                         Identifier = x.UnitProcess.Identifier,
                                                                                                         EmissionUnit = new PublicEmissionUnitListItem
                                                                                                             {
                                                                                                                 Id = x.UnitProcess.EmissionUnit.Id,
                                                                                                                 Identifier = x.UnitProcess.EmissionUnit.Identifier,
                                                                                                                 Description = x.UnitProcess.EmissionUnit.Description
                                                                                                             }
                                                                                                     }
                                                                                         }).ToList<ProcessEmissionListItem>();
        }
        #endregion
       
        /// <summary>
        /// Loads the record by id, completes it and attaches its emissions.
        /// </summary>
        public override ProcessEmission GetProcessEmission(int id)
        {
            ProcessEmission pe = ProcessEmissionData.GetById<PublicProcessEmission>(id);
			LoadCompleteModel(pe);
			LoadEmissions(pe);
			// When the LastUpdatedBy reference carries a positive Id, it is replaced by the user
			// record read with that Id.
			if (pe.LastUpdatedBy != null && pe.LastUpdatedBy.Id > 0)
			{
				pe.LastUpdatedBy = UserData.GetById(pe.LastUpdatedBy.Id);
			}
			return pe;
        }

        public override void LoadEmissions(ProcessEmission pe)
        {
            // Emissions are returned sorted by pollutant code.
            pe.Emissions =
                EmissionData.Get<PublicEmission>(e => e.ProcessEmissionId == pe.Id).OrderBy(m => m.PollutantCode).ToList<Emission>();
        }

        /// <summary>
        /// A positive id takes the full load path; otherwise the record is looked up by unit
        /// process, and a new empty record is the fallback.
        /// </summary>
        public override ProcessEmission GetProcessEmission(int id, int unitProcessId)
        {
            ProcessEmission pe;
            if (id > 0)
            {
                pe = GetProcessEmission(id);
            }
            else
            {
                pe = ProcessEmissionData.GetSingle<PublicProcessEmission>(x => x.UnitProcessId == unitProcessId);
            }
        	if (pe == null)
            {
                pe = new PublicProcessEmission();
            }
            // A found record keeps its own UnitProcessId. For example, id 0 with unitProcessId 42
            // and no stored record gives a new record whose UnitProcessId becomes 42.
            if (pe.UnitProcessId == default(int))
            {
                pe.UnitProcessId = unitProcessId;
            }
            LoadUnitProcessDetails(pe);

            return pe;
        }

        /// <summary>
        /// Unlike the overload above, this one calls LoadModel on a found record instead of
        /// LoadUnitProcessDetails, and leaves a new record unloaded. With a positive id, LoadModel
        /// runs after the full load already done by GetProcessEmission(id).
        /// </summary>
        public override ProcessEmission GetProcessEmission(int id, UnitProcess unitProcess)
        {
            ProcessEmission pe;
            if (id > 0)
            {
                pe = GetProcessEmission(id);

            }
            else
            {
                pe = ProcessEmissionData.GetSingle<PublicProcessEmission>(x => x.UnitProcessId == unitProcess.Id);
            }
        	if (pe == null)
            {
            	pe = new PublicProcessEmission();
            }
            else
            {   
                LoadModel(pe);
            }
            if (pe.UnitProcessId == default(int))
            {
                pe.UnitProcessId = unitProcess.Id;
            }
            return pe;
        }

        /// <summary>
        /// Emissions must be non-null here, since the foreach below enumerates them without a
        /// check.
        /// </summary>
        public override void LoadUnitProcessDetails(ProcessEmission processEmission)
        { 
            if (processEmission.UnitProcess == null || processEmission.UnitProcess.Id == default(int))
                processEmission.UnitProcess = UnitProcessData.GetById<PublicUnitProcess>(processEmission.UnitProcessId);
            foreach( Emission em in processEmission.Emissions)
            {
                em.ProcessEmission = processEmission;
                // Control efficiency is computed from the current session's report number, not
                // from any report tied to this record.
                em.ControlEfficiency = ProcessEmissionData.CalculateControlEfficiency(SessionUtility.CurrentReport.Number, processEmission.UnitProcessId, em.PollutantCode);

                
            }
            // This second check also catches negative Ids and a GetById that returned nothing, and
            // retries with GetSingle.
            if (processEmission.UnitProcess == null || processEmission.UnitProcess.Id < 1)
                processEmission.UnitProcess =
                    UnitProcessData.GetSingle<PublicUnitProcess>(
                        u => u.Id == processEmission.UnitProcessId);
            // The type comes from the lookup keyed by the unit process class code.
            processEmission.UnitProcess.Type =
                LookupUtility.Get<EpaUnitProcessClass>(processEmission.UnitProcess.UnitProcessClassCode);
            // Only the five projected emission unit fields are loaded, matching
            // GetProcessEmissionList.
            processEmission.UnitProcess.EmissionUnit =
                EmissionUnitData.GetSingle<PublicEmissionUnit>(
                    e => e.Id == processEmission.UnitProcess.EmissionUnitId, e =>
                                                                    new PublicEmissionUnit
                                                                        {
                                                                            Id = e.Id,
                                                                            Identifier = e.Identifier,
                                                                            Description = e.Description,
                                                                            StatusCode = e.StatusCode,
                                                                            StatusEffectiveDate = e.StatusEffectiveDate
                                                                        });
            processEmission.UnitProcess.EmissionIdentifier = processEmission.UnitProcess.EmissionUnit.Identifier;
        }


        /// <summary>
        /// Stamps the update time and current user, then rewrites the emissions as a whole. The
        /// existing emissions are deleted and new copies are inserted.
        /// </summary>
        public override ProcessEmission SaveProcessEmission(ProcessEmission processEmission,
                                                           List<CustomFieldView> customFields)
        {
            using (var session = ProcessEmissionData.GetSession())
            {
                using (ITransaction tx = session.BeginTransaction())
                {
                    processEmission.LastUpdated = DateTime.Now;
                    processEmission.LastUpdatedBy = SessionUtility.CurrentUser;
                    if (processEmission.Id > 0)
                    {
                        // The flush sends the deletes to the database before the re-inserts below,
                        // inside the same transaction.
                        EmissionData.DeleteAllByProcessEmission(processEmission.Id, session);
                        session.Flush();
                    }
					//Perform all database operations as a transaction (method for automated disposal) so there is no risk of partial updates of the unit process and its emissions.
					SetProcessEmissionDefaultValues(processEmission);
					ProcessEmissionData.SaveOrUpdate(processEmission, session);
					if (processEmission.Emissions != null)
					{
						// Each element is cast to PublicEmission, so any other Emission subtype
						// throws InvalidCastException.
						foreach (PublicEmission emission in processEmission.Emissions)
						{
							// Each emission is pointed at the saved record's Id. Resetting its own
							// Id to zero makes it insert as a new row instead of updating a
							// deleted one.
							emission.ProcessEmissionId = processEmission.Id;
							emission.Id = default(int);
							SetEmissionDefaultValues(emission);
                            // Emissions with a blank or whitespace pollutant code are dropped from
                            // the saved set.
                            if (String.IsNullOrWhiteSpace(emission.PollutantCode) == false)
                                EmissionData.Create(emission, session);
                        }
					}
					// If anything before this throws, the transaction is disposed uncommitted and
					// NHibernate rolls it back.
					tx.Commit();
				}
            }
            return processEmission;
        }

        public override void DeleteProcessEmission(int id)
        {
            //Do these two deletes as a transaction (manually begun since the data layer uses its own transactions).
            //It's a lightweight transaction, the performance impact should be trivial.
            using (var session = ProcessEmissionData.GetSession())
            {
                using (ITransaction tx = session.BeginTransaction())
                {
                    tx.Begin();
                    // Emissions are deleted before their process emission, so at no point does an
                    // emission row point at a missing record.
                    EmissionData.DeleteAllByProcessEmission(id, session);
                    ProcessEmissionData.Delete<PublicProcessEmission>(id, session);
                    tx.Commit();
                }
            }
        }
    }

}
