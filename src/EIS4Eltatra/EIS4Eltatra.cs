/*
 * Submits staged emissions data to an exchange node and follows up on the submission.
 * SubmitEISData checks its settings, reads the newest staged CERS header for the category and year
 * and its child rows over a PostgreSQL connection, and builds the header-wrapped XML in
 * MakeDocument. It then zips the XML, gets a token from Authenticate and posts the zip through
 * Call. Status checks and downloads also fetch a new token first and then issue a GET. No state is
 * kept between calls, and every failure is raised as EIS4EltatraException with a type naming the
 * failed step and, once the zip exists, its path.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;
using Eltatra.EIS4Eltatra.Internal;
using Ionic.Zip;
using Npgsql;

namespace Eltatra.EIS4Eltatra
{
	/// <summary>
	/// Client of the EIS exchange node: submits the staged data (CERS_* tables) as a zipped EIS XML
	/// document, checks a transaction's status and downloads its documents. The node answers the
	/// operations Authenticate, Submit, GetStatus and Download below its Url.
	/// </summary>
	public class EIS4Eltatra
	{
		/// <summary>
		/// The header and CERS namespaces qualify every element built here, including those made by
		/// Element and Property.
		/// </summary>
		private static readonly XNamespace Hdr = "http://www.exchangenetwork.net/schema/header/2";
		private static readonly XNamespace Cer = "http://www.exchangenetwork.net/schema/cer/1";
		/// <summary>
		/// Sent both as the dataflow query value of Submit and as the header's DataFlowName, so the
		/// two always agree.
		/// </summary>
		private const string DataFlow = "EIS_v1_0";

		/// <summary>
		/// Writes the staged data of the category and year as XML, zips it into the attachment folder and
		/// sends it to the node; returns the node's transaction id.
		/// </summary>
		public SubmissionResults SubmitEISData(DatabaseParameters databaseParameters, NodeEndpointParameters endpointParameters, SubmissionParameters submissionParameters)
		{
			// Checked before any database or file work, so bad settings fail fast with a
			// Configuration error and no zip is left behind.
			if (databaseParameters == null || string.IsNullOrWhiteSpace(databaseParameters.ConnectionString) || endpointParameters == null
				|| string.IsNullOrWhiteSpace(endpointParameters.Url) || submissionParameters == null)
			{
				throw new EIS4EltatraException(ExceptionType.Configuration, "The database, node or submission settings are missing.");
			}
			// Validation errors from MakeDocument pass through unchanged so their type survives;
			// any other error, such as a database failure, becomes Executing with the original as
			// inner. No zip exists yet, so no path is attached.
			XDocument document;
			try
			{
				document = MakeDocument(databaseParameters, submissionParameters);
			}
			catch (EIS4EltatraException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new EIS4EltatraException(ExceptionType.Executing, e.Message, null, e);
			}

			// The zip is written before logging in, so a refused login or a failed send still
			// reports the zip's path in the exception.
			string zipPath = Zip(document, submissionParameters);
			string token = Authenticate(endpointParameters, zipPath);
			// Only the file name, not the folder, is sent as documentName, URL-encoded.
			string query = string.Format("Submit?securityToken={0}&dataflow={1}&documentName={2}", token, DataFlow, HttpUtility.UrlEncode(Path.GetFileName(zipPath)));
			// The zip bytes are the POST body; zipPath is passed only so that Call can attach it
			// to a failure.
			byte[] answer = Call(endpointParameters, query, File.ReadAllBytes(zipPath), "application/zip", zipPath);
			// The reply is decoded as UTF-8 and trimmed, so a trailing newline from the node does
			// not become part of the id.
			return new SubmissionResults { TransactionId = Encoding.UTF8.GetString(answer).Trim() };
		}

		/// <summary>
		/// The node's status of the transaction: Completed, Failed, or Pending while it is not done.
		/// </summary>
		public TransactionStatusResults CheckEISSubmissionStatus(string transactionId, NodeEndpointParameters endpointParameters)
		{
			// No zip exists on this path, so errors carry no file path.
			string token = Authenticate(endpointParameters, null);
			string status = Encoding.UTF8.GetString(Call(endpointParameters, string.Format("GetStatus?securityToken={0}&transactionId={1}", token, HttpUtility.UrlEncode(transactionId)), null, null, null)).Trim();
			TransactionStatusCode code;
			// Enum.TryParse ignores case and also takes numbers: "completed" gives Completed and
			// "1" gives Completed, while any other text, such as "Processing", falls back to
			// Pending.
			if (!Enum.TryParse(status, true, out code)) code = TransactionStatusCode.Pending;
			return new TransactionStatusResults { Status = code };
		}

		/// <summary>
		/// The node's documents of the transaction, saved as one zip file in the temporary folder.
		/// </summary>
		public DownloadResults DownloadEISSubmissionDocuments(string transactionId, NodeEndpointParameters endpointParameters)
		{
			string token = Authenticate(endpointParameters, null);
			byte[] documents = Call(endpointParameters, string.Format("Download?securityToken={0}&transactionId={1}", token, HttpUtility.UrlEncode(transactionId)), null, null, null);
			// A new GUID name keeps concurrent downloads from overwriting each other; nothing here
			// deletes the file.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
			File.WriteAllBytes(path, documents);
			return new DownloadResults { FilePath = path };
		}

		/// <summary>
		/// The exchange header with the CERS payload of the staged header of the category and year.
		/// </summary>
		private XDocument MakeDocument(DatabaseParameters databaseParameters, SubmissionParameters submission)
		{
			// Any category other than FacilityInventory, PointSource included, is read and written
			// as "Point".
			string category = submission.Category == EISCategory.FacilityInventory ? "FacilityInventory" : "Point";
			// The setting names a connection string of the configuration, or is the connection string itself.
			ConnectionStringSettings named = ConfigurationManager.ConnectionStrings[databaseParameters.ConnectionString];
			// The connection is disposed when the block ends; everything is read into lists first,
			// so the XML is built without further queries.
			using (var connection = new NpgsqlConnection(named != null ? named.ConnectionString : databaseParameters.ConnectionString))
			{
				connection.Open();
				// LIMIT 1 with a descending creation date picks the newest header for the category
				// and year; @p0 and @p1 are bound by Rows in argument order.
				var header = Rows(connection, "SELECT CERS_ID, USER_IDEN, PROG_SYS_CODE FROM CERS_CERS WHERE DATA_CATEGORY = @p0 AND EMIS_YEAR = @p1 ORDER BY EMIS_CRTN_DATE DESC LIMIT 1",
					category, submission.EmissionsYear).FirstOrDefault();
				if (header == null)
				{
					throw new EIS4EltatraException(ExceptionType.Validation, string.Format("no {0} data is staged for {1}.", category, submission.EmissionsYear));
				}
				// Keys are lower case because Rows lower-cases column names; the id stays an
				// object so it binds with its database type in the child queries.
				object cersId = header["cers_id"];
				string program = Convert.ToString(header["prog_sys_code"]);
				var facilities = Rows(connection, "SELECT * FROM CERS_FAC_SITE WHERE CERS_ID = @p0 ORDER BY CERS_FAC_SITE_ID", cersId);
				// Each child table is loaded once for the whole header, joined back to the site so
				// that only this header's rows come, and is matched to its parent in memory below.
				var units = Rows(connection, "SELECT u.* FROM CERS_EMIS_UNIT u JOIN CERS_FAC_SITE f USING (CERS_FAC_SITE_ID) WHERE f.CERS_ID = @p0 ORDER BY u.CERS_EMIS_UNIT_ID", cersId);
				var points = Rows(connection, "SELECT r.* FROM CERS_REL_PT r JOIN CERS_FAC_SITE f USING (CERS_FAC_SITE_ID) WHERE f.CERS_ID = @p0 ORDER BY r.CERS_REL_PT_ID", cersId);
				var processes = Rows(connection, "SELECT p.* FROM CERS_UNIT_EMIS_PRCS p JOIN CERS_EMIS_UNIT u USING (CERS_EMIS_UNIT_ID) JOIN CERS_FAC_SITE f USING (CERS_FAC_SITE_ID) WHERE f.CERS_ID = @p0 ORDER BY p.CERS_PRCS_ID", cersId);
				var apportionments = Rows(connection, "SELECT a.CERS_PRCS_ID, a.AVG_PCT_EMIS, r.REL_PT_IDEN FROM CERS_REL_PT_APPT a JOIN CERS_REL_PT r USING (CERS_REL_PT_ID) JOIN CERS_FAC_SITE f USING (CERS_FAC_SITE_ID) WHERE f.CERS_ID = @p0", cersId);
				var periods = Rows(connection, "SELECT rp.* FROM CERS_RPT_PRD rp JOIN CERS_UNIT_EMIS_PRCS p USING (CERS_PRCS_ID) JOIN CERS_EMIS_UNIT u USING (CERS_EMIS_UNIT_ID) JOIN CERS_FAC_SITE f USING (CERS_FAC_SITE_ID) WHERE f.CERS_ID = @p0 ORDER BY rp.CERS_RPT_PRD_ID", cersId);
				var emissions = Rows(connection, "SELECT e.* FROM CERS_RPT_PRD_EMIS e JOIN CERS_RPT_PRD rp USING (CERS_RPT_PRD_ID) JOIN CERS_UNIT_EMIS_PRCS p USING (CERS_PRCS_ID) JOIN CERS_EMIS_UNIT u USING (CERS_EMIS_UNIT_ID) JOIN CERS_FAC_SITE f USING (CERS_FAC_SITE_ID) WHERE f.CERS_ID = @p0", cersId);
				// A header with no sites is refused, even though the child queries have already
				// run.
				if (facilities.Count == 0)
				{
					throw new EIS4EltatraException(ExceptionType.Validation, string.Format("no facility is staged for {0} {1}.", category, submission.EmissionsYear));
				}

				// Equals(object, object) compares boxed keys by value, so two boxed ids of 5
				// match, where == on object would compare references. Null content from Element or
				// from the release-point branch is skipped by XElement, and release points are
				// added only for FacilityInventory.
				var cers = new XElement(Cer + "CERS",
					new XElement(Cer + "UserIdentifier", header["user_iden"]),
					new XElement(Cer + "ProgramSystemCode", program),
					new XElement(Cer + "EmissionsYear", submission.EmissionsYear),
					facilities.Select(f => new XElement(Cer + "FacilitySite",
						new XElement(Cer + "FacilityIdentification", Element("FacilitySiteIdentifier", f["fac_site_iden"]), Element("ProgramSystemCode", program)),
						Element("FacilitySiteName", f["fac_site_name"]),
						Element("FacilitySiteStatusCode", f["fac_site_stat_cd"]),
						Element("LatitudeMeasure", f["lat_meas"]),
						Element("LongitudeMeasure", f["long_meas"]),
						units.Where(u => Equals(u["cers_fac_site_id"], f["cers_fac_site_id"])).Select(u => new XElement(Cer + "EmissionsUnit",
							new XElement(Cer + "UnitIdentification", Element("UnitIdentifier", u["unit_iden"]), Element("ProgramSystemCode", program)),
							Element("UnitDescription", u["unit_desc"]),
							Element("UnitTypeCode", u["unit_type_cd"]),
							Element("UnitStatusCode", u["unit_stat_cd"]),
							processes.Where(p => Equals(p["cers_emis_unit_id"], u["cers_emis_unit_id"])).Select(p => new XElement(Cer + "UnitEmissionsProcess",
								new XElement(Cer + "ProcessIdentification", Element("ProcessIdentifier", p["prcs_iden"]), Element("ProgramSystemCode", program)),
								Element("SourceClassificationCode", p["src_class_cd"]),
								Element("ProcessDescription", p["prcs_desc"]),
								apportionments.Where(a => Equals(a["cers_prcs_id"], p["cers_prcs_id"])).Select(a => new XElement(Cer + "ReleasePointApportionment",
									Element("AveragePercentEmissions", a["avg_pct_emis"]),
									new XElement(Cer + "ReleasePointApportionmentIdentification", Element("ReleasePointIdentifier", a["rel_pt_iden"]), Element("ProgramSystemCode", program)))),
								periods.Where(r => Equals(r["cers_prcs_id"], p["cers_prcs_id"])).Select(r => new XElement(Cer + "ReportingPeriod",
									Element("ReportingPeriodTypeCode", r["rpt_prd_type_cd"]),
									Element("EmissionOperatingTypeCode", r["emis_oper_type_cd"]),
									Element("CalculationParameterTypeCode", r["calc_parm_type_cd"]),
									Element("CalculationParameterValue", r["calc_parm_val"]),
									Element("CalculationParameterUnitofMeasure", r["calc_parm_uom_cd"]),
									Element("CalculationMaterialCode", r["calc_mtrl_cd"]),
									emissions.Where(e => Equals(e["cers_rpt_prd_id"], r["cers_rpt_prd_id"])).Select(e => new XElement(Cer + "ReportingPeriodEmissions",
										Element("PollutantCode", e["pollutant_cd"]),
										Element("TotalEmissions", e["total_emis"]),
										Element("EmissionsUnitofMeasureCode", e["emis_uom_cd"]),
										Element("EmissionCalculationMethodCode", e["emis_calc_mthd_cd"]))))))))),
						category == "FacilityInventory" ? points.Where(r => Equals(r["cers_fac_site_id"], f["cers_fac_site_id"])).Select(r => new XElement(Cer + "ReleasePoint",
							Element("ReleasePointIdentifier", r["rel_pt_iden"]),
							Element("ReleasePointTypeCode", r["rel_pt_type_cd"]),
							Element("ReleasePointDescription", r["rel_pt_desc"]),
							Element("ReleasePointStatusCode", r["rel_pt_stat_cd"]))) : null)));

				// The document id joins "ID" and the header id, so header 42 gives "ID42"; the
				// xmlns attribute makes the header elements serialize with the hdr prefix, and the
				// creation time is local time in sortable form with no zone.
				return new XDocument(new XElement(Hdr + "Document", new XAttribute("id", "ID" + cersId),
					new XAttribute(XNamespace.Xmlns + "hdr", Hdr),
					new XElement(Hdr + "Header",
						new XElement(Hdr + "AuthorName", submission.AuthorName),
						new XElement(Hdr + "OrganizationName", submission.OrganizationName),
						new XElement(Hdr + "DocumentTitle", "EIS"),
						new XElement(Hdr + "CreationDateTime", DateTime.Now.ToString("s")),
						new XElement(Hdr + "DataFlowName", DataFlow),
						Property("SubmissionType", submission.IsProductionSubmission ? "Production" : "QA"),
						Property("DataCategory", category),
						new XElement(Hdr + "ContactInfo", submission.UserEmail)),
					new XElement(Hdr + "Payload", new XAttribute("Operation", "refresh"), cers)));
			}
		}

		/// <summary>
		/// Null and DBNull both yield null, so a missing optional column leaves its element out
		/// instead of writing an empty one.
		/// </summary>
		private static XElement Element(string name, object value)
		{
			return value == null || value is DBNull ? null : new XElement(Cer + name, value);
		}

		/// <summary>
		/// A header property as a name and value pair.
		/// </summary>
		private static XElement Property(string name, string value)
		{
			return new XElement(Hdr + "Property", new XElement(Hdr + "PropertyName", name), new XElement(Hdr + "PropertyValue", value));
		}

		private static List<Dictionary<string, object>> Rows(NpgsqlConnection connection, string sql, params object[] values)
		{
			var rows = new List<Dictionary<string, object>>();
			using (var command = new NpgsqlCommand(sql, connection))
			{
				for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("p" + i, values[i]);
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						var row = new Dictionary<string, object>();
						for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i).ToLowerInvariant()] = reader.GetValue(i);
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		/// <summary>
		/// The document zipped into the attachment folder (the temporary folder when it has none).
		/// </summary>
		private static string Zip(XDocument document, SubmissionParameters submission)
		{
			try
			{
				// Falls back to the temporary folder when no attachment folder is set.
				string folder = string.IsNullOrWhiteSpace(submission.AttachmentFolderPath) ? Path.GetTempPath() : submission.AttachmentFolderPath;
				// The name joins the category name, the year and the first eight hex digits of a
				// new GUID, and it is shared by the zip and its one XML entry.
				string name = string.Format("EIS_{0}_{1}_{2}", submission.Category, submission.EmissionsYear, Guid.NewGuid().ToString("N").Substring(0, 8));
				string path = Path.Combine(folder, name + ".zip");
				using (var zip = new ZipFile())
				{
					// XDocument.ToString leaves out the declaration, so one is prepended when the
					// document has none; MakeDocument builds no declaration, so that branch is the
					// one taken here.
					zip.AddEntry(name + ".xml", Encoding.UTF8.GetBytes(document.Declaration == null ? "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + Environment.NewLine + document : document.ToString()));
					zip.Save(path);
				}
				return path;
			}
			catch (Exception e)
			{
				// Any file or zip failure becomes Executing; no path is attached because the zip
				// may not exist.
				throw new EIS4EltatraException(ExceptionType.Executing, e.Message, null, e);
			}
		}

		/// <summary>
		/// Returns the trimmed reply as the security token; zipPath is passed only so that errors
		/// can carry it.
		/// </summary>
		private static string Authenticate(NodeEndpointParameters endpoint, string zipPath)
		{
			if (endpoint == null || string.IsNullOrWhiteSpace(endpoint.Url))
			{
				throw new EIS4EltatraException(ExceptionType.Configuration, "The node address is missing.", zipPath);
			}
			// The user name and password are form-encoded, so characters such as & or = in a
			// password do not split the form.
			string form = string.Format("userId={0}&credential={1}&authenticationMethod=password", HttpUtility.UrlEncode(endpoint.UserName), HttpUtility.UrlEncode(endpoint.Password));
			return Encoding.UTF8.GetString(Call(endpoint, "Authenticate", Encoding.UTF8.GetBytes(form), "application/x-www-form-urlencoded", zipPath)).Trim();
		}

		/// <summary>
		/// One operation of the node: a POST when there is a body, else a GET. A refused login is a
		/// configuration error, anything else that fails a communication error.
		/// </summary>
		private static byte[] Call(NodeEndpointParameters endpoint, string operation, byte[] body, string contentType, string zipPath)
		{
			// Trimming the trailing slash makes a Url with or without one give the same address.
			string url = endpoint.Url.TrimEnd('/') + "/" + operation;
			try
			{
				var request = (HttpWebRequest)WebRequest.Create(url);
				// Each request may wait up to 60 seconds.
				request.Timeout = 60000;
				// Without a body the request keeps WebRequest's default GET.
				if (body != null)
				{
					request.Method = "POST";
					request.ContentType = contentType;
					request.ContentLength = body.Length;
					using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
				}
				using (var response = (HttpWebResponse)request.GetResponse())
				using (var result = new MemoryStream())
				{
					// The whole response is buffered in memory before it is returned.
					response.GetResponseStream().CopyTo(result);
					return result.ToArray();
				}
			}
			catch (WebException e)
			{
				// Only 401 and 403 replies count as a refused login; any other status, or a
				// failure with no response such as a timeout, is a communication error.
				var response = e.Response as HttpWebResponse;
				if (response != null && (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden))
				{
					throw new EIS4EltatraException(ExceptionType.Configuration, "The node refused the user or password.", zipPath, e);
				}
				// Only the part of the url before '?' goes into the message, which keeps the token
				// and the query values out of it.
				throw new EIS4EltatraException(ExceptionType.Communication, string.Format("{0} failed: {1}", url.Split('?')[0], e.Message), zipPath, e);
			}
			catch (UriFormatException e)
			{
				// Raised by WebRequest.Create when Url is not a well-formed address.
				throw new EIS4EltatraException(ExceptionType.Configuration, "The node address is not valid: " + endpoint.Url, zipPath, e);
			}
		}
	}
}
