using System.Collections.Generic;
using System.Linq;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.ErrorHandling;
using Spring.Validation;
using log4net;
using System.IO;
using Eltatra.ViewModels;
using Eltatra.Validation.Spring;

namespace Eltatra.Service {
	/// <summary>
	/// Process emission service covering calculation, CSV import and export, and recalculation
	/// after changes to control devices, emission units or unit processes.
	/// </summary>
	public interface IProcessEmissionService {
		/// <summary>
		/// Returns the calculation result; callers should use the returned object.
		/// </summary>
		EmissionCalculation CalculateEmissions(EmissionCalculation emission);

		/// <summary>
		/// Fills the seasonal totals on the given process emission in place.
		/// </summary>
		void CalculateSeasonalTotals(ProcessEmission processEmission);

		IEmissionData EmissionData { get; set; }

		IEmissionUnitData EmissionUnitData { get; set; }

		IUnitProcessService UnitProcessService { get; set; }

		byte[] GenerateProcessEmissionsCsv(List<ProcessEmission> processes);

		/// <summary>
		/// Writes the zip to the caller's stream; the caller owns the stream and must close it.
		/// </summary>
		void GenerateProcessEmissionsTemplatesZip(int reportId, Stream outputStream);

		byte[] GenerateProcessesCsv(List<ProcessEmission> processes);

		byte[] GenerateReferenceValuesCsv(int reportYear);

		ProcessEmission GetProcessEmission(int id);

		ProcessEmission GetProcessEmission(int id, int unitProcessId);

		ProcessEmission GetProcessEmission(int id, UnitProcess unitProcess);

		List<ProcessEmission> GetProcessEmissionList(int reportId);

		List<ProcessEmission> GetProcessEmissionList(int reportId, int emissionUnitId);

		List<ProcessEmission> GetProcessEmissionList(int reportId, bool fullyLoad);

		List<ProcessEmissionListItem> GetProcessEmissionListItemsByReport(int reportId, int reportYear);

		List<ProcessEmissionListItem> GetProcessEmissionListItemsByReport(int reportId, int pageNum, int pageSize);

		List<ProcessEmissionListItem> GetProcessEmissionListItems(int reportId, int emissionUnitId);

		List<ProcessEmissionListItem> GetProcessEmissionListItemsByUnitProcess(int unitProcessId);

		/// <summary>
		/// The processes list lets imported emission rows be matched to existing processes for the
		/// report.
		/// </summary>
		List<Emission> ImportEmissions(Stream processEmissionsCsv, int reportId, List<ProcessEmission> processes);

		/// <summary>
		/// Imports process emissions from a stream that follows a certain format.
		/// If error occurs, it will be reported through
		/// ErrorHandling.Error.
		/// </summary>
		/// <param name="csvStream">The CSV stream to be imported from.</param>
		/// <returns>List of emissions filled out with corresponding properties</returns>
		List<Emission> ImportProcessEmissionsFromCsv(Stream csvStream, CsvParserError parserError, out long numOfLines);

		/// <summary>
		/// Imports processes from a stream that follows a certain format.
		/// If error occurs, it will be reported through
		/// ErrorHandling.Error.
		/// </summary>
		/// <param name="processesCsv">The CSV stream to be imported from.</param>
		/// <returns>List of processes filled out with corresponding properties</returns>
		List<ProcessEmission> ImportProcesses(Stream processesCsv, int reportId, out CsvParserError error);

		/// <summary>
		/// Imports processes from a stream that follows a certain format.
		/// If error occurs, it will be reported through
		/// ErrorHandling.Error.
		/// </summary>
		/// <param name="csvStream">The CSV stream to be imported from.</param>
		/// <returns>List of processes filled out with corresponding properties</returns>
		List<ProcessEmission> ImportProcessesFromCsv(Stream csvStream, CsvParserError parserError, out long numOfLines);

		int CountProcessEmissions(int reportId);
		void Init();

		IProcessEmissionData ProcessEmissionData { get; set; }
		ProcessEmission SaveProcessEmission(ProcessEmission processEmission, List<CustomFieldView> customFields);

		List<Emission> SaveProcessEmissions(List<Emission> emissions);

		/// <summary>
		/// Returns the saved list, which may differ from the input, so use the result.
		/// </summary>
		List<ProcessEmission> SaveProcesses(List<ProcessEmission> processes);

		IUnitProcessData UnitProcessData { get; set; }

		/// <summary>
		/// Gives the combined control efficiency for one pollutant on one unit process.
		/// </summary>
		decimal CalculateControlEfficiency(int unitProcessId, string pollutantCode);

		/// <summary>
		/// The Recalculate methods return an int count.
		/// </summary>
		int RecalculateEmissionsByControlDevice(int controlDeviceId);

		int RecalculatemMissionsByEmissionUnit(int emissionUnitId);

		int RecalculateEmissionsByUnitProcess(int unitProcessId);

		/// <summary>
		/// Recalculates and saves the given processes in one step.
		/// </summary>
		int RecalculateEmissionsAndSave(List<ProcessEmission> processes);

		/// <summary>
		/// Returns rule errors without saving, so callers can show them first.
		/// </summary>
		List<RuleError> RecalculateEmissions(List<Emission> emissions);

		List<string> GetEmissionFactors(string pollutantCode, string calculationMethodCode, string sccCode, string emissionFactorUomCode);

		/// <summary>
		/// Overload by id, for when the entity is not already loaded.
		/// </summary>
		void DeleteProcessEmission(int id);

		void DeleteProcessEmission(ProcessEmission processEmission);
	}
}
