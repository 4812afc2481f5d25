using Spring.Objects;
using Eltatra.Validation;

namespace Eltatra.Validation.Spring {
	/// <summary>
	/// A classes that has the semantic of a validation composite_by_reference context formatter.
	/// Given a particular context, it will be able to apply specific formatting criteria on top of
	/// the context and yield the specific context toe be used by the validator.
	/// </summary>
	public interface IValidationContextFormatter {
		/// <summary>
		/// Formats the context based on specific validator context context
		/// </summary>
		/// <param name="wrapper">The wrapped object.</param>
		void FormatContext(ObjectWrapper wrapper);
	}
}
