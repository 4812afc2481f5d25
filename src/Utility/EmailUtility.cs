using System.Collections.Generic;
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;

namespace Eltatra.Utility
{
	/// <summary>
	/// Sends templated mails through System.Net.Mail; the SMTP settings (server or pickup
	/// directory) come from the application's configuration. A template is the subject and the
	/// HTML body separated by the first '|', e.g. "Password reset|Dear {Name}, open {Link}";
	/// each {Key} is replaced by the value of Key in the arguments.
	/// </summary>
	public class EmailUtility
	{
		/// <summary>
		/// Sender address; when empty, the "from" of the configuration's mail settings is used.
		/// </summary>
		public string From { get; set; }

		/// <summary>
		/// Sends the template filled with args to one address or a comma-separated list.
		/// </summary>
		public void SendArgs(string to, string template, Dictionary<string, object> args)
		{
			SendArgs(to, template, args, null);
		}

		/// <summary>
		/// As SendArgs, with a file attached when attachment is not null.
		/// </summary>
		public void SendArgs(string to, string template, Dictionary<string, object> args, Attachment attachment)
		{
			string text = template ?? string.Empty;
			int split = text.IndexOf('|');

			using (var message = new MailMessage())
			{
				if (!string.IsNullOrEmpty(From))
					message.From = new MailAddress(From);
				message.To.Add(to);
				message.Subject = split < 0 ? string.Empty : Fill(text.Substring(0, split), args).Trim();
				message.Body = Fill(text.Substring(split + 1), args).Trim();
				message.IsBodyHtml = true;
				if (attachment != null)
					message.Attachments.Add(attachment);

				using (var client = new SmtpClient())
				{
					// Mono's SmtpClient reads only the host from the configuration, not the
					// delivery method, pickup directory or sender, so they are applied here.
					var settings = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
					if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
					{
						client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
						client.PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation;
					}
					if (message.From == null && settings != null && !string.IsNullOrEmpty(settings.From))
						message.From = new MailAddress(settings.From);
					client.Send(message);
				}
			}
		}

		private static string Fill(string text, Dictionary<string, object> args)
		{
			if (args != null)
			{
				foreach (var arg in args)
					text = text.Replace("{" + arg.Key + "}", arg.Value == null ? string.Empty : arg.Value.ToString());
			}
			return text;
		}
	}
}
