/*
 * Checks a three-part registration key and sets static per-year registration flags. It also works
 * out registration from a server status file, a MySQL licence table and a web service. ValidateKey
 * and getHScramble2018 follow the same path: get a hash string from a BasicAuth class chosen by
 * the numeric value of CDkeyForReg, pad it to 22 characters, cut it into segments and scramble
 * each one. Each segment is then joined with a caller key part and compared to a '$'-separated
 * entry in StoredArgs. IsTdsServerRunning reads Lock\Status.Txt and Serverinfo\MyServer.xml, then
 * calls HasRemoteRegistration. That method gets its database password from ReadOrCreateKeyFile,
 * which first runs LoadCdKeyFlags so IsActivated is current. State shared across methods lives in
 * static fields such as regid, CachedKeyFileText, IsActivated and DbPassword.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Net;
using MySql.Data.MySqlClient;
using Microsoft.VisualBasic;

namespace WindowsApplication1
{
    public static partial class cls_static
    {
        private static bool ValidateKey(string key1, string key2, string key3)
        {
            string expected1 = null;
            string expected2 = null;
            string expected3 = null;
            // Only slot 0 is given a value; the four-slot array is what both BasicAuth
            // constructors receive.
            string[] hashArgs = new string[4];
            hashArgs[0] = "";
            // regid is a shared static field, so other code sees the value chosen below once this
            // method runs.
            regid = "";
            // Values from 201409 up to but not including 201601 use ExtExpress; all others use
            // Express, e.g. 201505 goes to ExtExpress while 201712 and 201300 go to Express.
            if (Convert.ToDouble(CDkeyForReg) >= 201409)
            {
                if (Convert.ToDouble(CDkeyForReg) < 201601)
                {
                    regid = new ExtExpress.BasicAuth(hashArgs).getHashType();
                }
                else
                {
                    regid = new Express.BasicAuth(hashArgs).getHashType();
                }
            }
            else
            {
                regid = new Express.BasicAuth(hashArgs).getHashType();
            }
            // Padding to exactly 22 characters fixes the 1-based Mid offsets: segment one is
            // characters 2 to 11, segment two is 12 to 21, and segment three starts at 22, so it
            // holds just the 22nd character; the first character is never used.
            string hashType = PadKeyToLength(regid);
            string hashType1 = Strings.Mid(hashType, 2, 10);
            string hashType2 = Strings.Mid(hashType, 12, 10);
            string hashType3 = Strings.Mid(hashType, 22, 10);
            // Each segment gets its own fixed pair of arguments, and the third result is kept in
            // hashType4 rather than overwriting hashType3.
            hashType1 = ScrambleKeySegment(hashType1, 35, 76);
            hashType2 = ScrambleKeySegment(hashType2, 65, 110);
            string hashType4 = ScrambleKeySegment(hashType3, 48, 91);
            // Each scrambled segment is combined with the matching caller key part, so part order
            // matters: key1 pairs with segment one, key3 with segment three.
            expected1 = BuildKeyFromParts(hashType1, key1);
            expected2 = BuildKeyFromParts(hashType2, key2);
            expected3 = BuildKeyFromParts(hashType4, key3);
            // StoredArgs[0] must hold at least three '$'-separated fields, otherwise getData1[1]
            // or getData1[2] throws IndexOutOfRangeException once the earlier fields have matched;
            // for example, "a$b$c" splits into three fields.
            string getData = StoredArgs[0];
            string[] getData1 = getData.Split('$');
            // The comparisons are ordinal and case-sensitive, and each later field is only checked
            // when the earlier ones match.
            if (getData1[0] == expected1)
            {
                if (getData1[1] == expected2)
                {
                    if (getData1[2] == expected3)
                    {
                        // The ranges are half-open: 201409 to 201600 sets 2014 to 2018; 201601 to
                        // 202000 adds 2019; anything below 201409 or from 202001 up falls to the
                        // last branch, which sets 2014 to 2020. Flags are only ever set true here,
                        // so values from earlier calls stay.
                        if (Convert.ToDouble(CDkeyForReg) >= 201409 && Convert.ToDouble(CDkeyForReg) < 201501)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201501 && Convert.ToDouble(CDkeyForReg) < 201601)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201601 && Convert.ToDouble(CDkeyForReg) < 201801)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201801 && Convert.ToDouble(CDkeyForReg) < 201809)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201809 && Convert.ToDouble(CDkeyForReg) < 201901)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201901 && Convert.ToDouble(CDkeyForReg) < 202001)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                        }
                        else
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                            IsRegisteredIn2020 = true;
                        }
                        return true;
                    }
                }
            }
            // A mismatch returns false without touching any flag, though regid has already been
            // replaced.
            return false;
        }
        /// <summary>
        /// Works like ValidateKey but compares against StoredArgs[10], uses a different rule for
        /// choosing the hash source, and has extra ranges for 2020 onward; regid is overwritten
        /// without first being reset.
        /// </summary>
        public static bool getHScramble2018(string scdKey1, string scdKey2, string scdKey3)
        {
            string[] hashArgs = new string[4];
            hashArgs[0] = "";
            string expected1, expected2, expected3;
            // ExtExpress is used for 201409 to 201600 and for 202001 to 202301 inclusive, e.g.
            // 202105 selects ExtExpress and 201800 selects Express.
            if ((Convert.ToDouble(CDkeyForReg) >= 201409 && Convert.ToDouble(CDkeyForReg) < 201601) || (Convert.ToDouble(CDkeyForReg) >= 202001 && Convert.ToDouble(CDkeyForReg) <= 202301))
            {
                regid = new ExtExpress.BasicAuth(hashArgs).getHashType();
            }
            else
            {
                regid = new Express.BasicAuth(hashArgs).getHashType();
            }
            string hashType = PadKeyToLength(regid);
            string hashType1 = Strings.Mid(hashType, 2, 10);
            string hashType2 = Strings.Mid(hashType, 12, 10);
            string hashType3 = Strings.Mid(hashType, 22, 10);
            hashType1 = ScrambleKeySegment(hashType1, 35, 76);
            hashType2 = ScrambleKeySegment(hashType2, 65, 110);
            string hashType4 = ScrambleKeySegment(hashType3, 48, 91);
            expected1 = BuildKeyFromParts(hashType1, scdKey1);
            expected2 = BuildKeyFromParts(hashType2, scdKey2);
            expected3 = BuildKeyFromParts(hashType4, scdKey3);
            // The stored comparison value comes from slot 10, not slot 0, so the two validators
            // check different stored keys.
            string getData = StoredArgs[10];
            string[] getData1 = getData.Split('$');
            if (getData1[0] == expected1)
            {
                if (getData1[1] == expected2)
                {
                    if (getData1[2] == expected3)
                    {
                        // The upper bounds of the 2020 and 2021 branches use <=, so 202101 is
                        // taken by the 2020 branch (flags up to 2021) and the 2021 branch covers
                        // 202102 to 202201 (flags up to 2023); e.g. 202250 falls to the last
                        // branch, which sets only 2014 to 2020.
                        if (Convert.ToDouble(CDkeyForReg) >= 201409 && Convert.ToDouble(CDkeyForReg) < 201501)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201501 && Convert.ToDouble(CDkeyForReg) < 201601)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201601 && Convert.ToDouble(CDkeyForReg) < 201801)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201801 && Convert.ToDouble(CDkeyForReg) < 201809)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201809 && Convert.ToDouble(CDkeyForReg) < 201901)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 201901 && Convert.ToDouble(CDkeyForReg) < 202001)
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 202001 && Convert.ToDouble(CDkeyForReg) <= 202101)
                        {
                            // The logged text is fixed and does not include the actual CDkeyForReg
                            // value.
                            General.FSDoLOGEntry("valid key received in and registered April 2020");
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                            IsRegisteredIn2020 = true;
                            IsRegisteredIn2021 = true;
                        }
                        else if (Convert.ToDouble(CDkeyForReg) >= 202101 && Convert.ToDouble(CDkeyForReg) <= 202201)
                        {
                            General.FSDoLOGEntry("valid key received in and registered April 2021");
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                            IsRegisteredIn2020 = true;
                            IsRegisteredIn2021 = true;
                            IsRegisteredIn2022 = true;
                            IsRegisteredIn2023 = true;
                        }
                        else
                        {
                            IsRegisteredIn2014 = true;
                            IsRegisteredIn2015 = true;
                            IsRegisteredIn2016 = true;
                            IsRegisteredIn2017 = true;
                            IsRegisteredIn2018 = true;
                            IsRegisteredIn2019 = true;
                            IsRegisteredIn2020 = true;
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Builds a key by joining seven outputs of getFirstGeneratedKey2018, each from a
        /// five-character slice of str1 paired with one of str2; LenVal is passed as 0, so each
        /// part is the raw computed value.
        /// </summary>
        public static string generatingKeyGST2018(string str1, string str2)
        {
            string str3 = null;
            int i = 1;
            string keyPart2 = null;
            string keyPart3 = null;
            string keyPart4 = null;
            string keyPart5 = null;
            string keyPart6 = null;
            string keyPart7 = null;
            // The loop steps by 4 and reads two characters starting two places on, e.g. a
            // 13-character str2 gives i = 1 and 5, reading characters 3-4 and 7-8.
            for (i = 1; i <= (Strings.Len(str2) - 5); i = i + 4)
            {
                str3 = str3 + NormalizeCode(Strings.Mid(str2, i + 2, 2));
            }

            // The str1 slices start at 1, 8, 14, 21, 27, 31 and 41, and the str2 slices start at
            // 7, 22, 8, 16, 16, 24 and 20, so slices overlap and str2 from 16 is used twice.
            // Full-length slices need str1 to reach character 45 and str2 character 28; shorter
            // inputs give short or empty slices.
            string getFirstGeneratedKey2018 = cls_static.getFirstGeneratedKey2018(Strings.Mid(str1, 1, 5), Strings.Mid(str2, 7, 5), 0);
            keyPart2 = cls_static.getFirstGeneratedKey2018(Strings.Mid(str1, 8, 5), Strings.Mid(str2, 22, 5), 0);
            keyPart3 = cls_static.getFirstGeneratedKey2018(Strings.Mid(str1, 14, 5), Strings.Mid(str2, 8, 5), 0);
            keyPart4 = cls_static.getFirstGeneratedKey2018(Strings.Mid(str1, 21, 5), Strings.Mid(str2, 16, 5), 0);
            keyPart5 = cls_static.getFirstGeneratedKey2018(Strings.Mid(str1, 27, 5), Strings.Mid(str2, 16, 5), 0);
            keyPart6 = cls_static.getFirstGeneratedKey2018(Strings.Mid(str1, 31, 5), Strings.Mid(str2, 24, 5), 0);
            keyPart7 = cls_static.getFirstGeneratedKey2018(Strings.Mid(str1, 41, 5), Strings.Mid(str2, 20, 5), 0);
            // The nested Convert.ToString calls are plain concatenation in order: part one, then
            // keyPart2 through keyPart7.
            return Convert.ToString(Convert.ToString(Convert.ToString(Convert.ToString(Convert.ToString(getFirstGeneratedKey2018 + keyPart2) + keyPart3) + keyPart4) + keyPart5) + keyPart6) + keyPart7;
        }

        /// <summary>
        /// Picks one of four rules by whether each input passes Information.IsNumeric; the four
        /// cases cover every combination, so replace is always assigned.
        /// </summary>
        public static string getFirstGeneratedKey2018(string str1, string str2, int LenVal = 0)
        {
            string getKey = null;
            string replace = null;
            if (!(Information.IsNumeric(str1)) && !(Information.IsNumeric(str2)))
            {
                // Asc reads only the first character of each string. For example, "A" (65) and "B"
                // (66) give 65 + 66 - 32 = 99, which is 'c'. An empty string makes Asc throw
                // ArgumentException.
                replace = Convert.ToString(Strings.Chr(Strings.Asc(str1) + Strings.Asc(str2) - 32));
            }
            else if (Information.IsNumeric(str1) && Information.IsNumeric(str2))
            {
                // The numeric sum is kept while it is at most five characters, e.g. "12345" +
                // "67890" = 80235 stays as is.
                replace = Convert.ToString(Conversion.Val(str1) + Conversion.Val(str2));
                while (Strings.Len(replace.Trim()) > 5)
                {
                    // Longer sums are folded by adding their first two and next two digits, e.g.
                    // 199998 becomes 19 + 99 = 118; the loop repeats until the length is five or
                    // less.
                    replace = (Convert.ToDouble(Strings.Mid(replace, 1, 2)) + Convert.ToDouble(Strings.Mid(replace, 3, 2))).ToString();
                }
            }
            else if (Information.IsNumeric(str1) && !(Information.IsNumeric(str2)))
            {
                // The arguments work out to 58 and 51, and only the non-numeric str2 is used.
                replace = ScrambleKeySegment(str2, 256 - 198, 256 - 205);
            }
            else if (!(Information.IsNumeric(str1)) && Information.IsNumeric(str2))
            {
                // Val returns a double, so the division is fractional, e.g. str2 "200" and str1
                // "A" give 200 * 65 / 100 = 130.
                replace = (Convert.ToDouble(Conversion.Val(str2) * Strings.Asc(str1) / 100)).ToString();
            }
            // Only LenVal 1 or 3 turns a numeric result into a character; the value 0 passed by
            // generatingKeyGST2018 returns replace unchanged.
            if (LenVal == 1 || LenVal == 3)
            {
                if (Information.IsNumeric(replace))
                {
                    // For example, "99" becomes Chr(129). A numeric result above 32767, such as
                    // 80235, makes Convert.ToInt16 throw OverflowException.
                    getKey = Convert.ToString(Strings.Chr(30 + Convert.ToInt16(replace)));
                }
                else
                {
                    getKey = replace;
                }
            }
            else
            {
                getKey = replace;
            }
            return getKey;
        }

        /// <summary>
        /// Returns exactly 22 characters: shorter input gets the needed number of characters from
        /// the start of the filler string appended, so an 18-character input gains 4; longer input
        /// is cut to its first 22. Null counts as length 0 and yields the first 22 filler
        /// characters.
        /// </summary>
        public static string makeString22Charlong(string strValue1)
        {
            string actKey = null;
            string tempStr = null;
            tempStr = "$%0uave76 ^79y&*&8tg-ery5567 erty-8765 234560 ert%^&*67 erty-8765 1f3^$^&* htr4567ert%^&* 567*(&^%$";
            if (Strings.Len(strValue1) < 22)
            {
                actKey = strValue1 + Strings.Left(tempStr, 22 - Strings.Len(strValue1));
            }
            else
            {
                actKey = Strings.Left(strValue1, 22);
            }
            return actKey;
        }
        /// <summary>
        /// Same 22-character pad-or-cut rule as makeString22Charlong; both validators rely on this
        /// exact length for their Mid offsets.
        /// </summary>
        private static string PadKeyToLength(string value)
        {
            string paddedKey = null;
            string padding = null;
            padding = "$%0uave76 ^79y&*&8tg-ery5567 erty-8765 234560 ert%^&*67 erty-8765 1f3^$^&* htr4567ert%^&* 567*(&^%$";
            if (Strings.Len(value) < 22)
            {
                paddedKey = value + Strings.Left(padding, 22 - Strings.Len(value));
            }
            else
            {
                paddedKey = Strings.Left(value, 22);
            }
            return paddedKey;
        }
        /// <summary>
        /// Returns the text HasRemoteRegistration uses as the database password and also caches it
        /// in CachedKeyFileText. LoadCdKeyFlags runs outside the try, so its exceptions reach the
        /// caller; the Lock folder is created when missing, but Key.txt is only read, never
        /// written.
        /// </summary>
        private static string ReadOrCreateKeyFile()
        {
            string result = null;
            LoadCdKeyFlags();
            string keyFilePath;
            Scripting.FileSystemObject fileSystem;
            string returnValue;
            try
            {
                keyFilePath = null;
                fileSystem = new Scripting.FileSystemObjectClass();
                if (!(fileSystem.FolderExists(Application.StartupPath + "\\Lock")))
                {
                    Scripting.Folder arg = fileSystem.CreateFolder(Application.StartupPath + "\\Lock");
                }
                keyFilePath = Application.StartupPath + "\\Lock\\Key.txt";
                if (fileSystem.FileExists(keyFilePath))
                {
                    CachedKeyFileText = File.ReadAllText(keyFilePath);
                    // Replace removes every line break, not just trailing ones, so a value split
                    // across lines is joined into one string.
                    CachedKeyFileText = CachedKeyFileText.Replace(Environment.NewLine, "").Trim();
                }
                else if (IsActivated)
                {
                    CachedKeyFileText = "<activated-db-password>";
                }
                else
                {
                    CachedKeyFileText = "<db-password>";
                }
                result = CachedKeyFileText;
                fileSystem = null;
                returnValue = result;
            }
            catch (Exception)
            {
                // An exception before the assignment below returns null, since result is only set
                // after the file or fallback value is chosen.
                return result;
            }
            return returnValue;
        }
        /// <summary>
        /// Sets IsActivated when cdkey's first '$' field is at least 202001 and its second is
        /// non-empty and at most 202201, e.g. "202005$202112" sets it and "202005$202305" does not.
        /// It never sets the flag false. Fewer than two fields throws IndexOutOfRangeException, and
        /// a non-numeric field throws FormatException.
        /// </summary>
        private static void LoadCdKeyFlags()
        {
            string[] keyParts = new string[2];
            string key = cdkey;
            keyParts = key.Split('$');
            if (keyParts[1].Length > 0)
            {
                if (Convert.ToDouble(keyParts[0]) >= 202001)
                {
                    if (Convert.ToDouble(keyParts[1]) <= 202201)
                    {
                        IsActivated = true;
                    }
                }
            }
        }
        /// <summary>
        /// Continues only when Lock\Status.Txt, with line breaks removed and trimmed, equals the
        /// expected running text exactly. A missing file leaves the text empty and the method does
        /// nothing more.
        /// </summary>
        public static void IsTdsServerRunning()
        {
            General.FSDoLOGEntry("Start");
            string e = "";
            if (System.IO.Directory.Exists(Application.StartupPath + "\\Lock"))
            {
                if (System.IO.File.Exists(Application.StartupPath + "\\Lock\\Status.Txt"))
                {
                    e = System.IO.File.ReadAllText(Application.StartupPath + "\\Lock\\Status.Txt");
                    e = e.Replace(Environment.NewLine, "").Trim();
                }
            }
            General.FSDoLOGEntry(" Data " + e);
            if (e == "TDSServer is Running")
            {
                if (System.IO.Directory.Exists(Application.StartupPath + "\\Serverinfo\\Serverconfig\\"))
                {
                    if (System.IO.File.Exists(Application.StartupPath + "\\Serverinfo\\MyServer.xml"))
                    {
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        doc.Load(Application.StartupPath + "\\Serverinfo\\MyServer.xml");
                        // Reads the first DefaultServer element; if none exists, Item(0) is null
                        // and reading InnerText throws NullReferenceException.
                        string strServerName = doc.GetElementsByTagName("DefaultServer").Item(0).InnerText;
                        General.FSDoLOGEntry("serverqqqqqqqqqq " + strServerName);
                        if (getServerConfig(strServerName) == true)
                        {
                            // A server reachable through getServerConfig but without a
                            // registration row opens the activation form modally and then restarts
                            // the application, whatever the form's result.
                            if (HasRemoteRegistration(strServerName) == false)
                            {
                                frmActivate obj = new frmActivate();
                                obj.ShowDialog();
                                Application.Restart();
                            }
                            else
                            {
                                General.FSDoLOGEntry("valid key received in IsTdsServerRunning");
                                double rtnDate = getyear(strServerName);
                                General.FSDoLOGEntry("year===============  " + rtnDate.ToString());
                                // Unlike the key validators, only the single flag for the returned
                                // year is set; any other value, including 0 from a failed lookup,
                                // sets 2014 and 2015.
                                if (rtnDate == 2023)
                                {
                                    IsRegisteredIn2023 = true;
                                }
                                else if (rtnDate == 2022)
                                {
                                    IsRegisteredIn2022 = true;
                                }
                                else if (rtnDate == 2021)
                                {
                                    IsRegisteredIn2021 = true;
                                }
                                else if (rtnDate == 2020)
                                {
                                    IsRegisteredIn2020 = true;
                                }
                                else if (rtnDate == 2019)
                                {
                                    IsRegisteredIn2019 = true;
                                }
                                else if (rtnDate == 2018)
                                {
                                    IsRegisteredIn2018 = true;
                                }
                                else if (rtnDate == 2017)
                                {
                                    IsRegisteredIn2017 = true;
                                }
                                else if (rtnDate == 2016)
                                {
                                    IsRegisteredIn2016 = true;
                                }
                                else if (rtnDate == 2015)
                                {
                                    IsRegisteredIn2015 = true;
                                }
                                else if (rtnDate == 2014)
                                {
                                    IsRegisteredIn2014 = true;
                                }
                                else
                                {
                                    IsRegisteredIn2014 = true;
                                    IsRegisteredIn2015 = true;
                                }
                            }
                        }
                        else
                        {
                            // The application exits after the message box is dismissed, so nothing
                            // after this call runs on this path.
                            System.Windows.Forms.DialogResult result = MessageBox.Show("Please wait while TDS Server is starting...");
                            Application.Exit();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the InnerXml of /Server/ProxyServer in Serverinfo\Proxy.xml, keeping any markup
        /// inside it. It returns an empty string when the file is missing, cannot be loaded, or
        /// lacks the node, because SelectSingleNode then returns null and the resulting exception
        /// is caught.
        /// </summary>
        public static string checkproxySetting()
        {
            string proxyconfigFile = Application.StartupPath + @"\Serverinfo\Proxy.xml";
            string strServer = "";
            try
            {
                if (File.Exists(proxyconfigFile) == true)
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(proxyconfigFile);
                    try
                    {
                        strServer = xDoc.SelectSingleNode("/Server/ProxyServer").InnerXml;
                    }
                    catch (Exception xe)
                    {
                        strServer = "";
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return strServer;
        }
        /// <summary>
        /// Runs a scalar query on the given server's tdsdb database at port 3306 and reports true
        /// only for a value above zero. A missing row yields null, which Convert.ToInt32 turns into
        /// 0 and so false. Only MySqlException is caught here.
        /// </summary>
        private static bool HasRemoteRegistration(string serverName)
        {
            bool isRegistered = false;
            string serialNo = GetSerialNumber(System.DateTime.Now).ToString();
            string query = "SELECT SCDKEYVALID FROM LICTDS";
            // DbPassword is a shared static field, so this call also updates it for other code.
            DbPassword = ReadOrCreateKeyFile();
            try
            {
                MySqlConnection connection = new MySqlConnection("server=" + serverName + ";port=3306;User Id=TDSDB;database=tdsdb;Password=" + DbPassword);
                connection.Open();
                if (Convert.ToInt32((new MySqlCommand(query, connection)).ExecuteScalar()) > 0)
                {
                    isRegistered = true;
                }
            }
            catch (MySqlException)
            {
                isRegistered = false;
            } return isRegistered;
        }

     /// <summary>
     /// Asks the web service for the registration data of cdKey and RegID and returns it as a
     /// number, or 0 when any exception reaches the outer catch. Each attempt rebuilds the header,
     /// proxy and network settings from scratch, and at most four calls are made.
     /// </summary>
     public static  double GetYear( string cdKey ,string RegID )
        {
            double rtnDate = 0.00;

            try
            {
                int iTry = 0;
                WindowsApplication1.brasatia.AuthHeader SoapHeader;
                WindowsApplication1.brasatia.Service1 proxy;
                WindowsApplication1.brasatia.ActData proxyResponce;
                
                while (true)
                {
                    General.FSDoLOGEntry(" woking....Brasatia act data");
                    ServicePointManager.Expect100Continue = false;
                    // ServicePointManager settings are process-wide, so this TLS choice also
                    // applies to later connections made elsewhere in the program.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
                    General.FSDoLOGEntry(" authenticating....Brasatia act data");
                    SoapHeader = cls_webservice.initializeAuth();
                    proxy = cls_webservice.initializeService();
                    proxyResponce = new WindowsApplication1.brasatia.ActData();
                    ServicePointManager.Expect100Continue = false;
                    AuthHeaderBinder.Bind(SoapHeader, cls_cTDSEngine.UserId);
                    AuthHeaderApplier.Apply(SoapHeader, cls_cTDSEngine.AuthKey);
                    iTry = iTry + 1;
                    cls_webservice.setCredentialsReg(proxy, SoapHeader);
                    string strProxyServerName = "";
                    int strProxyServerPort = 0;
                    string strProxyServerUser = "";
                    string strProxyServerPassword = "";
                    string strProxyServerDomain = "";
                    // Timeout is in milliseconds, so each call gives up after five seconds and
                    // counts as a failed attempt.
                    proxy.Timeout = 5000;
                    cls_static.getproxySetting(System.Windows.Forms.Application.StartupPath, ref strProxyServerName, ref strProxyServerPort, ref strProxyServerUser, ref strProxyServerPassword, ref strProxyServerDomain);
                    General.FSDoLOGEntry(" working proxy check....Brasatia act data");
                    if (strProxyServerName.Trim().Length > 0)
                    {
                        General.FSDoLOGEntry(" Inside proxy check....Brasatia act data");
                        System.Net.WebProxy proxyObject = new System.Net.WebProxy("http://" + strProxyServerName + (strProxyServerPort > 0 ? ":" + strProxyServerPort.ToString() : ""), true);
                        // Explicit credentials are used only when both user and password are
                        // non-empty; otherwise the process's default credentials are sent to the
                        // proxy.
                        if ((strProxyServerUser != "") && (strProxyServerPassword != ""))
                        {
                            System.Net.NetworkCredential userCreadential = new System.Net.NetworkCredential(strProxyServerUser, strProxyServerPassword, strProxyServerDomain);
                            proxyObject.UseDefaultCredentials = false;
                            proxyObject.Credentials = userCreadential;
                        }
                        else
                        {
                            proxyObject.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        }
                        proxy.Proxy = proxyObject;
                    }
                    General.FSDoLOGEntry(" call brasatia act data....Brasatia act data");
                    try
                    {
                        General.FSDoLOGEntry("start......cdkey " + cdKey + " - " +RegID );
                        proxyResponce = proxy.WEBTELACTDATA(cdKey, RegID);
                        General.FSDoLOGEntry("proxy.RegisteredYear: " + proxyResponce + "-" + " cdkey: " +cdKey+ " - " +RegID);
                        break;
                    }
                    catch (Exception ex1)
                    {
                        General.FSDoLOGEntry("Last error in year find  " + ex1.Message);
                        General.FSLogProxy(proxy, @"C:\\Temp\\log.txt");
                        // iTry is already incremented before the call, so retries continue after
                        // the first three failures and the fourth failure ends the loop.
                        if (iTry < 4)
                        {
                            continue;
                        }
                        break;
                    }
                }
                // After four failures proxyResponce is still the fresh ActData object from the
                // last attempt; whatever the conversion does, any exception here is caught below
                // and 0 is returned.
                General.FSDoLOGEntry("proxy.RegisteredYear S: " + Convert.ToInt32(proxyResponce));
                rtnDate =   Convert.ToInt32(proxyResponce);
            }
            catch (Exception ex)
            {
                General.FSDoLOGEntry("Exception occured in the function GetYear(): " + ex.Message);
            }
            return rtnDate;
        }
    }
}
