/*
 * Turns an HTML string into a PDF file on disk and then re-encrypts the result with an owner
 * password. Desktop entry points go through RunConverter. It writes the HTML to a temporary file,
 * runs a wkhtmltopdf executable from the application folder and copies its output to the save
 * path, or it uses the SautinSoft converter when a marker file is present. Web entry points use
 * RunConverterWeb instead, which looks for the executables under the domain's Bin folder. After a
 * successful conversion each public Create method passes the file to AddOnerPassword, which
 * rewrites it in place. Failures are caught, logged to text files and reported as a false return.
 */
using System;
using System.Text;
using WebControlCS;
using System.IO;
using System.Windows.Forms;
using iTextSharp;
using iTextSharp.text.pdf;
using System.Security.AccessControl;
using System.Security.Principal;
using iTextSharp.text;
using SautinSoft;

namespace PDFBuilder
{
    /// <summary>
    /// This class changes HTML to PDF with the help of wkhtmltopdf
    /// </summary>
    public class HTMLtoPDF
    {
        #region CreatePDFwithifTextAndht2pdf



        /// <summary>
        /// Portrait desktop conversion that delegates to CreatePDFFileInHTMLString, so a successful
        /// result is encrypted before this returns.
        /// </summary>
        public Boolean CreatePDFtoHTML_DesktopApp(String SavePath, string HTMLString)
        {
                return CreatePDFFileInHTMLString(SavePath, HTMLString);
        }


        /// <summary>
        /// Landscape counterpart that passes through to CreatePDFFileInHTMLStringLandscap, which
        /// asks RunConverter for landscape output.
        /// </summary>
        public Boolean CreatePDFtoHTML_DesktopAppLandscap(String SavePath, string HTMLString)
        {

            return CreatePDFFileInHTMLStringLandscap(SavePath, HTMLString);

        }


        #endregion



        /// <summary>
        /// Converts in memory with SautinSoft PdfMetamorphosis instead of an external process;
        /// RunConverter uses it when htmlpdf.txt exists. Any exception is handed back through oex
        /// and the result becomes false.
        /// </summary>
        private bool HTMLPDFSaut( string SavePath ,string HTMLString,bool IsLandscape,out Exception oex)
        {
            Boolean retval = true;
            oex = null;
            try
            {
                PdfMetamorphosis converter = new PdfMetamorphosis();
                if (IsLandscape)
                {
                    // Orientation is set on PageStyle before the conversion call; without it the
                    // converter's default orientation applies.
                    converter.PageStyle.PageOrientation.Landscape();
                }
                byte[] Pdfbytes = converter.HtmlToPdfConvertStringToByte(HTMLString);
                File.WriteAllBytes(SavePath, Pdfbytes);
                converter = null;
            }
            catch (Exception ex)
            {
                oex = ex;
                retval = false;
            }
            // The forced collection and the wait for finalizers run on both the success path and
            // the failure path.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            return retval;
        }


         /// <summary>
         /// Appends one line per call to WebCSDLLError1.txt in the desktop startup folder, in the
         /// form long date | message | class | function. Any failure while writing is swallowed, so
         /// logging never raises to the caller.
         /// </summary>
         public void WriteLog(String msg, String ErrorClassName, String FunctionName)
         {
             try
             {

                 StreamWriter sw = new StreamWriter(System.Windows.Forms.Application.StartupPath + @"\WebCSDLLError1.txt", true);
                 sw.Write(System.DateTime.Now.ToLongDateString() + "|Exception:- " + msg + "|Class Name:- " + ErrorClassName + "|Function Name:- " + FunctionName + Environment.NewLine);
                 sw.Close();
                 sw.Dispose();
                 sw = null;
             }
             catch (Exception ex)
             {
 
             }
         }


         /// <summary>
         /// Uses the same line format as WriteLog, but the log file sits in the application
         /// domain's base directory, which is the folder the web path works from.
         /// </summary>
         public void WriteLogWeb(String msg, String ErrorClassName, String FunctionName)
         {
             try
             {
                 string urlRootPath = System.AppDomain.CurrentDomain.BaseDirectory;
                 StreamWriter sw = new StreamWriter(urlRootPath + @"\WebCSDLLError1.txt", true);
                 sw.Write(System.DateTime.Now.ToLongDateString() + "|Exception:- " + msg + "|Class Name:- " + ErrorClassName + "|Function Name:- " + FunctionName + Environment.NewLine);
                 sw.Close();
                 sw.Dispose();
                 sw = null;
             }
             catch (Exception ex)
             {

             }
         }



        /// <summary>
        /// Desktop conversion pipeline: the HTML is staged in a temp file, wkhtmltopdf writes a
        /// temp PDF, and only on an accepted exit code is that PDF copied over SavePath. Exceptions
        /// are returned through oex rather than thrown.
        /// </summary>
        private bool RunConverter(string SavePath, string HTMLString, out Exception oex,bool IsLandscap)
        {
            
            Boolean retvat = true;
            
            oex = null;

            // If htmlpdf.txt exists beside the executable, the whole method switches to
            // HTMLPDFSaut; otherwise the external wkhtmltopdf route below is used.
            if (!File.Exists(Application.StartupPath + @"\htmlpdf.txt"))
            {
            try
            {
                string Tempfolder = "";
                // Both branches yield the same folder path ending in a separator; the first also
                // creates the folder on first use.
                if (!Directory.Exists(Application.StartupPath + @"\PDFConvertTemp"))
                {
                    Directory.CreateDirectory(Application.StartupPath + @"\PDFConvertTemp");
                    Tempfolder = Path.Combine(Application.StartupPath, "PDFConvertTemp") + Path.DirectorySeparatorChar;
                }
                else
                {
                    Tempfolder = Path.Combine(Application.StartupPath, "PDFConvertTemp") + Path.DirectorySeparatorChar;

                }

                // GetRandomFileName returns an 8.3 style name such as "abcdefgh.ijk". Cutting at
                // the last dot leaves "abcdefgh", which gives the temp files abcdefgh.html and
                // abcdefgh.pdf.
                string filename = Path.GetRandomFileName();
                int index = filename.LastIndexOf(".");
                filename = filename.Substring(0, index);

                string HTMLPath = Tempfolder + filename + ".html";
                string PDFPath = Tempfolder + filename + ".pdf";


                if (File.Exists(HTMLPath))
                {
                    File.Delete(HTMLPath);
                }

                File.WriteAllText(HTMLPath, HTMLString);
                File.SetAttributes(HTMLPath, FileAttributes.Normal);

                // A one-character file is written so the PDF path exists when it is passed to
                // GetShortPathNameCS below. It is deleted right afterwards, so the converter
                // creates the real output.
                File.WriteAllText(PDFPath, "1");
                File.SetAttributes(PDFPath, FileAttributes.Normal);


                // From here on, HTMLPath and PDFPath hold the values returned by
                // GetShortPathNameCS, and those are what go onto the command line and get deleted
                // later.
                HTMLPath = UtilHelper.GetShortPathNameCS(HTMLPath);

                PDFPath = UtilHelper.GetShortPathNameCS(PDFPath);


                if (File.Exists(PDFPath))
                {
                    File.Delete(PDFPath);
                }



                string phatmphtmltopdf = "";
                // A result of zero or less from IsXPOrGrater picks the xp32 build and anything
                // higher picks the vista32 build; both must sit in the startup folder.
                if (OSVersion.IsXPOrGrater() <= 0)
                {
                    phatmphtmltopdf = Application.StartupPath + @"\wkhtmltopdfxp32.exe";
                }
                else
                {
                    phatmphtmltopdf = Application.StartupPath + @"\wkhtmltopdfvista32.exe";
                }



                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();


                start.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

                start.FileName = UtilHelper.GetShortPathNameCS(phatmphtmltopdf);

                // Landscape output uses wkhtmltopdf's orientation and A4 page-size options.
                // Portrait output instead sets image DPI and quality options and leaves the tool's
                // default page size. The paths are joined with plain spaces, input first and
                // output second.
                if (IsLandscap)
                {
                    start.Arguments = "-O landscape --page-size A4 " + HTMLPath + " " + PDFPath;
                }
                else
                {
                    start.Arguments = "--image-dpi 1300 --image-quality 0 " + HTMLPath + " " + PDFPath;
                }

               
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo = start;
                process.Start();
                // WaitForExit blocks the calling thread until the converter finishes, with no
                // timeout.
                process.WaitForExit();
                int exitCode = process.ExitCode;
                
                
                start = null;
                process = null;

                

                  // The staged HTML is removed before the exit code is checked, so it is gone
                  // whichever way the check goes.
                  File.Delete(HTMLPath);

                // Exit codes 0 and 2 are both accepted as producing a usable PDF. Any other code
                // is logged through WriteLog and the method returns false.
                if ((exitCode == 0 || exitCode == 2) )
                {
                    File.SetAttributes(PDFPath, FileAttributes.Normal);
                    // Copying with overwrite replaces any existing file at SavePath. Attributes
                    // are reset to Normal on both files so a read-only flag does not stop the
                    // delete here or the later rewrite.
                    File.Copy(PDFPath, SavePath, true);
                    File.SetAttributes(SavePath, FileAttributes.Normal);
                    File.Delete(PDFPath);
                    retvat = true;
                }
                else
                {
                    WriteLog(exitCode.ToString(), "HTMLtoPDF", "RunConverter");
                    retvat = false;
                }


                
            }
            catch (Exception ex)
            {
                oex = ex;
                retvat = false;
            }
            }
            else
            {
                // Fallback route whose result and exception pass straight back to the caller.
                retvat = HTMLPDFSaut(SavePath, HTMLString, IsLandscap, out oex);
            }
            return retvat;
        }



        /// <summary>
        /// Web counterpart of RunConverter: temp files go under the application domain's base
        /// directory and the executables come from its Bin subfolder. It has no landscape option
        /// and no SautinSoft fallback, and it logs rejected exit codes with WriteLogWeb.
        /// </summary>
        private bool RunConverterWeb(string SavePath, string HTMLString, out Exception oex)
        {
            Boolean retvat = true;
            string urlRootPath = System.AppDomain.CurrentDomain.BaseDirectory;

            string pathToBinDirectory = System.AppDomain.CurrentDomain.BaseDirectory + "Bin\\";
            
            oex = null;

            try
            {
                string Tempfolder = "";
                // The base directory string is joined directly to PDFConvertTemp, so this depends
                // on BaseDirectory ending with a separator.
                if (!Directory.Exists(urlRootPath + @"PDFConvertTemp"))
                {
                    Directory.CreateDirectory(urlRootPath + @"PDFConvertTemp");
                    Tempfolder = Path.Combine(urlRootPath, "PDFConvertTemp") + Path.DirectorySeparatorChar;
                }
                else
                {
                    Tempfolder = Path.Combine(urlRootPath, "PDFConvertTemp") + Path.DirectorySeparatorChar;

                }

                string filename = Path.GetRandomFileName();
                int index = filename.LastIndexOf(".");
                filename = filename.Substring(0, index);

                string HTMLPath = Tempfolder + filename + ".html";
                string PDFPath = Tempfolder + filename + ".pdf";


                if (File.Exists(HTMLPath))
                {
                    File.Delete(HTMLPath);
                }

                File.WriteAllText(HTMLPath, HTMLString);
                File.SetAttributes(HTMLPath, FileAttributes.Normal);

                File.WriteAllText(PDFPath, "1");
                File.SetAttributes(PDFPath, FileAttributes.Normal);


                HTMLPath = UtilHelper.GetShortPathNameCS(HTMLPath);

                PDFPath = UtilHelper.GetShortPathNameCS(PDFPath);


                if (File.Exists(PDFPath))
                {
                    File.Delete(PDFPath);
                }



                string phatmphtmltopdf = "";
                if (OSVersion.IsXPOrGrater() <= 0)
                {
                    phatmphtmltopdf = pathToBinDirectory + @"\wkhtmltopdfxp32.exe";
                }
                else
                {
                    phatmphtmltopdf = pathToBinDirectory + @"\wkhtmltopdfvista32.exe";
                }

                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo();


                start.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

                start.FileName = UtilHelper.GetShortPathNameCS(phatmphtmltopdf);


                    // Only the two paths are passed, so wkhtmltopdf uses its own default page
                    // settings here.
                    start.Arguments = HTMLPath + " " + PDFPath;

                


                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo = start;
                process.Start();
                process.WaitForExit();
                int exitCode = process.ExitCode;


                start = null;
                process = null;



                File.Delete(HTMLPath);

                // Uses the same acceptance rule as the desktop path: exit codes 0 and 2 count as
                // success.
                if ((exitCode == 0 || exitCode == 2))
                {
                    File.SetAttributes(PDFPath, FileAttributes.Normal);
                    File.Copy(PDFPath, SavePath, true);
                    File.SetAttributes(SavePath, FileAttributes.Normal);
                    File.Delete(PDFPath);
                    retvat = true;
                }
                else
                {
                    WriteLogWeb(exitCode.ToString(), "HTMLtoPDF", "RunConverterWeb");
                    retvat = false;
                }



            }
            catch (Exception ex)
            {
                oex = ex;
                retvat = false;
            }
            return retvat;
        }



        /// <summary>
        /// Portrait conversion followed by owner-password encryption of SavePath. A false from
        /// RunConverter or any exception is logged through UtilHelper.WriteLog and turns into a
        /// false return.
        /// </summary>
        public Boolean CreatePDFFileInHTMLString_Compu(String SavePath, string HTMLString)
        {
            Boolean retValue = true;
            Exception Err = null;
            try
            {
                if (RunConverter(SavePath, HTMLString, out Err, false))
                {
                    // Encryption rewrites SavePath in place; its Boolean result does not change
                    // retValue.
                    AddOnerPassword(SavePath);
                    File.SetAttributes(SavePath, FileAttributes.Normal);
                }
                else
                {
                    UtilHelper.WriteLog(Err, "HTMLtoPDF", "CreatePDFFileInHTMLString_Compu");
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                UtilHelper.WriteLog(ex, "HTMLtoPDF", "CreatePDFFileInHTMLString_Compu");
            }
            return retValue;
        }


        /// <summary>
        /// Same flow as CreatePDFFileInHTMLString_Compu but with the landscape flag set, so
        /// RunConverter adds the A4 landscape options or sets landscape on the SautinSoft
        /// converter.
        /// </summary>
        public Boolean CreatePDFFileInHTMLStringLandscap(String SavePath, string HTMLString)
        {
            Boolean retValue = true;
            Exception Err = null;
            try
            {
                if (RunConverter(SavePath, HTMLString, out Err, true))
                {
                   AddOnerPassword(SavePath);
                    File.SetAttributes(SavePath, FileAttributes.Normal);
                }
                else
                {
                    UtilHelper.WriteLog(Err, "HTMLtoPDF", "CreatePDFFileInHTMLString");
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                UtilHelper.WriteLog(ex, "HTMLtoPDF", "CreatePDFFileInHTMLString");
            }
            return retValue;
        }


        /// <summary>
        /// Portrait conversion used by CreatePDFtoHTML_DesktopApp. On success the file is encrypted
        /// and its attributes reset; on failure the error is logged and false is returned.
        /// </summary>
        public Boolean CreatePDFFileInHTMLString(String SavePath, string HTMLString)
        {
            Boolean retValue = true;
            Exception Err = null;
            try
            {
                if (RunConverter(SavePath, HTMLString, out Err, false))
               {
                   AddOnerPassword(SavePath);
                    File.SetAttributes(SavePath, FileAttributes.Normal);
                }
                else
                {
                    UtilHelper.WriteLog(Err, "HTMLtoPDF", "CreatePDFFileInHTMLString");
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                UtilHelper.WriteLog(ex, "HTMLtoPDF", "CreatePDFFileInHTMLString");
            }
            return retValue;
        }

        /// <summary>
        /// Web entry point that routes to CreateHTMLToPDF, so the executables are looked up under
        /// Bin.
        /// </summary>
        public Boolean CreatePDFtoHTML_WebsiteApp(String SavePath, string HTMLString)
        {
            return CreateHTMLToPDF(SavePath, HTMLString);
        }


        /// <summary>
        /// Runs RunConverterWeb and, when it succeeds, encrypts SavePath in place and clears its
        /// attributes. Any failure is logged and returned as false.
        /// </summary>
        public Boolean CreateHTMLToPDF(String SavePath, string HTMLString)
        {
            Boolean retValue = true;
            Exception Err = null;
            try
            {
                if (RunConverterWeb(SavePath, HTMLString, out Err))
                {
                    AddOnerPassword(SavePath);
                    File.SetAttributes(SavePath, FileAttributes.Normal);
                }
                else
                {
                    UtilHelper.WriteLog(Err, "HTMLtoPDF", "CreateHTMLToPDF");
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                UtilHelper.WriteLog(ex, "HTMLtoPDF", "CreateHTMLToPDF");
            }
            return retValue;
        }

        /// <summary>
        /// Same steps as CreateHTMLToPDF, but failures are logged under this method's own name.
        /// </summary>
        public Boolean CreateHTMLToPDF2(String SavePath, string HTMLString)
        {
            Boolean retValue = true;
            Exception Err = null;
            try
            {
                if (RunConverterWeb(SavePath, HTMLString, out Err))
                {
                    AddOnerPassword(SavePath);
                    File.SetAttributes(SavePath, FileAttributes.Normal);
                }
                else
                {
                    UtilHelper.WriteLog(Err, "HTMLtoPDF", "CreateHTMLToPDF2");
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                UtilHelper.WriteLog(ex, "HTMLtoPDF", "CreateHTMLToPDF2");
            }
            return retValue;
        }

        /// <summary>
        /// Re-encrypts an existing PDF in place with 128-bit encryption, a null user password and
        /// the fixed owner password, limiting the granted permissions to printing and copying. The
        /// whole file is read into memory first because the FileStream opened with FileMode.Create
        /// truncates that same path before writing.
        /// </summary>
        public Boolean AddOnerPassword(string inputFile)
        {
            Boolean retvalue = true;
            try
            {
                byte[] OldPdf = File.ReadAllBytes(inputFile);
                PdfReader finalPdf = new PdfReader(OldPdf); //here PdfReader accept byte[] arameter 



                using (Stream output = new FileStream(inputFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {

                    // The permission mask is the bitwise OR of the printing and copy flags; other
                    // rights are withheld unless the owner password is supplied.
                    PdfEncryptor.Encrypt(finalPdf, output, true, null, "OWNER_PASSWORD_PLACEHOLDER", PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_COPY);


                    output.Dispose();

                }
                finalPdf = null;


                OldPdf = null;

                
            }
            catch (Exception dgfs)
            {
                retvalue = false;
                UtilHelper.WriteLog(dgfs, "HTMLtoPDF", "AddOnerPassword");
            }
            return retvalue;


        }


        /// <summary>
        /// Writes an encrypted copy of SourceFile to DestinationFile, with ProtectPassword as the
        /// user password and the same fixed owner password that AddOnerPassword uses, keeping print
        /// and copy rights. It returns false and logs on any failure, including a FileOpenPassword
        /// the reader rejects.
        /// </summary>
        public Boolean ProtectPDFDocument(string ProtectPassword, string SourceFile, string DestinationFile, string FileOpenPassword)
        {
            Boolean retvalue = true;
            try
            {
                byte[] OldPdf = File.ReadAllBytes(SourceFile);
                // Without a FileOpenPassword, the reader opens with the owner password bytes, so
                // documents already locked by AddOnerPassword can be read and re-encrypted.
                byte[] x = System.Text.Encoding.ASCII.GetBytes("OWNER_PASSWORD_PLACEHOLDER");
                PdfReader finalPdf;
                // A null FileOpenPassword fails the empty-string test and then throws at Trim,
                // which lands in the catch as a false result.
                if (FileOpenPassword == string.Empty || FileOpenPassword.Trim().Length == 0)
                {
                    finalPdf = new PdfReader(OldPdf, x);
                }
                else
                {
                    finalPdf = new PdfReader(OldPdf, System.Text.Encoding.ASCII.GetBytes(FileOpenPassword));
                }


                // DestinationFile is opened with FileMode.Create, so an existing file there is
                // replaced. If it is the same path as SourceFile, its bytes were already loaded
                // above.
                using (Stream output = new FileStream(DestinationFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    PdfEncryptor.Encrypt(finalPdf, output, true,ProtectPassword, "OWNER_PASSWORD_PLACEHOLDER", PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_COPY);
                    output.Dispose();
                }
                finalPdf = null;


                OldPdf = null;

               
            }
            catch (Exception dgfs)
            {
                retvalue = false;
                UtilHelper.WriteLog(dgfs, "HTMLtoPDF", "ProtectPDFDocument");
            }
            return retvalue;


        }



        /// <summary>
        /// Replaces the document info of inputFile with fixed Author, Creator, Producer and Title
        /// values. The stamper writes the updated PDF into a MemoryStream, and those bytes are
        /// written back over the original path only after the stamper and reader are closed. Errors
        /// are logged and not rethrown.
        /// </summary>
        public void ChangeMetadata(string inputFile)
        {
            try
            {
                PdfReader reader = new PdfReader(inputFile);

                MemoryStream stream = new MemoryStream();

                PdfStamper stamper = new PdfStamper(reader, stream);
                MetaData ObjMetaData = new MetaData();
                ObjMetaData.Author = "asa";
                ObjMetaData.Creator = "fgf";
                ObjMetaData.Producer = "dfg";
                ObjMetaData.Title = "fgf";
                stamper.MoreInfo = ObjMetaData.getMetaData();
                // Closing the stamper completes the output in the memory stream, so it has to
                // happen before ToArray below.
                stamper.Close();
                reader.Close();
                reader = null;
                stamper = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                
                File.WriteAllBytes(inputFile, stream.ToArray());
                stream.Dispose();
                stream = null;
            }
            catch (Exception ex)
            {
                 WebControlCS.UtilHelper.WriteLog(ex, "HTMLtoPDF", "ChangeMetadata");
            }


        }


    }
}
