namespace Eltatra.EIS4Eltatra
{
	/// <summary>
	/// Answer of the node to a submission.
	/// </summary>
	public class SubmissionResults
	{
		public string TransactionId { get; set; }
	}

	/// <summary>
	/// The documents of a transaction, saved as one file.
	/// </summary>
	public class DownloadResults
	{
		public string FilePath { get; set; }
	}
}

namespace Eltatra.EIS4Eltatra.Internal
{
	/// <summary>
	/// Status of a transaction as the node reports it.
	/// </summary>
	public class TransactionStatusResults
	{
		public TransactionStatusCode Status { get; set; }
	}
}
