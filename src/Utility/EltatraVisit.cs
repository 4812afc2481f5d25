using System.Security.Principal;
using System.Web.Security;

namespace Eltatra.Utility
{
	/// <summary>
	/// The identity of a visit: anonymous when built empty, or the signed-in user of a forms
	/// ticket, whose user data holds the user's id (see AccountController.Login); a ticket that
	/// has run out is not authenticated.
	/// </summary>
	public class EltatraVisit : IIdentity
	{
		/// <summary>
		/// An anonymous visit.
		/// </summary>
		public EltatraVisit()
		{
			Name = string.Empty;
		}

		public EltatraVisit(FormsAuthenticationTicket ticket)
		{
			int id;
			int.TryParse(ticket.UserData, out id);
			Id = id;
			Name = ticket.Name;
			Expired = ticket.Expired;
			IsAuthenticated = id > 0 && !ticket.Expired;
		}

		/// <summary>
		/// The user's id, 0 for an anonymous visit.
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// True when the ticket has run out.
		/// </summary>
		public bool Expired { get; private set; }

		public string Name { get; private set; }

		public string AuthenticationType { get { return "Forms"; } }

		public bool IsAuthenticated { get; private set; }

		public override string ToString()
		{
			return ReflectionUtility.GetPublicPropertiesString(this);
		}
	}
}
