/*
 * Declares report operations: generating reports for selected facilities, loading and saving
 * agency and facility report data, submission, amendments, review and staging. The other entity
 * services are exposed as settable properties.
 */
using System;
using System.Collections.Generic;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.ViewModels;
using EltatraSecurity = Eltatra.Security;
using MailMessage = System.Net.Mail.MailMessage;
using Eltatra.Validation.Spring;
using NHibernate;

namespace Eltatra.Service {
	public interface IReportService : IBaseService {

		IFacilityContactData FacilityContactData { get; set; }

		IFacilityContactMethodData FacilityContactMethodData { get; set; }

		IFacilityMailAddressData FacilityMailAddressData { get; set; }

		IFacilityNaicsData FacilityNaicsData { get; set; }

		IFacilitySiteAddressData FacilitySiteAddressData { get; set; }

		/// <summary>
		/// PublicReportData and ReportData share the IReportData type, so each can be given a
		/// different instance.
		/// </summary>
		IReportData PublicReportData { get; set; }

		IReportData ReportData { get; set; }

		/// <summary>
		/// UnitProcessService, ProcessEmissionService and ControlDeviceService are typed to
		/// concrete classes rather than interfaces, so only those classes or their subclasses can
		/// be assigned.
		/// </summary>
		UnitProcessService UnitProcessService { get; set; }

		ProcessEmissionService ProcessEmissionService { get; set; }

		IReleasePointService ReleasePointService { get; set; }

		ControlDeviceService ControlDeviceService { get; set; }

		IEmissionUnitService EmissionUnitService { get; set; }

		int GenerateEmissionsReports(string selectedFacilities, bool repPublished, int repReportingYear, DateTime repDueDate, DateTime startDate, DateTime endDate);

		AgencyReport GetAgencyReport(int agencyFacilityId, int reportId);

		void SaveAgencyReport(AgencyReport report);

		ReportValidationView GetCompleteReport(int facilityId, int reportId);

		FacilityView GetReportFacility(int facilityId, int reportId);

		int GetSubmittedReportsCount();

		List<TotalEmissionsReportModel> GetTotalEmissionsReport(EmissionsReportType type, int reportId);

		void DeleteReport(int reportId);

		void SaveAmendmentRequest(AmendmentRequestModel model);

		void SaveReportFacility(FacilityView report);

		/// <summary>
		/// The caller supplies the NHibernate ISession here, so that session's lifetime stays with
		/// the caller.
		/// </summary>
		void SetReportAsSubmitted(int reportId, DateTime submittedOn, ISession session);

		void SetReportReadyIndicator(int reportId, int readyIndicator);

		List<SubmittedReports> GetSubmittedReports();

		/// <summary>
		/// The outcome comes back through both the returned int and the isError out flag, so
		/// callers need to read both.
		/// </summary>
		int LoadSubmittedReports(List<int> SelectedReports, out Boolean isError);

		bool CompleteReview(int reportId, bool promote);

		bool StartReport(int reportId);

		List<int> GetStageableReportingYears();
	}
}
