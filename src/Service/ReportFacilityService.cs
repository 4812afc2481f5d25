using System;
using System.Collections.Generic;
using NHibernate;
using Eltatra.Data;

using Isession = NHibernate.ISession;
using Eltatra.Models.CustomFields;
using Eltatra.Utility;

namespace Eltatra.Service
{
	/// <summary>
	/// Loads and saves a facility's report data. All five data source properties must be set before
	/// Init is called, and Init must run before any other member.
	/// </summary>
	public class ReportFacilityService : BaseService
	{
		#region Data Scurce Properties
		private FacilityNaicsData _FacilityNacisData;
		/// <summary>
		/// Gets or sets the <see cref="FacilityNaicsData" />
		/// </summary>
		public FacilityNaicsData FacilityNacisData
		{
			get { return _FacilityNacisData; }
			set { _FacilityNacisData = value; }
		}

		private FacilityMailAddressData _FacilityMailAddressData;
		/// <summary>
		/// Gets or sets the <see cref="FacilityMailAddressData" />
		/// </summary>
		public FacilityMailAddressData FacilityMailAddressData
		{
			get { return _FacilityMailAddressData; }
			set { _FacilityMailAddressData = value; }
		}

		private PublicFacilitySiteAddressData _FacilitySiteAddressData;
		/// <summary>
		/// Gets or sets the <see cref="PublicFacilitySiteAddressData" />
		/// </summary>
		public PublicFacilitySiteAddressData FacilitySiteAddressData
		{
			get { return _FacilitySiteAddressData; }
			set { _FacilitySiteAddressData = value; }
		}

		private FacilityContactData _FacilityContactData;
		/// <summary>
		/// Gets or sets the <see cref="FacilityContactData" />
		/// </summary>
		public FacilityContactData FacilityContactData
		{
			get { return _FacilityContactData; }
			set { _FacilityContactData = value; }
		}

		private FacilityContactMethodData _FacilityContactMethodData;
		/// <summary>
		/// Gets or sets the <see cref="FacilityContactMethodData" />
		/// </summary>
		public FacilityContactMethodData FacilityContactMethodData
		{
			get { return _FacilityContactMethodData; }
			set { _FacilityContactMethodData = value; }
		}

		#endregion Data Source Properties

		#region Interface Methods
		/// <summary>
		/// Execute valdation to ensure service is properly initialized before further usage
		/// </summary>
		public void Init()
		{
			// Throws as soon as any data source, including the inherited custom field sources, is
			// null, so a missing one fails at start-up instead of partway through a save.
			base.Init();
			ArgumentValidationUtility.ThrowOnNull( FacilityNacisData, "FacilityNacisData" );
			ArgumentValidationUtility.ThrowOnNull( FacilityMailAddressData, "FacilityMailAddrData" );
			ArgumentValidationUtility.ThrowOnNull( FacilitySiteAddressData, "FacilitySiteAddrData" );
			ArgumentValidationUtility.ThrowOnNull( FacilityContactData, "FacilityContactData" );
			ArgumentValidationUtility.ThrowOnNull( FacilityContactMethodData, "FacilityContactMethodData" );
			ArgumentValidationUtility.ThrowOnNull( CustomFieldData, "CustomFieldData" );
			ArgumentValidationUtility.ThrowOnNull( CustomFieldValueData, "CustomFieldValueData" );
		}
		#endregion Interface Methods

		/// <summary>
		/// Get the report for wich is hold by the view.
		/// </summary>
		/// <returns></returns>
		public ViewModels.FacilityView GetReportFacility( int facilityId, int reportId )
		{
			ViewModels.FacilityView model = new ViewModels.FacilityView( );
			// The facility is looked up by reportId, not facilityId. The addresses and everything
			// in LoadViewModel are then keyed by this facility's own Id.
			model.Facility = FacilityData.GetReportFacility<Models.FacilityModel>( reportId );
			model.Facility.MailAddress = FacilityMailAddressData.GetFacilityMailAddress( model.Facility.Id );
			model.Facility.SiteAddress = FacilitySiteAddressData.GetFacilitySiteAddress( model.Facility.Id );
			// Report must be set before LoadViewModel, which compares each custom field's
			// LastReportingYear to Report.Number.
			model.Report = FacilityData.GetReport( facilityId, reportId );
			LoadViewModel( model );
			return model;
		}

		/// <summary>
		/// Save the report for the public report period
		/// </summary>
		/// <param name="report"></param>
		public void SaveReportFacility( ViewModels.FacilityView report )
		{
			// Every write below shares this one session and transaction. If any step throws before
			// Commit, disposing the uncommitted transaction rolls back all of them.
			using ( Isession session = FacilityData.GetSession( ) )
			using ( ITransaction tx = session.BeginTransaction( ) )
			{
				// The facility is saved first because every row written after it is keyed by
				// report.Facility.Id.
				FacilityData.SaveOrUpdate<Models.FacilityModel>( report.Facility, session );
				FacilitySiteAddressData.UpdateSiteAddress( session, report.Facility.Id, report.Facility.SiteAddress );
				FacilityMailAddressData.UpdateMailAddress( session, report.Facility.Id, report.Facility.MailAddress );
				// All three contacts are passed even when one is null.
				FacilityContactData.SaveFacilityContacts( session, report.Facility.Id,
																									report.EmissionContact,
																									report.PermitContact,
																									report.ComplianceContact );

				// Contact methods are written only for a contact that exists and has data. A null
				// or empty contact is skipped.
				if ( report.EmissionContact != null && report.EmissionContact.HasData )
				{
					FacilityContactMethodData.SaveFacilityContactMethods( session, report.EmissionContact );
				}
				if ( report.PermitContact != null && report.PermitContact.HasData )
				{
					FacilityContactMethodData.SaveFacilityContactMethods( session, report.PermitContact );
				}
				if ( report.ComplianceContact != null && report.ComplianceContact.HasData )
				{
					FacilityContactMethodData.SaveFacilityContactMethods( session, report.ComplianceContact );
				}

				FacilityNacisData.SaveOrUpdate( session, report.Facility.Id, report.Facility.Naics );

				if ( report.CustomFields != null )
				{
					FacilityCustomFieldValue value;
					foreach ( ViewModels.CustomFieldView item in report.CustomFields )
					{
						// Custom fields with no value are skipped, so nothing is written for them.
						if ( item.ValueIsNullOrEmpty == false )
						{
							// The converted value is stamped with the facility and field ids
							// before it is saved.
							value = item.Value.Convert<FacilityCustomFieldValue>( );
							value.EntityId = report.Facility.Id;
							value.FieldValue.CustomFieldId = item.Field.Id;
							session.SaveOrUpdate( value );
						}
					}
				}
				tx.Commit( );
			}
		}

		/// <summary>
		/// Load the model with all the appropriate data
		/// </summary>
		/// <param name="model"></param>
		private void LoadViewModel( ViewModels.FacilityView model )
		{
			Models.PublicFacilityNaicsModel naics = FacilityNacisData.GetPrimaryNaics( model.Facility.Id );
			// A facility with no primary NAICS keeps whatever Naics was loaded with the facility.
			if ( naics != null )
			{
				model.Facility.Naics = naics.Naics;
			}
			model.EmissionContact = GetFacilityContact( model.Facility.Id, Models.FacilityContactType.Emissions );
			model.PermitContact = GetFacilityContact( model.Facility.Id, Models.FacilityContactType.Permit );
			model.ComplianceContact = GetFacilityContact( model.Facility.Id, Models.FacilityContactType.Compliance );

			//Work through all the custom fields for facility, select the field and corresponding value
			//keep fields that are still reported or hold a value, and give missing values an empty object so all are displayed
			List<ViewModels.CustomFieldView> customfields = new List<ViewModels.CustomFieldView>( );
			ViewModels.CustomFieldView view;
			foreach ( CustomFieldModel field in CustomFieldData.Get( Models.CustomFieldEntityType.Facility ) )
			{
				view = new ViewModels.CustomFieldView( field );
				view.Value = CustomFieldValueData.Get<FacilityCustomFieldValue>( model.Facility.Id, view.Field.Id );
				// A field is listed if it has no last year (0), if its last year is at or after
				// the report number, or if it already holds a value. Example: a last year of 2010
				// and a report number of 2012 hide an empty field but still show one that has a
				// value.
				if ( field.LastReportingYear == 0 || field.LastReportingYear >= model.Report.Number || view.ValueIsNullOrEmpty == false )
				{
					// Empty placeholder so that every listed field has a value object to bind to.
					if ( view.Value == null )
					{
						view.Value = new CustomFieldEntityValue( );
					}
					customfields.Add( view );
				}
			}
			model.CustomFields = customfields;
		}

		/// <summary>
		/// Helper method to instantiate and load a facilityContact and its methods
		/// </summary>
		/// <param name="facilityId"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private Models.FacilityContact GetFacilityContact( int facilityId, Models.FacilityContactType type )
		{
			// Always returns a contact object, even when none is stored. Methods are loaded only
			// when it has data.
			Models.FacilityContact contact = new Models.FacilityContact( FacilityContactData.GetFacilityContact( facilityId, type ) );
			if ( contact.HasData )
			{
				contact.Contacts = FacilityContactMethodData.GetFacilityContactMethods( contact.Id );
			}
			return contact;
		}
	}
}
