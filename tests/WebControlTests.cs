/*
 * Tests of WebControlCS and its theme helpers, each driving a helper as an application would and
 * then checking what it produced. Produced files are checked with the libraries that read them:
 * NPOI for the .xls reports, iTextSharp for signed or protected PDFs, and the helpers' own
 * validators for XML and encrypted text. Controls and themes are checked through their properties
 * and by painting them into bitmaps. xUnit builds a new WebControlTests for each test, so every
 * test gets its own temporary folder, created in the constructor and removed in Dispose. Tests
 * that open modal windows run them through Answer, whose timer answers the windows while the test
 * thread waits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using WebControlCS;
using WebControlCS.CircleProgress;
using WebControlCS.Extender;
using WebControlCS.RegionControl;
using WebControlCS.Resizer;
using WebControlCS.SignPDF;
using WebMultiColumnComboBox;
using WinTheme;
using Xunit;

namespace SelvelorTests
{
    /// <summary>
    /// The jobs of 003's WebControlCS, WebMultiColumnComboBox and WinTheme folders.
    /// </summary>
    [Collection("WinForms")]
    public class WebControlTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test instance, so files written by one test never meet those
        /// of another; the PDF, PFX and XML helpers below all write here.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "webctl-" + Guid.NewGuid().ToString("N"));

        public WebControlTests()
        {
            // Created before any test body runs, because the signing helpers and File.Copy expect
            // the folder to exist already.
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Deletes the folder recursively; an IOException, for example from a file a reader
            // still holds open, is swallowed so that cleanup never fails a test that passed.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Runs show (which opens modal windows) while a timer answers them: a save dialog gets
        /// saveAs typed in and Save pressed, any other modal window gets its first button whose
        /// text is one of answers pressed. Returns the window titles seen.
        /// </summary>
        internal static List<string> Answer(Action show, string saveAs, params string[] answers)
        {
            var seen = new List<string>();
            // A WinForms timer ticks on the UI thread. ShowDialog runs its own message loop, so
            // Tick keeps firing while show() is blocked inside the modal window; a thread-pool
            // timer could not touch the forms.
            var timer = new Timer { Interval = 150 };
            timer.Tick += delegate
            {
                // ToArray takes a snapshot, because clicking a button can close a form and change
                // Application.OpenForms while it is being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // Hidden forms and modeless forms, such as a form a test has shown itself, are
                    // left alone; only the modal window that is blocking show() gets answered.
                    if (!f.Visible || !f.Modal) continue;
                    // Flattens the whole control tree, because dialog buttons and boxes usually
                    // sit inside panels rather than directly on the form.
                    List<Control> all = Flatten(f).ToList();
                    // Replace strips the "&" that marks a mnemonic, so a button captioned "&Save"
                    // still matches "Save".
                    Button save = all.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
                    // An editable combo box (DropDown style, not DropDownList) together with a
                    // Save button is how a save window is recognised; its text is the file name to
                    // type.
                    ComboBox name = all.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    Button answer = all.OfType<Button>().FirstOrDefault(b => answers.Contains(b.Text.Replace("&", "")));
                    // Each title is recorded once, although the same window is seen again on every
                    // tick until it closes.
                    if (!seen.Contains(f.Text)) seen.Add(f.Text);
                    // A null saveAs turns off save handling, so a form with Save still falls
                    // through to the answers, as the password dialog test needs.
                    if (save != null && name != null && saveAs != null)
                    {
                        name.Text = saveAs;
                        save.PerformClick();
                    }
                    else if (answer != null)
                        answer.PerformClick();
                    // Only one modal form is handled per tick; any window it opens, such as a
                    // message box after saving, is answered on a later tick, 150 ms on.
                    return;
                }
            };
            timer.Start();
            // The timer is disposed in finally, so its ticks stop even when show() throws, and no
            // leftover timer clicks windows in a later test.
            try { show(); }
            finally { timer.Dispose(); }
            return seen;
        }

        /// <summary>
        /// Depth-first, with each parent returned before its children; the recursion reaches
        /// controls nested at any depth.
        /// </summary>
        static IEnumerable<Control> Flatten(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Flatten(child)) yield return d;
            }
        }

        static void AssertColor(Color expected, Color actual)
        {
            // Colours are compared as ARGB integers, because Color equality also compares names:
            // Color.Navy and Color.FromArgb(0, 0, 128) hold the same value but are not equal.
            Assert.Equal(expected.ToArgb(), actual.ToArgb());
        }

        /// <summary>Colour distance, for pixels of a painted gradient.</summary>
        static int Distance(Color a, Color b)
        {
            // Sum of the absolute RGB differences, from 0 to 765, ignoring alpha; for example
            // (147,34,34) against (150,30,40) gives 3 + 4 + 6 = 13.
            return Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B);
        }

        [Fact]
        public void MSExcel_WritesWorkbookThatNpoiReadsBack()
        {
            // The save window is given this path, so the workbook is read back from the test
            // folder.
            string path = Path.Combine(dir, "report.xls");
            var xl = new MSExcel();
            xl.AddFirstSheet("Stock");
            xl.AddHeader("Acme Ltd", SysFontName.Arial, 1);
            xl.AddHeader("1 Main Road", 14, MSExcel_HAlignment.LEFT, SysFontName.Arial, 2);
            xl.AddSpecialText(2, "As on 1 May", SysFontName.Arial);
            xl.AddSpecialText(3, "Page 1", 12, MSExcel_HAlignment.RIGHT, SysFontName.Arial);
            xl.AddSpecialText(4, "Final", 15, 11, MSExcel_HAlignment.CENTER, MSExcel_FontStyle.BOLD, IndexedColors.Red, IndexedColors.White, SysFontName.Arial);
            xl.AddColumn("Item", 20, SysFontName.Arial);
            xl.AddColumn("Price", 12, SysFontName.Arial);
            xl.AddColumn("Due", 12, SysFontName.Arial);
            xl.AddColumn("State", 10, SysFontName.Arial);
            xl.AddCellData("Bolt", SysFontName.Arial);
            xl.AddCellData("12.5", CellFormat.DoubleNumber, SysFontName.Arial);
            xl.AddCellData("2024-05-01", SysFontName.Arial);
            xl.AddCellData("Open", true, new[] { "Open", "Closed" }, SysFontName.Arial);
            xl.AddRow();
            Assert.True(xl.FillSheetData());

            // The save window gets the path, and "OK" answers the message box that may follow it;
            // the titles seen are returned for the check below.
            List<string> windows = Answer(xl.ShowExcel, path, "OK");

            Assert.Contains("Save Excel Report", windows);
            HSSFWorkbook book;
            using (var fs = File.OpenRead(path))
                book = new HSSFWorkbook(fs);
            ISheet sheet = book.GetSheet("Stock");
            Assert.Equal("Acme Ltd", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("1 Main Road", sheet.GetRow(1).GetCell(0).StringCellValue);
            // The special text numbered 2 lands in column index 1 of row index 2, so the column
            // index is the number less one; numbers 3 and 4 fill columns 2 and 3.
            Assert.Equal("As on 1 May", sheet.GetRow(2).GetCell(1).StringCellValue);
            // Each title and special text keeps its own size and alignment.
            Assert.Equal(new double[] { 10, 14, 8, 12, 11 }, new[] { sheet.GetRow(0).GetCell(0), sheet.GetRow(1).GetCell(0), sheet.GetRow(2).GetCell(1),
                sheet.GetRow(2).GetCell(2), sheet.GetRow(2).GetCell(3) }.Select(c => c.CellStyle.GetFont(book).FontHeightInPoints));
            Assert.Equal(NPOI.SS.UserModel.HorizontalAlignment.General, sheet.GetRow(0).GetCell(0).CellStyle.Alignment);
            // Row index 3: two header rows and the special text row come first, then the column
            // captions.
            Assert.Equal(new[] { "Item", "Price", "Due", "State" }, sheet.GetRow(3).Cells.Select(c => c.StringCellValue));
            // The titles span every column.
            Assert.Equal("A1:D1", sheet.GetMergedRegion(0).FormatAsString());
            IRow data = sheet.GetRow(4);
            Assert.Equal("Bolt", data.GetCell(0).StringCellValue);
            // A cell added with no format gets the text format "@", so Excel keeps "Bolt" as text.
            Assert.Equal("@", data.GetCell(0).CellStyle.GetDataFormatString());
            Assert.Equal(NPOI.SS.UserModel.HorizontalAlignment.Right, data.GetCell(1).CellStyle.Alignment);
            // CellFormat.DoubleNumber gives two decimals with thousands separators and right
            // alignment.
            Assert.Equal("#,##0.00", data.GetCell(1).CellStyle.GetDataFormatString());
            // The third column was added with no format, yet the test expects the date format
            // "d-mmm-yy" on it.
            Assert.Equal("d-mmm-yy", data.GetCell(2).CellStyle.GetDataFormatString());
            // Column widths are stored in 1/256ths of a character width, so a width of 20 is 5120.
            Assert.Equal(20 * 256, sheet.GetColumnWidth(0));
            // The drop-down sits on the list cell itself.
            IDataValidation list = sheet.GetDataValidations().Single();
            // The list cell is the fourth column (D) of row index 4, which Excel numbers as row 5.
            Assert.Equal("D5", list.Regions.CellRangeAddresses.Single().FormatAsString());
            Assert.Equal(new[] { "Open", "Closed" }, list.ValidationConstraint.ExplicitListValues);
        }

        [Fact]
        public void MSExcel_OneColumnReport_IsWrittenWhole()
        {
            var xl = new MSExcel();
            xl.AddFirstSheet("Stock");
            xl.AddHeader("Acme Ltd", SysFontName.Arial, 1);
            xl.AddColumn("Item", 20, SysFontName.Arial);
            xl.AddCellData("Bolt", SysFontName.Arial);
            xl.AddRow();
            Assert.True(xl.FillSheetData());
            // No save window is shown here, so the workbook exists only in memory; reflection
            // reads the private "sheet" field to look at it.
            var sheet = (ISheet)typeof(MSExcel).GetField("sheet", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(xl);
            // With one header row and no special text, the captions sit in row 1 and the data in
            // row 2.
            Assert.Equal("Bolt", sheet.GetRow(2).GetCell(0).StringCellValue);
        }

        [Fact]
        public void MSExcelAutomation_WithoutExcel_HandsTheReportToMSExcel()
        {
            string path = Path.Combine(dir, "auto.xls");
            // In this mode, as the checks show, the report is written as an .xls through the same
            // save window that Answer fills.
            var report = new MSExcelAutomation(1);
            report.AddCompanyName = true;
            report.CompanyName = "Acme Ltd";
            report.CompanyAddress = "1 Main Road";
            report.AddColumnText("Item", 20);
            report.AddColumnText("Qty", 8, CellFormat.Number);
            report.AddHeader("Orders");
            report.AddCellValue("Bolt");
            report.AddCellValue("5", 6, 2, 1);
            report.AddData();
            // The overload with true and a list puts a drop-down list on this cell, checked below
            // at A5.
            report.AddCellValue("Nut", true, new[] { "Nut", "Washer" });
            report.AddCellValue("7");
            report.AddData();

            Answer(report.VisibleDoc, path, "OK");

            HSSFWorkbook book;
            using (var fs = File.OpenRead(path))
                book = new HSSFWorkbook(fs);
            // The sheet takes its name from the text passed to AddHeader.
            ISheet sheet = book.GetSheet("Orders");
            Assert.Equal("Acme Ltd", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("1 Main Road", sheet.GetRow(1).GetCell(0).StringCellValue);
            // Company name in row 0 and address in row 1 push the column captions to row 2 and the
            // two data rows to rows 3 and 4.
            Assert.Equal(new[] { "Item", "Qty" }, sheet.GetRow(2).Cells.Select(c => c.StringCellValue));
            Assert.Equal(new[] { "Bolt", "5" }, sheet.GetRow(3).Cells.Select(c => c.StringCellValue));
            Assert.Equal(new[] { "Nut", "7" }, sheet.GetRow(4).Cells.Select(c => c.StringCellValue));
            Assert.Equal("A5", sheet.GetDataValidations().Single().Regions.CellRangeAddresses.Single().FormatAsString());
        }

        /// <summary>The temporary files made since before was listed that hold a PDF.</summary>
        static IEnumerable<string> TempPdfsSince(string[] before)
        {
            // "tmp*" matches the names Path.GetTempFileName produces; files that existed in the
            // snapshot are excluded, so only files made since count.
            return Directory.GetFiles(Path.GetTempPath(), "tmp*").Except(before).Where(f =>
            {
                // A file still locked by another process throws IOException and is counted as not
                // a PDF.
                try { return File.ReadAllText(f).StartsWith("%PDF"); } catch (IOException) { return false; }
            });
        }

        /// <summary>A PDF of the given pages and a PFX (self-signed RSA certificate, CN=Test Signer) in folder.</summary>
        void MakePdfAndPfx(string pdfPath, string pfxPath, string password, int pages = 1)
        {
            var document = new iTextSharp.text.Document();
            using (var fs = new FileStream(pdfPath, FileMode.Create))
            {
                // Connects the document to the stream; nothing is written until Open is called.
                PdfWriter.GetInstance(document, fs);
                document.Open();
                for (int page = 1; page <= pages; page++)
                {
                    // NewPage before every page after the first gives exactly `pages` pages, each
                    // with one line of text.
                    if (page > 1) document.NewPage();
                    document.Add(new iTextSharp.text.Paragraph("Invoice 42, page " + page));
                }
                // Close writes the PDF trailer and must run before the FileStream is disposed, or
                // the file is left truncated.
                document.Close();
            }

            var keys = new RsaKeyPairGenerator();
            // A fresh 2048-bit RSA key pair for each call, so no key is shared between tests.
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 2048));
            var pair = keys.GenerateKeyPair();
            var gen = new X509V3CertificateGenerator();
            // The same name as issuer and subject, and a certificate signed with its own private
            // key, make it self-signed.
            var name = new X509Name("CN=Test Signer");
            gen.SetSerialNumber(BigInteger.One);
            gen.SetIssuerDN(name);
            gen.SetSubjectDN(name);
            // Valid from one day ago, so the certificate is already in force when signed and
            // checked moments later, even with small clock differences.
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gen.SetPublicKey(pair.Public);
            Org.BouncyCastle.X509.X509Certificate cert = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", pair.Private));
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            // The private key is stored under the alias "signer" with a chain of one certificate;
            // the password given protects the saved PFX.
            store.SetKeyEntry("signer", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
            using (var fs = new FileStream(pfxPath, FileMode.Create))
                store.Save(fs, password.ToCharArray(), new SecureRandom());
        }

        [Fact]
        public void SignDoc_SignsPdfWithPfx_AndTheSignatureValidates()
        {
            string src = Path.Combine(dir, "invoice.pdf"), dest = Path.Combine(dir, "copy.pdf"), pfx = Path.Combine(dir, "signer.pfx");
            MakePdfAndPfx(src, pfx, "pfxpass");
            var signer = new SignDoc();
            // A separate SignDoc tries the wrong password, so its failure leaves the signer used
            // below untouched.
            Assert.False(new SignDoc().SetParameter("PFX", pfx, "wrong", dir, "Approved", "Pune"));
            Assert.True(signer.SetParameter("PFX", pfx, "pfxpass", dir, "Approved", "Pune"));

            // An empty password means the copy is not encrypted.
            Assert.True(signer.Sign(src, dest, ""));

            // The signature is added to the source file as an incremental update.
            var reader = new PdfReader(src);
            AcroFields fields = reader.AcroFields;
            string sigName = fields.GetSignatureNames().Single();
            PdfPkcs7 pkcs7 = fields.VerifySignature(sigName);
            Assert.True(pkcs7.Verify());
            // The signature's byte range has to run to the end of the file, so nothing was added
            // after signing.
            Assert.True(fields.SignatureCoversWholeDocument(sigName));
            Assert.Equal("Approved", pkcs7.Reason);
            Assert.Equal("Test Signer", PdfPkcs7.GetSubjectFields(pkcs7.SigningCertificate).GetField("CN"));
            reader.Close();
            signer.Close();
        }

        [Fact]
        public void SignDoc_SignsEveryPageOfAPasswordProtectedCopy_AndASignerWithoutCertificateFails()
        {
            string src = Path.Combine(dir, "invoice.pdf"), dest = Path.Combine(dir, "copy.pdf"), pfx = Path.Combine(dir, "signer.pfx");
            MakePdfAndPfx(src, pfx, "pfxpass", 2);
            // Corners 220,400 to 370,450 give a stamp 150 wide and 50 high in PDF points;
            // WebpageNo -2 is the value with which both pages get signed.
            var everyPage = new SignDoc.StampLocation { Webllx = 220, Weblly = 400, Weburx = 370, Webury = 450, WebpageNo = -2 };
            var signer = new SignDoc();
            Assert.True(signer.SetParameter("PFX", pfx, "pfxpass", dir, "Approved", "Pune", everyPage));

            // Snapshot of the temporary files before signing, so TempPdfsSince sees only the files
            // this call leaves behind.
            string[] tempBefore = Directory.GetFiles(Path.GetTempPath(), "tmp*");
            Assert.True(signer.Sign(src, dest, "s3cret"));
            // The temporary copy made for each page is deleted once that page is signed.
            Assert.Empty(TempPdfsSince(tempBefore));

            // The user password has to be given as bytes to open the encrypted copy.
            var reader = new PdfReader(dest, System.Text.Encoding.ASCII.GetBytes("s3cret"));
            Assert.True(reader.IsEncrypted());
            IList<string> names = reader.AcroFields.GetSignatureNames();
            // Element 0 of a field position is the page of its widget; the pages are sorted
            // because signature names come in no promised order.
            Assert.Equal(new[] { 1, 2 }, names.Select(n => (int)reader.AcroFields.GetFieldPositions(n)[0]).OrderBy(p => p));
            Assert.True(names.All(n => reader.AcroFields.VerifySignature(n).Verify()));
            reader.Close();

            // Without a certificate no page can be signed, and that is not passed off as a signed copy.
            MakePdfAndPfx(src, pfx, "pfxpass", 2);
            // A PDFSigner built with an empty MetaData has no certificate, so signing every page
            // has to throw rather than write a copy that looks signed.
            Assert.ThrowsAny<Exception>(() => new PDFSigner(src, dest, new MetaData()).Sign("Approved", "", "Pune", true, "", 220, 400, 370, 450, -2));
        }

        [Fact]
        public void SignDoc_SignsAPdfInItsFolderInPlace_AndKeepsTheUnsignedOriginal()
        {
            // Paths are joined with "\\" by hand, matching how SignDoc builds them from folder and
            // name.
            string folder = dir + "\\work", pfx = Path.Combine(dir, "signer.pfx");
            Directory.CreateDirectory(folder);
            MakePdfAndPfx(folder + "\\invoice.pdf", pfx, "pfxpass");
            byte[] unsigned = File.ReadAllBytes(folder + "\\invoice.pdf");
            File.Copy(folder + "\\invoice.pdf", dir + "\\outside.pdf");
            var signer = new SignDoc();
            signer.SetParameter("PFX", pfx, "pfxpass", folder, "Approved", "Pune");

            // The two-argument Sign takes a name relative to the folder and signs that file in
            // place.
            Assert.True(signer.Sign("invoice.pdf", ""));
            // A name leading out of the folder is refused: the outside file stays byte for byte
            // the same and no copy of it appears in the folder.
            Assert.False(signer.Sign("..\\outside.pdf", ""));

            var reader = new PdfReader(folder + "\\invoice.pdf");
            string sigName = reader.AcroFields.GetSignatureNames().Single();
            Assert.True(reader.AcroFields.VerifySignature(sigName).Verify());
            Assert.True(reader.AcroFields.SignatureCoversWholeDocument(sigName));
            reader.Close();
            // The unsigned bytes are kept under OrignalFolder inside the working folder.
            Assert.Equal(unsigned, File.ReadAllBytes(folder + "\\OrignalFolder\\invoice.pdf"));
            Assert.Equal(unsigned, File.ReadAllBytes(dir + "\\outside.pdf"));
            Assert.False(File.Exists(folder + "\\outside.pdf"));
        }

        [Fact]
        public void Sign_SignsPdfFileWithPfx()
        {
            string src = Path.Combine(dir, "invoice.pdf"), pfx = Path.Combine(dir, "signer.pfx");
            MakePdfAndPfx(src, pfx, "pfxpass", 2);
            string plain = Path.Combine(dir, "plain.pdf"), plainToo = Path.Combine(dir, "plain2.pdf");
            // Two untouched copies are kept for the password loop, because the next call signs src
            // in place.
            File.Copy(src, plain);
            File.Copy(src, plainToo);
            var sign = new Sign();
            Assert.True(sign.AssignPFXCertificate(pfx, "pfxpass"));

            // As with SignDoc, the signature ends up in src, which is read back below.
            Assert.True(sign.SignPdfFile(src, Path.Combine(dir, "copy.pdf"), "", "Approved", "Pune"));

            var reader = new PdfReader(src);
            PdfPkcs7 pkcs7 = reader.AcroFields.VerifySignature(reader.AcroFields.GetSignatureNames().Single());
            Assert.True(pkcs7.Verify());
            Assert.Equal("Test Signer", PdfPkcs7.GetSubjectFields(pkcs7.SigningCertificate).GetField("CN"));
            reader.Close();

            // One page, or every page, behind a password: the signed copy is encrypted and its signatures hold.
            string locked = Path.Combine(dir, "locked.pdf");
            string[] tempBefore = Directory.GetFiles(Path.GetTempPath(), "tmp*");
            // Page 1 gives one signature; page -2 on the two-page file gives one per page, two in
            // all.
            foreach (var pages in new[] { new { File = plain, Page = 1, Count = 1 }, new { File = plainToo, Page = -2, Count = 2 } })
            {
                // The same locked file is written over in each pass; 150 and 50 match the width
                // and height of the 220,400 to 370,450 rectangle in the SignDoc test.
                Assert.True(sign.SignPdfFile(pages.File, locked, "s3cret", "Approved", "Pune", 220, 400, 150, 50, pages.Page));
                // The per-page temporary PDFs must be gone after each pass.
                Assert.Empty(TempPdfsSince(tempBefore));
                reader = new PdfReader(locked, System.Text.Encoding.ASCII.GetBytes("s3cret"));
                Assert.True(reader.IsEncrypted());
                Assert.Equal(pages.Count, reader.AcroFields.GetSignatureNames().Count);
                Assert.True(reader.AcroFields.GetSignatureNames().All(n => reader.AcroFields.VerifySignature(n).Verify()));
                reader.Close();
            }

            // A certificate without its private key cannot sign: that fails, and no hash is passed off as a signature.
            string cer = Path.Combine(dir, "signer.cer");
            // Export with X509ContentType.Cert writes only the certificate, leaving out the
            // private key.
            File.WriteAllBytes(cer, new System.Security.Cryptography.X509Certificates.X509Certificate2(pfx, "pfxpass").Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert));
            var noKey = new Sign();
            // Loading the certificate with no key succeeds, so the missing key shows up only when
            // signing.
            Assert.True(noKey.AssignPFXCertificate(cer, ""));
            Assert.ThrowsAny<Exception>(() => noKey.SignPdfFile(src, Path.Combine(dir, "copy.pdf"), "", "Approved", "Pune"));
        }

        [Fact]
        public void SignDoc_ProtectsPdf_PrintOnlyBehindPassword()
        {
            string pfx = Path.Combine(dir, "signer.pfx");
            // SignDoc builds its paths as folder + "\\" + name.
            MakePdfAndPfx(dir + "\\doc.pdf", pfx, "pfxpass");
            var signer = new SignDoc();
            signer.SetParameter("PFX", pfx, "pfxpass", dir, "", "");

            Assert.True(signer.ProtectPdf("doc.pdf", "s3cret"));
            Assert.False(signer.ProtectPdf("..\\outside.pdf", "s3cret"));

            // Opening without the password throws, which shows a user password was set.
            Assert.ThrowsAny<Exception>(() => new PdfReader(dir + "\\doc.pdf"));
            var reader = new PdfReader(dir + "\\doc.pdf", System.Text.Encoding.ASCII.GetBytes("s3cret"));
            Assert.True(reader.IsEncrypted());
            // Of the printing, copy and modify bits, only printing may remain: the masked value
            // must equal ALLOW_PRINTING alone.
            Assert.Equal(PdfWriter.ALLOW_PRINTING, reader.Permissions & (PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_COPY | PdfWriter.ALLOW_MODIFY_CONTENTS));
            reader.Close();
            // The unprotected original is kept.
            Assert.False(new PdfReader(dir + "\\OrignalFolder\\doc.pdf").IsEncrypted());
        }

        [Fact]
        public void SignDoc_SignsXml_AndValidatesIt()
        {
            string pfx = Path.Combine(dir, "signer.pfx");
            // Only the PFX is needed; the PDF written alongside it is not used.
            MakePdfAndPfx(Path.Combine(dir, "unused.pdf"), pfx, "pfxpass");
            File.WriteAllText(dir + "\\return.xml", "<Return><PAN>ABCDE1234F</PAN><Amount>1500</Amount></Return>");
            var signer = new SignDoc();
            signer.SetParameter("PFX", pfx, "pfxpass", dir, "", "");

            // The file is signed in place, and the original is kept under OrignalFolder, as
            // checked below.
            Assert.True(signer.SignXml("return.xml", "ABCDE1234F"));

            string signedXml = File.ReadAllText(dir + "\\return.xml");
            Assert.Contains("<Amount>1500</Amount>", signedXml);
            Assert.True(signer.ValidateSignature(signedXml));
            // Changing one value in the signed text breaks validation, so the signature covers the
            // element contents.
            Assert.False(signer.ValidateSignature(signedXml.Replace("1500", "9500")));
            Assert.Equal("<Return><PAN>ABCDE1234F</PAN><Amount>1500</Amount></Return>", File.ReadAllText(dir + "\\OrignalFolder\\return.xml"));
        }

        [Fact]
        public void EncriptDecript_RoundTripsWithItsKey_AndNotWithAnother()
        {
            // Without a key the default key is used; this result is compared again after the keyed
            // call.
            string plain = EncriptDecript.Encrypt("x");
            string secret = EncriptDecript.Encrypt("Salary 52,000", "abc123");
            Assert.NotEqual("Salary 52,000", secret);
            Assert.Equal("Salary 52,000", EncriptDecript.Decrypt(secret, "abc123"));
            // Decrypting with another key throws CryptographicException rather than returning
            // wrong text.
            Assert.Throws<CryptographicException>(() => EncriptDecript.Decrypt(secret, "xyz789"));
            // A call with a password leaves the default key in place for the calls without one.
            Assert.Equal(plain, EncriptDecript.Encrypt("x"));
            Assert.Equal("x", EncriptDecript.Decrypt(EncriptDecript.Encrypt("x")));
        }

        [Fact]
        public void SetTheem_ColoursEveryThemedControl_NestedOnesToo()
        {
            var form = new Form { Size = new Size(400, 300) };
            var top = new WebGradientPanel { Size = new Size(100, 60) };
            var menu = new MenuStripCustom();
            var tools = new ToolStripCustom();
            var status = new StatusStripCustom();
            var grid = new DataGridView();
            grid.Columns.Add("c", "Column");
            var holder = new Panel();
            var nested = new WebGradientPanel();
            var caption = new WebCaptionForm();
            holder.Controls.AddRange(new Control[] { nested, caption });
            // nested and caption sit inside a plain Panel, so the theme has to walk the control
            // tree to reach them.
            form.Controls.AddRange(new Control[] { top, menu, tools, status, grid, holder });

            new SetTheem().ApplyTheme(form, ThemeType.Theme9);

            // The two Theme9 colours: the gradient runs from dark to light, menu strip and grid
            // header take dark, tool and status strips take light.
            Color dark = Color.FromArgb(147, 34, 34), light = Color.FromArgb(231, 54, 54);
            AssertColor(dark, top.Gradient.Start);
            AssertColor(light, top.Gradient.End);
            AssertColor(dark, nested.Gradient.Start);
            AssertColor(dark, caption.CaptionPanel.Gradient.Start);
            AssertColor(dark, ((ToolStripProfessionalRenderer)menu.Renderer).ColorTable.MenuStripGradientBegin);
            AssertColor(light, ((ToolStripProfessionalRenderer)tools.Renderer).ColorTable.ToolStripGradientBegin);
            AssertColor(light, ((ToolStripProfessionalRenderer)status.Renderer).ColorTable.StatusStripGradientBegin);
            AssertColor(dark, grid.Columns[0].HeaderCell.Style.BackColor);
            // The panel paints its gradient corner to corner.
            using (var bmp = new Bitmap(top.Width, top.Height))
            {
                top.DrawToBitmap(bmp, new Rectangle(Point.Empty, top.Size));
                // Pixels one or two in from the corners avoid the edge, and a distance under 20
                // allows for the blending near the ends of the gradient.
                Assert.True(Distance(dark, bmp.GetPixel(1, 1)) < 20);
                Assert.True(Distance(light, bmp.GetPixel(top.Width - 2, top.Height - 2)) < 20);
            }
            form.Dispose();
        }

        [Fact]
        public void SetButtonStyle_RestylesNestedButtonsAndPanelsForThemesTwoToFive()
        {
            var form = new Form();
            var panel = new WebGradientPanel();
            var button = new Button();
            panel.Controls.Add(button);
            form.Controls.Add(panel);
            // Style 1 leaves buttons Standard; style 3 makes them System and recolours nested
            // gradient panels too.
            new SetButton().SetButtonStyle(form, 1);
            Assert.Equal(FlatStyle.Standard, button.FlatStyle);
            new SetButton().SetButtonStyle(form, 3);
            Assert.Equal(FlatStyle.System, button.FlatStyle);
            AssertColor(Color.GhostWhite, panel.Gradient.Start);
            AssertColor(Color.Azure, panel.Gradient.End);
            form.Dispose();
        }

        [Fact]
        public void BrasatiaTheme_PaintsTheFormAndThemesItsControls()
        {
            // A fixed place on screen and no taskbar button, so the shown form can be drawn and
            // its coordinates worked out.
            var form = new Form { ClientSize = new Size(300, 200), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ShowInTaskbar = false };
            var label = new Label { Text = "Name", Location = new Point(150, 150) };
            // Tag "9999" marks a label the theme must leave with its own background.
            var keep = new Label { Text = "Keep", Tag = "9999", Location = new Point(150, 170) };
            var menu = new MenuStrip();
            var grid = new DataGridView { Location = new Point(150, 40), Size = new Size(100, 60) };
            var panel = new WebGradientPanel { Location = new Point(10, 40), Size = new Size(100, 60) };
            var inner = new Label { Text = "In" };
            panel.Controls.Add(inner);
            form.Controls.AddRange(new Control[] { label, keep, menu, grid, panel });
            Color start = Color.FromArgb(250, 250, 210), end = Color.FromArgb(30, 60, 120);

            // Start and end colour the gradients; Maroon and Navy become the grid header fore- and
            // backcolour, as checked below.
            new BrasatiaTheme().ApplyTheme(form, start, end, Color.Maroon, Brushes.Navy, 2);

            AssertColor(Color.Transparent, label.BackColor);
            Assert.NotEqual(Color.Transparent, keep.BackColor);
            AssertColor(Color.Transparent, inner.BackColor);
            Assert.IsType<Office2003BlueColorTable>(((ToolStripProfessionalRenderer)menu.Renderer).ColorTable);
            AssertColor(Color.Navy, grid.ColumnHeadersDefaultCellStyle.BackColor);
            AssertColor(Color.Maroon, grid.ColumnHeadersDefaultCellStyle.ForeColor);
            AssertColor(start, panel.Gradient.Start);
            AssertColor(end, panel.Gradient.End);
            form.Show();
            using (var bmp = new Bitmap(form.Width, form.Height))
            {
                form.DrawToBitmap(bmp, new Rectangle(Point.Empty, form.Size));
                // DrawToBitmap draws the whole window, border and caption included, so a client
                // point is turned into screen coordinates and then made relative to the window's
                // top-left corner.
                Point corner = form.PointToScreen(new Point(2, form.ClientSize.Height - 2));
                Color pixel = bmp.GetPixel(corner.X - form.Left, corner.Y - form.Top);
                // The form's gradient runs from start to end; near the bottom it is well past start.
                Assert.True(Distance(pixel, start) > 100, "form background not painted: " + pixel);
            }
            form.Close();
        }

        [Fact]
        public void DialogPwd_ClosesWithTheButtonPressed_ThemedOnLoad()
        {
            // DialogPwd reads this static theme when it loads, so it is set before the dialog is
            // built and put back to Theme1 at the end for the other tests.
            UtilHelper.ThmType = ThemeType.Theme7;
            using (var dialog = new DialogPwd())
            {
                DialogResult result = DialogResult.None;
                // saveAs is null, so Answer only presses buttons; the lambda records what
                // ShowDialog returned.
                List<string> seen = Answer(() => result = dialog.ShowDialog(), null, "OK");
                Assert.Equal(DialogResult.OK, result);
                Assert.Contains("Brasatia - Password required", seen);
                WebGradientPanel panel = Flatten(dialog).OfType<WebGradientPanel>().Single();
                // The panel's start colour is the one Theme7 gives.
                AssertColor(Color.FromArgb(225, 237, 250), panel.Gradient.Start);
            }
            using (var dialog = new DialogPwd())
            {
                DialogResult result = DialogResult.None;
                Answer(() => result = dialog.ShowDialog(), null, "Cancel");
                Assert.Equal(DialogResult.Cancel, result);
            }
            UtilHelper.ThmType = ThemeType.Theme1;
        }

        [Fact]
        public void RegistryEditor_WritesAndReadsBackValues()
        {
            // A unique key under HKEY_CURRENT_USER, so runs never collide and no admin rights are
            // needed.
            string key = "Software\\SelvelorTests\\" + Guid.NewGuid().ToString("N");
            var reg = new RegistryEditor();

            reg.StringValueSet(Registry.CurrentUser, key, "Name", "Pelvilia");
            reg.DWORDValueSet(Registry.CurrentUser, key, "Count", 42);
            reg.BinaryValueSet(Registry.CurrentUser, key, "Blob", new byte[] { 1, 2, 3 });

            // strRegError stays null while every call succeeds.
            Assert.Null(reg.strRegError);
            Assert.Equal("Pelvilia", reg.StringValueGet(Registry.CurrentUser, key, "Name"));
            Assert.Equal(42u, reg.DWORDValueGet(Registry.CurrentUser, key, "Count"));
            // A negative int is stored as a DWORD with the high bit set and read back unsigned.
            reg.DWORDValueSet(Registry.CurrentUser, key, "Mask", -1);
            // -1 is stored as the 32-bit pattern 0xFFFFFFFF and read back unsigned as 4294967295.
            Assert.Equal(0xFFFFFFFFu, reg.DWORDValueGet(Registry.CurrentUser, key, "Mask"));
            Assert.Equal(new byte[] { 1, 2, 3 }, reg.BinaryValueGet(Registry.CurrentUser, key, "Blob"));
            // A DWORD value is reported as int, the type RegistryKey.GetValue returns for it.
            Assert.Equal(typeof(int), reg.RegistryGetValueType(Registry.CurrentUser, key, "Count"));

            reg.RegistryDeleteValue(Registry.CurrentUser, key, "Name");
            Assert.Null(reg.StringValueGet(Registry.CurrentUser, key, "Name"));
            reg.RegistryDeleteSubKeyTree(Registry.CurrentUser, key);
            Assert.Null(reg.strRegError);
            // Reading from a deleted key gives 0 rather than throwing.
            Assert.Equal(0u, reg.DWORDValueGet(Registry.CurrentUser, key, "Count"));
            // Deleting what is no longer there reports the error.
            reg.RegistryDeleteSubKeyTree(Registry.CurrentUser, key);
            Assert.NotNull(reg.strRegError);
        }

        [Fact]
        public void ControlEdge_FindsTheRunsOfAControlsText()
        {
            var look = new ControlMExtender(null, new Font(System.Drawing.FontFamily.GenericSansSerif, 12f, FontStyle.Bold)) { TextColor = Color.Black };
            // White background and 4 pixels of padding keep pixel (0,0) background, which the
            // checks below take as the background colour.
            var label = new Label { Text = "III", Font = look.Font, ForeColor = look.TextColor, BackColor = Color.White, AutoSize = true, Padding = new Padding(4) };
            var form = new Form();
            form.Controls.Add(label);
            using (var bmp = new Bitmap(label.Width, label.Height))
            {
                label.DrawToBitmap(bmp, new Rectangle(Point.Empty, label.Size));
                var edge = new ControlEdge();

                // Prepare scans the bitmap and fills Spans with its runs of non-background pixels.
                edge.Prepare(bmp);

                List<ControlSpan> spans = edge.Spans.Cast<ControlSpan>().ToList();
                Assert.NotEmpty(spans);
                // Every run lies inside the label, on non-background pixels, and ends where the
                // background starts again.
                foreach (ControlSpan s in spans)
                {
                    Assert.InRange(s.startx, 0, s.endx);
                    Assert.NotEqual(bmp.GetPixel(0, 0), bmp.GetPixel(s.startx, s.Webline));
                    // A run ends at the last column, or the pixel just after it is background
                    // again.
                    Assert.True(s.endx == bmp.Width - 1 || bmp.GetPixel(s.endx + 1, s.Webline) == bmp.GetPixel(0, 0));
                }
                // "III" gives three separate runs on a row through the letters.
                int middle = spans.GroupBy(s => s.Webline).Max(g => g.Count());
                Assert.True(middle >= 3);
            }
            form.Dispose();
            // A lone pixel is one run; preparing a blank image afterwards leaves none.
            var single = new ControlEdge();
            using (var dot = new Bitmap(5, 5))
            {
                // A new Bitmap is all transparent, so the single red pixel is the only foreground.
                dot.SetPixel(2, 2, Color.Red);
                single.Prepare(dot);
                Assert.Single(single.Spans);
                // Preparing again replaces the old runs rather than adding to them.
                single.Prepare(new Bitmap(5, 5));
                Assert.Empty(single.Spans);
            }
        }

        [Fact]
        public void PopupEditor_ShowsItsContentBelowTheControl()
        {
            var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50), Size = new Size(300, 200), ShowInTaskbar = false };
            var button = new Button { Location = new Point(10, 10), Size = new Size(80, 24) };
            form.Controls.Add(button);
            // The form is shown first, so the button has a real screen position for the popup to
            // be placed against.
            form.Show();
            var list = new ListBox { Size = new Size(150, 90) };
            var popup = new PopupEditor(list);

            popup.Show(button);

            Assert.True(popup.Visible);
            Assert.Equal(new Size(150, 90), popup.Size);
            // The popup's top-left corner is the button's bottom-left corner in screen
            // coordinates.
            Point below = button.PointToScreen(new Point(0, button.Height));
            Assert.Equal(below, popup.Bounds.Location);
            Assert.Same(list, popup.Content);
            popup.Close();
            // Disposing the content disposes the popup with it.
            list.Dispose();
            Assert.True(popup.IsDisposed);
            form.Close();
        }

        [Fact]
        public void CircleToolStripMenuItem_HostsASpinningCircleSizedByIt()
        {
            var strip = new ToolStrip();
            var item = new CircleToolStripMenuItem();
            strip.Items.Add(item);
            // The circle control is set to 30 by 20; the item is expected to report 20 by 20, a
            // square with the smaller side.
            item.LoadingCircleControl.Size = new Size(30, 20);

            Assert.IsType<CircleProgress>(item.Control);
            Assert.Equal(new Size(20, 20), item.GetPreferredSize(Size.Empty));
            using (var bmp = new Bitmap(30, 20))
            {
                item.LoadingCircleControl.DrawToBitmap(bmp, new Rectangle(0, 0, 30, 20));
                // Some pixel on the middle row has to be non-transparent, so the circle was
                // painted.
                Assert.Contains(Enumerable.Range(0, 30), x => bmp.GetPixel(x, 10).A > 0);
            }
            strip.Dispose();
        }
    }

    /// <summary>MSExcelAutomation (Excel mode) and MSWordAutomation on the Office stand-in.</summary>
    [Collection("StartupPath")]
    public class OfficeAutomationTests
    {
        [Fact]
        public void ExcelDisposeAndWordCloseEndWithoutError()
        {
            // The log file sits in the application's startup folder, which is why this class is in
            // the StartupPath collection and runs apart from tests that share that folder.
            string log = Path.Combine(Application.StartupPath, "HRReportLog.txt"), doc = Path.GetTempFileName();
            // Removing any old log first means its existence later comes from this run alone.
            File.Delete(log);
            var report = new MSExcelAutomation(0);
            report.CreateDoc(false);
            report.AddColumnText("Item", 20);
            report.AddHeader("Orders");
            report.AddCellValue("Bolt");
            report.AddData();
            report.Dispose();

            File.WriteAllText(doc, "Dear NAME");
            var word = new MSWordAutomation();
            word.Initialize();
            Assert.True(word.Load(doc));
            word.UnloadDocument();

            // Merged with a page break between the parts; a part that is missing fails the merge.
            string part = Path.GetTempFileName(), merged = Path.GetTempFileName();
            File.WriteAllText(part, "Part two");
            // With a page break, the merged text is the two parts joined by a form feed, "\f".
            word.MergeDocument(new[] { doc, part }, merged, true, "", default(Microsoft.Office.Interop.Word.WdSaveFormat));
            Assert.Equal("Dear NAME\fPart two", File.ReadAllText(merged));
            Assert.ThrowsAny<Exception>(() => word.MergeDocument(new[] { doc, part + ".missing" }, merged, true, "", default(Microsoft.Office.Interop.Word.WdSaveFormat)));
            // The failed merge writes the log file.
            Assert.True(File.Exists(log));
            File.Delete(log);
            File.Delete(part);
            File.Delete(merged);

            word.Close();
            File.Delete(doc);
            // The log was deleted just above, so this shows Close writes no new log.
            Assert.False(File.Exists(log));
        }
    }
}
