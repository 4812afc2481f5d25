namespace Eltatra.Export
{
	/// <summary>
	/// Ties an exported field to the model property its value is read from.
	/// </summary>
	public class FieldPropertyMapping
	{
	}
}
