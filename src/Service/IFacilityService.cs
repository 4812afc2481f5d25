using System;
using System.Collections.Generic;
using Eltatra.Models;
using Spring.Validation;
using System.Linq.Expressions;
using NHibernate.Criterion;
using Eltatra.Data;
using Eltatra.ViewModels;

namespace Eltatra.Service {
	/// <summary>
	/// Facility service; the settable data properties are filled by the container.
	/// </summary>
	public interface IFacilityService : IBaseService {

		IFacilityCommentData AgencyFacilityCommentData { get; set; }

		IFacilityIdentifierData AgencyFacilityIdentifierData { get; set; }

		IFacilityNaicsData FacilityNaicsData { get; set; }

		IFacilityEmissionReportData FacilityEmissionReportData { get; set; }

		IFacilitySiteAddressData FacilitySiteAddressData { get; set; }

		IFacilityMailAddressData FacilityMailAddressData { get; set; }

		IFacilityContactMethodData FacilityContactMethodData { get; set; }

		IAlternateNameData AlternateNameData { get; set; }

		IRoleData RoleData { get; set; }

		/// <summary>
		/// Returns the facilities a user can act for, shaped for the current-user view.
		/// </summary>
		List<CurrentUserFacility> GetFacilities(int userId);

		List<FacilityModel> GetFacilitiesByUserId(int userId);

		/// <summary>
		/// Get Facilities based on the given criteria.
		/// </summary>
		/// <param name="where">Where Criteria</param>
		/// <param name="select">Select Criteria</param>
		/// <returns>a list of FacilityModel</returns>
		List<FacilityModel> GetFacilities(Expression<Func<AgencyFacilityModel, bool>> where, Expression<Func<AgencyFacilityModel, AgencyFacilityModel>> select);

		/// <summary>
		/// The two flags widen the match beyond the listed codes and years, covering facilities
		/// without a category code or without submitted reports.
		/// </summary>
		List<AgencyFacilityModel> GetFacilitiesByCategoriesAndYears(string[] categoryCodes, int[] years, bool hasNullCategoryCode, bool hasNoReportsSubmitted);

		AgencyReport GetFacilityEmissionReport(int facilityId, int reportId);

		List<UserModel> GetFacilityUsers(int facilityId);

		void AddFacilityEmissionReport(AgencyReport report);

		/// <summary>
		/// Save the agency facilty (the agency facility data on master facility tables).
		/// </summary>
		/// <param name="facility">the agency facility to save</param>
		/// <param name="userId">the agency user id</param>
		void SaveAgencyFacility(AgencyFacilityModel facility, int userId);

		/// <summary>
		/// Site and mail addresses and custom fields are passed separately from the facility model
		/// and saved in the same call.
		/// </summary>
		void SaveFacility(FacilityModel facility, FacilityAddressModel siteAddress, FacilityAddressModel mailAddress, List<CustomFieldView> customFields);

		FacilityModel GetFacility(int id);

		/// <summary>
		/// The isMaster flag chooses between the master facility record and the report copy.
		/// </summary>
		FacilityModel GetFacility(int id, bool isMaster);

		FacilityModel GetFacilityByReport(int reportId);

		/// <summary>
		/// Fills an existing model in place rather than returning a new one.
		/// </summary>
		void LoadFacility(FacilityModel facility);
	}
}
