/*
 * Checks that the public home page shows a news item inside its effective and end dates and leaves
 * out one whose end date has passed.
 */
using System;
using Xunit;

namespace Eltatra.Tests
{
    public class PublicTests
    {
        [Fact]
        public void HomeListsActiveNewsOnly()
        {
            // A fresh tag keeps items from earlier runs or other tests from matching the
            // assertions.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            Site.Sql("INSERT INTO a_news_item (news_item_title, news_item_txt, eff_date, end_date) VALUES (@p0, 'x', @p1, @p2)",
                "Active " + tag, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(5));
            Site.Sql("INSERT INTO a_news_item (news_item_title, news_item_txt, eff_date, end_date) VALUES (@p0, 'x', @p1, @p2)",
                "Expired " + tag, DateTime.Now.AddDays(-10), DateTime.Now.AddDays(-2));

            // A new client that has not signed in, so this is the anonymous page.
            string home = new Site().Get("/");

            Assert.Contains("Active " + tag, home);
            Assert.DoesNotContain("Expired " + tag, home);
        }
    }
}
