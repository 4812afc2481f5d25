/*
 * Unit tests of the role-checking attributes and of the URL token encryption, without a web
 * server. Session and Context supply just a dictionary-backed session, SignedIn puts a UserView
 * with the given roles into it, and the probe classes expose the attributes' protected checks to
 * the tests.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Eltatra.Models;
using Eltatra.Utility;
using Eltatra.Validation.Attribute;
using Eltatra.ViewModels;
using Xunit;

namespace Eltatra.Tests
{
    public class SecurityTests
    {
        /// <summary>
        /// Session values kept in a dictionary; reading a missing key gives null.
        /// </summary>
        class Session : HttpSessionStateBase
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public override object this[string name] { get { values.TryGetValue(name, out var v); return v; } set { values[name] = value; } }
        }

        class Context : HttpContextBase
        {
            readonly Session session = new Session();
            public override HttpSessionStateBase Session { get { return session; } }
        }

        /// <summary>
        /// Makes the protected authorization check and the unauthorized handling callable from the
        /// tests.
        /// </summary>
        class RoleProbe : AppRoleValidationAttribute
        {
            public RoleProbe(params AppUserRoleType[] roles) : base(roles) { }
            public bool Allows(HttpContextBase c) { return AuthorizeCore(c); }
            /// <summary>
            /// Runs the unauthorized handling on a fresh authorization context and returns the
            /// result it sets.
            /// </summary>
            public ActionResult Deny(HttpContextBase c) { var a = new AuthorizationContext { HttpContext = c }; HandleUnauthorizedRequest(a); return a.Result; }
        }

        class FacilityProbe : AppFacilityRoleValidationAttribute
        {
            public FacilityProbe(params AppUserRoleType[] roles) : base(roles) { }
            public bool Allows(HttpContextBase c) { return AuthorizeCore(c); }
        }

        /// <summary>
        /// Stores a user with the given roles in the session under the user key; facility roles,
        /// when given, go on a selected facility with id 7.
        /// </summary>
        static Context SignedIn(AppUserRoleType[] userRoles, AppUserRoleType[] facilityRoles = null)
        {
            var view = new UserView { User = new UserModel { Roles = new List<AppUserRoleType>(userRoles) } };
            if (facilityRoles != null)
                view.SelectedFacility = new SelectedFacilityView(new SimpleFacilityModel { Id = 7 }, null, new List<AppUserRoleType>(facilityRoles), new List<AppUserRoleType>(), 1);
            var c = new Context();
            c.Session[UserModel.SESSION_USER_KEY] = view;
            return c;
        }

        [Fact]
        public void RoleAttributeLetsInOnlyAUserWithTheRoleAndSendsOthersToAccessDenied()
        {
            var probe = new RoleProbe(AppUserRoleType.AgencyAdmin, AppUserRoleType.AgencyEditor);
            Assert.True(probe.Allows(SignedIn(new[] { AppUserRoleType.AgencyEditor })));
            var viewer = SignedIn(new[] { AppUserRoleType.AgencyViewer });
            Assert.False(probe.Allows(viewer));
            // A context with no user in its session is refused.
            Assert.False(probe.Allows(new Context()));
            var redirect = Assert.IsType<RedirectToRouteResult>(probe.Deny(viewer));
            Assert.Equal("Errors", redirect.RouteValues["controller"]);
            Assert.Equal("AccessDenied", redirect.RouteValues["action"]);
        }

        [Fact]
        public void FacilityRoleAttributeChecksTheRolesOnTheSelectedFacility()
        {
            var probe = new FacilityProbe(AppUserRoleType.FacilityEditor, AppUserRoleType.AgencyEditor);
            var none = new AppUserRoleType[0];
            // Only the roles on the selected facility are checked here; the user's own role list
            // is empty.
            Assert.True(probe.Allows(SignedIn(none, new[] { AppUserRoleType.FacilityEditor })));
            Assert.False(probe.Allows(SignedIn(none, new[] { AppUserRoleType.FacilityViewer })));
            // Without a selected facility the facility check refuses.
            Assert.False(probe.Allows(SignedIn(none)));
        }

        [Fact]
        public void ResetLinkTokenReadsBackToTheSameUser()
        {
            var crypto = new EncryptionUtility { Key = "deployment passphrase" };
            foreach (var id in new[] { 1, 42, 123456 })
            {
                string token = crypto.EncryptTokenForUrl(id);
                // The token survives URL escaping unchanged, so it can go into a link as it is.
                Assert.Equal(Uri.EscapeDataString(token), token);
                Assert.Equal(id, crypto.DecryptTokenFromUrl(token));
            }
            Assert.NotEqual(crypto.EncryptTokenForUrl(1), crypto.EncryptTokenForUrl(2));
            // A token made with one key cannot be read with another.
            Assert.ThrowsAny<Exception>(() => new EncryptionUtility { Key = "other" }.DecryptTokenFromUrl(crypto.EncryptTokenForUrl(42)));
        }
    }
}
