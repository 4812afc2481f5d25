using Spring.Objects;
using Eltatra.Validation;

namespace Eltatra.Validation.Spring {
	/// <summary>
	/// A class that implements this interface lets the caller select a particular validation context.
	/// Note - This class does not hold a opinion on the hierarchy of validation contexts used for validation.
	/// </summary>
	public interface IValidationContextProvider {

		/// <summary>
		/// The property name is spelled this way; any implementation or binding must match it.
		/// </summary>
		string ValidationContxt { get; set; }

		/// <summary>
		/// Set the context to the parent context.
		/// </summary>
		/// <param name="parentContext">The parent context.</param>
		void SetContext(string parentContext);
	}
}
