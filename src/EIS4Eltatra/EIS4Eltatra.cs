using System;
using Eltatra.EIS4Eltatra.Internal;

namespace Eltatra.EIS4Eltatra
{
	/// <summary>
	/// Client of the EIS exchange node: submits staged data, checks a transaction's status and
	/// downloads its documents. Declared here with the members the services call; the exchange
	/// itself is not written yet, so every call throws NotImplementedException.
	/// </summary>
	public class EIS4Eltatra
	{
		public SubmissionResults SubmitEISData(DatabaseParameters databaseParameters, NodeEndpointParameters endpointParameters, SubmissionParameters submissionParameters)
		{
			throw new NotImplementedException("The EIS node exchange is not written yet.");
		}

		public TransactionStatusResults CheckEISSubmissionStatus(string transactionId, NodeEndpointParameters endpointParameters)
		{
			throw new NotImplementedException("The EIS node exchange is not written yet.");
		}

		public DownloadResults DownloadEISSubmissionDocuments(string transactionId, NodeEndpointParameters endpointParameters)
		{
			throw new NotImplementedException("The EIS node exchange is not written yet.");
		}
	}
}
