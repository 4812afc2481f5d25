/*
 * Hands out one of two injected implementations of each service, chosen on every call by whether
 * the current user is an agency user. Each implementation, including UserService, is supplied
 * through a property setter, and a property left unassigned makes its Create method return null
 * for that side. Each Create method calls _IsAgency, which reads the user from SessionUtility.
 * When no user is there, _IsAgency asks SessionUtility to restore the session through UserService
 * and reads the user again. A found agency user selects the Agency property, while no user or a
 * non-agency user selects the Public one.
 */
using Eltatra.Utility;
using Eltatra.Models;
using Eltatra.Data;

namespace Eltatra.Service
{
	/// <summary>
	/// Nothing about the user is kept between calls, so a change of user in the session switches
	/// the side returned by the very next Create call.
	/// </summary>
	public class ServiceFactory
	{
		private IFacilityService _PublicFacilityService;
		public IFacilityService PublicFacilityService
		{
			get { return _PublicFacilityService; }
			set { _PublicFacilityService = value; }
		}

		private IFacilityService _AgencyFacilityService;
		public IFacilityService AgencyFacilityService
		{
			get { return _AgencyFacilityService; }
			set { _AgencyFacilityService = value; }
		}

		private IReportService _AgencyReportService;
		public IReportService AgencyReportService
		{
			get { return _AgencyReportService; }
			set { _AgencyReportService = value; }
		}

		private IReportService _PublicReportService;
		public IReportService PublicReportService
		{
			get { return _PublicReportService; }
			set { _PublicReportService = value; }
		}

		private IReleasePointService _AgencyReleasePointService;
		public IReleasePointService AgencyReleasePointService
		{
			get { return _AgencyReleasePointService; }
			set { _AgencyReleasePointService = value; }
		}

		private IReleasePointService _PublicReleasePointService;
		public IReleasePointService PublicReleasePointService
		{
			get { return _PublicReleasePointService; }
			set { _PublicReleasePointService = value; }
		}

		private IReportAttachmentService _AgencyReportAttachmentService;
		public IReportAttachmentService AgencyReportAttachmentService
		{
			get { return _AgencyReportAttachmentService; }
			set { _AgencyReportAttachmentService = value; }
		}

		private IReportAttachmentService _PublicReportAttachmentService;
		public IReportAttachmentService PublicReportAttachmentService
		{
			get { return _PublicReportAttachmentService; }
			set { _PublicReportAttachmentService = value; }
		}

		private IEmissionUnitService _PublicEmissionUnitService;
		public IEmissionUnitService PublicEmissionUnitService
		{
			get { return _PublicEmissionUnitService; }
			set { _PublicEmissionUnitService = value; }
		}

		private IEmissionUnitService _AgencyEmissionUnitService;
		public IEmissionUnitService AgencyEmissionUnitService
		{
			get { return _AgencyEmissionUnitService; }
			set { _AgencyEmissionUnitService = value; }
		}

		private IControlDeviceService _PublicControlDeviceService;
		public IControlDeviceService PublicControlDeviceService
		{
			get { return _PublicControlDeviceService; }
			set { _PublicControlDeviceService = value; }
		}

		private IControlDeviceService _AgencyControlDeviceService;
		public IControlDeviceService AgencyControlDeviceService
		{
			get { return _AgencyControlDeviceService; }
			set { _AgencyControlDeviceService = value; }
		}

		private IUnitProcessService _PublicUnitProcessService;
		public IUnitProcessService PublicUnitProcessService
		{
			get { return _PublicUnitProcessService; }
			set { _PublicUnitProcessService = value; }
		}

		private IUnitProcessService _AgencyUnitProcessService;
		public IUnitProcessService AgencyUnitProcessService
		{
			get { return _AgencyUnitProcessService; }
			set { _AgencyUnitProcessService = value; }
		}

		private IProcessEmissionService _PublicProcessEmissionService;
		public IProcessEmissionService PublicProcessEmissionService
		{
			get { return _PublicProcessEmissionService; }
			set { _PublicProcessEmissionService = value; }
		}

		private IProcessEmissionService _AgencyProcessEmissionService;
		public IProcessEmissionService AgencyProcessEmissionService
		{
			get { return _AgencyProcessEmissionService; }
			set { _AgencyProcessEmissionService = value; }
		}

		/// <summary>
		/// This is the only service without an Agency and Public pair; _IsAgency passes it to
		/// SessionUtility.RestoreUserSession whenever the session holds no user.
		/// </summary>
		private IUserService _UserService;
		public IUserService UserService
		{
			get { return _UserService; }
			set { _UserService = value; }
		}

		/// <summary>
		/// Unlike the other pairs, the document services are typed as the concrete DocumentService
		/// class rather than an interface.
		/// </summary>
		private DocumentService _AgencyDocumentService;
		public DocumentService AgencyDocumentService
		{
			get { return _AgencyDocumentService; }
			set { _AgencyDocumentService = value; }
		}

		private DocumentService _PublicDocumentService;
		public DocumentService PublicDocumentService
		{
			get { return _PublicDocumentService; }
			set { _PublicDocumentService = value; }
		}

		/// <summary>
		/// Returns true only when a user is found and IsAgencyUser agrees. The restore step runs at
		/// most once per call, and if it still leaves no user, the caller is treated as public.
		/// </summary>
		private bool _IsAgency( )
		{
			UserModel user = SessionUtility.CurrentUser;
			if ( user == null ) //Check if we need to restore the session
			{
				SessionUtility.RestoreUserSession( UserService );
				user = SessionUtility.CurrentUser;
			}

			if ( user != null )
			{
				return user.IsAgencyUser( );
			}
			return false;//No user return false, we are in the public side, no user object
		}
		/// <summary>
		/// For example, a session with no user that the restore cannot fill returns
		/// PublicFacilityService, and an agency user returns AgencyFacilityService.
		/// </summary>
		public IFacilityService CreateFacilityService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyFacilityService;
			}
			return PublicFacilityService;
		}

		public IReportService CreateReportService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyReportService;
			}
			return PublicReportService;
		}

		public IReleasePointService CreateReleasePointService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyReleasePointService;
			}
			return PublicReleasePointService;
		}

		public IReportAttachmentService CreateReportAttachmentService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyReportAttachmentService;
			}
			return PublicReportAttachmentService;
		}

		public IEmissionUnitService CreateEmissionUnitService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyEmissionUnitService;
			}
			return PublicEmissionUnitService;
		}

		public IControlDeviceService CreateControlDeviceService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyControlDeviceService;
			}
			return PublicControlDeviceService;
		}

		public IUnitProcessService CreateUnitProcessService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyUnitProcessService;
			}
			return PublicUnitProcessService;
		}

		public IProcessEmissionService CreateProcessEmissionService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyProcessEmissionService;
			}
			return PublicProcessEmissionService;
		}

		/// <summary>
		/// This uses the same selection as the interface-typed Create methods but returns the
		/// concrete DocumentService for the chosen side.
		/// </summary>
		public DocumentService CreateDocumentService( )
		{
			if ( _IsAgency( ) )
			{
				return AgencyDocumentService;
			}
			return PublicDocumentService;
		}
	}
}
