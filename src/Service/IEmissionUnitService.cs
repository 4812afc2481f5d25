using System.Collections.Generic;
using Eltatra.Data;
using Eltatra.Models;
using Eltatra.Models.ErrorHandling;
using Eltatra.ViewModels;
using Spring.Validation;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Criterion;
using System.Web.Security;
using Eltatra.Utility;
using System.Net.Mail;
using Eltatra.Models.Utility;
using Eltatra.Security;
using Spring.Validation.Actions;
using NVelocity;
using NVelocity.App;
using Spring.Expressions;
using Spring.Objects;
using Eltatra.Validation.Spring;
using System.Resources;
using Spring.Data.Generic;
using Spring.Data.NHibernate;
using log4net;
using Windsor.Commons.Compressor;
using Windsor.Commons.Compressor.Impl;

namespace Eltatra.Service {
	/// <summary>
	/// Service contract for emission units; the data-access properties are settable so the
	/// container can inject them before Init is called.
	/// </summary>
	public interface IEmissionUnitService {
		IControlApproachData ControlApproachData { get; set; }

		IControlDeviceData ControlDeviceData { get; set; }

		IRegulationProgramData RegulationProgramData { get; set; }

		IUnitProcessData UnitProcessData { get; set; }

		IEmissionUnitData EmissionUnitData { get; set; }

		/// <summary>
		/// Lets emission-unit changes reach process emissions, which depend on the unit's data.
		/// </summary>
		IProcessEmissionService ProcessEmissionService { get; set; }

		IEntityControlDeviceData EntityControlDeviceData { get; set; }
		void Init();
		/// <summary>
		/// Takes the custom field views with the unit so both are handled in one call.
		/// </summary>
		void Delete(EmissionUnit emissionUnit, List<CustomFieldView> customFields);
		EmissionUnit GetEmissionUnit(int emissionUnitId);
		List<EmissionUnit> GetEmissionUnitListByReport(int reportId);
		List<EmissionUnit> GetEmissionUnitListByFacility(int facilityId);
		void Update(EmissionUnit emissionUnit, List<CustomFieldView> customFields);
		List<EmissionUnitListItem> GetEmissionUnitListItemsByReport(int reportId);
		/// <summary>
		/// Paged overload; pair it with CountEmissionUnitsByReport to work out the number of pages.
		/// </summary>
		List<EmissionUnitListItem> GetEmissionUnitListItemsByReport(int reportId, int pageNum, int pageSize);
		List<EmissionUnitListItem> GetEmissionUnitListItemsByFacility(int facilityId);
		List<EmissionUnitListItem> GetEmissionUnitListItemsByFacility(int facilityId, int pageNum, int pageSize);
		/// <summary>
		/// Total count for the paged facility listing.
		/// </summary>
		int CountEmissionUnitsByFacility(int facilityId);
		int CountEmissionUnitsByReport(int reportId);
		List<EmissionUnitListItem> GetOperationalEmissionUnits(int facilityId, int reportYear);
		List<EmissionUnitListItem> GetOperationalEmissionUnitsByReport(int reportId, int reportYear);
		/// <summary>
		/// Combines the facility and report filters; the report year picks which units count as
		/// operational.
		/// </summary>
		List<EmissionUnitListItem> GetOperationalEmissionUnits(int facilityId, int reportId, int reportYear);
	}
}
