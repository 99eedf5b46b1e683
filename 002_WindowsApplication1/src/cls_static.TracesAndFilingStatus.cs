/*
 * Validates a PAN on the Traces site, reads Traces and Insight credentials and a round-off setting
 * from the TDS database or an encrypted settings file, reports lookup results to a remote web
 * service, and merges cached and freshly fetched party filing statuses. ValidatePAN_Traces drives
 * the main path: it gets credentials through getTracesdetails, logs in with a captcha typed by the
 * user, posts the PAN with a token scraped from the page, and hands the parsed name and status to
 * updateWebteldatabase on a background task. Static state (captcha, cookies, TracesLoggedIn,
 * IsTracesCaptchaFailed, traceReset, LastUrl) carries the session between calls, so one login is
 * reused until a failed check clears it. getPartyFilingStatusFinal reads cached statuses through
 * getPartyFilingStatusFromDatabase and passes only PANs without a usable cached status to
 * Holder176.Fetch. Flags, limits and texts come from ConfigValues and StringTable.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using App.Data;

namespace WindowsApplication1
{
    public static partial class cls_static
    {
        /// <summary>
        /// Returns whether the PAN counts as valid, with the name found and a retry hint through
        /// the out parameters. It loops between login and a check request until a page with the
        /// expected marker arrives, or until the user declines to edit credentials, which ends the
        /// call.
        /// </summary>
        public static bool ValidatePAN_Traces(string pan, string str_tan, string fYear, out string name, out bool retry)
        {
            string response = "";
            string postData = "";
            // isValid and retry start from configured flags, and each exit path overwrites retry
            // from its own configuration entry, so the caller can tell how the check ended.
            bool isValid = ConfigValues.Get(3764) != 0;
            name = "";
            retry = ConfigValues.Get(3768) != 0;
            string requestSetting1 = StringTable.Get(6327);
            string requestSetting2 = StringTable.Get(6599);
            // While IsTracesCaptchaFailed stays set, every call returns here without contacting
            // the site.
            if (IsTracesCaptchaFailed)
            {
                retry = ConfigValues.Get(3772) != 0;
                return isValid;
            }

            while (true)
            {
                string userName = "";
                string password = "";
                // A fresh login happens only when no session is held; otherwise the loop goes
                // straight to the check request and reuses the shared cookies.
                if (!TracesLoggedIn)
                {
                    // The captcha dialog opens only when no captcha text is held; the loop clears
                    // captcha before it repeats, so each new login attempt asks again.
                    if (captcha.Length == 0)
                    {
                        Frm_Captcha captchaForm = new Frm_Captcha();
                        captchaForm.IsTracesLogin = ConfigValues.Get(3776) != 0;
                        captchaForm.ShowDialog();
                    }
                    // Credentials are read again on every login attempt, so changes saved through
                    // frm_TracesDetails in the previous pass take effect.
                    getTracesdetails(Application.StartupPath, ref userName, ref password, str_tan, fYear);
                    string userId = HttpUtility.UrlEncode(userName) + StringTable.Get(7159) + str_tan;
                    // The user name, TickValue and password are URL-encoded, while the TAN and
                    // captcha are appended as they are; userId joins the encoded user name with
                    // the TAN.
                    postData = StringTable.Get(7162) + HttpUtility.UrlEncode(userName)
                        + StringTable.Get(7203) + userId
                        + StringTable.Get(7228) + HttpUtility.UrlEncode(TickValue)
                        + StringTable.Get(7267) + HttpUtility.UrlEncode(password)
                        + StringTable.Get(7292) + str_tan
                        + StringTable.Get(7313) + captcha;
                    cls_static.WriteLog(StringTable.Get(7336));
                    string[] loginHeaders = new string[]
                    {
                        StringTable.Get(7456),
                        StringTable.Get(7487),
                        StringTable.Get(7522),
                        StringTable.Get(7553),
                        StringTable.Get(7582),
                        StringTable.Get(7609),
                        StringTable.Get(7628),
                        StringTable.Get(7647),
                        StringTable.Get(7772),
                        StringTable.Get(7805),
                        StringTable.Get(7810),
                        StringTable.Get(7847),
                        StringTable.Get(7866),
                        StringTable.Get(7895),
                        StringTable.Get(7912),
                        StringTable.Get(7941),
                        StringTable.Get(7964),
                        StringTable.Get(2115),
                        StringTable.Get(8015),
                        StringTable.Get(8044)
                    };
                    // cookies is shared by every request in this method, which is how the login
                    // session reaches the later requests. The login reply is checked only for
                    // length here; a reply at or below the configured limit sets retry, and the
                    // check request below decides success.
                    response = cls_static.GetResponseForTraces(StringTable.Get(7363), StringTable.Get(3794), ConfigValues.Get(3832) != 0, "", cookies, requestSetting1, requestSetting2, StringTable.Get(3493), postData, loginHeaders);
                    if (response.Length <= ConfigValues.Get(3920))
                    {
                        retry = ConfigValues.Get(3924) != 0;
                    }
                }

                // traceReset counts requests; when it reaches the configured value it is reset and
                // the calling thread sleeps, which paces repeated calls.
                if (traceReset == ConfigValues.Get(3928))
                {
                    traceReset = ConfigValues.Get(3932);
                    Thread.Sleep(ConfigValues.Get(3936));
                }
                traceReset += ConfigValues.Get(3940);

                // The check request sends an empty body and an empty header array of configured
                // length. Success is tested case-insensitively by lowercasing both the reply and
                // the marker.
                response = cls_static.GetResponseForTraces(StringTable.Get(8049), StringTable.Get(8148), ConfigValues.Get(3944) != 0, StringTable.Get(8049), cookies, requestSetting1, requestSetting2, StringTable.Get(3493), "", new string[ConfigValues.Get(3948)]);
                if (response.ToLower().Contains(StringTable.Get(8155).ToLower()))
                {
                    break;
                }

                // A reply holding one known message shows that text and goes round again;
                // otherwise the user is asked, and only the configured dialog result opens the
                // credential form.
                if (response.Contains(StringTable.Get(8236)))
                {
                    MessageBox.Show(StringTable.Get(8236));
                }
                else if ((int)MessageBox.Show(StringTable.Get(8323) + Environment.NewLine + StringTable.Get(8517), StringTable.Get(8592), (MessageBoxButtons)ConfigValues.Get(3952), (MessageBoxIcon)ConfigValues.Get(3956)) == ConfigValues.Get(3960))
                {
                    frm_TracesDetails tracesDetails = new frm_TracesDetails();
                    TracesDetailsLoader.Load(tracesDetails, str_tan, fYear);
                    tracesDetails.ShowDialog();
                    getTracesdetails(Application.StartupPath, ref userName, ref password, str_tan, fYear);
                }
                else
                {
                    // Declining records a captcha failure, so later calls return at the top
                    // without any request.
                    IsTracesCaptchaFailed = ConfigValues.Get(3964) != 0;
                    retry = ConfigValues.Get(3968) != 0;
                    return isValid;
                }
                // Clearing captcha and TracesLoggedIn forces a new captcha and a new login on the
                // next pass.
                captcha = "";
                TracesLoggedIn = ConfigValues.Get(3972) != 0;
            }

            // Marking the session as logged in lets later calls skip the login block.
            TracesLoggedIn = ConfigValues.Get(3976) != 0;
            HtmlAgilityPack.HtmlDocument page = new HtmlAgilityPack.HtmlDocument();
            page.LoadHtml(response);
            // The checked page must contain the element with this id; its attribute value is
            // URL-encoded and sent with the trimmed PAN.
            postData = StringTable.Get(8649) + pan.Trim() + StringTable.Get(8670)
                + HttpUtility.UrlEncode(page.GetElementbyId(StringTable.Get(8818)).Attributes[StringTable.Get(3078)].Value);
            response = cls_static.GetResponseForTraces(StringTable.Get(8049), StringTable.Get(8861), ConfigValues.Get(3980) != 0, StringTable.Get(8049), cookies, requestSetting1, requestSetting2, StringTable.Get(3493), postData, new string[ConfigValues.Get(3984)]);
            // When the URL recorded after the request equals a configured address, the lookup is
            // treated as a captcha failure: the message is shown, the failure is recorded and the
            // call returns.
            if (LastUrl == StringTable.Get(8870))
            {
                MessageBox.Show(StringTable.Get(8953));
                IsTracesCaptchaFailed = ConfigValues.Get(3988) != 0;
                retry = ConfigValues.Get(3992) != 0;
                return isValid;
            }

            // status keeps its default text unless the status cell contains the marker text.
            // Replies at or below the length limit are not parsed, which leaves nameNode null and
            // sets retry below.
            string status = StringTable.Get(2115);
            HtmlAgilityPack.HtmlNode nameNode;
            if (response.Length > ConfigValues.Get(3996))
            {
                HtmlAgilityPack.HtmlDocument resultPage = new HtmlAgilityPack.HtmlDocument();
                resultPage.LoadHtml(response);
                // Both lookups build their XPath with string.Format from table entries; either
                // node may come back null.
                nameNode = resultPage.DocumentNode.SelectSingleNode(string.Format(StringTable.Get(9016), StringTable.Get(9067)));
                HtmlAgilityPack.HtmlNode statusNode = resultPage.DocumentNode.SelectSingleNode(string.Format(StringTable.Get(9076), StringTable.Get(9133)));
                if (statusNode != null && HttpUtility.HtmlDecode(statusNode.InnerText).Contains(StringTable.Get(9154)))
                {
                    status = StringTable.Get(2124);
                }
            }
            else
            {
                nameNode = null;
            }

            if (nameNode != null)
            {
                // If the name cell holds either of two placeholder texts, name and isValid stay as
                // they are and retry keeps its earlier value.
                if (nameNode.InnerText != StringTable.Get(9177) && nameNode.InnerText != StringTable.Get(9282))
                {
                    name = nameNode.InnerText.Trim();
                    // PAN, name and status are joined with one separator, and updateWebteldatabase
                    // splits them back by index, so a name that contains the separator would move
                    // the status to another index. The task is not awaited, and its failures only
                    // reach the log.
                    string activityData = pan + StringTable.Get(2769) + nameNode.InnerText.Trim() + StringTable.Get(2769) + status;
                    Task.Run(() => updateWebteldatabase(activityData));
                    // Under the marked status, a suffix is appended to the returned name and both
                    // isValid and retry take their own configured values.
                    if (status == StringTable.Get(2124))
                    {
                        name = nameNode.InnerText.Trim() + StringTable.Get(9309);
                        isValid = ConfigValues.Get(4024) != 0;
                        retry = ConfigValues.Get(4028) != 0;
                    }
                    else
                    {
                        isValid = ConfigValues.Get(4032) != 0;
                    }
                }
            }
            else
            {
                retry = ConfigValues.Get(4036) != 0;
            }
            return isValid;
        }

        /// <summary>
        /// Splits the joined text into PAN, name and status, authenticates the service proxy,
        /// applies any configured web proxy and records the activity. Only the status split has its
        /// own try, so a missing status field keeps the default text. A missing PAN or name, or a
        /// status that Convert.ToInt16 cannot parse, ends in the outer catch, which only logs.
        /// </summary>
        public static void updateWebteldatabase(object str)
        {
            try
            {
                string pan = "";
                string name = "";
                string status = StringTable.Get(1558);
                pan = str.ToString().Split(new char[] { (char)ConfigValues.Get(4048) })[ConfigValues.Get(4052)];
                name = str.ToString().Split(new char[] { (char)ConfigValues.Get(4064) })[ConfigValues.Get(4068)];
                try
                {
                    status = str.ToString().Split(new char[] { (char)ConfigValues.Get(4080) })[ConfigValues.Get(4084)];
                }
                catch (Exception)
                {
                }

                // The header is bound, applied and then used to authenticate the service in this
                // order, before any proxy is set and before the Record call.
                brasatia.Service1 service = new brasatia.Service1();
                brasatia.AuthHeader header = new brasatia.AuthHeader();
                AuthHeaderBinder.Bind(header, StringTable.Get(9338));
                AuthHeaderApplier.Apply(header, StringTable.Get(9365));
                ServiceAuthenticator.Authenticate(service, header);

                string proxyHost = "";
                int proxyPort = ConfigValues.Get(4088);
                string proxyUser = "";
                string proxyPassword = "";
                string proxyDomain = "";
                // Proxy settings are read from the application folder; the proxy is applied only
                // when the trimmed host is longer than the configured limit, and the port is added
                // only when it is above its configured minimum.
                cls_static.getproxySetting(Application.StartupPath, ref proxyHost, ref proxyPort, ref proxyUser, ref proxyPassword, ref proxyDomain);
                if (proxyHost.Trim().Length > ConfigValues.Get(4092))
                {
                    string portPart = proxyPort <= ConfigValues.Get(4096) ? "" : StringTable.Get(2480) + proxyPort.ToString();
                    WebProxy proxy = new WebProxy(StringTable.Get(2465) + proxyHost + portPart, ConfigValues.Get(4100) != 0);
                    // Explicit credentials are used only when both user and password are
                    // non-empty; otherwise the process's default credentials go to the proxy.
                    if (proxyUser != "" && proxyPassword != "")
                    {
                        NetworkCredential credential = new NetworkCredential(proxyUser, proxyPassword, proxyDomain);
                        proxy.UseDefaultCredentials = ConfigValues.Get(4104) != 0;
                        proxy.Credentials = credential;
                    }
                    else
                    {
                        proxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    service.Proxy = proxy;
                }

                ActivityRecorder.Record(service, pan, name, Convert.ToInt16(status));
                cls_static.WriteLog(StringTable.Get(9392) + pan + StringTable.Get(9453) + name + StringTable.Get(9466) + status);
            }
            catch (Exception ex)
            {
                cls_static.WriteLog(StringTable.Get(9489) + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs a probe query against the main TDS database and reports it as available only when a
        /// DataSet with more than the configured number of tables comes back. Any exception is
        /// logged and the initial configured value is returned.
        /// </summary>
        public static bool isTDSDatabaseAvailable()
        {
            bool available = ConfigValues.Get(4136) != 0;
            try
            {
                DataSet result = new DataSet();
                string provider = cls_static.GetTDSType();
                cls_static.WriteLog(StringTable.Get(9564) + provider);
                result = cls_static.GetDataSet(StringTable.Get(9631), StringTable.Get(9680));
                if (result != null && result.Tables.Count > ConfigValues.Get(4140))
                {
                    available = ConfigValues.Get(4144) != 0;
                }
            }
            catch (Exception ex)
            {
                cls_static.WriteLog(StringTable.Get(9695) + ex.Message);
            }
            return available;
        }

        /// <summary>
        /// Fills uname and pwd from the database when isTDSDatabaseAvailable succeeds, and
        /// otherwise from an encrypted XML settings file. In the database path, a lookup by TAN in
        /// the main database comes first; if it finds no rows, a database name is derived for the
        /// TAN (and year) and the credentials query runs there instead.
        /// </summary>
        public static void getTracesdetails(string path, ref string uname, ref string pwd, string TAN_No, string FYear)
        {
            if (isTDSDatabaseAvailable())
            {
                DataSet result = new DataSet();
                string provider = cls_static.GetTDSType();
                cls_static.WriteLog(StringTable.Get(9762) + provider);
                // The TAN goes through EscapeSqlValue before being concatenated into the query
                // text.
                result = cls_static.GetDataSet(StringTable.Get(9783) + EscapeSqlValue(TAN_No) + StringTable.Get(1592), StringTable.Get(9680));
                cls_static.WriteLog(StringTable.Get(9876) + result.Tables.Count);
                if (result.Tables.Count > ConfigValues.Get(4148))
                {
                    cls_static.WriteLog(StringTable.Get(9949) + result.Tables[ConfigValues.Get(4152)].Rows.Count);
                }

                if (result == null || result.Tables.Count == 0 || result.Tables[ConfigValues.Get(4156)].Rows.Count == 0)
                {
                    // The query text and the way the database name is built both depend on the
                    // provider type; for one provider, FYear is also part of the lookup.
                    if (provider == StringTable.Get(10038))
                    {
                        result = cls_static.GetDataSet(StringTable.Get(10057) + EscapeSqlValue(TAN_No) + StringTable.Get(10134) + EscapeSqlValue(FYear) + StringTable.Get(1592), StringTable.Get(9680));
                    }
                    else
                    {
                        result = cls_static.GetDataSet(StringTable.Get(10057) + EscapeSqlValue(TAN_No) + StringTable.Get(1592), StringTable.Get(9680));
                    }

                    string databaseName = "";
                    cls_static.WriteLog(StringTable.Get(10177) + result.Tables.Count);
                    if (result.Tables.Count > ConfigValues.Get(4184))
                    {
                        cls_static.WriteLog(StringTable.Get(10236) + result.Tables[ConfigValues.Get(4188)].Rows.Count);
                    }
                    if (result != null && result.Tables.Count > ConfigValues.Get(4192) && result.Tables[ConfigValues.Get(4196)].Rows.Count > ConfigValues.Get(4200))
                    {
                        if (provider == StringTable.Get(10038))
                        {
                            databaseName = StringTable.Get(10311) + result.Tables[ConfigValues.Get(4204)].Rows[ConfigValues.Get(4208)][StringTable.Get(10326)].ToString();
                        }
                        else
                        {
                            // FYear must be integer text, because the middle part of the name is
                            // FYear plus a configured offset.
                            databaseName = FYear + StringTable.Get(10331) + (Convert.ToInt32(FYear) + ConfigValues.Get(4228))
                                + StringTable.Get(10334) + result.Tables[ConfigValues.Get(4240)].Rows[ConfigValues.Get(4244)][StringTable.Get(10326)].ToString();
                        }
                    }
                    cls_static.WriteLog(StringTable.Get(10345) + databaseName);
                    // When no row was found, databaseName stays empty and the query is still
                    // issued with it.
                    result = cls_static.GetDataSet(StringTable.Get(10376), databaseName);
                    cls_static.WriteLog(StringTable.Get(10435) + result.Tables.Count);
                    if (result.Tables.Count > ConfigValues.Get(4248))
                    {
                        cls_static.WriteLog(StringTable.Get(10518) + result.Tables[ConfigValues.Get(4252)].Rows.Count);
                    }
                }

                // Credentials come from the first row of the chosen result; only the password
                // length is written to the log.
                if (result != null && result.Tables.Count > ConfigValues.Get(4256) && result.Tables[ConfigValues.Get(4260)].Rows.Count > ConfigValues.Get(4264))
                {
                    uname = result.Tables[ConfigValues.Get(4268)].Rows[ConfigValues.Get(4272)][StringTable.Get(10607)].ToString().Trim();
                    pwd = result.Tables[ConfigValues.Get(4276)].Rows[ConfigValues.Get(4280)][StringTable.Get(10630)].ToString().Trim();
                    cls_static.WriteLog(StringTable.Get(10653) + uname + StringTable.Get(10666) + pwd.Length);
                }
            }
            else
            {
                // The file is decrypted with a key from StringTable before parsing, and
                // XmlResolver is set to null so the XML loads without resolving external
                // resources.
                string settingsFile = path + StringTable.Get(10681);
                try
                {
                    if (File.Exists(settingsFile))
                    {
                        string settingsXml = cls_static.Decrypt(File.ReadAllText(settingsFile), StringTable.Get(10716));
                        XmlDocument settings = new XmlDocument();
                        settings.XmlResolver = null;
                        settings.LoadXml(settingsXml);
                        try
                        {
                            // Each field has its own try, so a missing node clears only that
                            // value. A missing file clears both, and a failure while decrypting or
                            // parsing is logged and leaves both ref values as passed in.
                            uname = settings.SelectSingleNode(StringTable.Get(2574)).InnerXml;
                        }
                        catch (Exception)
                        {
                            uname = "";
                        }
                        try
                        {
                            pwd = settings.SelectSingleNode(StringTable.Get(2601)).InnerXml;
                        }
                        catch (Exception)
                        {
                            pwd = "";
                        }
                    }
                    else
                    {
                        uname = "";
                        pwd = "";
                    }
                }
                catch (Exception ex)
                {
                    cls_static.WriteLog(StringTable.Get(6302) + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the Insight user name and password for a TAN from the main database using the same
        /// password column as the Traces lookup. Only the lengths are logged, and on any exception
        /// the ref values stay as passed in.
        /// </summary>
        public static void getInsightdetails(string path, ref string uname, ref string pwd, string TAN_No)
        {
            try
            {
                DataSet result = new DataSet();
                string provider = cls_static.GetTDSType();
                cls_static.WriteLog(StringTable.Get(9762) + provider);
                result = cls_static.GetDataSet(StringTable.Get(10731) + EscapeSqlValue(TAN_No) + StringTable.Get(1592), StringTable.Get(9680));
                cls_static.WriteLog(StringTable.Get(10812) + result.Tables[ConfigValues.Get(4284)].Rows.Count);
                if (result != null && result.Tables.Count > ConfigValues.Get(4288) && result.Tables[ConfigValues.Get(4292)].Rows.Count > ConfigValues.Get(4296))
                {
                    uname = result.Tables[ConfigValues.Get(4300)].Rows[ConfigValues.Get(4304)][StringTable.Get(10899)].ToString().Trim();
                    pwd = result.Tables[ConfigValues.Get(4308)].Rows[ConfigValues.Get(4312)][StringTable.Get(10630)].ToString().Trim();
                    cls_static.WriteLog(StringTable.Get(10922) + uname.Length + StringTable.Get(10949) + pwd.Length);
                }
            }
            catch (Exception ex)
            {
                cls_static.WriteLog(StringTable.Get(10978) + ex.Message);
            }
        }

        public static void getRoundOfdetails(string path, ref string strIsRoundOffEnable)
        {
            // The default is set before the try, so a failed query or an empty result leaves this
            // value in place.
            strIsRoundOffEnable = StringTable.Get(1641);
            try
            {
                DataSet result = new DataSet();
                string provider = cls_static.GetTDSType();
                cls_static.WriteLog(StringTable.Get(9762) + provider);
                result = cls_static.GetDataSet(StringTable.Get(11039), StringTable.Get(9680));
                cls_static.WriteLog(StringTable.Get(11092) + result.Tables[ConfigValues.Get(4336)].Rows.Count);
                if (result != null && result.Tables.Count > ConfigValues.Get(4340) && result.Tables[ConfigValues.Get(4344)].Rows.Count > ConfigValues.Get(4348))
                {
                    strIsRoundOffEnable = result.Tables[ConfigValues.Get(4352)].Rows[ConfigValues.Get(4356)][StringTable.Get(11185)].ToString().Trim();
                    cls_static.WriteLog(StringTable.Get(11218) + strIsRoundOffEnable);
                }
            }
            catch (Exception ex)
            {
                cls_static.WriteLog(StringTable.Get(11259) + ex.Message);
            }
        }

        /// <summary>
        /// Returns the stored party filing statuses; if the query throws, the caller gets the empty
        /// DataSet created up front.
        /// </summary>
        public static DataSet getPartyFilingStatusFromDatabase()
        {
            DataSet result = new DataSet();
            try
            {
                string provider = cls_static.GetTDSType();
                cls_static.WriteLog(StringTable.Get(9762) + provider);
                result = cls_static.GetDataSet(StringTable.Get(11320), StringTable.Get(9680));
                cls_static.WriteLog(StringTable.Get(11383) + result.Tables[ConfigValues.Get(4360)].Rows.Count);
            }
            catch (Exception ex)
            {
                cls_static.WriteLog(StringTable.Get(11476) + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns a PAN-to-status table for every PAN in dtTextFilePan, using the file's status
        /// first, then the cached database status, then a status fetched for PANs with no cached
        /// status. The ProgressBar and Label are passed through to Holder176.Fetch. On an
        /// exception, it logs and returns whatever it has built so far.
        /// </summary>
        public static Hashtable getPartyFilingStatusFinal(DataTable dtTextFilePan, ref ProgressBar pb, ref Label lbl_PANCount)
        {
            DataSet storedStatus = new DataSet();
            Hashtable knownStatus = new Hashtable();
            Hashtable panStatus = new Hashtable();
            DataTable missingPans = new DataTable();
            // missingPans uses the same PAN and status column names as the stored table, not the
            // PAN column of dtTextFilePan.
            missingPans.Columns.Add(StringTable.Get(11567), typeof(string));
            missingPans.Columns.Add(StringTable.Get(1145), typeof(string));
            missingPans.AcceptChanges();
            try
            {
                storedStatus = cls_static.getPartyFilingStatusFromDatabase();
                if (storedStatus != null && storedStatus.Tables.Count > ConfigValues.Get(4364))
                {
                    foreach (DataRow row in storedStatus.Tables[ConfigValues.Get(4368)].Rows)
                    {
                        // Rows whose status equals one specific text are skipped, so those PANs
                        // count as unknown and are fetched again; for duplicate stored PANs the
                        // first row wins.
                        if (row[StringTable.Get(1145)].ToString().Trim() != StringTable.Get(11574))
                        {
                            string storedPan = row[StringTable.Get(11567)].ToString().Trim();
                            if (!knownStatus.ContainsKey(storedPan))
                            {
                                knownStatus.Add(storedPan, row[StringTable.Get(1145)].ToString().Trim());
                            }
                        }
                    }
                }

                foreach (DataRow row in dtTextFilePan.Rows)
                {
                    string filePan = row[StringTable.Get(217)].ToString().Trim();
                    // The first file row for a PAN sets its initial status and a cached status
                    // replaces it. A PAN that appears twice without a cached status adds two rows
                    // to missingPans.
                    if (!panStatus.ContainsKey(filePan))
                    {
                        panStatus.Add(filePan, row[StringTable.Get(1145)].ToString().Trim());
                    }
                    if (knownStatus.ContainsKey(filePan))
                    {
                        panStatus[filePan] = Convert.ToString(knownStatus[filePan]);
                    }
                    else
                    {
                        DataRow missingRow = missingPans.NewRow();
                        missingRow[StringTable.Get(11567)] = filePan;
                        // Missing rows carry a placeholder status rather than the status from the
                        // file.
                        missingRow[StringTable.Get(1145)] = StringTable.Get(1566);
                        missingPans.Rows.Add(missingRow);
                    }
                }
                dtTextFilePan.AcceptChanges();
                missingPans.AcceptChanges();

                if (missingPans.Rows.Count > ConfigValues.Get(4372))
                {
                    knownStatus = new Hashtable();
                    // Fetched results overwrite only PANs already in panStatus; any other keys
                    // returned are ignored.
                    knownStatus = Holder176.Fetch(missingPans, storedStatus, Global_TAN, ref pb, ref lbl_PANCount);
                    if (knownStatus.Count > ConfigValues.Get(4376))
                    {
                        foreach (DictionaryEntry entry in knownStatus)
                        {
                            if (panStatus.ContainsKey(entry.Key))
                            {
                                panStatus[entry.Key] = entry.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                cls_static.WriteLog(StringTable.Get(11476) + ex.Message);
            }
            return panStatus;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; null is
        /// returned as null, which string concatenation then inserts as empty text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
