/*
 * Saves, shows, hides and deletes news items through the NewsItem pages, checking the public home
 * page from a new Site each time.
 */
using System;
using Xunit;

namespace Eltatra.Tests
{
    public class NewsTests
    {
        /// <summary>
        /// Today shifted by offset days as yyyy-MM-dd; for example, -1 gives yesterday.
        /// </summary>
        private static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

        [Fact]
        public void SavedNewsShowsOnHomeUntilItsEndDate()
        {
            string title = "News " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var admin = Site.SignedIn();
            // A start of yesterday and no end date, so the item shows on the home page at once.
            admin.Post("/NewsItem/Manage", ("Id", "0"), ("Title", title), ("StartDate", Day(-1)), ("EndDate", ""), ("Text", "Hello"));
            Assert.StartsWith("/NewsItem/List", admin.Path);
            Assert.Contains(title, new Site().Get("/"));

            int id = (int)Site.Sql("SELECT a_news_item_id FROM a_news_item WHERE news_item_title = @p0", title);
            // The same id updates the item; ending it yesterday takes it off the home page, while
            // the admin list still has it.
            admin.Post("/NewsItem/Manage", ("Id", id.ToString()), ("Title", title), ("StartDate", Day(-3)), ("EndDate", Day(-1)), ("Text", "Hello"));
            Assert.DoesNotContain(title, new Site().Get("/"));
            Assert.Contains(title, admin.Get("/NewsItem/Get"));
        }

        [Fact]
        public void NewsNeedsAStartDateAndAnAdministrator()
        {
            string title = "News " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var admin = Site.SignedIn();
            Assert.Contains("StartDate field is required", admin.Post("/NewsItem/Manage", ("Id", "0"), ("Title", title), ("StartDate", ""), ("Text", "x")));

            var viewer = Site.SignedIn(Site.NewUser("Agency", null, "AgencyViewer"));
            // An agency viewer's post stores nothing, as the count of 0 checks.
            viewer.Post("/NewsItem/Manage", ("Id", "0"), ("Title", title), ("StartDate", Day(-1)), ("Text", "x"));
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM a_news_item WHERE news_item_title = @p0", title));

            admin.Post("/NewsItem/Manage", ("Id", "0"), ("Title", title), ("StartDate", Day(-1)), ("Text", "x"));
            int id = (int)Site.Sql("SELECT a_news_item_id FROM a_news_item WHERE news_item_title = @p0", title);
            viewer.Post("/NewsItem/Delete/" + id);
            // Neither the viewer's post nor a GET from the admin deletes the item; only the
            // admin's POST does.
            admin.Get("/NewsItem/Delete/" + id);
            Assert.Contains(title, new Site().Get("/"));
            admin.Post("/NewsItem/Delete/" + id);
            Assert.DoesNotContain(title, new Site().Get("/"));
        }
    }
}
