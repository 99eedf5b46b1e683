/*
 * Implements registration and license checks, plus the key-scrambling helpers they rely on.
 * Decrypt builds a Triple DES key from the MD5 digest of a passphrase and decodes Base64
 * ciphertext. GetRegistrationDetail calls a web service to register a key, making up to five
 * attempts, and writes its results into shared cls_static fields (cdkeyFull, regid).
 * CheckRegistration reads a license file from the startup folder, validates fields of its first
 * line, and hands three fields to one of two scramble-and-validate paths. When no license file
 * exists, it checks a HWinfo key and the stored machine name instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Microsoft.VisualBasic;
using MySql.Data.MySqlClient;

namespace WindowsApplication1
{
    public static partial class cls_static
    {

        #region ' Methods '
        
        #region ' Encryption and Decryption '
              
        /// <summary>
        /// Returns the 16-byte MD5 digest of the ASCII bytes of value. Characters outside ASCII
        /// become '?' before hashing, so such strings can share a digest. Decrypt uses this digest
        /// directly as the Triple DES key, and a 16-byte key selects two-key Triple DES.
        /// </summary>
        public static byte[] MD5Hash(string value)
        {
            TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            return (md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(value)));
        }

        public static string Decrypt(string encryptedString, string key)
        {
            try
            {
                TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                // Hashing the passphrase means a key of any length yields a key of valid size.
                tripleDES.Key = cls_static.MD5Hash(key);
                // ECB mode keeps the provider's default PKCS7 padding, which TransformFinalBlock
                // removes after decryption.
                tripleDES.Mode = CipherMode.ECB;

                // Text that is not valid Base64 throws here, and the catch below turns that into
                // an empty string. A wrong key or bad padding is handled the same way.
                byte[] buff = Convert.FromBase64String(encryptedString);
                return ASCIIEncoding.ASCII.GetString
                (tripleDES.CreateDecryptor().
                TransformFinalBlock(buff, 0, buff.Length));
            }
            catch { return ""; }
        }

        #endregion ' Encryption and Decryption '

        #region ' Registration '

        public static bool GetRegistrationDetail(string cdkey)
        {
            bool blnret = false;
            try
            {

                cls_static.cdkeyFull = cdkey;
                int cnt = 0;
                brasatia.AuthHeader _objAuth = null;
                brasatia.Service1 _objWebservice = null;
                brasatia.todo todolist = null;
            wtry:
            	
                cls_log.writelog("Reg : SSL");
                ServicePointManager.Expect100Continue = true;
                // ServicePointManager settings apply to the whole process, so TLS 1.2 also holds
                // for any later connection made by the application.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                cls_log.writelog("Reg : assign auth");
                _objAuth = cls_webservice.initializeAuth();
                _objWebservice = cls_webservice.initializeService();
                todolist = cls_webservice.initializETODO();
                System.Net.ServicePointManager.Expect100Continue = false;
                _objAuth.UserName = "YOUR_USERNAME";
                _objAuth.Password = "YOUR_PASSWORD";
                // Counts passes. The retry test at the catch allows at most five calls to checkCD
                // in total.
                cnt = cnt + 1;

                cls_webservice.setCredentialsReg(_objWebservice, _objAuth);
                string proxyurl = "";
                int ProxyPort = 0;
                string ProxyUser = "";
                string ProxyPassword = "";
                string ProxyDomain = "";

                // The timeout is in milliseconds, so each web call may wait up to 60 seconds.
                _objWebservice.Timeout = 60000;


                // The proxy settings are filled through ref parameters. An empty or blank proxyurl
                // leaves the service without an explicit proxy.
                cls_static.getproxySetting(Application.StartupPath, ref proxyurl, ref ProxyPort, ref ProxyUser, ref ProxyPassword, ref ProxyDomain);
                cls_log.writelog("Reg : Proxy-url ");
                if (proxyurl.Trim().Length > 0)
                {
                    cls_log.writelog("Reg : setting proxy");                    
                    String m_Proxy = "http://" + proxyurl + (ProxyPort <= 0 ? "" : ":" + ProxyPort.ToString());
                    // The second argument is BypassOnLocal, so local addresses are reached
                    // directly rather than through the proxy.
                    WebProxy proxy1 = new WebProxy(m_Proxy, true);
                    // Explicit proxy credentials are used only when both the user and the password
                    // are non-empty. Otherwise the current Windows user's default credentials are
                    // sent.
                    if (ProxyUser != "" && ProxyPassword != "")
                    {
                        NetworkCredential myNetworkCredential = new NetworkCredential(ProxyUser, ProxyPassword, ProxyDomain);
                        proxy1.UseDefaultCredentials = false;
                        proxy1.Credentials = myNetworkCredential;                        
                    }
                    else
                    {
                        proxy1.Credentials = CredentialCache.DefaultCredentials;
                        
                    }
                    _objWebservice.Proxy = proxy1;
                }

                cls_log.writelog("Reg : requesting checkCD ");
                try
                {
                    
                    todolist = cls_webservice.checkCD(_objWebservice, cdkey);
                    if (todolist != null)
                    {
                        // A non-empty checkvaliddate result is logged as a completed registration.
                        if (cls_com.checkvaliddate(todolist).Length > 0)
                        {
                            cls_log.writelog("Reg : registration done " + cls_com.checkvaliddate(todolist));
                            blnret = false;
                        }
                       
                    }
                    else 
                    { cls_log.writelog("Reg : registration failed "); }
                }
                catch (Exception exwbc)
                {
                    cls_log.writelog("Reg : web error " + exwbc.Message);
                    // A warning is shown on every failed attempt. The goto then repeats the whole
                    // setup while fewer than five passes have run.
                    cls_msg.MsgBoxWarning(_objWebservice, "web_server_connect");
                    
                    if (cnt < 5)
                        goto wtry;
                }
                regid = cls_com.checkvaliddate(todolist);
            }
            catch (Exception)
            {
            }
            return blnret;

        }

        /// <summary>
        /// Returns false when the license fields are empty, out of range, or fail key validation,
        /// or when a machine-name mismatch is not excused. Whenever a license file exists, the
        /// result comes from the key check and the later machine-name check is never reached.
        /// Without a license file, the HWinfo key decides whether the machine name is checked at
        /// all.
        /// </summary>
        public static bool CheckRegistration()
        {
            string strCdkey = "";
            if (File.Exists(Application.StartupPath + @"\license.dll")
                 || File.Exists(Application.StartupPath + @"\license,.dll")
                 || File.Exists(Application.StartupPath + @"\license,,.dll")
                 || File.Exists(Application.StartupPath + @"\license.,,dll")
                 || File.Exists(Application.StartupPath + @"\license..,dll"))
            {
                // When several license files exist, the first match in this order wins:
                // "license..,dll", "license.,,dll", "license,,.dll", "license,.dll", then
                // "license.dll".
                if (File.Exists(Application.StartupPath + @"\license..,dll"))
                {
                    StoredArgs = File.ReadAllLines(Application.StartupPath + @"\license..,dll");
                }
                else if (File.Exists(Application.StartupPath + @"\license.,,dll"))
                {
                    StoredArgs = File.ReadAllLines(Application.StartupPath + @"\license.,,dll");
                }
                else if (File.Exists(Application.StartupPath + @"\license,,.dll"))
                {
                    StoredArgs = File.ReadAllLines(Application.StartupPath + @"\license,,.dll");
                }
                else if (File.Exists(Application.StartupPath + @"\license,.dll"))
                {
                    StoredArgs = File.ReadAllLines(Application.StartupPath + @"\license,.dll");
                }
                else
                {
                    StoredArgs = File.ReadAllLines(Application.StartupPath + @"\license.dll");
                }

                string tembuf = StoredArgs[0];
                // Fields are separated by NUL characters. The indexing below reaches field 21, so
                // the first line must hold at least 22 fields, and the file needs a second line
                // for cdkeyFull.
                string[] tempRemove = tembuf.Split((char)0);

                // Any empty field among the first three rejects the license before any number is
                // parsed.
                if (tempRemove[0].Length == 0 || tempRemove[1].Length == 0 || tempRemove[2].Length == 0)
                {
                    return false;

                }

                else
                {

                    if (tempRemove[3].ToString().Length == 8)
                    {
                      
                        if (Convert.ToDouble(tempRemove[4]) < 20170000 || Convert.ToDouble(tempRemove[7]) > 21340000)
                        {
                            DialogResult result1 = MessageBox.Show("Could not execute, please use the latest version of software");
                            return false;
                        }
                    }

                    // The same check applies to fields 9 and 13, guarded by the length of field 8.
                    if (tempRemove[8].ToString().Length == 8)
                    {
                        if (Convert.ToDouble(tempRemove[9]) < 20170000 || Convert.ToDouble(tempRemove[13]) > 21340000)
                        {
                            MessageBox.Show("Could not execute, please use the latest version of software");
                            return false;
                        }
                    }

                    // The second file line becomes the full key, and field 12 is kept for
                    // registration.
                    cdkeyFull = StoredArgs[1];
                    CDkeyForReg = tempRemove[12];
                    // A ten-character field 15 selects the getScramblekey2018/getHScramble2018
                    // path over fields 16 to 18. Any other length uses
                    // ScrambleKeySegment/ValidateKey over fields 19 to 21. Each branch uses moduli
                    // 1, 3 and 9 with keyno 2.
                    if (tempRemove[15].ToString().Length == 10)
                    {
                        string a1 = cls_static.getScramblekey2018(tempRemove[16].ToString(), 1, 2);
                        string b1 = cls_static.getScramblekey2018(tempRemove[17].ToString(), 3, 2);
                        string c1 = cls_static.getScramblekey2018(tempRemove[18].ToString(), 9, 2);
                        return getHScramble2018(a1, b1, c1);
                    }
                    else
                    {
                        string part1 = ScrambleKeySegment(tempRemove[19].ToString(), 1, 2);
                        string part2 = ScrambleKeySegment(tempRemove[20].ToString(), 3, 2);
                        string part3 = ScrambleKeySegment(tempRemove[21].ToString(), 9, 2);
                        return ValidateKey(part1, part2, part3);

                    }
                }
            }
            else
            {
                if (Directory.Exists(Application.StartupPath + @"\HWinfo"))
                {
                    if (File.Exists(Application.StartupPath + @"\HWinfo\details.txt"))
                    {
                        strCdkey = File.ReadAllText(Application.StartupPath + @"\HWinfo\details.txt");
                        // Line breaks are removed and the result trimmed, so a key split across
                        // lines is joined into one string.
                        strCdkey = strCdkey.Replace(System.Environment.NewLine, "").Trim();
                    }
                }
            }

            string stdmachinename = "";
            if (File.Exists(Application.StartupPath + @"\license.xml"))
            {
               XmlDocument doc=new XmlDocument();
               doc.Load(Application.StartupPath + @"\license.xml");
               // Reads the text of the first mcname element. The XML file must contain such an
               // element, otherwise Item(0) is null and the InnerText access throws.
               stdmachinename = doc.GetElementsByTagName("mcname").Item(0).InnerText;
            
            }            
            string[] temp2=new string[6];
            temp2[0]="Stored CD-Key : ";
            temp2[1]=stdmachinename;
            temp2[2]="\nCurrent CD-Key : ";
            temp2[3]=System.Environment.MachineName.ToLower();
            temp2[4]="\nnew check : ";
            temp2[5]= strCdkey;
            cls_log.writelog(string.Concat(temp2));

            

            // Only this exact HWinfo value triggers the machine-name check. Any other value,
            // including an empty one, reaches the final return true.
            if (strCdkey=="BW0467")
            {
                
                // The stored and current names are compared case-insensitively. On a mismatch, the
                // check is excused only when no skip.toskip file exists and the stored name equals
                // cpuid(), compared case-sensitively; otherwise prvSysCheck runs and false is
                // returned.
                if (stdmachinename.ToLower() != System.Environment.MachineName.ToLower())
                {
                    if (!File.Exists(Application.StartupPath + "\\" + "skip.toskip"))
                    {
                        if (stdmachinename == cpuid())
                        {
                            cls_log.writelog("Skipped due CDKey");
                            return true;
                        }
                    }
                    cls_msg.prvSysCheck();
                    return false;
                }
            }

            return true;
        }
        

        /// <summary>
        /// Walks the characters using 1-based VB string positions. A letter appends 100 mod its
        /// code plus keyno, so 'A' gives 35 + 2 = 37. A digit appends ModValue, keyno and the
        /// position when the digit divides evenly, otherwise digit mod ModValue plus keyno. After
        /// each digit, strKey is reduced to one digit by repeated digit sums. Example ("1234", 3,
        /// 2): the steps give 3, 34→7, 7323→6 and 63→9. Because four-character input is prepended,
        /// the result is "9673".
        /// </summary>
        public static string getScramblekey2018(string strKeyvalue, int ModValue, int keyno)
        {

            int i = 1;


            string strKey = "";
            string strscramble = "";
            strscramble = strKeyvalue;
            string strscramblefinal = "";
            for (i = 1; i <= Strings.Len(strKeyvalue); i++)
            {

                if (Information.IsNumeric(Strings.Mid(strKeyvalue, i, 1)) != true)
                {
                    strKey += (100 % Strings.Asc(Strings.Mid(strKeyvalue, i, 1)) + (keyno)).ToString();
                }
                else
                {
                    if ((Convert.ToInt16(Strings.Mid(strKeyvalue, i, 1)) % ModValue) == 0)
                    {
                        strKey = strKey.Trim() + ModValue.ToString() + keyno.ToString() + i.ToString();
                    }
                    else
                    {
                        strKey = (strKey.Trim() + (((Convert.ToInt16(Strings.Mid(strKeyvalue, i, 1)) % ModValue) + (keyno))).ToString()).ToString();
                    }

                    // Repeated digit sums collapse strKey to a single digit, for example "7323" →
                    // 15 → 6.
                    while (strKey.Length > 1)
                    {
                        int sum = 0;
                        for (int j = 0; j <= strKey.Length - 1; j += 1)
                        {
                            sum += int.Parse(strKey[j].ToString());
                        }
                        strKey = sum.ToString();
                    }

                    // Only four-character input accumulates one digit per position, in reverse
                    // order. Other lengths keep just the latest digit, so ("12", 1, 2) returns
                    // "9".
                    if (strscramble.Trim().Length == 4)
                    {
                        strscramblefinal = strKey + strscramblefinal;
                    }
                    else
                    {
                        if ((Strings.Len(strKey) > 1))
                        {
                            strscramblefinal = Strings.Right(strKey, 1);
                        }
                        else
                        {
                            strscramblefinal = strKey;
                        }
                    }
                }
            }
            // Input with no digits never sets strscramblefinal, so the accumulated letter values
            // are returned unreduced.
            if (strscramblefinal.Length == 0) strscramblefinal = strKey;
            return strscramblefinal;
        }
        /// <summary>
        /// Like getScramblekey2018, but there is no digit-sum reduction and no position is
        /// appended. Each digit appends digit mod ModValue plus keyno, and then only the last
        /// character is kept. Example ("A5", 3, 2): 'A' gives "37", then 5 mod 3 + 2 = 4 gives
        /// "374", trimmed to "4".
        /// </summary>
        private static string ScrambleKeySegment(string strKeyvalue, int ModValue, int keyno)
        {

            int i = 1;


            string strKey = "";
            string strscramble = "";
            strscramble = strKeyvalue;

            for (i = 1; i <= Strings.Len(strKeyvalue); i++)
            {

                if (Information.IsNumeric(Strings.Mid(strKeyvalue, i, 1)) != true)
                {
                    // Adding an int to a string appends its decimal text, and a letter's value is
                    // not trimmed to one character.
                    strKey += (100 % Strings.Asc(Strings.Mid(strKeyvalue, i, 1)) + (keyno));
                }
                else
                {
                    strKey = (strKey.Trim() + (((Convert.ToInt16(Strings.Mid(strKeyvalue, i, 1)) % ModValue) + (keyno))).ToString()).ToString();


                    if (strscramble.Trim().Length == 4)
                    {
                        strKey = (Strings.Len(strKey) > 1) ? Strings.Right(strKey, 1) : strKey;
                    }
                    else
                    {
                        strKey = (Strings.Len(strKey) > 1) ? Strings.Right(strKey, 1) : strKey;

                    }
                }
            }
            return strKey;
        }



        /// <summary>
        /// Combines two one-character strings according to which of them are numeric. Two letters
        /// give the character at the sum of their codes minus 48, so "A" and "B" give 'S'. Two
        /// digits are added, and any two-digit sum becomes "11". With choice 1 or 2, a numeric
        /// result is then mapped to the character at 48 plus its value. For example, "3" and "4"
        /// give '7', while "6" and "7" give ';'.
        /// </summary>
        private static string MergeKeyChars(string value1, string value2, int choice)
        {
            string output = null;
            string combined = null;
            if (Information.IsNumeric(value1) == false & Information.IsNumeric(value2) == false)
            {
                combined = Convert.ToString(Strings.Chr(Strings.Asc(value1) + Strings.Asc(value2) - 48));
            }
            else if (Information.IsNumeric(value1) & Information.IsNumeric(value2))
            {
                combined = Convert.ToString(Conversion.Val(value1) + Conversion.Val(value2));
                if (Strings.Len(combined.Trim()) == 2)
                {
                    combined = "11";
                }

            }
            else if (Information.IsNumeric(value1) & Information.IsNumeric(value2) == false)
            {
                // A digit followed by a letter takes the letter's ScrambleKeySegment value with
                // modulus 2 and keyno 1.
                combined = ScrambleKeySegment(value2, 2, 1);

            }
            else if (Information.IsNumeric(value1) == false & Information.IsNumeric(value2))
            {
                combined = Convert.ToDouble(Conversion.Val(value2) * Strings.Asc(value1) / 100).ToString();
            }
            if (choice == 1 | choice == 2)
            {
                if (Information.IsNumeric(combined))
                {
                    output = Convert.ToString(Strings.Chr(48 + Convert.ToInt16(combined)));
                }
                else
                {
                    output = combined;
                }
            }
            else
            {
                output = combined;
            }
            return output;
        }
        /// <summary>
        /// Produces a six-character key by merging the characters of value3 and value4 position by
        /// position through MergeKeyChars with choice 2, then concatenating the six parts.
        /// </summary>
        private static string BuildKeyFromParts(string value3, string value4)
        {
            string codes = null;
            int index = 1;
            string part1 = null;
            string part2 = null;
            string part3 = null;
            string part4 = null;
            string part5 = null;
            string part6 = null;
            for (index = 1; index <= Strings.Len(value4) - 1; index += 2)
            {
                codes = codes + NormalizeCode(Strings.Mid(value4, index + 1, 1));
            }
            part1 = MergeKeyChars(Strings.Mid(value3, 1, 1), Strings.Mid(value4, 1, 1), 2);
            part2 = MergeKeyChars(Strings.Mid(value3, 2, 1), Strings.Mid(value4, 2, 1), 2);
            part3 = MergeKeyChars(Strings.Mid(value3, 3, 1), Strings.Mid(value4, 3, 1), 2);
            part4 = MergeKeyChars(Strings.Mid(value3, 4, 1), Strings.Mid(value4, 4, 1), 2);
            part5 = MergeKeyChars(Strings.Mid(value3, 5, 1), Strings.Mid(value4, 5, 1), 2);
            part6 = MergeKeyChars(Strings.Mid(value3, 6, 1), Strings.Mid(value4, 6, 1), 2);
            string FunctionReturnValue = part1 + part2 + part3 + part4 + part5 + part6;
            return FunctionReturnValue;
        }
        /// <summary>
        /// Works like MergeKeyChars, with two differences. A two-digit sum is reduced by adding its
        /// digits: "6" and "7" give 13, then 1 + 3 = 4, which becomes '4'. A letter paired with a
        /// digit is truncated to an integer.
        /// </summary>
        private static string ScrambleKeyPair(string value1, string value2, int choice)
        {
            string output = null;
            string combined = null;
            if (Information.IsNumeric(value1) == false & Information.IsNumeric(value2) == false)
            {
                combined = Convert.ToString(Strings.Chr(Strings.Asc(value1) + Strings.Asc(value2) - 48));
            }
            else if (Information.IsNumeric(value1) & Information.IsNumeric(value2))
            {
                combined = Convert.ToString(Conversion.Val(value1) + Conversion.Val(value2));
                if (Strings.Len(combined.Trim()) == 2)
                {
                    // Mid from position 2 with length 2 reads only the second digit of a
                    // two-character sum.
                    combined = (Conversion.Val(Strings.Mid(combined, 1, 1)) + Conversion.Val(Strings.Mid(combined, 2, 2))).ToString();
                }
            }
            else if (Information.IsNumeric(value1) & Information.IsNumeric(value2) == false)
            {
                combined = ScrambleKeySegment(value2, 2, 1);
            }
            else if (Information.IsNumeric(value1) == false & Information.IsNumeric(value2))
            {
                // Int truncates, so "A" with "5" gives 5 × 65 / 100 = 3.25, which becomes 3 and
                // then '3'.
                combined = Conversion.Int(Conversion.Val(value2) * Strings.Asc(value1) / 100).ToString();
            }
            if (choice == 1 | choice == 2)
            {
                if (Information.IsNumeric(combined))
                {
                    output = Strings.Chr(48 + Convert.ToInt16(combined)).ToString();
                }
                else
                {
                    output = combined;
                }
            }
            else
            {
                output = combined;
            }
            return output;
        }
        /// <summary>
        /// Maps three-letter day abbreviations, in any letter case, to "0" for Sunday through "6"
        /// for Saturday. Any other input returns null.
        /// </summary>
        private static string NormalizeCode(string mystr)
        {
            string dow = null;
            switch (Strings.UCase(mystr))
            {
                case "SUN":
                    dow = "0";
                    break;
                case "MON":
                    dow = "1";
                    break;
                case "TUE":
                    dow = "2";
                    break;
                case "WED":
                    dow = "3";
                    break;
                case "THU":
                    dow = "4";
                    break;
                case "FRI":
                    dow = "5";
                    break;
                case "SAT":
                    dow = "6";
                    break;
            }
            return dow;
        }
        /// <summary>
        /// Pads the key with PadKeyToLength, then walks two-character pairs starting at odd
        /// positions. Each pair is replaced with its KeyCodeToNumber value. Replace changes every
        /// occurrence of the pair in the whole string, and qkey and its length are re-read on each
        /// pass, so later pairs come from the already-modified text.
        /// </summary>
        private static string ReplaceKeyDigits(string qkey)
        {
            qkey = PadKeyToLength(qkey);
            int i = 1;
            for (i = 1; i <= Strings.Len(qkey); i += 2)
            {
                qkey = qkey.Replace(Strings.Mid(qkey, i, 2), KeyCodeToNumber(Strings.Mid(qkey, i, 2)).ToString());
            }
            return qkey;
        }
        /// <summary>
        /// Converts a two-character code to a number through a case-sensitive lookup; for example,
        /// "Sw" gives 10. Any other text is parsed as an integer, so "07" gives 7 and non-numeric
        /// text throws FormatException.
        /// </summary>
        private static int KeyCodeToNumber(string val)
        {
            int t = 0;
            switch (val)
            {


                case "Kc": t = 01; break;
                case "Pr": t = 02; break;
                case "Lz": t = 03; break;
                case "Hd": t = 04; break;
                case "Qn": t = 05; break;
                case "Qt": t = 06; break;
                case "Tf": t = 07; break;
                case "Ww": t = 8; break;
                case "Mh": t = 9; break;
                case "Sw": t = 10; break;
                case "Ge": t = 11; break;
                case "Wz": t = 12; break;
                case "Bj": t = 13; break;
                case "Zt": t = 14; break;
                case "Rk": t = 15; break;
                case "Pl": t = 16; break;
                case "Yq": t = 17; break;
                case "CJ": t = 18; break;
                case "Tk": t = 19; break;
                case "mO": t = 20; break;
                case "Bq": t = 21; break;
                case "Jr": t = 22; break;
                case "Ol": t = 23; break;
                case "Mz": t = 24; break;
                case "Nm": t = 25; break;
                case "Vs": t = 26; break;

                default: t = Convert.ToInt16(val); break;
            }
            return t;
        }
        #endregion ' Registration '
        #endregion ' Methods '
    }
}
