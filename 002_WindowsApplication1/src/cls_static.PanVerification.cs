/*
 * Runs one PAN check against the e-filing verification page by scripting the browser steps over
 * HTTP. It first GETs the page, retrying up to five times with an optional proxy, and reads its
 * __VIEWSTATE. It then posts the PAN through HttpPoster, reads a name field back from the reply,
 * and posts a second form whose fields depend on the category derived from the PAN's fourth
 * character. One CookieContainer carries the session through the GETs and every post, and each raw
 * reply is appended to a file under StartupPath\Logs. The result and the retry flag together tell
 * the caller whether a recognised reply arrived and whether trying again is worthwhile.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Text;
using System.Data.Odbc;
using System.Net;
using MySql.Data.MySqlClient;
using System.Xml.Serialization;
using System.IO;
using HtmlAgilityPack;
using Microsoft.VisualBasic;
using App.Data;

namespace WindowsApplication1
			
{     
public static partial class cls_static
    {
 
    /// <summary>
    /// Returns true only when the final reply contains one of six recognised text markers, and that
    /// includes the negative ones such as ACK_IND N, so true means "an answer came back", not "the
    /// PAN is valid". On false, retry is true when a reply was shorter than 5000 characters or no
    /// name could be read back, which the code treats as transient. Retry is false when no
    /// __VIEWSTATE could be obtained, when the final reply is unrecognised, or when any exception
    /// reaches the outer catch. The PAN must have at least ten characters, because later steps take
    /// Substring(9,1).
    /// </summary>
    public static bool ValidatePAN_2020(string pan, out bool retry)
    {
		try
		{						 

            cls_static.WriteLog("Validating PAN:  " + pan);
            // Both ServicePointManager settings are process-wide. They also change every other
            // HttpWebRequest the application makes after this point, not just this one. Turning
            // off Expect100Continue makes posts send their body at once instead of waiting for a
            // 100-Continue reply.
            System.Net.ServicePointManager.Expect100Continue = false;

            // create the cookie container here...
            CookieContainer cookies = new CookieContainer();

            retry = false;
            // The whole process is forced to TLS 1.2 only. An endpoint that still needs another
            // protocol version will fail for every caller in the application.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebRequest request = null;
            // The target URL is read fresh from the configuration under the key "PanVerification"
            // on every request built in this method. A missing or empty entry makes
            // WebRequest.Create throw, and the outer catch turns that into false with retry =
            // false.
            request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
            request.ContentType = "application/x-www-form-urlencoded";
            // With redirects disabled, a 3xx reply is returned to this code as the response itself
            // rather than followed. Its body is what gets measured against the 5000-character
            // threshold below.
            request.AllowAutoRedirect = false;
            request.KeepAlive = true;
            request.CookieContainer = cookies;
            request.Referer = "https://incometaxindiaefiling.gov.in/e-Filing/PAN/PanVerification.aspx";
            // The timeout is 600000 ms, or ten minutes, per GetResponse call. With five GET
            // attempts the first phase alone can block the calling thread for close to an hour
            // before giving up.
            request.Timeout = 600000;

            string proxyIP = "";
            int proxyPort = 80;
            string proxyuserid = "";
            string proxypassword = "";
            string proxydomain = "";
            // getproxySetting fills the five locals by ref. A blank or whitespace-only proxyIP
            // means no proxy is configured, and the request then keeps its default proxy setting.
            cls_static.getproxySetting(System.Windows.Forms.Application.StartupPath, ref proxyIP, ref proxyPort, ref proxyuserid, ref proxypassword, ref proxydomain);
            if (proxyIP.Trim().Length > 0)
            {
               String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
               // The false argument is BypassOnLocal, so even local addresses are sent through the
               // proxy.
               System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
               // Explicit proxy credentials are used only when both user id and password are
               // non-empty. With either one missing, the proxy is authenticated with the
               // credentials of the account the process runs as.
               if (proxyuserid != "" && proxypassword != "")
               {
                   System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                   webProxy.UseDefaultCredentials = false;
                   webProxy.Credentials = nc;
               }
               else
               {
                   webProxy.Credentials = CredentialCache.DefaultCredentials;
               }
               request.Proxy = webProxy;
            }

            // The response stays null if all five GET attempts below fail. The innermost catch
            // swallows the last failure, so the dereference when the stream is read throws
            // NullReferenceException, and the outer catch reports it with retry = false.
            System.Net.HttpWebResponse webResponse = null;
    
            // Up to five GET attempts are nested as try/catch levels. Each fallback waits 3 s and
            // builds a brand-new HttpWebRequest, because an HttpWebRequest whose GetResponse has
            // already been called cannot be sent again. The same cookie container is reused so
            // that any cookies from a partial exchange are kept.
            try
            {

                webResponse = (System.Net.HttpWebResponse)request.GetResponse();
                cls_static.WriteLog("CSO Cookies (20 printed by .Net framework): AFTER 1st REQUEST " + pan);
            }
            catch (System.Exception ex)
            {

                try
                {
                    // The exception from the first attempt is discarded and never logged. Only the
                    // eventual success or the NullReferenceException after five failures is
                    // visible to the caller.
                    System.Threading.Thread.Sleep(3000);
                    request = null;

                    // Unlike the first request, the fallback requests set no Referer and leave
                    // KeepAlive at its default. Only redirect handling, cookies, content type and
                    // timeout are copied over.
                    request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
                    request.AllowAutoRedirect = false;
                    request.CookieContainer = cookies;
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.Timeout = 600000;

                        if (proxyIP.Trim().Length > 0)
                        {

                            // When a proxy is configured, this second attempt waits a further 5 s
                            // before and after building the proxy. Together with the 3 s above,
                            // that is 13 s before it sends.
                            System.Threading.Thread.Sleep(5000);

                            String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                            System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                            if (proxyuserid != "" && proxypassword != "")
                            {
                                System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                                webProxy.UseDefaultCredentials = false;
                                webProxy.Credentials = nc;
                            }
                            else
                            {
                                webProxy.Credentials = CredentialCache.DefaultCredentials;
                            }
                            request.Proxy = webProxy;

                            System.Threading.Thread.Sleep(5000);
                        }
                    webResponse = (System.Net.HttpWebResponse)request.GetResponse();
                }
                catch
                {
                    // This is the third attempt. It repeats the second attempt's setup but without
                    // the extra 5 s proxy waits.
                    try
                    {
                        System.Threading.Thread.Sleep(3000);
                        request = null;

                        request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
                        request.AllowAutoRedirect = false;
                        request.CookieContainer = cookies;
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.Timeout = 600000;


                        if (proxyIP.Trim().Length > 0)
                        {
                            String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                            System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                            if (proxyuserid != "" && proxypassword != "")
                            {
                                System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                                webProxy.UseDefaultCredentials = false;
                                webProxy.Credentials = nc;
                            }
                            else
                            {
                                webProxy.Credentials = CredentialCache.DefaultCredentials;
                            }
                            request.Proxy = webProxy;
                        }
                        webResponse = (System.Net.HttpWebResponse)request.GetResponse();

                    }
                    catch
                    {
                        // This is the fourth attempt, identical in setup to the third.
                        try
                        {
                            System.Threading.Thread.Sleep(3000);
                            request = null;

                            request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
                            request.AllowAutoRedirect = false;
                            request.CookieContainer = cookies;
                            request.ContentType = "application/x-www-form-urlencoded";
                            request.Timeout = 600000;

                            if (proxyIP.Trim().Length > 0)
                            {
                                String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                                System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                                if (proxyuserid != "" && proxypassword != "")
                                {
                                    System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                                    webProxy.UseDefaultCredentials = false;
                                    webProxy.Credentials = nc;
                                }
                                else
                                {
                                    webProxy.Credentials = CredentialCache.DefaultCredentials;
                                }
                                request.Proxy = webProxy;
                            }
                            webResponse = (System.Net.HttpWebResponse)request.GetResponse();

                        }
                        catch
                        {
                            // This is the fifth and last GET attempt. Its empty catch lets control
                            // fall through with webResponse possibly still null.
                            try
                            {
                                System.Threading.Thread.Sleep(3000);
                                request = null;

                                request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
                                request.AllowAutoRedirect = false;
                                request.CookieContainer = cookies;
                                request.ContentType = "application/x-www-form-urlencoded";
                                request.Timeout = 600000;

                                if (proxyIP.Trim().Length > 0)
                                {
                                    String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                                    System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                                    if (proxyuserid != "" && proxypassword != "")
                                    {
                                        System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                                        webProxy.UseDefaultCredentials = false;
                                        webProxy.Credentials = nc;
                                    }
                                    else
                                    {
                                        webProxy.Credentials = CredentialCache.DefaultCredentials;
                                    }
                                    request.Proxy = webProxy;
                                }
                                webResponse = (System.Net.HttpWebResponse)request.GetResponse();

                            }
                            catch
                            {
                            }

                        }
                    }
                }
            }

            // The body is decoded as UTF-8 whatever charset the server declares in its headers.
            System.IO.StreamReader responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);

            cls_static.WriteLog("CSO Cookies (21 on webResponse.GetResponseStream() " + pan);
            string responseData = responseReader.ReadToEnd();

            // AppendAllText creates the file if it is absent but not the Logs folder, so a missing
            // StartupPath\Logs directory throws and ends in the outer catch. Because the text is
            // appended, repeated checks of the same PAN pile up in one file.
            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + @"\Logs\" + pan + "_pancard_response.html", responseData);

            // A body under 5000 characters is taken to be something other than the full
            // verification page, such as an error stub or a redirect. The method returns at once
            // with retry = true and does not reparse it.
            if (responseData.Length < 5000)
            {
                retry = true;
                return false;
            }


            cls_static.WriteLog("CSO Cookies aFTER 22 " + pan);
            responseReader.Close();

            if (responseData.Trim().Length == 0)
            {
                // it could be that, input data did not pass the client-side validation, so no XML is returned..
                if (proxyIP.Trim().Length > 0)
                {
                    String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                    System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                    if (proxyuserid != "" && proxypassword != "")
                    {
                        System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                        webProxy.UseDefaultCredentials = false;
                        webProxy.Credentials = nc;
                    }
                    else
                    {
                        webProxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    request.Proxy = webProxy;
                }

                webResponse = (System.Net.HttpWebResponse)request.GetResponse();

                responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);

                cls_static.WriteLog("CSO Cookies aFTER 22 - Try 2 " + pan);
                responseData = responseReader.ReadToEnd();

                responseReader.Close();
            }

            if (responseData.Trim().Length == 0)
            {
                webResponse = (System.Net.HttpWebResponse)request.GetResponse();

                responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);

                cls_static.WriteLog("CSO Cookies aFTER 23 - Try 3 " + pan);
                responseData = responseReader.ReadToEnd();

                responseReader.Close();
            }

            if (responseData.Trim().Length == 0)
            {
                webResponse = (System.Net.HttpWebResponse)request.GetResponse();

                responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);

                cls_static.WriteLog("CSO Cookies aFTER 24 - Try 4 " + pan);
                responseData = responseReader.ReadToEnd();

                responseReader.Close();
            }

            if (responseData.Trim().Length == 0)
            {
                webResponse = (System.Net.HttpWebResponse)request.GetResponse();

                responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);

                cls_static.WriteLog("CSO Cookies aFTER 25 - Try 5 " + pan);
                responseData = responseReader.ReadToEnd();

                responseReader.Close();
            }

            cls_static.WriteLog("CSO Cookies aFTER 24 " + pan);
			
            // The HTML is parsed with HtmlAgilityPack so the hidden ASP.NET fields can be looked
            // up by element id.
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
			
			doc.LoadHtml(responseData);

            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + @"\Logs\" + pan + "_pancard_response.html", responseData);

            if (responseData.Length < 5000)
            {
                retry = true;
                return false;
            }

            // GetElementbyId returns null when the page has no __VIEWSTATE element, and
            // Attributes["value"] is null when the element has no value attribute. Either case
            // throws here and ends in the outer catch with retry = false instead of reaching the
            // fresh-session retries below.
            string viewstate_value = doc.GetElementbyId("__VIEWSTATE").Attributes["value"].Value;

            cls_static.WriteLog("CSO Cookies aFTER 25 " + pan + "             view_state_value for pan verification process (1st attempt) MAY BE EMPTY STRING: " + viewstate_value);
            // If the view state came back blank, up to four more GETs follow, each after a 5 s
            // wait. These retries have no local catch, so a network failure in any of them goes
            // straight to the outer catch.
            if (viewstate_value.Trim().Length == 0)
            {
                System.Threading.Thread.Sleep(5000);

                // Each retry starts a new cookie container, and the variable is reassigned, so the
                // posts later in the method carry the cookies of whichever session produced the
                // view state finally used. A view state and its session cookies must come from the
                // same GET for the server to accept the post-back.
                cookies = new CookieContainer();       
                request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
                request.AllowAutoRedirect = false;
                request.ContentType = "application/x-www-form-urlencoded";
                request.CookieContainer = cookies;
                request.Timeout = 600000;

                if (proxyIP.Trim().Length > 0)
                {
                    String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                    System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                    if (proxyuserid != "" && proxypassword != "")
                    {
                        System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                        webProxy.UseDefaultCredentials = false;
                        webProxy.Credentials = nc;
                    }
                    else
                    {
                        webProxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    request.Proxy = webProxy;
                }

                // This fresh response is not size-checked or logged to file. Only the presence of
                // a non-blank __VIEWSTATE decides whether the next retry runs.
                webResponse = (System.Net.HttpWebResponse)request.GetResponse();
                responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseData = responseReader.ReadToEnd();
                responseReader.Close();
                doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(responseData);
                viewstate_value = doc.GetElementbyId("__VIEWSTATE").Attributes["value"].Value;
            }

            if (viewstate_value.Trim().Length == 0)
            {
                System.Threading.Thread.Sleep(5000);

                cookies = new CookieContainer();       
                request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
                request.AllowAutoRedirect = false;
                request.ContentType = "application/x-www-form-urlencoded";
                request.CookieContainer = cookies;
                request.Timeout = 600000;

                if (proxyIP.Trim().Length > 0)
                {
                    String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                    System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                    if (proxyuserid != "" && proxypassword != "")
                    {
                        System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                        webProxy.UseDefaultCredentials = false;
                        webProxy.Credentials = nc;
                    }
                    else
                    {
                        webProxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    request.Proxy = webProxy;
                }

                webResponse = (System.Net.HttpWebResponse)request.GetResponse();
                responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseData = responseReader.ReadToEnd();
                responseReader.Close();

                doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(responseData);
                viewstate_value = doc.GetElementbyId("__VIEWSTATE").Attributes["value"].Value;
            }

            if (viewstate_value.Trim().Length == 0)
            {
                System.Threading.Thread.Sleep(5000);

                cookies = new CookieContainer();       
                request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
                request.AllowAutoRedirect = false;
                request.ContentType = "application/x-www-form-urlencoded";
                request.CookieContainer = cookies;
                request.Timeout = 600000;

                if (proxyIP.Trim().Length > 0)
                {
                    String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                    System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                    if (proxyuserid != "" && proxypassword != "")
                    {
                        System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                        webProxy.UseDefaultCredentials = false;
                        webProxy.Credentials = nc;
                    }
                    else
                    {
                        webProxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    request.Proxy = webProxy;
                }

                webResponse = (System.Net.HttpWebResponse)request.GetResponse();
                responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseData = responseReader.ReadToEnd();
                responseReader.Close();
                
                doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(responseData);
                viewstate_value = doc.GetElementbyId("__VIEWSTATE").Attributes["value"].Value;
            }


            if (viewstate_value.Trim().Length == 0)
            {
                System.Threading.Thread.Sleep(5000);

                cookies = new CookieContainer();       
                request = (HttpWebRequest)WebRequest.Create(Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]));
                request.AllowAutoRedirect = false;
                request.ContentType = "application/x-www-form-urlencoded";
                request.CookieContainer = cookies;
                request.Timeout = 600000;

                if (proxyIP.Trim().Length > 0)
                {
                    String urlOfWebProxy = "http://" + proxyIP.ToString() + (proxyPort > 0 ? ":" + proxyPort.ToString() : "");
                    System.Net.WebProxy webProxy = new WebProxy(urlOfWebProxy, false);
                    if (proxyuserid != "" && proxypassword != "")
                    {
                        System.Net.NetworkCredential nc = new NetworkCredential(proxyuserid, proxypassword, proxydomain);
                        webProxy.UseDefaultCredentials = false;
                        webProxy.Credentials = nc;
                    }
                    else
                    {
                        webProxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    request.Proxy = webProxy;
                }

                webResponse = (System.Net.HttpWebResponse)request.GetResponse();
                responseReader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseData = responseReader.ReadToEnd();
                responseReader.Close();
                
                doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(responseData);
                viewstate_value = doc.GetElementbyId("__VIEWSTATE").Attributes["value"].Value;
            }

			
            // At most five GETs have now been tried for a non-blank view state: the original plus
            // four fresh-session retries.
            cls_static.WriteLog("CSO Cookies aFTER 26 " + pan + "             view_state_value for pan verification process AFTER 2nd set of tries: " + viewstate_value);
            
            // retval is available, now extract all the data for post-back...
            if (viewstate_value.Trim().Length == 0)
            {
                // A page that repeatedly serves an empty view state is treated as non-transient,
                // so retry is false here, unlike the short-reply case.
                retry = false;
                return false;
            }

            // These are the hidden-field names passed to HttpPoster for the first post-back; the
            // view state itself travels separately in viewstate_value.
            string field_viewstate = "__VIEWSTATE";
            string field_viewstateEncrypted = "__VIEWSTATEENCRYPTED";
            string field_eventValidation = "__EVENTVALIDATION";

            cls_static.WriteLog("CSO Cookies aFTER 27 " + pan);
            string pan_no = pan;
            // The category comes from GetStatusName applied to the fourth character of the PAN,
            // upper-cased. A PAN shorter than four characters throws ArgumentOutOfRangeException
            // and ends in the outer catch.
            string pan_category = GetStatusName(pan_no.Substring(3, 1).ToUpper());
            string pan_doc_code = "";
            string pan_surname_code = "";
            // Only categories "I" and "J" send the category as the doc code with an empty surname
            // code. Every other category, including an empty string, sends the reverse: an empty
            // doc code and the category as the surname code.
            if (pan_category == "I" || pan_category == "J")
            {
                // ITA 1 Doc code must be passed for Non-Detailed PAN card (PAN Card Category[4th character-Individual (Code 'P'), HUF(Code 'H'), AOP(Code 'A'), BOI(Code 'B'), Local Authority (Code 'L'), Artificial Judicial Person (Code 'J') and Government (Code 'G')]) ... not for Detailed i.e Company (Code 'C') and Firm (Code 'F')
                pan_doc_code = pan_category;
                pan_surname_code = "";
            }
            else
            {
                // Doc code should be "" for Detailed PAN card i.e for pan card with category Company and Firm
                pan_doc_code = "";
                // Surname must be filled with Registered Name for Detailed PAN card.
                pan_surname_code = pan_category;
            }

            cls_static.WriteLog("CSO Cookies aFTER 28 " + pan);
            // The first post-back body is built by getPostBackDataForPANcardNumberVerification
            // from the view state, the upper-cased PAN and the two codes. The two empty strings
            // fill its middle parameters.
            string post_backData = getPostBackDataForPANcardNumberVerification(viewstate_value, pan_no.ToUpper(), pan_doc_code, "", "", pan_surname_code);

            cls_static.WriteLog("CSO Cookies aFTER 29 " + pan);

            // The flag is a fixed string, so the comparison passed to every HttpPoster call below
            // always evaluates to true.
            string onlinePAN_CSO_send_receive= "TRUE";

            // The first post goes through the ten-argument PostAndGetResponsePage. The retries
            // below use an overload with an extra trailing null, and later posts pass an empty
            // string array in that slot instead.
            responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData);
					
			try
			{
				// The log line joins two fixed strings, the PAN and the reply length. The empty
				// catch keeps a logging failure from aborting the check.
				object[] param=new object[4];
				param[0]="XXXXXXXXXXXXXXXXXXXXXXXXXXXXXX";
				param[1]=pan;
				param[2]= "XXXXXXXXXXXXXXXXXXXXXXXXXXXXXX";
				param[3]=responseData.Length;
				
				cls_static.WriteLog(String.Concat(param));
				
			}
			catch
			{}

			// there might be a case that, SSL connection via will work but non-SSL wont, hence lets try SSL connection via before even reporting query
			if (responseData.Length == 0)
			{
                System.Threading.Thread.Sleep(5000);
                // Each repeat waits 5 s and posts the identical body with the same cookies, so at
                // most five posts are made before the reply is parsed regardless of length.
                responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
			}

			if (responseData.Length == 0)
			{
                System.Threading.Thread.Sleep(5000);
                responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
			}

			if (responseData.Length == 0)
			{
                System.Threading.Thread.Sleep(5000);
                responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
			}

			if (responseData.Length == 0)
			{
                System.Threading.Thread.Sleep(5000);
                responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
			}
			
			if (responseData.Length == 0)
			{
                System.Threading.Thread.Sleep(5000);
                responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
			}

            // The final post reply is parsed before the size check so the name lookups below can
            // read it.
            doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(responseData);

            cls_static.WriteLog("CSO Cookies aFTER 30 " + pan);

            // This reply goes to a separate file ending in _final_post.html, which keeps it
            // distinct from the GET replies logged earlier.
            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + @"\Logs\" + pan + "_pancard_response_final_post.html", responseData);

            // The same 5000-character threshold applies. A short reply to the post-back is treated
            // as transient, so the caller is told to retry.
            if (responseData.Length < 5000)
            {
                retry = true;
                return false;
            }
			
			// the the response is not empty extract the viewstate value...
            if (pan_category == "I")
            {
                // It is "Individual" category of PAN card...
                viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtFirstName").Attributes["value"].Value;
            }
            else if (pan_category == "J")
            {
                // It is "AJP" category of PAN card...
                viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtFirstName").Attributes["value"].Value;
            }
            else if (Conversion.Val(pan_category) >= 69 && Conversion.Val(pan_category) <= 85)
            {
                // It is "Body Individual" category of PAN card...
                viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtBodyName").Attributes["value"].Value;
            }
            else
            {
                // it is either company (C) or firm (F) category...
                viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtRegName").Attributes["value"].Value;
            }
            // From here viewstate_value holds the name read back from the reply rather than a view
            // state. "I" and "J" read txtFirstName; a category whose Conversion.Val lies from 69
            // to 85 reads txtBodyName; everything else reads txtRegName. Val parses leading digits
            // and gives 0 for letters, so "C" becomes 0 and falls to txtRegName, while "72" reads
            // txtBodyName. A missing element throws and ends in the outer catch.
            cls_static.WriteLog("CSO Cookies aFTER 31 " + pan + "             view_state_value for pan verification process: " + viewstate_value);

            // If the name came back blank, the same body is posted again after 5 s, at most twice,
            // and the category-specific field is re-read from each new reply.
            if (viewstate_value.Trim().Length == 0)
            {
                System.Threading.Thread.Sleep(5000);
                if (pan_category == "I")
                {
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
                    doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(responseData);
                    viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtFirstName").Attributes["value"].Value;
                }
                else if (pan_category == "J")
                {
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
                    doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(responseData);
                    viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtFirstName").Attributes["value"].Value;
                }
                else if (Conversion.Val(pan_category) >= 69 && Conversion.Val(pan_category) <= 85)
                {
                    // It is "Body Individual" category of PAN card...
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
                    doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(responseData);

                    viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtBodyName").Attributes["value"].Value;
                }
                else
                {
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
                    doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(responseData);
                    viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtRegName").Attributes["value"].Value;
                }
            }

            if (viewstate_value.Trim().Length == 0)
            {
                System.Threading.Thread.Sleep(5000);
                if (pan_category == "I")
                {
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
                    doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(responseData);
                    viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtFirstName").Attributes["value"].Value;
                }
                else if (pan_category == "J")
                {
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
                    doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(responseData);
                    viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtFirstName").Attributes["value"].Value;
                }
                else if (Conversion.Val(pan_category) >= 69 && Conversion.Val(pan_category) <= 85)
                {
                    // It is "Body Individual" category of PAN card...
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
                    doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(responseData);

                    viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtBodyName").Attributes["value"].Value;
                }
                else
                {
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, field_viewstateEncrypted, field_eventValidation, viewstate_value, post_backData, null);
                    doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(responseData);
                    viewstate_value = doc.GetElementbyId("ctl00_ContentComp_txtRegName").Attributes["value"].Value;
                }
            }

            // A name that is still blank after two re-posts is treated as transient, so retry is
            // true.
            if (viewstate_value.Trim().Length == 0)
            {
                retry = true;
                return false;
            }
            // The name is there; the posts below carry the __VIEWSTATE of the page it was read from.
            viewstate_value = doc.GetElementbyId("__VIEWSTATE").Attributes["value"].Value;

			// The body and reply are cleared before the second post-back, so if the try block
			// below throws before any reply arrives, responseData stays empty and the size check
			// after it reports retry = true.
			String data="";
			responseData="";
            // Any exception in the second post-back, including a PAN too short for the Substring
            // calls, is swallowed by the empty catch below. Control then continues to the size
            // check with whatever reply was last received.
            try
            {
                cls_static.WriteLog("CSO Cookies aFTER 32 " + pan + " pan_category retrieved:" + pan_category);

                // The "I" category gets a hand-built form body. Every other category, including
                // "J", goes through the else branch.
                if (pan_category == "I")
                {
					field_viewstate = "__VIEWSTATE";
					
		             // viewstate_value holds the __VIEWSTATE of the page the name was read from,
		             // and that is what goes into both the body and the viewstate argument.
		             data = "__VIEWSTATE=" + cls_static.URLEncode(viewstate_value) + "&" ;
						data = data + "__EVENTTARGET=&";
						data = data + "__EVENTARGUMENT=&";
						data = data + "ctl00%24ContentComp%24chkValidatePanGrading=on&";
						data = data + "ctl00%24ContentComp%24ddlTitle=" + pan_category + "&";
						// The first-name and last-name fields are filled from PAN characters
						// instead of a real name. For "ABCDE1234F" the first name is "ABCDE" and
						// the last name "1234".
						data = data + "ctl00%24ContentComp%24txtFirstName=" + pan.Substring(0,5) + "&";
						data = data + "ctl00%24ContentComp%24txtMiddleName=" + "" + "&";
						data = data + "ctl00%24ContentComp%24txtLastName=" + pan.Substring(5,4) + "&";						
						// __ASYNCPOST=true marks the post as an ASP.NET partial-page request. The
						// trailing "&" leaves an empty last pair in the body.
						data = data +  "__ASYNCPOST=true&";
						data = data + "ctl00%24ContentComp%24btnSubmit1=" + URLEncode("Proceed") + "&";
                        data = data + "ctl00%24ContentComp%24txtPan=" + pan + "&";
						
						// The encrypted-view-state field name is passed empty here, while the
						// event-validation name is passed as a literal, unlike the first
						// post-back, which used the field variables.
						responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data, new string[] { });

                    cls_static.WriteLog("CSO Cookies aFTER 33 (" + responseData.Length + ") " + pan);
                    // As with the earlier posts, only a completely empty reply triggers a repeat,
                    // each after 5 s, for at most five posts. A short but non-empty reply is left
                    // for the 5000-character check below.
                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);

                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data, new string[] { });
                    }

                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);

                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data, new string[] { });
                    }

                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);

                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data, new string[] { });
                    }

                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);

                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data, new string[] { });
                    }

                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);
                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data, new string[] { });
                    }
                }
                else
                {
                    // Random is seeded from the clock. Two instances created within the same clock
                    // tick would produce the same sequence, though only one instance is made per
                    // call here.
                    Random rand_pan_surname = new Random();
                    // Next's upper bound is exclusive, so each of the five characters is a capital
                    // letter from 'A' through 'Y'.
                    string pan_surname_char_ = Convert.ToChar(rand_pan_surname.Next(65, 90)).ToString() + Convert.ToChar(rand_pan_surname.Next(65, 90)).ToString() + Convert.ToChar(rand_pan_surname.Next(65, 90)).ToString() + Convert.ToChar(rand_pan_surname.Next(65, 90)).ToString() + Convert.ToChar(rand_pan_surname.Next(65, 90)).ToString();

                    // maxVal is between 1999 and 19998, and each of the four appended digits is
                    // between 0 and 8, again because the upper bound is exclusive. For example,
                    // 4521 followed by 3, 0, 7 and 8 gives "45213078".
                    int maxVal = rand_pan_surname.Next(1999, 19999);
                    string maxVal_str = maxVal.ToString();
                    maxVal_str = maxVal_str + rand_pan_surname.Next(0, 9).ToString();
                    maxVal_str = maxVal_str + rand_pan_surname.Next(0, 9).ToString();
                    maxVal_str = maxVal_str + rand_pan_surname.Next(0, 9).ToString();
                    maxVal_str = maxVal_str + rand_pan_surname.Next(0, 9).ToString();

                    // The random number is sent only for category "C"; every other category sends
                    // an empty value in that field.
                    if (pan_category != "C")
                    {
                        maxVal_str = "";
                    }

                    // The registered-name field carries PAN characters four to eight
                    // (Substring(3,5)); for "ABCDE1234F" that is "DE123". The category is sent
                    // both as the title and as the no-records field, and the random letters go
                    // into the txtPan field.
                    string arg = "hdnLoadingRecordsMessage=&ctl00$ContentComp$txtBodyName=" + cls_static.URLEncode("") + "&ctl00%24ContentComp%24hdnLoadingRecordsMessage=Loading+Records+from+CBDT.+Please+wait..&ctl00%24ContentComp%24txtPan=" + pan_surname_char_ + "&ctl00%24ContentComp%24ddlTitle=" + pan_category + "&ctl00%24ContentComp%24txtRegName=" + pan.Substring(3, 5) + "&ctl00%24ContentComp%24hdnLoadingRecordsMessage=" + maxVal_str + "&ctl00%24ContentComp%24hdnNoRecordsMessage=" + pan_category + "&ctl00%24ContentComp%24btnSubmit1=" + cls_static.URLEncode("Proceed");
                    // PanNoLastCharacter is the tenth PAN character, so a PAN shorter than ten
                    // characters throws here and is swallowed by the empty catch.
                    String data1 = "ValidatePANForUI=" + URLEncode(pan_surname_char_) + "&" + "PanNoLastCharacter=" + pan.Substring(9, 1) + "&" + "__AJAXFUNCTION=ctl00_ContentComp_btnSubmit1&" + "__VIEWSTATE=" + cls_static.URLEncode(viewstate_value) + "&" + arg;

                    // For "G" the body is replaced entirely. It carries no __VIEWSTATE or
                    // tenth-character field and hard-codes the title "J", though viewstate_value
                    // is still passed to HttpPoster separately.
                    if (pan_category == "G")
                    {
                        data1 = "hdnLoadingRecordsMessage=" + "&" + "ctl00%24ContentComp%24ddlTitle=J&" + "ctl00%24ContentComp%24txtPan=" + pan_surname_char_ + "&" + "ctl00%24ContentComp%24rbJuridictionOfAssess=M&" + "ctl00%24ContentComp%24lstMeycodeBorAdd=1207&" + "ctl00%24ContentComp%24chkFormula=on&" + "ctl00%24ContentComp%24btnSubmit=" + cls_static.URLEncode("Proceed") + "&ctl00_ContentComp_udwMajor_wards_ClientState=&ctl00_ContentComp_udwMinor_wards_ClientState=&ctl00_ContentComp_udwMinor2_wards_ClientState=&ctl00_ContentComp_udwMinor3_wards_ClientState=&ctl00_ContentComp_udwAreCode_Ward_ClientState=&";
                    }


                    cls_static.WriteLog("CSO Cookies aFTER 34 " + pan);

                    // This post and its repeats share the "I" branch's retry rule: only an empty
                    // reply is repeated, each after 5 s, for at most five posts.
                    responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data1, new string[] { });

                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);
                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data1, new string[] { });
                    }

                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);
                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data1, new string[] { });
                    }

                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);
                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data1, new string[] { });
                    }

                    if (responseData.Length == 0)
                    {
                        System.Threading.Thread.Sleep(5000);
                        responseData = HttpPoster.PostAndGetResponsePage(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"], Convert.ToString(UrlStore.ReadConfigEntry(System.Windows.Forms.Application.StartupPath)["PanVerification"]), onlinePAN_CSO_send_receive == "TRUE" ? true : false, "incometaxindiaefiling.gov.in", cookies, field_viewstate, "", "__EVENTVALIDATION", viewstate_value, data1, new string[] { });
                    }
                }
            }
            catch
            {}
            
			// write the response so that we always have response 
			// in local file system...
            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + @"\Logs\" + pan + "_pan_verViewstatevalidation_rtv.html", responseData);

            // The second post-back reply must also reach 5000 characters, otherwise the check is
            // reported as transient.
            if (responseData.Length < 5000)
            {
                retry = true;
                return false;
            }

            cls_static.WriteLog("CSO Cookies aFTER 35 " + pan);
			

            // The reply is accepted if any of six markers appears: ACK_IND Y, ACK_IND N, "Invalid
            // Data", the money-laundering listing notice, or either of the two inoperative-PAN
            // notices. The nesting only reaches the error path when none of them matches.
            if (!responseData.Contains("<ACK_IND>Y</ACK_IND>"))
            {
                if (!responseData.Contains("<ACK_IND>N</ACK_IND>"))
                {
                    if (!responseData.Contains("Invalid Data"))
                    {
                        if(!responseData.Contains("The PAN given by you has been listed under Prevention of Money-Laundering"))
                        {
                            if (!responseData.Contains("PAN is inoperative as he/ she is tax resident of United States"))
                            {
                                 // This text is matched exactly, including the curly quotation
                                 // marks around "specified person", so a reply that uses straight
                                 // quotes will not match.
                                 if (!responseData.Contains("PAN is inoperative as he/ she has been specified as a “specified person” under sub-section (2) of section 206AB of the Income-tax Act"))
                                { 
                                cls_static.WriteLog("CSO Cookies aFTER 36 " + pan);
                                // MessageBox.Show is modal and blocks this thread until someone
                                // dismisses it, so an unattended batch halts here. The dialog
                                // shows the full reply text.
                                MessageBox.Show("Unforseen error found... " + pan + "\t" + Environment.NewLine + responseData + "XXXX");
                              // Since retry was last set to false, it becomes true here only when
                              // the reply is whitespace, a case that can still reach this point
                              // because the earlier check measured untrimmed length.
                              if (responseData.Trim().Length == 0)
                              {
                                  retry = true;
                              }
                              return false;
                                      }
                            }
                        }
                    }
                }
            }

            cls_static.WriteLog("CSO Cookies aFTER 37 " + pan);


            // The size check above makes a blank reply reachable here only if it was mostly
            // whitespace. In practice the method reaches its true return with retry false.
            if (responseData.Trim().Length == 0)
            {
                retry = true;
            }
            else
            {
                retry = false;
            }


            cls_static.WriteLog("CSO Cookies aFTER 38 " + pan);
            // Reaching this point means one of the six markers was found. Which one it was is not
            // passed back; only the file in Logs holds the reply.
            return true;

		}
		catch(Exception Ex)
		{
			// Every unhandled failure ends here, from network errors, missing page elements and
			// short PANs to the null response after five failed GETs. Each one shows a modal
			// dialog with the exception message and returns retry = false, so the caller cannot
			// tell these apart from a definitive failure.
			DialogResult result = MessageBox.Show("Error Message: " + Ex.Message);
            retry = false;
            return false;
		}
	}
    }
}
