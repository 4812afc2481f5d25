using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Npgsql;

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
    }
}
