using System;
using System.Collections.Generic;
using Eltatra.Utility;
using Eltatra.Validation.Spring;

namespace Eltatra.Service
{
	///<summary>
	/// Validation Service, servives validation and possibly report requests
	///</summary>
	public class ValidationService : BaseService
	{
		/// <summary>
		///if there is no context with a validation rule, this will be the default identifier
		/// </summary>
		private const char DEFAULT_CONTEXT_INDIXATOR = '~';

		private ObjectValidator _Validator;
		/// <summary>
		///  Gets or sets the Validator, referenced to validate a ViewModel
		/// </summary>
		public ObjectValidator Validator
		{
			get { return _Validator; }
			set { _Validator = value; }
		}

		/// <summary>
		/// execute Init, validates all propeties are not null
		/// </summary>
		public void Init( )
		{
			base.Init( );
			ArgumentValidationUtility.ThrowOnNull( Validator, "Validator" );
		}

		/// <summary>
		/// Validate the report sent and return a list of validation errors
		/// </summary>
		/// <param name="subject"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public ViewModels.ListView<RuleError> ValidateReport( ViewModels.ReportValidationView subject, params object[] args )
		{
			Log.DebugFormat( "Validate(subject: {0} args: {1}", subject, args );

			// A null subject throws instead of returning an empty error list.
			if ( subject == null )
			{
				throw new ArgumentNullException( "subject" );
			}

			// Rule messages are expected to end in "~context". Example: "Missing value ~ Facility"
			// splits into Message "Missing value" and Context "Facility". The character just
			// before the marker is dropped too, so the format expects a space there.
			subject.SetContext( DEFAULT_CONTEXT_INDIXATOR.ToString( ) );
			ViewModels.ListView<RuleError> view = new ViewModels.ListView<RuleError>( );
			view.List = Validator.Validate( subject );
			int indexOf;
			foreach ( RuleError error in view.List )
			{
				indexOf = error.Message.IndexOf( DEFAULT_CONTEXT_INDIXATOR );
				if ( indexOf > -1 )
				{
					error.Context = error.Message.Substring( indexOf + 1 ).Trim( );
					error.Message = error.Message.Substring( 0, indexOf - 1 ).Trim( );
				}
				else
				{
					// A message without the marker keeps its full text, and its Context names the
					// message provider instead.
					error.Context = string.Format( "Context Undefined for: {0}", error.MessageProvider );
				}
			}
			Log.DebugFormat( "Result: {0}", view );
			return view;
		}
	}
}
