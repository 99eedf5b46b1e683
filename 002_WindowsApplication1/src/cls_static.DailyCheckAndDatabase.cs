/*
 * Checks values held in a remote MySQL database and gives the rest of the class a small
 * data-access layer over two backends. RunDailyCheck walks a chain of gated single-value queries
 * to produce a numeric status. CheckUsageCount looks for today's rows in tlog, and
 * IsMachineAuthorized looks for this machine's name or address in user_loggedin_info. These three
 * share the static DbPassword, and each refreshes it from ReadOrCreateKeyFile before connecting.
 * GetTDSType reads the backend type from a text file, GetLoginConnectionstr turns it into a Jet
 * OLE DB or MySQL connection string, and GetDataSet and ExecuteNonQuery use both to run
 * statements, logging most failures with WriteLog instead of throwing them.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using HtmlAgilityPack;
using MySql.Data.MySqlClient;
using App.Data;
namespace WindowsApplication1 {
    public static partial class cls_static {
        /// <summary>
        /// Runs a chain of single-value queries against the named MySQL database and returns a
        /// numeric status made of ConfigValues.caf results. The first query runs on every call.
        /// Each later block runs only when the status so far equals that block's gate value, so the
        /// order of the blocks decides which stages can be reached. Each block sets one of two
        /// values from comparing the scalar result, or a third value when a MySqlException is
        /// caught; other exception types leave the method.
        /// </summary>
        private static double RunDailyCheck(string DatabaseName) {
            double functionReturnValue = 0;
            string strDate = FormatDateCode(DateTime.Now).ToString();
            string strQuery = "SELECT end_date FROM  `testversion` WHERE  `active` = 1";
            // The password field is read here and reused by the following blocks until it is read
            // again in the blocks gated on caf(7936), caf(7968) and caf(8008).
            DbPassword = ReadOrCreateKeyFile();
            try {
                MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
                ";Use Compression=True;" + "password=" + DbPassword);
                strConn.Open();
                // ExecuteScalar yields the first column of the first row. Convert.ToString turns a
                // missing row (null) or a database NULL into an empty string, so those cases take
                // the else branch below.
                string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
               cls_static.WriteLog(strReturn);
                
                // The comparison is exact and case-sensitive, so only the text Permanent selects
                // the first value.
                if (strReturn == "Permanent")
                {
                    functionReturnValue = ConfigValues.caf(7752);
                }
                else {
                    functionReturnValue = ConfigValues.caf(7760);
                }
            }
            catch (MySqlException er)
            {
                // Only failures raised by the MySQL client are caught; the error is logged and the
                // status gets a distinct value that the next gate compares like any other.
                cls_static.WriteLog("TestVersion- Error in select query:" + er.Message);
                functionReturnValue = ConfigValues.caf(7768);
            }

            // Gates compare doubles with ==, so a block runs only when the previous step produced
            // exactly the value caf returns for its gate.
            if (functionReturnValue == ConfigValues.caf(7776))
            {
                strQuery = "SELECT expiry_date FROM  `testversion` WHERE  `active` = 1";
               
                try
                {
                    MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                    strConn.Open();
                    string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
                    // Any text other than the StringTable string, including the empty string for
                    // no row, takes the else branch.
                    if (strReturn == StringTable.aan(18528))
                    {
                        functionReturnValue = ConfigValues.caf(7784);
                    }
                    else {
                        functionReturnValue = ConfigValues.caf(7792);
               
                    }
                }
                catch (MySqlException er)
                {
                    cls_static.WriteLog("TestVersion- Error in select query:" + er.Message);
                    functionReturnValue = ConfigValues.caf(7800);
                }
            }

            if (functionReturnValue == ConfigValues.caf(7808))
            {
                strQuery = "SELECT end_date FROM  `testversion` WHERE  `active` = 1";

                try
                {
                    MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                    strConn.Open();
                    string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
                    if (strReturn == StringTable.aan(18695))
                    {
                        functionReturnValue = ConfigValues.caf(7816);
                    }
                    else {
                        functionReturnValue = ConfigValues.caf(7824);
                      
                    }
                }
                catch (MySqlException er)
                {
                    cls_static.WriteLog("TestVersion- Error in select query:" + er.Message);
                    functionReturnValue = ConfigValues.caf(7832);
                }
            }
            if (functionReturnValue == ConfigValues.caf(7840))
            {
                // start_date is read here and again in the next block with the same query text;
                // each block compares it with its own StringTable string.
                strQuery = "SELECT start_date FROM  `testversion` WHERE  `active` = 1";

                try
                {
                    MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                    strConn.Open();
                    string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
                    if (strReturn == StringTable.aan(18862))
                    {
                        functionReturnValue = ConfigValues.caf(7848);
                    }
                    else {
                        functionReturnValue = ConfigValues.caf(7856);
                     
                    }
                }
                catch (MySqlException er)
                {
                    cls_static.WriteLog("TestVersion- Error in select query:" + er.Message);
                    functionReturnValue = ConfigValues.caf(7864);
                }
            }
            if (functionReturnValue == ConfigValues.caf(7872))
            {
                strQuery = "SELECT start_date FROM  `testversion` WHERE  `active` = 1";

                try
                {
                    MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                    strConn.Open();
                    string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
                    if (strReturn == StringTable.aan(19029))
                    {
                        functionReturnValue = ConfigValues.caf(7880);
                    }
                    else {
                        functionReturnValue = ConfigValues.caf(7888);
                      
                    }
                }
                catch (MySqlException er)
                {
                    cls_static.WriteLog("TestVersion- Error in select query:" + er.Message);
                    functionReturnValue = ConfigValues.caf(7896);
                }
            }
            if (functionReturnValue == ConfigValues.caf(7904))
            {
                // From here on the query text itself comes from StringTable, so each block's query
                // and its expected result are both looked up at run time.
                strQuery = StringTable.aan(19062);

                try
                {
                    MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                    strConn.Open();
                    string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
                    if (strReturn == StringTable.aan(19196))
                    {
                        functionReturnValue = ConfigValues.caf(7912);
                    }
                    else {
                        functionReturnValue = ConfigValues.caf(7920);
                    }
                }
                catch (MySqlException er)
                {
                    cls_static.WriteLog("TestVersion- Error in select query:" + er.Message);
                    functionReturnValue = ConfigValues.caf(7928);
                }
            }

            if (functionReturnValue == ConfigValues.caf(7936))
            {
                string strTemp = FormatDateCode(DateTime.Now).ToString();
                strQuery = StringTable.aan(19229);
                DbPassword = ReadOrCreateKeyFile();
                try
                {
                    MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                    strConn.Open();
                    string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
                    if (strReturn == StringTable.aan(19363))
                    {
                        functionReturnValue = ConfigValues.caf(7944);
                    }
                    else {
                        functionReturnValue = ConfigValues.caf(7952);
                      
                    }
                }
                catch (MySqlException)
                {
                    // Unlike the earlier blocks, this catch does not log; a failure only sets the
                    // status.
                    functionReturnValue = ConfigValues.caf(7960);
                }
            }
            if (functionReturnValue == ConfigValues.caf(7968))
            {
                functionReturnValue = ConfigValues.caf(7976);
                strQuery = StringTable.aan(19396);
                DbPassword = ReadOrCreateKeyFile();
                try
                {
                    MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                    strConn.Open();
                    string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
                    if (strReturn == StringTable.aan(19530))
                    {
                        functionReturnValue = ConfigValues.caf(7984);
                    }
                    else {
                        functionReturnValue = ConfigValues.caf(7992);
                       
                    }
                }
                catch (MySqlException)
                {
                    functionReturnValue = ConfigValues.caf(8000);
                }
            }
            if (functionReturnValue == ConfigValues.caf(8008))
            {
                functionReturnValue = ConfigValues.caf(8016);
                strQuery = StringTable.aan(19563);
                DbPassword = ReadOrCreateKeyFile();
                try
                {
                    MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                    strConn.Open();
                    string strReturn = System.Convert.ToString(new MySqlCommand(strQuery, strConn).ExecuteScalar());
                    if (strReturn == StringTable.aan(19697))
                    {
                        functionReturnValue = ConfigValues.caf(8024);
                    }
                    else {
                        functionReturnValue = ConfigValues.caf(8032);
                    }
                }
                catch (MySqlException)
                {
                    functionReturnValue = ConfigValues.caf(8040);
                }
            }
            // Returns whatever the last block that ran assigned; once a gate fails, every later
            // gate is tested against that same value.
            return functionReturnValue;
        }
        /// <summary>
        /// Counts tlog rows whose LOGDATE equals today's date code from FormatDateCode and returns
        /// true when at least one exists, false when the count is zero. A MySqlException is logged
        /// and also yields true, so a failed connection or query gives the same result as a found
        /// row.
        /// </summary>
        private static bool CheckUsageCount(string DatabaseName)
        {
            bool functionReturnValue = true;
            string strDate = FormatDateCode(DateTime.Now).ToString();
            string strQuery = "SELECT count(id) FROM  `tlog` WHERE LOGDATE = @logdate";
            DbPassword = ReadOrCreateKeyFile();
            cls_static.WriteLog("last_query");
            try
            {
                MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
   ";Use Compression=True;" + "password=" + DbPassword);
                strConn.Open();
                MySqlCommand oCmd = new MySqlCommand(strQuery, strConn);
                // The date code goes in as a parameter, so a stored LOGDATE matches only if it
                // uses the same unpadded format that FormatDateCode produces.
                oCmd.Parameters.AddWithValue("@logdate", strDate);
                // count(id) returns one row even for an empty table, so the scalar is a number and
                // a count of zero leads to false.
                int strReturn = System.Convert.ToInt32(oCmd.ExecuteScalar());
                cls_static.WriteLog("check_log" + strReturn.ToString());
                if (strReturn > 0)
                {
                    functionReturnValue = true;
                }
                else
                {
                    functionReturnValue = false;
                }
            }
            catch (MySqlException er)
            {
                cls_static.WriteLog("Check_Log_Details- Error in select query:" + er.Message.ToString());
                functionReturnValue = true;
            }

            return functionReturnValue;
        }
        /// <summary>
        /// Builds a date code from the year, month and day without zero padding. A month or day
        /// below 10 is preceded by a dash, while 10 or above is appended with no separator. Month 3
        /// and day 7 give the year followed by "-3-7", month 11 and day 25 give the year followed
        /// by "1125", and month 11 with day 5 gives the year followed by "11-5".
        /// </summary>
        private static string FormatDateCode(DateTime dtm)
        {
            string returnstring = null;
            returnstring = dtm.Year.ToString();
            if (Convert.ToDouble(dtm.Month) < 10)
            {
                returnstring = returnstring + "-" + dtm.Month;
            }
            else
            {
                returnstring = returnstring + dtm.Month;
            }
            if (dtm.Day < 10)
            {
                returnstring = returnstring + "-" + dtm.Day;
            }
            else
            {
                returnstring = returnstring + dtm.Day;
            }
            return returnstring;
        }
        /// <summary>
        /// Looks for the machine name, then the local address, as a substring of IP_ADDRESS in
        /// user_loggedin_info, and returns true on the first positive count. A MySqlException is
        /// logged and also yields true.
        /// </summary>
        private static bool IsMachineAuthorized(string DatabaseName)
        {
            string strMachineName = System.Environment.MachineName;
            string strIpAddress = "";
            // When NICLIST.txt exists in the startup folder the address lookup is skipped and
            // strIpAddress stays empty. The second pattern then becomes "%%", which LIKE matches
            // against any non-null IP_ADDRESS, so the second count covers every such row.
            if (!System.IO.File.Exists(Application.StartupPath + "\\NICLIST.txt"))
            {
                strIpAddress = GetLocalIpAddress();
            }
            cls_static.WriteLog("ipaddress" + strIpAddress);
            bool functionReturnValue = true;
            string strDate = FormatDateCode(DateTime.Now).ToString();
            string strQuery = "SELECT count(id) FROM  `user_loggedin_info` WHERE IP_ADDRESS like @ipaddress";
            string strQuery2 = "SELECT count(id) FROM  `user_loggedin_info` WHERE IP_ADDRESS like @ipaddress";
            DbPassword = ReadOrCreateKeyFile();
            try
            {
                MySqlConnection strConn = new MySqlConnection("Data Source= 203.0.113.10; user=<db-user>;pwd=<db-password>; database=" + DatabaseName +
";Use Compression=True;" + "password=" + DbPassword);
                strConn.Open();
                cls_static.WriteLog("sql conn success");
                MySqlCommand oCmd = new MySqlCommand(strQuery, strConn);
                // Wrapping the name in % wildcards lets it match anywhere inside IP_ADDRESS, so a
                // longer value that contains this machine name also counts.
                oCmd.Parameters.AddWithValue("@ipaddress", "%" + strMachineName + "%");
                int strReturn = System.Convert.ToInt32(oCmd.ExecuteScalar());
                cls_static.WriteLog("check_active_user" + strReturn.ToString());
                if (strReturn > 0)
                {
                    functionReturnValue = true;
                    // Returning here skips the address query once the machine name is found.
                    return functionReturnValue;
                }
                else
                {
                    MySqlCommand oCmd2 = new MySqlCommand(strQuery2, strConn);
                    oCmd2.Parameters.AddWithValue("@ipaddress", "%" + strIpAddress + "%");
                    strReturn = System.Convert.ToInt32(oCmd2.ExecuteScalar());
                    cls_static.WriteLog("check_active_user" + strReturn.ToString());
                    if (strReturn > 0)
                    {
                        functionReturnValue = true;
                        return functionReturnValue;
                    }
                }
            }
            catch (MySqlException er)
            {
                cls_static.WriteLog("ActiveUserConnectionCheck- Error in select query:" + er.Message.ToString());
                functionReturnValue = true;
            }

            return functionReturnValue;
        }
        /// <summary>
        /// Resolves the host's own addresses and returns the last one if its text starts with
        /// 192.168, otherwise the first one. Any exception is swallowed and an empty string is
        /// returned. That covers an empty address list and an address text shorter than seven
        /// characters, where Substring(0, 7) throws.
        /// </summary>
        private static string GetLocalIpAddress()
        {
            try
            {
                IPAddress[] addr = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                // Only the last entry is tested; when it does not start with 192.168, the first
                // entry is returned whatever its value.
                if (addr[addr.Length - 1].ToString().Substring(0, 7) == "192.168" || addr[addr.Length - 1].ToString().Substring(0, 7) == "192.168")
                {
                    return addr[addr.Length - 1].ToString();
                }
                else
                {
                    return addr[0].ToString();
                }
            }
            catch
            {
            }

            return "";
        }
        /// <summary>
        /// Returns the backend type: XTPS by default, or the content of tds\tdstype.txt under the
        /// startup folder. Case is kept exactly as written in the file. A read error is logged and
        /// leaves the default, and every call writes the result to the log, so callers that ask
        /// more than once produce several log lines.
        /// </summary>
        public static string GetTDSType()
        {
            string strFileContent = "XTPS";
            try
            {

                if (Directory.Exists(Application.StartupPath + "\\tds")) {
                    if (File.Exists(Application.StartupPath + "\\tds\\tdstype.txt")) {
                        strFileContent = File.ReadAllText(Application.StartupPath + "\\tds\\tdstype.txt");
                        // Removing Environment.NewLine drops a trailing line break. Lines
                        // separated by it are joined without a separator, and Trim then removes
                        // outer whitespace.
                        strFileContent = strFileContent.Replace(Environment.NewLine,"").Trim();
                    }
                }          
            }
            catch (Exception ex)
            {
                cls_static.WriteLog("GetTDSType - Error in GetTDSType:" + ex.Message);
            }
            cls_static.WriteLog("TDSType:" + strFileContent);
            return strFileContent;
        }
        /// <summary>
        /// Builds the connection string for the backend named by GetTDSType, compared after ToUpper
        /// so any casing in the file works. XTPS gives a Jet OLE DB 4.0 string pointing at the
        /// .accdb file named databaseName in the xtps folder under the startup path. TDS gives a
        /// string later used with MySqlConnection, assembled from StringTable parts, getServerName
        /// and ReadOrCreateKeyFile. Any other type, or an exception while building, returns an
        /// empty string.
        /// </summary>
        public static string GetLoginConnectionstr(string databaseName)
        {
            string ConnStr = "";
            try
            {
               // When this test fails, the else-if calls GetTDSType again, so the type file is
               // read and logged a second time.
               if(cls_static.GetTDSType().ToUpper()=="XTPS")            
                {
                    ConnStr = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + Application.StartupPath + "\\xtps\\" + databaseName + ".accdb;Persist Security Info=False;";
                }
               
                else if (cls_static.GetTDSType().ToUpper()=="TDS")                
                {
                    string strUserName = StringTable.aan(20705);
                    string strPassword = StringTable.aan(20714);
                    // ConnStr is assigned only after the whole concatenation succeeds, so an
                    // exception from any part leaves it empty.
                    ConnStr = StringTable.aan(20737) + getServerName() + StringTable.aan(20754) + ReadOrCreateKeyFile() + StringTable.aan(20767) + databaseName +
                        StringTable.aan(20788) + strUserName + StringTable.aan(20799) + strPassword + StringTable.aan(20820);
                
                }
               
            }
            catch (Exception ex)
            {

            }
            return ConnStr;
        }

        /// <summary>
        /// Reads client.cfg in the startup folder as XML and returns the inner text of its first
        /// serverea element. A missing file returns an empty string. A load error, or a document
        /// without that element (Item(0) gives null, so InnerText throws), is caught and also
        /// returns an empty string.
        /// </summary>
        public static string getServerName()
        {
            string strServerName = "";
            try {
             
                if (File.Exists(Application.StartupPath + "\\client.cfg")) {
                    XmlDocument x = new XmlDocument();
                    x.Load(Application.StartupPath + "\\client.cfg");
                    strServerName = x.GetElementsByTagName("serverea").Item(0).InnerText;
               
                }
            }
            catch (Exception ex)
            {

            }

            return strServerName;
        }

        /// <summary>
        /// Runs a query against the backend named by GetTDSType and returns the filled DataSet.
        /// Only the exact strings TDS and XTPS pick a branch, unlike the upper-cased test in
        /// GetLoginConnectionstr. Any other type, or any logged error, returns the DataSet as it
        /// stands, possibly with no tables.
        /// </summary>
        public static DataSet GetDataSet(string strQry,string DatabaseName)
        {
            string strConnStr = cls_static.GetLoginConnectionstr(DatabaseName);
            string strType = cls_static.GetTDSType();
            DataSet dset = new DataSet();
            try
            {
                if (strType == "TDS")
                {
                    MySqlConnection mConn = new MySqlConnection(strConnStr);
                    // The data adapter opens the closed connection itself for Fill and closes it
                    // again afterwards, so no explicit Open is needed.
                    int NumRecords = new MySqlDataAdapter(strQry, mConn).Fill(dset);
                }
                else if (strType == "XTPS")
                {
                    OleDbConnection oleDBConn = new OleDbConnection(strConnStr);
                    OleDbDataAdapter oleAdpt = new OleDbDataAdapter(strQry, oleDBConn);
                    // The result table is named after the query text, so a caller reading it by
                    // name must use the same string; the MySQL branch uses the adapter's default
                    // table name instead.
                    oleAdpt.Fill(dset, strQry);
                }
            }
            catch (Exception ex)
            {
                cls_static.WriteLog("GetDataset -error in query:" + ex.Message);
            }
            return dset;
        }
        /// <summary>
        /// Runs a statement against the backend from GetTDSType, with the same exact TDS/XTPS test
        /// as GetDataSet. The returned DataSet is created empty and never filled, so callers only
        /// get a non-null object back. Errors while executing are logged by the inner catch; an
        /// error from Open or from building the connection reaches the outer catch and is logged
        /// there.
        /// </summary>
        public static DataSet ExecuteNonQuery(string strQry, string DatabaseName)
        {
            string strConnStr = cls_static.GetLoginConnectionstr(DatabaseName);
            string strType = cls_static.GetTDSType();
            DataSet dset = new DataSet();
            try
            {
                if (strType == "TDS")
                {
                    MySqlConnection mConn = new MySqlConnection(strConnStr);
                    MySqlCommand oCmd = new MySqlCommand(strQry, mConn);
                    // A freshly created connection is closed, so this check always leads to Open
                    // on the first pass.
                    if (mConn.State == ConnectionState.Closed)
                    {
                        mConn.Open();
                    }
                    try
                    {
                        // The affected-row count stays local and is not passed back to the caller.
                        int NumRecords = oCmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        cls_static.WriteLog("ExecuteNonQuery -error in query:" + e.Message);
                    }
                    finally
                    {
                        // The finally block closes the connection opened above whether or not the
                        // statement succeeded, so a failed statement does not leave it open.
                        if (mConn.State == ConnectionState.Open)
                        {
                            mConn.Close();
                        }
                    }
                }
                else if (strType == "XTPS")
                {

                    OleDbConnection oleDBConn = new OleDbConnection(strConnStr);
                    OleDbCommand oCmd = new OleDbCommand(strQry, oleDBConn);
                    if (oleDBConn.State == ConnectionState.Closed)
                    {
                        oleDBConn.Open();
                    }
                    try
                    {
                        oCmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        cls_static.WriteLog("ExecuteNonQuery -error in query:" + e.Message);
                    }
                    finally
                    {
                        // The OLE DB branch mirrors the MySQL one: the connection is closed here
                        // after both success and a logged failure.
                        if (oleDBConn.State == ConnectionState.Open)
                        {
                            oleDBConn.Close();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                cls_static.WriteLog("ExecuteNonQuery -error in query:" + ex.Message);
            }
            return dset;
        }
    }

}
