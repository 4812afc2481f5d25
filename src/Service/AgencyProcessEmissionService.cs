/*
 * Agency-specific overrides of the process emission service that read, count, page, load, save and
 * delete process emissions through data objects inherited from ProcessEmissionService. Reads start
 * from a report id, resolve the facility with FacilityData.GetReportFacility, and filter unit
 * processes or list items by that facility and by OP status compared against the report's Number.
 * Loaders attach the unit process, its emission unit, its identifier and its class lookup to a
 * ProcessEmission. Saving replaces all emissions of an existing process emission inside one
 * NHibernate session and transaction, re-inserting each child row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.ViewModels;
using Eltatra.Service;
using NHibernate;

namespace Eltatra.Service
{
	public class AgencyProcessEmissionService : ProcessEmissionService, IProcessEmissionService
	{
		/// <summary>
		/// This method returns all the process emissions from given report id.
		/// </summary>
		public override List<ProcessEmission> GetProcessEmissionList(int reportId)
		{
			// report here is the facility model for the report, and its Id is what FacilityId is
			// compared to below; report1 is the report row, whose Number is compared with status
			// years.
			var report = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

			var report1 = ProcessEmissionData.GetSingle<AgencyReport>(x => x.Id == reportId);

			// A unit process is kept when the facility, or else the emission unit, has status OP
			// in any letter case with a status date whose year is after Number, and when it has no
			// last emissions year or one at or after Number. For Number 2020, a unit with
			// StatusCode "op", a 2021 effective date and LastEmissionsYear 2020 is kept, while
			// LastEmissionsYear 2019 drops it.
			var unitProcesses = ProcessEmissionData.Get<AgencyUnitProcessListItem>(p =>
				p.EmissionUnit.FacilityId == report.Id
				&& ((p.EmissionUnit.Facility.FacilityStatus.ToUpper() == "OP" &&
				p.EmissionUnit.Facility.FacilityStatusAsOfDate.Value.Year > report1.Number)
				||
				(p.EmissionUnit.StatusCode.ToUpper() == "OP" && p.EmissionUnit.StatusEffectiveDate.Value.Year > report1.Number))
				&& (!p.LastEmissionsYear.HasValue || p.LastEmissionsYear.Value >= report1.Number)).ToList<UnitProcessListItem>();

			var processEmissions = new List<ProcessEmission>();

			foreach (UnitProcessListItem up in unitProcesses)
			{
				// An existing process emission for the unit process is reused; when none is
				// stored, a new unsaved AgencyProcessEmission takes its place so every matching
				// unit process yields one entry.
				ProcessEmission pe = ProcessEmissionData.GetSingle<AgencyProcessEmission>(p => p.UnitProcessId == up.Id);

				if (pe == null)
				{
					pe = new AgencyProcessEmission();
				}

				// UnitProcess is rebuilt from the list item each time, replacing whatever the
				// stored record carried.
				pe.UnitProcess = new AgencyUnitProcess(up);

				// Only Id, Identifier and Description are projected into the emission unit, so its
				// other fields keep their defaults in this list.
				pe.UnitProcess.EmissionUnit = EmissionUnitData.GetSingle<AgencyEmissionUnit>(
					e => e.Id == pe.UnitProcess.EmissionUnitId,
					e => new AgencyEmissionUnit { Id = e.Id, Identifier = e.Identifier, Description = e.Description });

				pe.UnitProcess.EmissionIdentifier = pe.UnitProcess.EmissionUnit.Identifier;
				pe.UnitProcess.Type = LookupUtility.Get<EpaUnitProcessClass>(pe.UnitProcess.UnitProcessClassCode);

				// LoadModel runs after the unit process and its emission unit are attached.
				LoadModel(pe);
				processEmissions.Add(pe);
			}

			return processEmissions;
		}

		/// <summary>
		/// This method count the process emission from give report id.
		/// </summary>
		public override int CountProcessEmissions(int reportId)
		{
			var report = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

			// Counts process emissions whose emission unit belongs to the facility, with no status
			// or year filter.
			return this.ProcessEmissionData.Count<AgencyProcessEmissionListItem>(x => x.UnitProcess.EmissionUnit.FacilityId == report.Id);
		}

		/// <summary>
		/// This method returns all the process emissions from given report id.
		/// </summary>
		public override List<ProcessEmission> GetProcessEmissionList(int reportId, bool fullyLoad)
		{
			// The list is built first, and fullyLoad then runs LoadCompleteModel on each entry,
			// one extra load per process emission.
			var processEmissionList = GetProcessEmissionList(reportId);

			if (fullyLoad)
			{
				foreach (var processEmission in processEmissionList)
				{
					LoadCompleteModel(processEmission);
				}
			}

			return processEmissionList;
		}

		/// <summary>
		/// This method gets all ProcessEmission list item from report.
		/// </summary>
		public override List<ProcessEmissionListItem> GetProcessEmissionListItemsByReport(int reportId, int reportYear)
		{
			// Non-positive ids return an empty list before any lookup.
			if (reportId <= 0)
			{
				return new List<ProcessEmissionListItem>();
			}

			var report = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

			var processEmissionListItems = new List<ProcessEmissionListItem>();

			// A missing facility or one with Id 0 yields the empty list; otherwise list items are
			// filtered by IsOperational for reportYear and sorted by emission unit identifier,
			// then unit process identifier.
			if (report != null && report.Id > 0)
			{
				// run query
				var query = ProcessEmissionData.Get<AgencyProcessEmissionListItem>(p =>
								p.UnitProcess.EmissionUnit.FacilityId == report.Id
								&& p.IsOperational(reportYear))
							.OrderBy(x => x.UnitProcess.EmissionUnit.Identifier)
							.ThenBy(x => x.UnitProcess.Identifier);

				return query.ToList<ProcessEmissionListItem>();
			}
			else
			{
				return processEmissionListItems;
			}
		}

		/// <summary>
		/// This method gets all ProcessEmission list by Report id.
		/// </summary>
		public override List<ProcessEmissionListItem> GetProcessEmissionListItemsByReport(int reportId, int pageNum, int pageSize)
		{
			// Its Number is the year compared against status dates in the page filter below.
			var report = ProcessEmissionData.GetSingle<AgencyReport>(x => x.Id == reportId);

			if (pageSize < 1)
			{
				// Page sizes below 1, such as 0 or -5, fall back to GetDefaultPageSize.
				pageSize = GetDefaultPageSize();
			}

			if (reportId <= 0)
			{
				return new List<ProcessEmissionListItem>();
			}

			var facility = FacilityData.GetReportFacility<AgencyFacilityModel>(reportId);

			var processEmissionListItems = new List<ProcessEmissionListItem>();

			// This uses the operating filter of ProcessEmissionListItem.IsOperational, applied to one page
			// at a time and ordered by emission unit identifier, then unit process identifier.
			if (facility != null && facility.Id > 0)
			{
				// run query
				Expression<Func<AgencyProcessEmissionListItem, bool>> query = pe =>
							pe.UnitProcess.EmissionUnit.FacilityId == facility.Id
							   && (pe.UnitProcess.EmissionUnit.Facility.FacilityStatus.ToUpper() == "OP" &&
								  pe.UnitProcess.EmissionUnit.Facility.FacilityStatusAsOfDate.Value.Year < report.Number
								||
								  (pe.UnitProcess.EmissionUnit.StatusCode.ToUpper() == "OP") && pe.UnitProcess.EmissionUnit.StatusEffectiveDate.Value.Year < report.Number)
							   && (!pe.UnitProcess.LastEmissionsYear.HasValue || pe.UnitProcess.LastEmissionsYear.Value >= report.Number);

				// The status year test here is strictly earlier than Number: for Number 2020, an
				// OP status dated 2019 passes and one dated 2020 does not. The filter, ordering
				// and page values are passed to the data layer in one call.
				return ProcessEmissionData.Get<AgencyProcessEmissionListItem>(query, o => o.Asc(p => p.UnitProcess.EmissionUnit.Identifier, d => d.UnitProcess.Identifier), pageNum, pageSize).ToList<ProcessEmissionListItem>();
			}
			else
			{
				return processEmissionListItems;
			}
		}

		/// <summary>
		/// This method gets all ProcessEmission list item from emissionunit.
		/// </summary>
		public override List<ProcessEmissionListItem> GetProcessEmissionListItems(int reportId, int emissionUnitId)
		{
			// Matches process emissions by emission unit id only, in the order the data layer
			// returns them.
			var query = ProcessEmissionData.Get<AgencyProcessEmissionListItem>(pe => pe.UnitProcess.EmissionUnit.Id == emissionUnitId);

			return query.ToList<ProcessEmissionListItem>();
		}

		/// <summary>
		/// This method gets all ProcessEmission list item by unit process
		/// </summary>
		public override List<ProcessEmissionListItem> GetProcessEmissionListItemsByUnitProcess(int unitProcessId)
		{
			// Returns the list items tied to the unit process id.
			var query = ProcessEmissionData.Get<AgencyProcessEmissionListItem>(pe => pe.UnitProcess.Id == unitProcessId);

			return query.ToList<ProcessEmissionListItem>();
		}

		/// <summary>
		/// Get ProcessEmission with FacilitySite by ID. 
		/// </summary>
		/// <param name="id">defines Process Emission Id.</param>
		/// <returns>Returns a ProcessEmission.</returns>
		public override ProcessEmission GetProcessEmission(int id)
		{
			// LoadEmissions runs last, so Emissions ends up as the rows it reads, whatever
			// LoadCompleteModel set.
			ProcessEmission pe = ProcessEmissionData.GetById<AgencyProcessEmission>(id);

			LoadCompleteModel(pe);
			LoadEmissions(pe);

			return pe;
		}

		/// <summary>
		/// This method gets the process emission from UnitProcessId or Id.
		/// </summary>
		public override ProcessEmission GetProcessEmission(int id, int unitProcessId)
		{
			ProcessEmission processEmission = new AgencyProcessEmission();

			// A positive id takes the fully loaded path; otherwise the lookup is by unit process,
			// and a miss yields a new empty process emission so LoadUnitProcessDetails can still
			// fetch its unit process.
			if (id > 0)
			{
				processEmission = GetProcessEmission(id);
			}
			else
			{
				processEmission = ProcessEmissionData.GetSingle<AgencyProcessEmission>(x => x.UnitProcessId == unitProcessId);
			}

			if (processEmission == null)
			{
				processEmission = new AgencyProcessEmission();
			}

			// For example, id 0 and unitProcessId 7 with no stored match give a new record with
			// UnitProcessId 7.
			if (processEmission.UnitProcessId == 0)
			{
				processEmission.UnitProcessId = unitProcessId;
			}

			LoadUnitProcessDetails(processEmission);

			return processEmission;
		}

		/// <summary>
		/// Same lookup order as the overload above but takes a unit process object; a found record
		/// gets LoadModel, a new one does not, and LoadUnitProcessDetails is not run.
		/// </summary>
		public override ProcessEmission GetProcessEmission(int id, UnitProcess unitProcess)
		{
			ProcessEmission processEmission = new AgencyProcessEmission();

			if (id > 0)
			{
				processEmission = GetProcessEmission(id);
			}
			else
			{
				processEmission = ProcessEmissionData.GetSingle<AgencyProcessEmission>(x => x.UnitProcessId == unitProcess.Id);
			}

			if (processEmission == null)
			{
				processEmission = new AgencyProcessEmission();
			}
			else
			{
				LoadModel(processEmission);
			}

			if (processEmission.UnitProcessId == 0)
			{
				processEmission.UnitProcessId = unitProcess.Id;
			}

			return processEmission;
		}

		/// <summary>
		/// This method loads the emissions/pollutants of Process.
		/// </summary>
		public override void LoadEmissions(ProcessEmission pe)
		{
			// Emissions become the AgencyEmission rows of this process emission sorted by
			// PollutantCode, replacing the previous list.
			pe.Emissions = EmissionData.Get<AgencyEmission>(e => e.ProcessEmissionId == pe.Id).OrderBy(m => m.PollutantCode).ToList<Emission>();
		}

		/// <summary>
		/// This method loads additional detail for process emission. This information is included in the emission table under each emission.
		/// </summary>
		public override void LoadUnitProcessDetails(ProcessEmission processEmission)
		{
			// Load LastUpdatedBy information.
			if (processEmission.LastUpdatedBy != null && processEmission.LastUpdatedBy.Id > 0)
			{
				// Only the Id of LastUpdatedBy is used; the user is reloaded in full from
				// UserData.
				processEmission.LastUpdatedBy = UserData.GetById(processEmission.LastUpdatedBy.Id);
			}

			// A missing unit process, or one with Id 0, is loaded by UnitProcessId before the
			// emissions loop needs it.
			if (processEmission.UnitProcess == null || processEmission.UnitProcess.Id == 0)
			{
				processEmission.UnitProcess = UnitProcessData.GetById<AgencyUnitProcess>(processEmission.UnitProcessId);
			}

			// Emissions must not be null here and must hold AgencyEmission items; each is linked
			// back to its parent and gets a control efficiency computed for the current session
			// report's Number, this unit process and its pollutant code.
			foreach (AgencyEmission emission in processEmission.Emissions)
			{
				emission.ProcessEmission = processEmission;
				emission.ControlEfficiency = ProcessEmissionData.CalculateControlEfficiency(SessionUtility.CurrentReport.Number, processEmission.UnitProcessId, emission.PollutantCode);
			}

			// get the emission unit that belongs to this unit process
			if (processEmission.UnitProcess == null || processEmission.UnitProcess.Id < 1)
			{
				processEmission.UnitProcess = UnitProcessData.GetSingle<AgencyUnitProcess>(u => u.Id == processEmission.UnitProcessId);
			}

			processEmission.UnitProcess.Type = LookupUtility.Get<EpaUnitProcessClass>(processEmission.UnitProcess.UnitProcessClassCode);
			// This projection also carries StatusCode and StatusEffectiveDate, unlike the one in
			// GetProcessEmissionList.
			processEmission.UnitProcess.EmissionUnit = EmissionUnitData.GetSingle<AgencyEmissionUnit>(
				e => e.Id == processEmission.UnitProcess.EmissionUnitId,
				e => new AgencyEmissionUnit { Id = e.Id, Identifier = e.Identifier, Description = e.Description, StatusCode = e.StatusCode, StatusEffectiveDate = e.StatusEffectiveDate });

			processEmission.UnitProcess.EmissionIdentifier = processEmission.UnitProcess.EmissionUnit.Identifier;
		}

		/// <summary>
		/// Save the object process emission.
		/// </summary>
		public override ProcessEmission SaveProcessEmission(ProcessEmission processEmission, List<CustomFieldView> customFields)
		{
			// The deletes and inserts below share this session and transaction and are committed
			// together at tx.Commit.
			using (ISession session = this.ProcessEmissionData.GetSession())
			{
				using (ITransaction tx = session.BeginTransaction())
				{
					// update basic information
					processEmission.LastUpdated = DateTime.Now;
					processEmission.LastUpdatedBy = SessionUtility.CurrentUser;

					// make sure that we are not trying to duplicate.
					if (processEmission.Id > 0)
					{
						// For an existing record, every stored emission is deleted and flushed
						// first, so the re-inserted children do not sit beside old rows.
						this.EmissionData.DeleteAllByProcessEmission(processEmission.Id, session);
						session.Flush();
					}

					SetProcessEmissionDefaultValues(processEmission);
					// The parent is saved before the loop because each emission copies
					// processEmission.Id as its ProcessEmissionId.
					this.ProcessEmissionData.SaveOrUpdate(processEmission as AgencyProcessEmission, session);

					if (processEmission.Emissions != null)
					{
						foreach (AgencyEmission emission in processEmission.Emissions)
						{
							emission.ProcessEmissionId = processEmission.Id;
							emission.Id = 0; // force a new insert
							SetEmissionDefaultValues(emission); // Zero out null values.
							// Emissions with a blank or whitespace PollutantCode are skipped, and
							// since the old rows were already deleted, they are gone from storage
							// after commit.
							if (!string.IsNullOrWhiteSpace(emission.PollutantCode))
							{
								this.EmissionData.SaveOrUpdate(emission, session);
							}
						}
					}

					tx.Commit();

					return processEmission;
				}
			}
		}

		/// <summary>
		/// Delete the process emission.
		/// </summary>
		public override void DeleteProcessEmission(int id)
		{
			// Removes the process emission by id, then every emission tied to it, committing once.
			using (ISession session = this.ProcessEmissionData.GetSession())
			{
				using (ITransaction tx = session.BeginTransaction())
				{
					tx.Begin();

					this.ProcessEmissionData.Delete<AgencyProcessEmission>(id);
					this.EmissionData.DeleteAllByProcessEmission(id, session);
					tx.Commit();
				}
			}
		}
	}
}
