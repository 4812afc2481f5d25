/*
 * Drives the user pages of the running site through Site. Forms are built as key/value pairs using
 * the model binder's indexed names and posted by a signed-in client. Results are checked against
 * page text, the final path, and rows read back with Site.Sql. Each test creates its own facility
 * and users with random e-mails, so runs do not collide. Password setup and id lookup come from
 * AccountTests.
 */
using System.Collections.Generic;
using Xunit;

namespace Eltatra.Tests
{
    public class UserTests
    {
        /// <summary>A profile form with a phone number, maybe an e-mail contact, and answers to "Question i" (five by default).</summary>
        internal static (string, string)[] Profile(string phone, string email = null, params string[] answers)
        {
            // The phone always sits at ContactPoints[0]; an e-mail is added at index 1 only when
            // one is given.
            var form = new List<(string, string)> { ("FullName", "Profile User"), ("ContactPoints[0].Type", "Phone"), ("ContactPoints[0].Value", phone) };
            if (email != null) form.AddRange(new[] { ("ContactPoints[1].Type", "Email"), ("ContactPoints[1].Value", email) });
            // Row i pairs "Question i" with answers[i]. Passing no answers posts the five rows
            // "Answer 0" to "Answer 4".
            if (answers.Length == 0) answers = new[] { "Answer 0", "Answer 1", "Answer 2", "Answer 3", "Answer 4" };
            for (int i = 0; i < answers.Length; i++)
                form.AddRange(new[] { ("ContactSecAnswers[" + i + "].Question", "Question " + i), ("ContactSecAnswers[" + i + "].Answer", answers[i]) });
            return form.ToArray();
        }

        /// <summary>The user editor's form for a facility user (id 0 adds one) with the given roles (and other fields).</summary>
        static (string, string)[] Form(int id, string email, params (string, string)[] roles)
        {
            // Id 0 makes the editor add a user. The e-mail is both User.Email and the first
            // contact. Roles are appended as repeated MainRoles and SubRoles keys, so leaving a
            // role out removes it.
            var form = new List<(string, string)> { ("User.Id", id.ToString()), ("User.Type", "Facility"), ("User.LastLogin", ""), ("User.FailedPasswordAttemptCount", "0"),
                ("User.FailedSecurityQuestionAnswerCount", "0"), ("User.Email", email), ("User.FullName", "Facility User"), ("User.Org", ""), ("User.Title", ""),
                ("User.Status", "Active"), ("User.ContactPoints[0].Type", "Email"), ("User.ContactPoints[0].Value", email) };
            form.AddRange(roles);
            return form.ToArray();
        }

        [Fact]
        public void InvitedFacilityUserSetsAPasswordAndSignsInToTheFacility()
        {
            int facility = Site.NewFacility("Invited plant");
            string email = System.Guid.NewGuid().ToString("N").Substring(0, 10) + "@eltatra.local";
            var admin = Site.SignedIn();
            // Adds the user as FacilityEditor with FacilityAdmin as a sub-role. On success the
            // admin is redirected to that facility's user list.
            admin.Post("/User/Add?type=Facility&facilityId=" + facility, Form(0, email, ("MainRoles", "FacilityEditor"), ("SubRoles", "FacilityAdmin"), ("User.IsElectronicSigVerified", "false")));
            // The Facility pages may be missing: then the error page names the address in its query.
            Assert.EndsWith("/Facility/FacilityUser/" + facility, admin.Last.RequestMessage.RequestUri.PathAndQuery);

            AccountTests.ChoosePassword(email, "Invited-Pass1");
            var user = Site.SignedIn(email, "Invited-Pass1");
            // A facility user's sign-in is expected to land on the facility list.
            Assert.EndsWith("/Facility/List", user.Last.RequestMessage.RequestUri.PathAndQuery);
            // Both roles are expected in the order they were posted.
            Assert.Contains("Roles on Invited plant</th><td>FacilityEditor, FacilityAdmin", user.Get("/User/ViewUser/" + AccountTests.UserId(email) + "?facilityId=" + facility));
        }

        [Fact]
        public void ProfileRefusesBadContactsAndAnswersAndSavesAGoodOne()
        {
            string email = Site.NewUser("Agency", null, "AgencyViewer");
            var site = Site.SignedIn(email);

            // Every rule fails here. "555-1234" has no area code, "no-at-sign" has no "@", "Ans"
            // is three characters, and "Answer 1" appears twice.
            string page = site.Post("/User/Profile", Profile("555-1234", "no-at-sign", "Ans", "Answer 1", "Answer 1", "Answer 3", "Answer 4"));
            // A refused form is shown again rather than redirected.
            Assert.Equal("/User/Profile", site.Path);
            Assert.Contains("Contact Phone/Fax/Mobile format must be (###) ###-####", page);
            Assert.Contains("Contact Email format must be [user]@[domain]", page);
            Assert.Contains("Answers must be 5 characters or more", page);
            Assert.Contains("Answers must be unique in your profile", page);

            // A row left without an answer ends the answers: the rows before it are saved, and blank rows are no duplicates.
            Assert.Contains("The profile was saved.", site.Post("/User/Profile", Profile("(555) 555-1234", null, "Answer 0", "Answer 1", "Answer 2", "", "")));
            Assert.Equal("(555) 555-1234", Site.Sql("SELECT cntct_val FROM sec_user_cntct c JOIN sec_user u USING (sec_user_id) WHERE u.user_name = @p0 AND c.cntct_mthd_type = 'Phone'", email));
            // Only rows 0 to 2 are stored; count(*) comes back as a long, hence 3L.
            Assert.Equal(3L, Site.Sql("SELECT count(*) FROM sec_user_answer a JOIN sec_user u USING (sec_user_id) WHERE u.user_name = @p0", email));

            // The user list's JSON carries no answers.
            string users = Site.SignedIn().Get("/User/GetAgencyUsers");
            Assert.Contains(email, users);
            Assert.DoesNotContain("Answer 2", users);
        }

        [Fact]
        public void LockedAccountCannotSignInAndAnUnlockedOneCan()
        {
            string email = Site.NewUser("Agency", null, "AgencyViewer");
            int id = AccountTests.UserId(email);
            var admin = Site.SignedIn();
            // Locking is done by GET with the user's id.
            Assert.Contains("successfully been locked", admin.Get("/User/LockAccount/" + id));
            // A locked user's sign-in ends back on the login page.
            Assert.Equal("/Account/Login", Site.SignedIn(email).Path);

            Assert.Contains("successfully been unlocked", admin.Get("/User/UnlockAccount/" + id));
            // After the unlock a reset is requested, and ChoosePassword then completes it with a
            // new password.
            new Site().Post("/Account/Forgot", ("EmailAddress", email));
            AccountTests.ChoosePassword(email, "Unlocked-Pass1");
            // Agency users are expected to land under /Agency.
            Assert.StartsWith("/Agency", Site.SignedIn(email, "Unlocked-Pass1").Path);
        }

        [Fact]
        public void TheLastFacilityAdministratorCannotBeRemoved()
        {
            int facility = Site.NewFacility("Admin plant");
            // This user is the facility's only FacilityAdmin and edits their own record.
            string email = Site.NewUser("Facility", facility, "FacilityEditor", "FacilityAdmin");
            var self = Site.SignedIn(email);
            int id = AccountTests.UserId(email);
            string path = "/User/ManageUser/" + id + "?facilityId=" + facility;

            // The form keeps only FacilityEditor, which would drop the sole admin role; the
            // database must still hold it.
            Assert.Contains("the last one cannot be removed", self.Post(path, Form(id, email, ("MainRoles", "FacilityEditor"))));
            Assert.Equal(1L, Site.Sql("SELECT count(*) FROM sec_user_role r JOIN sec_user u USING (sec_user_id) WHERE u.user_name = @p0 AND r.role_name = 'FacilityAdmin'", email));

            // A second administrator on the same facility makes the same change allowed.
            Site.NewUser("Facility", facility, "FacilityAdmin");
            Assert.Contains("Your profile was saved.", self.Post(path, Form(id, email, ("MainRoles", "FacilityEditor"))));
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM sec_user_role r JOIN sec_user u USING (sec_user_id) WHERE u.user_name = @p0 AND r.role_name = 'FacilityAdmin'", email));
        }
    }
}
