using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

// One test at a time: the tests share one running program, whose host (Mono's System.Web) sets up its
// sign-in keys in a way that is not safe when the first sign-ins come in at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Eltatra.Tests
{
    /// <summary>
    /// The running program as ./test starts it: a browser-like client with its own cookies, and the database.
    /// </summary>
    public class Site
    {
        public static readonly string Url = (Environment.GetEnvironmentVariable("ELTATRA_URL") ?? "http://127.0.0.1:18080").TrimEnd('/');
        public static readonly string Db = Environment.GetEnvironmentVariable("ELTATRA_DB");
        public static readonly string Mail = Environment.GetEnvironmentVariable("ELTATRA_MAIL");
        public const string Admin = "admin@eltatra.local", AdminPassword = "Eltatra-Admin1";

        private readonly HttpClient client;
        public HttpResponseMessage Last { get; private set; }

        public Site()
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
        }

        /// <summary>GET a page; redirects are followed, the final address is in Last.</summary>
        public string Get(string path)
        {
            Last = client.GetAsync(path).Result;
            return Last.Content.ReadAsStringAsync().Result;
        }

        public byte[] GetBytes(string path)
        {
            Last = client.GetAsync(path).Result;
            return Last.Content.ReadAsByteArrayAsync().Result;
        }

        public string Post(string path, params (string Key, string Value)[] form)
        {
            var fields = new List<KeyValuePair<string, string>>();
            foreach (var f in form) fields.Add(new KeyValuePair<string, string>(f.Key, f.Value));
            Last = client.PostAsync(path, new FormUrlEncodedContent(fields)).Result;
            return Last.Content.ReadAsStringAsync().Result;
        }

        public string Post(string path, HttpContent content)
        {
            Last = client.PostAsync(path, content).Result;
            return Last.Content.ReadAsStringAsync().Result;
        }

        /// <summary>What a browser posts from the page's form whose action starts with the given one: every input (checkboxes
        /// and radios when checked), the selected or else first option of each select (its text when it has no value) and every
        /// textarea, the given values in place of theirs.</summary>
        public static (string Key, string Value)[] Fields(string page, string action, params (string Key, string Value)[] values)
        {
            string form = Regex.Match(page, "<form action=\"" + Regex.Escape(action) + "[\\s\\S]*?</form>").Value;
            var fields = new List<(string Key, string Value)>();
            string Attr(string tag, string name) => WebUtility.HtmlDecode(Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"").Groups[1].Value);
            foreach (Match m in Regex.Matches(form, "<select([^>]*)>([\\s\\S]*?)</select>|<textarea([^>]*)>\r?\n?([\\s\\S]*?)</textarea>|<input([^>]*)>"))
            {
                string tag = m.Groups[1].Value + m.Groups[3].Value + m.Groups[5].Value, type = Attr(tag, "type");
                if (type == "submit" || type == "file" || (type == "checkbox" || type == "radio") && !tag.Contains("checked")) continue;
                var option = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*>([^<]*)");
                if (!option.Success) option = Regex.Match(m.Groups[2].Value, "<option[^>]*>([^<]*)");
                string value = m.Groups[1].Success ? (option.Value.Contains(" value=") ? Attr(option.Value, "value") : WebUtility.HtmlDecode(option.Groups[1].Value))
                    : m.Groups[3].Success ? WebUtility.HtmlDecode(m.Groups[4].Value) : Attr(tag, "value");
                fields.Add((Attr(tag, "name"), value));
            }
            foreach (var v in values) fields.RemoveAll(f => f.Key == v.Key);
            fields.AddRange(values);
            return fields.ToArray();
        }

        /// <summary>The path the last request ended on, after redirects.</summary>
        public string Path => Last.RequestMessage.RequestUri.AbsolutePath;

        public static Site SignedIn(string email = Admin, string password = AdminPassword)
        {
            var site = new Site();
            site.Post("/Account/Login", ("EmailAddress", email), ("Password", password));
            return site;
        }

        /// <summary>Runs SQL against the program's database, values as parameters @p0, @p1, ...; returns the first value.</summary>
        public static object Sql(string sql, params object[] values)
        {
            using (var con = new NpgsqlConnection(Db))
            {
                con.Open();
                using (var cmd = new NpgsqlCommand(sql, con))
                {
                    for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>A new master facility; returns its id.</summary>
        public static int NewFacility(string name)
        {
            return (int)Sql("INSERT INTO m_fac_site (fac_site_iden, fac_site_mstr_ind, fac_site_name) VALUES (@p0, true, @p1) RETURNING fac_site_id",
                Guid.NewGuid().ToString("N").Substring(0, 12), name);
        }

        /// <summary>A new active user (type "Agency" or "Facility") with the admin's password and the given roles,
        /// on the facility when one is given; returns the e-mail to sign in with.</summary>
        public static string NewUser(string type, int? facilityId, params string[] roles)
        {
            string email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@eltatra.local";
            var id = (int)Sql("INSERT INTO sec_user (user_name, user_stat, user_type, user_full_name, verf_elec_sig_ind, failed_pw_count, failed_sec_ans_count) VALUES (@p0, 'Active', @p1, @p0, false, 0, 0) RETURNING sec_user_id", email, type);
            Sql("INSERT INTO sec_user_pw (sec_user_id, sec_user_pw_txt) SELECT @p0, sec_user_pw_txt FROM sec_user_pw p JOIN sec_user u USING (sec_user_id) WHERE u.user_name = @p1 AND p.end_date IS NULL", id, Admin);
            Sql("INSERT INTO sec_user_cntct (sec_user_id, cntct_mthd_type, cntct_val, seq_num) VALUES (@p0, 'Email', @p1, 0)", id, email);
            foreach (var role in roles)
                Sql("INSERT INTO sec_user_role (fac_site_id, sec_user_id, role_name) VALUES (@p0, @p1, @p2)", facilityId, id, role);
            return email;
        }

        /// <summary>A new published agency report of the facility for the year; returns its id.</summary>
        public static int NewReport(int facilityId, int year)
        {
            return (int)Sql("INSERT INTO m_agn_rpt (rpt_year, fac_site_id, published_ind, rpt_prd_start_date, rpt_prd_end_date, rpt_due_date) VALUES (@p0, @p1, 1, @p2, @p3, @p4) RETURNING agn_rpt_id",
                year, facilityId, new DateTime(year, 1, 1), new DateTime(year, 12, 31), new DateTime(year + 1, 4, 15));
        }
    }
}
