/*
 * Drives sign-in, lockout, forgotten password and challenge question flows through the site's
 * pages, then checks the outcome in the mail folder at Site.Mail and in sec_user through Site.Sql.
 * MailedLink and ChoosePassword work as a pair: the newest mail to an address gives the verify
 * path, the site lands on an Account/Reset page, and the new password is posted there. Each test
 * that can lock an account first makes its own user with Site.NewUser, so failed attempts in one
 * test leave other accounts untouched.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Eltatra.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// The same text comes back for a wrong password and for a locked account, so the lockout
        /// test can expect it even when it posts Site.AdminPassword after the lock.
        /// </summary>
        const string InvalidCredential = "The e-mail address or the password is not correct.";

        /// <summary>The path of the Account/Verify link in the newest mail to the address.</summary>
        internal static string MailedLink(string email)
        {
            // Mails are sorted newest first by write time before filtering, so an address with
            // several mails yields the link from its latest one that has a verify path. The
            // pattern stops at a double quote, a < or whitespace, which ends the link inside an
            // HTML attribute or text. First throws when no mail to the address holds such a link.
            return Directory.GetFiles(Site.Mail).OrderByDescending(File.GetLastWriteTimeUtc).Select(File.ReadAllText)
                .Where(m => m.Contains("To: " + email)).Select(m => Regex.Match(m, @"/Account/Verify/[^""<\s]+").Value)
                .First(l => l.Length > 0);
        }

        /// <summary>Follows the mailed link and sets the password; returns the page shown then.</summary>
        internal static string ChoosePassword(string email, string password)
        {
            var site = new Site();
            site.Get(MailedLink(email));
            Assert.StartsWith("/Account/Reset/", site.Path);
            // Both password fields get the same value, and callers assert on the page returned.
            return site.Post(site.Path, ("Password1", password), ("Password2", password));
        }

        internal static int UserId(string email)
        {
            // The id comes back boxed as int, and the challenge test compares it with the number
            // in the VerifySecurity path.
            return (int)Site.Sql("SELECT sec_user_id FROM sec_user WHERE user_name = @p0", email);
        }

        [Fact]
        public void AdministratorSignsInToTheAgencyHomeAndSignsOut()
        {
            var site = Site.SignedIn();
            Assert.StartsWith("/Agency", site.Path);
            Assert.Contains(Site.Admin, site.Get("/Account/ChangePassword"));

            site.Get("/Account/Logout");
            Assert.Equal("/", site.Path);
            site.Get("/Account/ChangePassword");
            Assert.Equal("/Account/Login", site.Path);
        }

        [Fact]
        public void WrongPasswordsShowTheMessageAndTheThirdLocksTheAccount()
        {
            string email = Site.NewUser("Agency", null, "AgencyViewer");
            var site = new Site();
            // The first two wrong passwords only show the message, so the third attempt below is
            // the one expected to lock.
            for (int i = 0; i < 2; i++)
                Assert.Contains(InvalidCredential, site.Post("/Account/Login", ("EmailAddress", email), ("Password", "wrong")));

            string home = site.Post("/Account/Login", ("EmailAddress", email), ("Password", "wrong"));
            Assert.Equal("/", site.Path);
            Assert.Contains("locked", home);
            Assert.Equal("Locked", Site.Sql("SELECT user_stat FROM sec_user WHERE user_name = @p0", email));
            // Posting Site.AdminPassword from a new Site after the row is Locked still gets only
            // the invalid credential text.
            Assert.Contains(InvalidCredential, new Site().Post("/Account/Login", ("EmailAddress", email), ("Password", Site.AdminPassword)));
        }

        [Fact]
        public void ForgottenPasswordMailLeadsToANewPasswordThatSignsIn()
        {
            string email = Site.NewUser("Agency", null, "AgencyViewer");
            var site = new Site();
            Assert.Contains("An e-mail with a link", site.Post("/Account/Forgot", ("EmailAddress", email)));

            Assert.Contains("Your password was changed", ChoosePassword(email, "Forgot-Pass1"));
            Assert.StartsWith("/Agency", Site.SignedIn(email, "Forgot-Pass1").Path);
            // After the change, Site.AdminPassword no longer signs this user in.
            Assert.Contains(InvalidCredential, new Site().Post("/Account/Login", ("EmailAddress", email), ("Password", Site.AdminPassword)));

            // This follows the newest mailed link again, with no new Forgot request, and the same
            // password is refused as one used before.
            Assert.Contains("must differ from the passwords used before", ChoosePassword(email, "Forgot-Pass1"));
        }

        [Fact]
        public void ForgotAsksAChallengeQuestionAndThreeWrongAnswersLock()
        {
            string email = Site.NewUser("Agency", null, "AgencyViewer");
            var profile = Site.SignedIn(email);
            // The profile is saved before Forgot, and with it Forgot goes to VerifySecurity for
            // this user id rather than to the mail message checked in the other test.
            profile.Post("/User/Profile", UserTests.Profile("(555) 555-1234"));
            int id = UserId(email);

            var site = new Site();
            site.Post("/Account/Forgot", ("EmailAddress", email));
            Assert.Equal("/Account/VerifySecurity/" + id, site.Path);
            // The question is read from the hidden input in the form and posted back unchanged
            // with every answer.
            string question = Regex.Match(site.Get(site.Path), "name=\"Question\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value;
            Assert.StartsWith("Question ", question);
            // Two wrong answers show the error, and the third locks the account, as the status
            // query confirms.
            for (int i = 0; i < 2; i++)
                Assert.Contains("Invalid challenge question answer", site.Post("/Account/VerifySecurity", ("UserId", id.ToString()), ("Question", question), ("Answer", "wrong")));
            Assert.Contains("locked", site.Post("/Account/VerifySecurity", ("UserId", id.ToString()), ("Question", question), ("Answer", "wrong")));
            Assert.Equal("Locked", Site.Sql("SELECT user_stat FROM sec_user WHERE sec_user_id = @p0", id));
        }
    }
}
