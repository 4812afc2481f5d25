// Stands in for EPA's Exchange Network node (CDX), to which the EIS bridge (src/EIS4Eltatra) submits
// the staged inventory: a small HTTP server on 127.0.0.1 with the node's operations Authenticate,
// Submit, GetStatus and Download. It keeps each submitted file under a new transaction id, checks
// that the zip holds well-formed XML (status Completed, else Failed) and hands back the submitted
// file with a processing report as one zip.
// Usage: mono node.exe PORT FOLDER USER PASSWORD   (./start builds it with mcs and starts it)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

public static class ExchangeNode
{
    static string folder, user, password;
    /// <summary>
    /// Tokens are kept for the life of the process and never expire, unlike the real node, whose
    /// security tokens time out.
    /// </summary>
    static readonly HashSet<string> tokens = new HashSet<string>();

    public static void Main(string[] args)
    {
        folder = args[1];
        user = args[2];
        password = args[3];
        Directory.CreateDirectory(folder);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("exchange node stand-in on http://127.0.0.1:{0}/node, files in {1}", args[0], folder);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Answer(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }
    }

    static void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string operation = request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
        var query = request.QueryString;
        Console.WriteLine("{0} {1} {2}", DateTime.Now.ToString("s"), request.HttpMethod, request.Url.PathAndQuery);

        if (operation == "Authenticate")
        {
            var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
            if (form["userId"] != user || form["credential"] != password)
            {
                Answer(context, 401, "text/plain", Encoding.UTF8.GetBytes("Wrong user or password."));
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            lock (tokens) tokens.Add(token);
            Answer(context, 200, "text/plain", Encoding.UTF8.GetBytes(token));
            return;
        }
        lock (tokens)
        {
            if (!tokens.Contains(query["securityToken"] ?? ""))
            {
                Answer(context, 401, "text/plain", Encoding.UTF8.GetBytes("Not authenticated."));
                return;
            }
        }
        string transactionId = operation == "Submit" ? "_" + Guid.NewGuid().ToString() : query["transactionId"] ?? "";
        string dir = Path.Combine(folder, Path.GetFileName(transactionId));
        if (operation == "Submit")
        {
            Directory.CreateDirectory(dir);
            string name = Path.GetFileName(query["documentName"] ?? "submission.zip");
            using (var file = File.Create(Path.Combine(dir, name))) request.InputStream.CopyTo(file);
            File.WriteAllText(Path.Combine(dir, "dataflow"), query["dataflow"] ?? "");
            // Checking runs within Submit, so the status is already Completed or Failed when the
            // transaction id comes back, whereas the real node processes a submission
            // asynchronously and first reports statuses such as Received or Processing.
            Process(dir, name);
            Answer(context, 200, "text/plain", Encoding.UTF8.GetBytes(transactionId));
        }
        else if (!Directory.Exists(dir) || transactionId == "")
        {
            Answer(context, 404, "text/plain", Encoding.UTF8.GetBytes("No such transaction."));
        }
        else if (operation == "GetStatus")
        {
            Answer(context, 200, "text/plain", Encoding.UTF8.GetBytes(File.ReadAllText(Path.Combine(dir, "status"))));
        }
        else if (operation == "Download")
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (string file in Directory.GetFiles(dir).Where(f => f.EndsWith(".zip") || f.EndsWith(".xml")))
                    using (var entry = archive.CreateEntry(Path.GetFileName(file)).Open())
                    using (var source = File.OpenRead(file))
                        source.CopyTo(entry);
            }
            Answer(context, 200, "application/zip", zip.ToArray());
        }
        else
        {
            Answer(context, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown operation " + operation));
        }
    }

    /// <summary>
    /// Checks the submitted zip: every entry must be well-formed XML. Writes the status and a processing report.
    /// </summary>
    static void Process(string dir, string name)
    {
        // Only the well-formedness of each entry is checked here, while EIS also validates the XML
        // against its schema and business rules.
        string status = "Completed", message;
        try
        {
            using (var archive = ZipFile.OpenRead(Path.Combine(dir, name)))
            {
                if (archive.Entries.Count == 0) throw new InvalidDataException("The zip file is empty.");
                int facilities = 0;
                foreach (var entry in archive.Entries)
                    using (var stream = entry.Open())
                        facilities += XDocument.Load(stream).Descendants().Count(e => e.Name.LocalName == "FacilitySite");
                message = string.Format("Received {0} document(s) with {1} facility site(s).", archive.Entries.Count, facilities);
            }
        }
        catch (Exception e)
        {
            status = "Failed";
            message = e.Message;
        }
        File.WriteAllText(Path.Combine(dir, "status"), status);
        new XDocument(new XElement("ProcessingReport", new XElement("Document", name), new XElement("Status", status),
            new XElement("Message", message), new XElement("Date", DateTime.Now.ToString("s")))).Save(Path.Combine(dir, "ProcessingReport.xml"));
    }

    static void Answer(HttpListenerContext context, int code, string type, byte[] body)
    {
        context.Response.StatusCode = code;
        context.Response.ContentType = type;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
