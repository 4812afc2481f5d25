namespace Eltatra.EIS4Eltatra
{
	/// <summary>
	/// Where the staged data is read from.
	/// </summary>
	public class DatabaseParameters
	{
		public DatabaseParameters(DatabaseType type, string connectionString)
		{
			Type = type;
			ConnectionString = connectionString;
		}

		public DatabaseType Type { get; private set; }

		public string ConnectionString { get; private set; }
	}

	/// <summary>
	/// The exchange node and the account used on it.
	/// </summary>
	public class NodeEndpointParameters
	{
		public NodeEndpointParameters(NodeType type, string url, string userName, string password)
		{
			Type = type;
			Url = url;
			UserName = userName;
			Password = password;
		}

		public NodeType Type { get; private set; }

		public string Url { get; private set; }

		public string UserName { get; private set; }

		public string Password { get; private set; }
	}

	/// <summary>
	/// What is submitted, and by whom.
	/// </summary>
	public class SubmissionParameters
	{
		public SubmissionParameters(string authorName, string organizationName, string userEmail, bool isProductionSubmission, int emissionsYear, EISCategory category)
		{
			AuthorName = authorName;
			OrganizationName = organizationName;
			UserEmail = userEmail;
			IsProductionSubmission = isProductionSubmission;
			EmissionsYear = emissionsYear;
			Category = category;
		}

		public string AuthorName { get; private set; }

		public string OrganizationName { get; private set; }

		public string UserEmail { get; private set; }

		public bool IsProductionSubmission { get; private set; }

		public int EmissionsYear { get; private set; }

		public EISCategory Category { get; set; }

		/// <summary>
		/// Folder of the files attached to the submission.
		/// </summary>
		public string AttachmentFolderPath { get; set; }
	}
}
