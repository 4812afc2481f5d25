using System.ComponentModel;

namespace Eltatra.EIS4Eltatra
{
	/// <summary>
	/// Kind of database the staged data is read from.
	/// </summary>
	public enum DatabaseType
	{
		OleDb,
		OracleDb
	}

	/// <summary>
	/// Version of the exchange node the data is sent to.
	/// </summary>
	public enum NodeType
	{
		Test,
		V11,
		V20
	}

	/// <summary>
	/// Data category of an EIS submission.
	/// </summary>
	public enum EISCategory
	{
		FacilityInventory,
		Point,
		PointSource
	}

	/// <summary>
	/// Status of a submission's transaction at the node.
	/// </summary>
	public enum TransactionStatusCode
	{
		Pending,
		Completed,
		Failed
	}

	/// <summary>
	/// Step of a submission that failed; the description is the message shown to the user.
	/// </summary>
	public enum ExceptionType
	{
		[Description("The generated XML does not conform to the EIS schema.")]
		Xsd,
		[Description("Could not communicate with the exchange node.")]
		Communication,
		[Description("The EIS submission settings are incomplete or wrong.")]
		Configuration,
		[Description("The submission was rejected by validation: ")]
		Validation,
		[Description("Error while building the submission.")]
		Executing
	}
}
