/*
 * Checks small endpoints: the unique-email check answers "true" for an address and "false" for an
 * empty one, and a signed-in session reaches Quick Find and a disabled lookup reload.
 */
using Xunit;

namespace Eltatra.Tests
{
    public class EndpointTests
    {
        [Fact]
        public void EmailCheckQuickFindAndLookupReloadAnswer()
        {
            var site = new Site();
            Assert.Equal("true", site.Post("/UniqueEmailValidation/Email", ("name", "a@b.c")));
            Assert.Equal("false", site.Post("/UniqueEmailValidation/Email", ("name", "")));

            var admin = Site.SignedIn();
            Assert.Contains("<h1>Quick Find</h1>", admin.Get("/Search/QuickFind"));
            Assert.Contains("Feature disabled", admin.Get("/Lookup/Reload"));
        }
    }
}
