/*
 * Signs PDF and XML files and password-protects PDFs inside a working folder, handing the work to
 * Sign, Cert and PDFSigner. SetParameter must run first: it picks token or PFX mode, builds the
 * signer and certificate objects, derives three working subfolders and sets the stamp rectangle,
 * all kept in fields that later calls read. Each public file operation checks that the file name
 * stays inside the relevant folders, backs up the input into the original folder, then signs or
 * protects it. Close releases the certificate and signer and deletes the output folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.xml;
using iTextSharp.text.xml.xmp;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Utilities.Collections;

namespace WebControlCS.SignPDF
{
	/// <summary>
	/// Serializable and exposed to COM through an automatically generated dual interface.
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SignDoc : WebControlCS.SignPDF.ISignDoc
	{
		#region variables
		private Cert myCert=null;
		private Sign Signer=null;
		private string Webcertificatepath="";
		private string Webcertificatepassword="";
		private string SignBY="";
		private string WebInputFolderPath="";
		private string WebOutputFolderPath="";
		private string WebNotSignFolder="";
		private string WebOrignalFolderPath="";
		private string WebSignReason="";
		private string WebSignLocation="";
		
		/// <summary>
		/// Coordinates and page number that are passed unchanged to the signers as the position of
		/// the visible signature.
		/// </summary>
		[Serializable]
		public class StampLocation
		{
			public float			Webllx;
			public float			Weblly;
			public float			Weburx;
			public float			Webury;
			public int				WebpageNo;
		}
		/// <summary>
		/// Null until a SetParameter overload runs, so the PDF signing paths depend on SetParameter
		/// being called first.
		/// </summary>
		public StampLocation _st = null;
		#endregion

		#region Properties		
		public StampLocation SetStampLocation
		{
			get { return _st; }
			set { _st = value; }
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Returns true only when the certificate for the chosen mode loads. Any SignBY other than
		/// "TOKEN" or "PFX" returns false, but the folders and stamp are still set up.
		/// </summary>
		public bool SetParameter(string Webarg_SignBY,string Webarg_certificatepath,string Webarg_certificatepassword,string WebFolderPath,string Reason,string Location)
		{
			bool WebReturn = false;
			SignBY=Webarg_SignBY;
			Webcertificatepath=Webarg_certificatepath;
			Webcertificatepassword=Webarg_certificatepassword;

			WebInputFolderPath=WebFolderPath;
			WebSignReason=Reason;
			WebSignLocation=Location;

			if(SignBY=="TOKEN")
			{
				Signer = new Sign();

				if(Signer.AssignCertificate())
				{
					WebReturn=true;
				}
			}
			else
			{
				if(SignBY=="PFX")
				{
					try
					{
						// An exception from Cert or Sign is caught below and turns into false
						// rather than propagating.
						myCert = new Cert(Webcertificatepath, Webcertificatepassword);
						Signer = new Sign();
						if(Signer.AssignPFXCertificate(Webcertificatepath,Webcertificatepassword))
						{
							WebReturn=true;
						}
					}
					catch(Exception)
					{
						WebReturn=false;
					}
				}
			}

			// Like the overload that takes a stamp location, this one creates the three work
			// folders if missing.
			if (! Directory.Exists(WebFolderPath + "\\temppdf"))
			{
				Directory.CreateDirectory(WebFolderPath + "\\temppdf");
			}
			if (! Directory.Exists(WebFolderPath + "\\NotSign"))
			{
				Directory.CreateDirectory(WebFolderPath + "\\NotSign");
			}
			if (! Directory.Exists(WebFolderPath + "\\OrignalFolder"))
			{
				Directory.CreateDirectory(WebFolderPath + "\\OrignalFolder");
			}

			WebOrignalFolderPath		= WebFolderPath + "\\OrignalFolder";
			WebNotSignFolder			= WebFolderPath + "\\NotSign";
			WebOutputFolderPath			= WebFolderPath+"\\temppdf";

			// Default stamp from (220,400) to (370,450) on page 1, which spans 150 in x and 50 in
			// y.
			_st = new StampLocation();
			_st.Webllx	= 220;
			_st.Weblly	= 400;
			_st.Weburx	= 370;
			_st.Webury	= 450;
			_st.WebpageNo	= 1;

			GC.Collect();
			return WebReturn;
		}
				
		/// <summary>
		/// Same as the other overload, except the caller's stamp location is kept as given instead
		/// of the default rectangle.
		/// </summary>
		public bool SetParameter(string Webarg_SignBY,string Webarg_certificatepath,string Webarg_certificatepassword,string WebFolderPath,string Reason,string Location,  StampLocation stLocation)
		{	
			bool WebReturn = false;
			SignBY=Webarg_SignBY;
			Webcertificatepath=Webarg_certificatepath;
			Webcertificatepassword=Webarg_certificatepassword;

			WebInputFolderPath=WebFolderPath;
			WebSignReason=Reason;
			WebSignLocation=Location;

			if(SignBY=="TOKEN")
			{
				Signer = new Sign();

				if(Signer.AssignCertificate())
				{
					WebReturn=true;
				}
			}
			else
			{
				if(SignBY=="PFX")
				{
					try
					{
						myCert = new Cert(Webcertificatepath, Webcertificatepassword);
						Signer = new Sign();
						if(Signer.AssignPFXCertificate(Webcertificatepath,Webcertificatepassword))
						{
							WebReturn=true;
						}
					}
					catch(Exception)
					{
						WebReturn=false;
					}
				}
			}

			WebOrignalFolderPath		= WebFolderPath + "\\OrignalFolder";
			WebNotSignFolder			= WebFolderPath + "\\NotSign";
			WebOutputFolderPath			= WebFolderPath+"\\temppdf";
			// CreateDirectory does nothing when the folder already exists, so no existence check
			// is needed here.
			Directory.CreateDirectory(WebOrignalFolderPath);
			Directory.CreateDirectory(WebNotSignFolder);
			Directory.CreateDirectory(WebOutputFolderPath);

			_st = stLocation;
			GC.Collect();
			return WebReturn;
		}
						
		public bool Sign(string WeInputFileName,string WebPassword)
		{
			if(!IsInsideFolder(WebInputFolderPath, WeInputFileName) || !IsInsideFolder(WebOrignalFolderPath, WeInputFileName) || !IsInsideFolder(WebOutputFolderPath, WeInputFileName))
			{
				return false;
			}
			// The unsigned input is backed up to the original folder. The signer copies its source
			// to the output folder and writes the signed document over the source, so the input
			// is signed in place.
			File.Copy(WebInputFolderPath + "\\" + WeInputFileName, WebOrignalFolderPath + "\\" + WeInputFileName, true);
			GC.Collect();
			return Sign(WebInputFolderPath + "\\" + WeInputFileName, WebOutputFolderPath + "\\" + WeInputFileName, WebPassword);
		}

		/// <summary>
		/// On failure the same signing call is tried exactly once more. Only the second result
		/// counts. An unrecognised SignBY returns false without trying.
		/// </summary>
		public bool Sign(string WebSourceFileName,string WebDestinationFileName,string WebPassword)
		{
			bool WebReturn=false;

			if(SignBY=="TOKEN")
			{
				if( ! Signer.SignPdfFile(WebSourceFileName,WebDestinationFileName,WebPassword, WebSignReason, WebSignLocation, _st.Webllx, _st.Weblly, _st.Weburx, _st.Webury, _st.WebpageNo))
				{
					if(! Signer.SignPdfFile(WebSourceFileName,WebDestinationFileName,WebPassword, WebSignReason, WebSignLocation, _st.Webllx, _st.Weblly, _st.Weburx, _st.Webury, _st.WebpageNo))
					{
						WebReturn = false;
					}
					else
					{
						WebReturn = true;
					}
				}
				else
				{
					WebReturn = true;
				}
			}
			else if(SignBY=="PFX")
				{
					if(! WebsignPFX(WebSourceFileName,WebDestinationFileName, myCert, WebPassword))
					{
						if(! WebsignPFX(WebSourceFileName,WebDestinationFileName, myCert, WebPassword))
						{
							WebReturn = false;
						}
						else
						{
							WebReturn = true;
						}
					}
					else
					{
						WebReturn = true;
					}
				}
			return WebReturn;
		}
		
		/// <summary>
		/// Signer is null until SetParameter, ProtectPdf or ExportCertificate assigns it.
		/// </summary>
		public bool ValidateSignature(string Webstr)
		{
			return Signer.ValidateSignature(Webstr);
		}

		/// <summary>
		/// On success the signed copy in the output folder overwrites the input, so the input path
		/// ends up holding the signed XML.
		/// </summary>
		public bool SignXml(string WebinputFileName,string PAN)
		{	
			bool WebReturn=false;
			if(!IsInsideFolder(WebInputFolderPath, WebinputFileName) || !IsInsideFolder(WebOrignalFolderPath, WebinputFileName) || !IsInsideFolder(WebOutputFolderPath, WebinputFileName))
			{
				return false;
			}
			File.Copy(WebInputFolderPath + "\\" + WebinputFileName, WebOrignalFolderPath + "\\" + WebinputFileName, true);
			GC.Collect();			
			
			WebReturn = Signer.SignXmlFile(WebInputFolderPath + "\\" + WebinputFileName, WebOutputFolderPath + "\\" + WebinputFileName,PAN);
			
			if(WebReturn)
			{
				File.Copy(WebOutputFolderPath + "\\" + WebinputFileName, WebInputFolderPath + "\\" + WebinputFileName, true);
			}
			
			return WebReturn;
		}
		
		public bool ProtectPdf(string WebinputFileName,string Webpassword)
		{
			bool WebReturn=false;
			// The output folder is not used here, so only the input and original folders are
			// checked.
			if(!IsInsideFolder(WebInputFolderPath, WebinputFileName) || !IsInsideFolder(WebOrignalFolderPath, WebinputFileName))
			{
				return false;
			}
			File.Copy(WebInputFolderPath + "\\" + WebinputFileName, WebOrignalFolderPath + "\\" + WebinputFileName, true);
			GC.Collect();			
			// Replaces any signer built by SetParameter, so later token-mode Sign calls use this
			// fresh instance.
			Signer = new Sign();
			try
			{
				// Reads the backup just copied into the original folder and writes the protected
				// PDF over the input path. Any exception leaves the result false.
				WebReturn = Signer.PasswordProtectPdf(WebOrignalFolderPath + "\\" + WebinputFileName, WebInputFolderPath + "\\" + WebinputFileName, Webpassword);
			}
			catch(Exception)
			{	
			}
			
			return WebReturn;			
		}

		#endregion
		
		#region Private Functions
		/// <summary>
		/// Resolves both paths and requires the file to land strictly below the folder, ignoring
		/// case. For folder "C:\in", "a.pdf" gives "C:\in\a.pdf" and passes, while "..\x.pdf"
		/// resolves to "C:\x.pdf" and fails. An empty name resolves to the folder itself, whose
		/// length is not greater, so it fails.
		/// </summary>
		private static bool IsInsideFolder(string folder, string fileName)
		{
			string basePath = Path.GetFullPath(folder + "\\");
			string fullPath = Path.GetFullPath(folder + "\\" + fileName);
			return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Any exception during construction or signing is reported as false, which lets the
		/// caller's single retry run. The second argument to Sign is always an empty string.
		/// </summary>
		private bool WebsignPFX(string Websrc,string Webdest, Cert myCert, string Webpassword)
		{

			PDFSigner Webiobj = null;
			try
			{
				Webiobj = new PDFSigner(Websrc, Webdest, myCert);
				Webiobj.Sign(WebSignReason,"",WebSignLocation,true,Webpassword, _st.Webllx, _st.Weblly, _st.Weburx, _st.Webury, _st.WebpageNo);
			}
			catch(Exception)
			{
				return false;
			}
			Webiobj= null;
			return true;
		}
		#endregion

			
		#region Close
		/// <summary>
		/// Any exception, including one from deleting the output folder, is swallowed, so a failure
		/// partway leaves the later steps undone.
		/// </summary>
		public void Close()
		{
			try
			{
				if(myCert != null)
				{
					myCert.Close();
					myCert = null;
				}
				if(Signer != null)
				{
					Signer.Close();
					Signer = null;
				}

				GC.Collect();
				Directory.Delete(WebOutputFolderPath, true);
			}
			catch
			{
				//no action
			}
		}
		#endregion
		
		#region public method for Export Certificate
		/// <summary>
		/// Replaces the current signer with a new one, discarding any certificate that SetParameter
		/// assigned.
		/// </summary>
		public bool ExportCertificate(string WebFileName,string WebPassword)
		{
			Signer = new Sign();
			
			return Signer.ExportCertificate(WebFileName, WebPassword);
		}
		#endregion
	}
}
