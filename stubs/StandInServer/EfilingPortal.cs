// Stand-in for the income-tax e-filing portal's "Verify your PAN" page (an ASP.NET form), which cannot be
// reached here. It serves the form with its hidden fields and a session cookie, takes the posted PAN and answers
// from its own data file (PAN|name|status lines): the holder's name for a PAN it holds, "no record found" for one
// it does not, a short rejection for a malformed PAN; the verification post then gets the acknowledgement.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace StandInServer
{
    /// <summary>
    /// Imitates an ASP.NET Web Forms page for PAN lookups. A GET opens a session, keyed by a random
    /// cookie, with random __VIEWSTATE and __EVENTVALIDATION values. A post of a well-formed PAN
    /// fills the name fields from the data file and stores that PAN in the session. A later submit
    /// post answers with an acknowledgement for the stored PAN. Unlike ASP.NET, the view state here
    /// is random bytes that carry no page state and are only compared for equality.
    /// __EVENTVALIDATION is issued but never checked on a post, which ASP.NET does check by
    /// default.
    /// </summary>
    public class EfilingPortal
    {
        public const string PagePath = "/e-Filing/PAN/PanVerification.aspx";
        private const string Prefix = "ctl00$ContentComp$";

        private class Session
        {
            public string ViewState;
            public string EventValidation;
            public string Pan;
        }

        private readonly Dictionary<string, string[]> holders = new Dictionary<string, string[]>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public EfilingPortal(string dataFile)
        {
            foreach (string line in File.ReadAllLines(dataFile))
            {
                string[] fields = line.Split('|');
                if (fields.Length == 3 && !line.StartsWith("#"))
                    holders[fields[0].Trim().ToUpperInvariant()] = new[] { fields[1].Trim(), fields[2].Trim() };
            }
        }

        /// <summary>The answer for a request to the portal's pages, or null for a path it does not have.</summary>
        public Response Handle(Request request)
        {
            if (request.Path == "/")
            {
                Response moved = Response.Text(302, "Found", "");
                moved.Headers.Add("Location: http://" + request.Host + PagePath);
                return moved;
            }
            if (!request.Path.Equals(PagePath, StringComparison.OrdinalIgnoreCase))
                return null;

            if (request.Method == "GET")
            {
                string id = Random(18).Replace('+', 'a').Replace('/', 'b');
                Session fresh = new Session { ViewState = Random(4096), EventValidation = Random(48) };
                lock (sessions)
                    sessions[id] = fresh;
                Response page = Page(fresh, new NameValueCollection(), "", "");
                page.Headers.Add("Set-Cookie: ASP.NET_SessionId=" + id + "; path=/; HttpOnly");
                return page;
            }

            Session session;
            lock (sessions)
                sessions.TryGetValue(request.Cookie("ASP.NET_SessionId") ?? "", out session);
            if (session == null)
                return Response.Text(200, "OK", "Your session has expired. Please open the page again.");
            NameValueCollection form = request.Form();
            if (form["__VIEWSTATE"] != session.ViewState)
                return Response.Text(200, "OK", "The state information is invalid for this page and might be corrupted.");

            if (form[Prefix + "btnSubmit1"] != null || form["__AJAXFUNCTION"] != null)
            {
                // The verification post: acknowledged for the PAN this session looked up.
                string[] found;
                if (session.Pan != null && holders.TryGetValue(session.Pan, out found))
                    return Page(session, new NameValueCollection(), "", "<ACK_IND>Y</ACK_IND><PAN>" + session.Pan + "</PAN><NAME>" + HttpUtility.HtmlEncode(found[0]) + "</NAME><STATUS>" + HttpUtility.HtmlEncode(found[1]) + "</STATUS>");
                return Page(session, new NameValueCollection(), "", "<ACK_IND>N</ACK_IND>");
            }

            // The number post.
            string pan = (form[Prefix + "txtPan"] ?? "").Trim().ToUpperInvariant();
            if (!Regex.IsMatch(pan, "^[A-Z]{5}[0-9]{4}[A-Z]$"))
                return Response.Text(200, "OK", "Invalid PAN. Please enter a valid PAN.");
            session.Pan = pan;
            string[] holder;
            if (!holders.TryGetValue(pan, out holder))
                return Page(session, new NameValueCollection { { "txtPan", pan } }, "No record found for the given PAN.", "");
            NameValueCollection values = new NameValueCollection { { "txtPan", pan } };
            string[] names = holder[0].Split(' ');
            if (holder[1] == "Individual" || holder[1] == "Artificial Juridical Person")
            {
                values["txtFirstName"] = names[0];
                values["txtMiddleName"] = string.Join(" ", names, 1, Math.Max(0, names.Length - 2));
                values["txtLastName"] = names.Length > 1 ? names[names.Length - 1] : "";
            }
            else
            {
                values["txtRegName"] = holder[0];
                values["txtBodyName"] = holder[0];
            }
            return Page(session, values, "", "");
        }

        private static Response Page(Session session, NameValueCollection values, string message, string result)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<html><head><title>Verify Your PAN Details</title></head><body>\n");
            html.Append("<form name=\"aspnetForm\" method=\"post\" action=\"PanVerification.aspx\" id=\"aspnetForm\">\n");
            Hidden(html, "__VIEWSTATE", session.ViewState);
            Hidden(html, "__VIEWSTATEENCRYPTED", "");
            Hidden(html, "__EVENTVALIDATION", session.EventValidation);
            html.Append("<span id=\"ctl00_ContentComp_lblMessage\">").Append(HttpUtility.HtmlEncode(message)).Append("</span>\n");
            foreach (string field in new[] { "txtPan", "ddlTitle", "txtFirstName", "txtMiddleName", "txtLastName", "txtRegName", "txtBodyName" })
                html.Append("<input name=\"").Append(Prefix).Append(field).Append("\" type=\"text\" id=\"ctl00_ContentComp_").Append(field)
                    .Append("\" value=\"").Append(HttpUtility.HtmlAttributeEncode(values[field] ?? "")).Append("\" />\n");
            html.Append("<input type=\"submit\" name=\"").Append(Prefix).Append("btnSubmit\" value=\"Proceed\" id=\"ctl00_ContentComp_btnSubmit\" />\n");
            html.Append("<div id=\"ctl00_ContentComp_divResult\">").Append(result).Append("</div>\n</form></body></html>\n");
            return Response.Text(200, "OK", html.ToString());
        }

        private static void Hidden(StringBuilder html, string name, string value)
        {
            html.Append("<input type=\"hidden\" name=\"").Append(name).Append("\" id=\"").Append(name).Append("\" value=\"").Append(value).Append("\" />\n");
        }

        private static string Random(int bytes)
        {
            byte[] data = new byte[bytes];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(data);
            return Convert.ToBase64String(data);
        }
    }
}
