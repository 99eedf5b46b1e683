/*
 * Holds the main form's challan check, due-date notice, proxy test, startup and update logic.
 * VerifyChallan hashes the challan fields with GetMd5Hash and looks for the hash in a CSI file.
 * OnFormLoad sets the title and rounding mode from local files, then starts background work unless
 * the build is a demo. RunUpdateCheck calls IsUpdateBlocked, which calls DownloadWithRetry to
 * refresh userdata.txt and may exit the process. OnUpdateWorkerDoWork runs StartBackgroundDownload
 * and then IsNewerVersion. These steps share state only through files under the startup folder.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Collections.Generic;
using WebtelDownload;
using WebtelDownload.Core;

using MySql.Data.MySqlClient;
using WebtelDownload.Core.Extensions;
using System.Threading;
using System.ComponentModel;
using System.Net;
using Microsoft.VisualBasic;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;
using System.Data.SqlClient;

using System.Xml;

using DalvaZa;



namespace WindowsApplication1
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Returns true when the MD5 of the joined challan fields matches any line of the CSI file
		/// after its header line. Any exception is shown in a message box and gives false.
		/// </summary>
		public static bool VerifyChallan(string CsiFilePath, string BankBranchCode, string DateOfChallanNo, string BankChallanNo, double DepositAmountAsPerChallan, string TAN)
		{
			try
			{
				// The amount is always written with two decimals, so 1500 becomes "1500.00", and
				// the text ends with "N". Field order must match the lines in the CSI file, or no
				// hash will match.
				string str_text = BankBranchCode + DateOfChallanNo + BankChallanNo + TAN + Strings.Format(DepositAmountAsPerChallan, "0.00") + "N";
				StreamReader csi = new StreamReader(CsiFilePath);
				// The first line is a header and is read only to skip it.
				string strCsiHeader = csi.ReadLine();
				string verify_key = GetMd5Hash(MD5.Create(), str_text);
				while (csi.Peek() != -1)
				{
					if (verify_key == csi.ReadLine())
					{
						return true;
					}
				}
				csi.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Returns the hash of the UTF-8 bytes of input as lowercase hex. Each of the 16 bytes
		/// gives two digits, so the result is always 32 characters.
		/// </summary>
		public static string GetMd5Hash(MD5 md5Hash, string input)
		{

			// Convert the input string to a byte array and compute the hash.
			byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

			// Create a new Stringbuilder to collect the bytes
			// and create a string.
			StringBuilder sBuilder = new StringBuilder();

			// Loop through each byte of the hashed data
			// and format each one as a hexadecimal string.
			for (int i = 0; (i <= data.Length - 1); i++)
			{
				// "x2" pads to two digits, so byte 10 gives "0a" rather than "a".
				sBuilder.Append(data[i].ToString("x2"));
			}

			// Return the hexadecimal string.
			return sBuilder.ToString();
		}

		/// <summary>
		/// Shows two notices only when the report date's day of month is past the last day of the
		/// start date's month. For example, a February start with a report date on the 30th.
		/// </summary>
		private void RecalculateDueDates(System.Object sender, System.EventArgs e)
		{
			// Despite the name, this keeps the start date's own day, not day 1.
			DateTime firstOfTheMonth = new DateTime(startDatePicker.Value.Year, startDatePicker.Value.Month, startDatePicker.Value.Day);
			int maxday = DateTime.DaysInMonth(startDatePicker.Value.Year, startDatePicker.Value.Month);
			// Adding the days left in the month lands on the month's last day. For example, a
			// start of 10 March gives 31 - 10 = 21 days added, which is 31 March.
			DateTime LastOfTheMonth = firstOfTheMonth.AddDays(maxday - startDatePicker.Value.Day);
			DateTime curdate = endDatePicker.Value;
			if (Convert.ToDouble(reportDatePicker.Value.ToString("dd")) > Convert.ToDouble(LastOfTheMonth.ToString("dd")))
			{
				DateTime reportDate = reportDatePicker.Value;
				// The month span is counted inclusively from start to report date. March to May
				// gives 3.
				int y = reportDatePicker.Value.Month - startDatePicker.Value.Month + 1;
				int eomdate = 0;
				int ans = 0;
				// When the end date is in the start month, only eomdate gets the span and ans
				// stays 0. When the report and end months match, only ans gets it.
				if (curdate.Month == firstOfTheMonth.Month && curdate.Year == firstOfTheMonth.Year)
				{
					eomdate = y;
				}
				else if (Convert.ToDouble(reportDate.ToString("MM")) == Convert.ToDouble(curdate.ToString("MM")))
				{
					ans = y;
				}
				else
				{
					// Otherwise the months from end to report date are split off. With a March
					// start, April end and May report date, eomdate is 2 and ans is 3 - 2 = 1.
					eomdate = reportDate.Month - curdate.Month + 1;
					y = y - eomdate;
					ans = y;
				}
				MessageBox.Show("No. of Days lost on account of holidays within the period is " + ans);
				DialogResult lastmsg = MessageBox.Show("TDS Will be deducted in same month i.e. no. of days more than 30 due to not charging tds in holidays i.e, " + eomdate);
			}
		}
		/// <summary>
		/// Returns an empty string when the request gets a response, and the exception message when
		/// it fails. The response body is never read.
		/// </summary>
		private string TestProxyConnection(string url, int port, string username, string password, string domain)
		{
			try
			{
				HttpWebRequest Request = (HttpWebRequest)WebRequest.Create("http://www.incometaxindia.gov.in/_layouts/15/DBDCounter/DBDCounter.aspx?CounterName=Traces Challan Status KeywordText");
				if (url.Length > 0)
				{
					// A port of 0 or less leaves the port out of the proxy address. The true
					// argument makes local addresses skip the proxy.
					WebProxy ProxyServer = new WebProxy("http://" + url + (port > 0 ? ":" + port.ToString() : ""), true);
					// Explicit credentials are used only when both username and password are
					// given. Every other case uses the process's default credentials.
					if (username != "")
					{
						if (password != "")
						{
							NetworkCredential Credentials = new NetworkCredential(username, password, domain);
							ProxyServer.UseDefaultCredentials = false;
							ProxyServer.Credentials = Credentials;
						}
						else
						{
							ProxyServer.Credentials = CredentialCache.DefaultCredentials;
						}
					}
					else
					{
						ProxyServer.Credentials = CredentialCache.DefaultCredentials;
					}
					Request.Proxy = ProxyServer;
				}
				HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
				Stream Rs = Response.GetResponseStream();
				string SourceCode = "";
				Rs.Close();
				Response.Close();
				Request.Abort();
				return SourceCode;
			}
			catch (Exception exc)
			{
				return exc.Message;
			}
		}

		/// <summary>
		/// Sets up the form from the static registration state. Labels, title and rounding are set
		/// first, then background work is started unless this is a demo build.
		/// </summary>
		private void OnFormLoad(System.Object sender, System.EventArgs e)
		{
			if (cls_static.cdkey.Trim().Length > 0)
				versionLabel.Visible = true;
			if (cls_static.reg2024 == false)
				websiteLink.Visible = true;
			try
			{
				// Failures while registering the download protocol are swallowed, so the form
				// still loads without it.
				extensions = new List<IExtension>();
				extensions.Add(new WebtelDownload.Extension.Protocols.HttpFtpProtocolExtension());
			}
			catch
			{
			}

			objFunctionLib.WriteToLog((cls_static.cdkey.Trim().Length > 0 ? "CD key present" : "CD key missing") + "---------------------------------");
			objFunctionLib.WriteToLog(cls_static.filePath.Trim() + "---------------------------------");
			objFunctionLib.WriteToLog(cls_static.IsRegisteredIn2021.ToString() + "---------------------------------");
			objFunctionLib.WriteToLog(cls_static.IsRegisteredIn2020.ToString() + "---------------------------------");
			objFunctionLib.WriteToLog(cls_static.IsRegisteredIn2019.ToString() + "---------------------------------");
			objFunctionLib.WriteToLog(cls_static.IsRegisteredIn2018.ToString() + "---------------------------------");
			objFunctionLib.WriteToLog(cls_static.IsRegisteredIn2017.ToString() + "---------------------------------");

			if (File.Exists(Application.StartupPath + @"\Reg.XML"))
			{
				XmlDocument doc1 = new XmlDocument();
				doc1.Load(Application.StartupPath + @"\Reg.XML");
				// The title suffix comes from the newest registration flag that is set, checked
				// from reg2024 down. With no flag set it falls back to the oldest year.
				Text = "WebTDS " + doc1.SelectSingleNode("/XmlRegisterData/ReleaseNo").InnerText + (cls_static.reg2024 ? " - AY 2025-26" : (cls_static.IsRegisteredIn2023 ? " - AY 2024-25" : (cls_static.IsRegisteredIn2022 ? " - AY 2023-24" : (cls_static.IsRegisteredIn2021 ? " - AY 2022-23" : (cls_static.IsRegisteredIn2020 ? " - AY 2021-22" : (cls_static.IsRegisteredIn2019 ? " - AY 2020-21" : (cls_static.IsRegisteredIn2018 ? " - AY 2019-20" : (cls_static.IsRegisteredIn2017 ? " - AY 2018-19" : (cls_static.IsRegisteredIn2016 ? " - AY 2017-18" : " - AY 2016-17"))))))))) + "";

			}
			string sParam = "YES";
			// sParam starts as "YES", so rounding to one rupee is on unless the call replaces it
			// with something else.
			objFunctionLib.bpm_GetParam_ReturnValue(Application.StartupPath,ref sParam);
			if (sParam.Trim().ToUpper() == "YES")
			{
				copyrightLabel.Text = " - (1 Rupee Rounded Off)";
				cls_static.IsRoundOff = true;

			}
			else
			{
				copyrightLabel.Text = " - (1 Rupee Not Rounded Off)";
				cls_static.IsRoundOff = false;
			}


			if (!cls_static.IsDemo)
			{
				if (!cls_static.IsStartFromPayroll)
				{
					BackgroundWorker bwVersion = new BackgroundWorker();

					// The sync worker is skipped when the form was started from payroll.
					bwVersion.DoWork += RunSyncWorker;
					bwVersion.RunWorkerAsync();
				}


				// The update worker runs only when the updater executable is present, since it may
				// launch that executable.
				if (File.Exists(Application.StartupPath + @"\Web_LastUpdate.exe"))
				{
					BackgroundWorker bw = new BackgroundWorker();

					bw.DoWork += OnUpdateWorkerDoWork;
					bw.RunWorkerAsync();
				}
				if (!cls_static.IsStartFromPayroll)
				{
					if (Directory.Exists(Application.StartupPath + "\\PayrollData\\") == true)
					{
						if (File.Exists(Application.StartupPath + "\\PayrollData\\PayrollURL.txt") == true)
						{
							string strurl = File.ReadAllText(Application.StartupPath + "\\PayrollData\\PayrollURL.txt").Replace(Environment.NewLine, "").Trim();
						}
					}
					if (File.Exists(Application.StartupPath + @"\Emp.Xml") == true)
					{
						XmlDocument emp = new XmlDocument();
						emp.Load(Application.StartupPath + @"\Emp.Xml");
						string strver = emp.GetElementsByTagName("EMPCyber").Item(0).InnerText;
					}

					// The update check runs on a plain thread, and it can end the process.
					new Thread(RunUpdateCheck).Start();

				}
			}

			if (cls_static.filePath.Trim().Length > 0)
			{
				exportButton.Visible = true;
				// Export and the second timer are enabled only when a file path was given to the
				// program.
				checkTimer2.Enabled = true;
			}

		}
		#region getIP

		private static string GetLocalIpAddress()
		{
			//Get Local IP Address
			IPAddress[] addr = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
			// Takes the last entry of the host's address list.
			return addr[addr.Length - 1].ToString();
		}
		#endregion
		#region Check Version

		/// <summary>
		/// Ends the whole process after the date/time message when IsUpdateBlocked returns true.
		/// The answer to the message is not used.
		/// </summary>
		private void RunUpdateCheck()
		{
			objFunctionLib.WriteToLog("Start");
			if (IsUpdateBlocked())
			{
				objFunctionLib.WriteToLog("Inside");
				tickTimer.Enabled = true;

				DialogResult dr = MessageBox.Show("Your system Date/Time is not correct. Please configure the date and time." + Environment.NewLine + "Note: Certificate Generation will not work due to this problem" + Environment.NewLine + "Do you want to Set it Automatically ?");
				Environment.Exit(0);
			}
			objFunctionLib.WriteToLog("Nothing");
		}

		/// <summary>
		/// Returns true only when DownloadWithRetry reports 20 or more, which only its 400
		/// download-failure code can reach. It also returns false when there is no internet. Every
		/// later path, whether the key matches, the key file is missing or decryption fails,
		/// returns false.
		/// </summary>
		private bool IsUpdateBlocked()
		{
			bool Access = false;

			XmlDataDocument UserData = new XmlDataDocument();
			StreamReader s = null;
			String key = null;
			Scripting.FileSystemObject FO = new Scripting.FileSystemObjectClass();
			Access = false;
			if (!CheckInternetAndUpdate())
			{
				return false;
			}
			else if (DownloadWithRetry() >= 20)
			{
				return true;
			}
			else
			{
				string keyFile;
				// The key file is searched in a fixed order: Data\reg.txt, reg.txt,
				// Data\webtds.txt, then webtds.txt.
				if (File.Exists(Application.StartupPath + "\\Data\\reg.txt"))
					keyFile = Application.StartupPath + "\\Data\\reg.txt";
				else if (File.Exists(Application.StartupPath + "\\reg.txt"))
					keyFile = Application.StartupPath + "\\reg.txt";
				else if (File.Exists(Application.StartupPath + "\\Data\\webtds.txt"))
					keyFile = Application.StartupPath + "\\Data\\webtds.txt";
				else if (File.Exists(Application.StartupPath + "\\webtds.txt"))
					keyFile = Application.StartupPath + "\\webtds.txt";
				else
					keyFile = Application.StartupPath + "\\Data\\reg.txt";
				if (File.Exists(keyFile) == false)
				{
					FO = null;
					return false;
				}

				try
				{
					Scripting.TextStream t = FO.OpenTextFile(keyFile, Scripting.IOMode.ForReading, false, Scripting.Tristate.TristateUseDefault);
					s = new StreamReader(keyFile);
				}
				catch
				{
				}

				while (s.Peek() != -1)
				{
					// All lines are joined with no separator before the first 29 characters are
					// taken as the key.
					key = key + s.ReadLine();
				}
				s.Close();
				s.Dispose();
				string seckey = Strings.Left(key, 29);

				if (File.Exists(keyFile) == false)
				{
					FO = null;
					return false;
				}


				try
				{
					// The decrypted userdata.txt is the file that DownloadWithRetry has just
					// refreshed.
					UserData.LoadXml(objFunctionLib.Decrypt(Application.StartupPath + @"\userdata.txt", "Password"));
				}
				catch (Exception exp)
				{
					FO = null;
					return false;
				}
				foreach (XmlNode xmlnode in UserData.SelectNodes("/XmlRegisterData/RId"))
				{
					if (seckey.Trim() == xmlnode.InnerText.Trim())
					{
						FO = null;
						return false;
					}
				}
				FO = null;
			}

			return Access;
		}

		/// <summary>
		/// Returns 400 as soon as the version file download fails. Otherwise it returns the number
		/// of failed decrypt attempts.
		/// </summary>
		private double DownloadWithRetry()
		{
			WebClient client = new WebClient();
			Byte lin = 0;
			double i = 0;
			// A failure sets lin to 0 and retries while i is 5 or less. With six failures i
			// reaches 6, the seventh failure stops the loop, and 7 is returned.
			while (lin == 0)
			{
				try
				{
					if (Directory.Exists(Application.StartupPath + "\\Data") == false)
					{
						DirectoryInfo df = Directory.CreateDirectory(Application.StartupPath + "\\Data");
					}
					try
					{
						string prxy = "";
						int pport = 0;
						string usrname = "";
						string pass = "";
						string domains = "";
						// Proxy rules are the same as in TestProxyConnection: a port of 0 is
						// omitted, and explicit credentials are used only when both name and
						// password are set.
						cls_static.getproxySetting(Application.StartupPath, ref prxy, ref pport, ref usrname, ref pass, ref domains);
						if (prxy.Trim().Length > 0)
						{
							WebProxy ProxyServer = new WebProxy("http://" + prxy + (pport > 0 ? ":" + pport.ToString() : ""), true);
							if (usrname != "")
							{
								if (pass != "")
								{
									NetworkCredential Credentials = new NetworkCredential(usrname, pass, domains);
									ProxyServer.UseDefaultCredentials = false;
									ProxyServer.Credentials = Credentials;
								}
								else
								{
									ProxyServer.Credentials = CredentialCache.DefaultCredentials;
								}
							}
							else
							{
								ProxyServer.Credentials = CredentialCache.DefaultCredentials;
							}
							client.Proxy = ProxyServer;
						}
						client.DownloadFile("http://download.incometaxindia.gov.in/DematAccounts/Version.xml", Application.StartupPath + @"\Version_Temp.xml");
					}
					catch (System.Exception ex)
					{
						return 400;
					}

					if (File.Exists(Application.StartupPath + @"\Reg.xml"))
					{
						try
						{
							File.Delete(Application.StartupPath + @"\Reg.xml");
						}
						catch (System.Exception exx)
						{

						}
					}

					if (File.Exists(Application.StartupPath + @"\Version_Temp.xml"))
					{
						// The downloaded file overwrites userdata.txt, which the decryption below
						// and IsUpdateBlocked both read.
						File.Copy(Application.StartupPath + @"\Version_Temp.xml", Application.StartupPath + @"\userdata.txt", true);
					}
					else
					{
						// The lin value of 2 does not stop the loop, because the decrypt step
						// below still sets lin to 0 or 1.
						lin = 2;
					}
					XmlDocument _XmlRegister = new XmlDocument();

					try
					{
						_XmlRegister.LoadXml(objFunctionLib.Decrypt(Application.StartupPath + @"\userdata.txt", "Password"));
						lin = 1;

					}
					catch
					{
						if (i <= 5)
						{
							lin = 0;
						}
						else
						{
							lin = 1;
						}
						i += 1;
					}
				}
				catch (System.Exception ex)
				{
					if (i <= 5)
					{
						lin = 0;
					}
					else
					{
						lin = 1;
					}
					i += 1;
				}
			}
			return i;
		}

		/// <summary>
		/// The download finishes before IsNewerVersion compares the release numbers. Choosing Yes
		/// creates Reg.Txt, starts the updater and exits the process.
		/// </summary>
		private void OnUpdateWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			StartBackgroundDownload();

			if (IsNewerVersion())
			{
				if (MessageBox.Show("Download&update. 1st take backup" + Environment.NewLine + "Do you want to Proceed.", "WebTDS", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					FileStream fs = File.Create(Application.StartupPath + @"\Reg.Txt");
					Process proc = Process.Start(Application.StartupPath + @"\Web_LastUpdate.exe");
					Environment.Exit(0);

				}
			}
		}

		/// <summary>
		/// Returns true when Reg.Xml's ReleaseNo is lower than webVersion.xml's ReleaseNo. It
		/// returns false if either file fails to load.
		/// </summary>
		private bool IsNewerVersion()
		{
			bool Status = false;

			string oldXMLFile = Application.StartupPath + @"\Reg.Xml";
			string newXMLFile = Application.StartupPath + @"\webVersion.xml";

			XmlDocument newXML = new XmlDocument();
			XmlDocument oldXML = new XmlDocument();

			try
			{
				oldXML.Load(oldXMLFile);
			}
			catch (Exception ex)
			{
				return false;
			}
			try
			{
				newXML.Load(newXMLFile);
			}
			catch (Exception ex)
			{
				return false;
			}

			// The variable names are swapped: NewTdsVersion holds the local Reg.Xml value. A
			// ReleaseNo that is not a number throws here.
			double NewTdsVersion = double.Parse(oldXML.GetElementsByTagName("ReleaseNo")[0].InnerText);
			double OldTdsVersion = double.Parse(newXML.GetElementsByTagName("ReleaseNo")[0].InnerText);
			if (NewTdsVersion < OldTdsVersion)
			{
				Status = true;
			}
			return Status;
		}

		private void StartBackgroundDownload()
		{
			string url = null;
			string IniFilePath = null;
			url = "https://t1.webtds.in/backup/WebtdsEDT.rar";
			try
			{
				// PayrollData is deleted and created again so the download starts in an empty
				// folder. Errors are ignored.
				if (Directory.Exists(Application.StartupPath + @"\PayrollData\"))
				{
					try
					{
						DirectoryInfo payrollDir = new DirectoryInfo(Application.StartupPath + @"\PayrollData\");
						payrollDir.Delete(true);
						DirectoryInfo df = Directory.CreateDirectory(Application.StartupPath + @"\PayrollData\");
					}
					catch
					{
					}
				}
				else
				{
					try
					{
						DirectoryInfo df = Directory.CreateDirectory(Application.StartupPath + @"\PayrollData\");
					}
					catch
					{
					}
				}
			}
			catch
			{
			}

			IniFilePath = Application.StartupPath + @"\PayrollData\DownloadWebTDS.ini";

			string rdata = "";
			int rport = 0;
			string rname = "";
			string rpass = "";
			try
			{
				cls_static.getproxySetting(Application.StartupPath, ref rdata, ref rport, ref rname, ref rpass);
				WebtelDownload.Ext.Protocols.ProxyLAN proxyLan = new WebtelDownload.Ext.Protocols.ProxyLAN();
				// The proxy is set only when both host and port are given. Otherwise any earlier
				// proxy is reset.
				if (rdata.Length > 0 & rport > 0)
				{
					proxyLan.setProxy(rdata, rport, rname, rpass);
				}
				else
				{
					proxyLan.ResetProxy();
				}
			}
			catch
			{
			}

			ResourceLocation rl = new ResourceLocation();
			rl.URL = url;

			Downloader data = DownloadManager.Instance.Add_BackGround(rl, null, IniFilePath, 16, true);

			Thread.Sleep(3);

			// The first loop waits until the remote file info is known, or until the download
			// errors or ends.
			do
			{
				Thread.Sleep(2);
			} while ((!(data.State == DownloaderState.Error | data.State == DownloaderState.Ended) && (data.RemoteFileInfo == null)));

			// The second loop spins with no sleep until the download errors or ends, and blocks
			// this worker thread until then.
			do
			{
			} while ((!(data.State == DownloaderState.Error | data.State == DownloaderState.Ended)));
		}
		#endregion
	}
}
