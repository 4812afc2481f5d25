/*
 * Lets any view model expose its custom field values as one list.
 */
using System.Collections.Generic;

namespace Eltatra.ViewModels {
	public interface ICustomField {
		List<CustomFieldView> CustomFields { get; set; }
	}
}
