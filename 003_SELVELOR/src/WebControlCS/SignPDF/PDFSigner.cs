/*
 * Encrypts or copies a PDF with iTextSharp, then appends a digital signature built from the held
 * certificate, along with document metadata and an optional visible signature box. Each signing
 * step first writes an intermediate file, which is either encrypted with the password (used as
 * both user and owner password, with printing as the only permission) or a plain copy. That
 * intermediate is reopened through PdfReader, and a PdfStamper writes the signed result back over
 * the source path. A page number of -2 makes Sign loop through SignPdfMultple once per page,
 * adding one signature per page to the same file before copying it to the output.
 */
using System;
using System.Collections.Generic;
using System.Text;

using iTextSharp.text.pdf;
using iTextSharp.text;
using System.IO;

namespace WebControlCS.SignPDF
{
    [Serializable()]
    public class PDFSigner
    {
        /// <summary>
        /// In the single-signature paths the signed document is written back over this path, so the
        /// input file ends up holding the result.
        /// </summary>
        String Webinpdffile = "";
        /// <summary>
        /// In the single-signature paths this receives the unsigned encrypted or copied
        /// intermediate; in the -2 path it receives a copy of the finished file.
        /// </summary>
        String Weboutpdffile = "";
        /// <summary>
        /// Left null by the constructors that take no certificate, yet every signing path
        /// dereferences it, so only instances built with a certificate can sign.
        /// </summary>
        Cert pdfcert;
        /// <summary>
        /// Every signing path reads both metadata forms from this, so it must be set before any
        /// signing call.
        /// </summary>
        MetaData pdfmetadata;

        public PDFSigner(String Webinput, String Weboutput)
        {
            this.Webinpdffile = Webinput;
            this.Weboutpdffile = Weboutput;
        }

        public PDFSigner(String Webinpdffile, String Weboutpdffile,Cert pdfcert)
        {
            this.Webinpdffile = Webinpdffile;
            this.Weboutpdffile = Weboutpdffile;
            this.pdfcert = pdfcert;
            // Default metadata has empty author, title, subject and producer, with fixed keywords
            // and creator.
            MetaData metadata = new MetaData();
            metadata.Author = "";
            metadata.Title = "";

            metadata.Subject ="";
            metadata.Keywords = "Form16 Printing";
            metadata.Creator = "Lansavia Pvt. Ltd";
            metadata.Producer = "";
            this.pdfmetadata = metadata;
        }

        public PDFSigner(String Webinpdffile, String Weboutpdffile, MetaData pdfmetadata)
        {
            this.Webinpdffile = Webinpdffile;
            this.Weboutpdffile = Weboutpdffile;
            this.pdfmetadata=pdfmetadata;
        }

        public PDFSigner(String Webinpdffile, String Weboutpdffile, Cert pdfcertificate, MetaData pdfmetadata)
        {
            this.Webinpdffile = Webinpdffile;
            this.Weboutpdffile = Weboutpdffile;
            this.pdfcert = pdfcertificate;
            this.pdfmetadata = pdfmetadata;
        }

        public void Sign(String WebSignatureReason, String WebSignatureContact, String WebSignatureLocation, bool Webvisible, String Webpassword)
        {
            PdfReader wread;
            // An empty password skips encryption; the password must not be null, since Length is
            // read here.
            if (Webpassword.Length > 0)
            {
                System.IO.Stream wfout = new FileStream(Weboutpdffile, FileMode.Create, FileAccess.Write);
                wread = new PdfReader(Webinpdffile);
                // true selects 128-bit encryption, and the same string serves as user and owner
                // password.
                PdfEncryptor.Encrypt(wread, wfout, true, Webpassword, Webpassword, PdfWriter.ALLOW_PRINTING);
                wread.Close();
                wfout.Close();
                //reset memory of  PDFReaders
                System.GC.Collect();

                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                byte[] wpassword = encoding.GetBytes(Webpassword);
                // The encrypted copy must be reopened with the password before the stamper can
                // append to it.
                wread = new PdfReader(Weboutpdffile, wpassword);
            }
            else
            {
                System.IO.File.Copy(Webinpdffile, Weboutpdffile,true);
                System.GC.Collect();
                wread = new PdfReader(Weboutpdffile);
            }

            // FileMode.Create truncates the input file, which is safe only because the reader now
            // reads from the intermediate file.
            System.IO.Stream wsigned = new FileStream(Webinpdffile, FileMode.Create, FileAccess.Write);
            // The '\0' argument keeps the PDF version, and true appends the signature as an
            // incremental update, leaving earlier content and signatures in place.
            PdfStamper wstamper = PdfStamper.CreateSignature(
                       wread,
                       wsigned,
                        '\0',null, true);

            wstamper.MoreInfo = this.pdfmetadata.getMetaData();
            
            wstamper.XmpMetadata = this.pdfmetadata.getStreamedMetaData();
            PdfSignatureAppearance wappearance = wstamper.SignatureAppearance;
            // The private key and chain come from pdfcert, and no CRL is passed.
            wappearance.SetCrypto(pdfcert.Akp, pdfcert.Chain, null,
                                  PdfSignatureAppearance.WincerSigned);
            wappearance.Reason = WebSignatureReason;
            wappearance.Contact = WebSignatureContact;
            wappearance.Location = WebSignatureLocation;
            
            if (Webvisible)
            {
                // The fixed box runs from (220,400) to (370,450) in PDF points, 150 wide by 50
                // high, on page 1.
                wappearance.SetVisibleSignature(
                   new iTextSharp.text.Rectangle(220, 400, 370, 450), 1, null);
            }

            // Closing the stamper writes the signature into wsigned, so the stream must stay open
            // until after this call.
            wstamper.Close();
            wsigned.Close();
            wread.Close();

            wread = null; wstamper = null; wappearance = null;
        }

        /// <summary>
        /// Returns true only when the file was signed, and false for a WebPageNo past the last page,
        /// with Webpdfdest holding the unsigned copy. Any failure is thrown to the caller.
        /// </summary>
        public bool SignPdfMultple(String Webpdfsrc, String Webpdfdest, String WebSignatureReason, String WebSigContact, String WebSigLocation, bool Webvisible,String Webpassword, float Webllx, float Weblly, float Weburx, float Webury, int WebPageNo)
        {
            bool wRet = false;
            try
            {
                PdfReader wread;
                // A source signed on an earlier page is already encrypted with the password. It is
                // copied as it is, since encrypting it again would break the signatures it holds.
                wread = new PdfReader(Webpdfsrc, System.Text.Encoding.ASCII.GetBytes(Webpassword));
                // Encryption state is read first because it decides between encrypting and copying
                // below.
                bool wencrypted = wread.IsEncrypted();
                wread.Close();
                // Example: on the first call with a plain source and a non-empty password, the
                // source is encrypted into Webpdfdest; a later call gets the re-signed, already
                // encrypted source and takes the copy branch.
                if (Webpassword.Length > 0 && !wencrypted)
                {
                    System.IO.Stream wfout = new FileStream(Webpdfdest, FileMode.Create, FileAccess.Write);
                    wread = new PdfReader(Webpdfsrc);
                    PdfEncryptor.Encrypt(wread, wfout, true, Webpassword, Webpassword, PdfWriter.ALLOW_PRINTING);
                    wread.Close();
                    wfout.Close();
                    //reset memory of  PDFReaders
                    System.GC.Collect();
                

                    System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                    byte[] wpassword = encoding.GetBytes(Webpassword);

                    wread = new PdfReader(Webpdfdest, wpassword);
                }
                else
                {
                    System.IO.File.Copy(Webpdfsrc, Webpdfdest, true);
                    System.GC.Collect();
                    // The password bytes are passed even when the copy is not encrypted, so one
                    // call covers both cases.
                    wread = new PdfReader(Webpdfdest, System.Text.Encoding.ASCII.GetBytes(Webpassword));
                }

                // With 3 pages, a WebPageNo of 3 signs and 4 returns false; -1 also passes this
                // check and becomes the last page below.
                if (wread.NumberOfPages >= WebPageNo)
                {
                    // The signed result is written over Webpdfsrc, while Webpdfdest keeps the copy
                    // taken before signing.
                    System.IO.Stream wsigned = new FileStream(Webpdfsrc, FileMode.Create, FileAccess.Write);
                    PdfStamper wstamper = PdfStamper.CreateSignature(
                               wread,
                               wsigned,
                            '\0', null, true);

                    wstamper.MoreInfo = this.pdfmetadata.getMetaData();
                    wstamper.XmpMetadata = this.pdfmetadata.getStreamedMetaData();

                    PdfSignatureAppearance wappearance = wstamper.SignatureAppearance;
                    wappearance.SetCrypto(pdfcert.Akp, pdfcert.Chain, null,
                                          PdfSignatureAppearance.WincerSigned);
                    wappearance.Reason = WebSignatureReason;
                    wappearance.Contact = WebSigContact;
                    wappearance.Location = WebSigLocation;
                    if (WebPageNo == -1)
                    {
                        WebPageNo = wread.NumberOfPages;
                    }
                    if (Webvisible)
                    {
                        // The coordinates are the lower-left and upper-right corners in PDF
                        // points.
                        wappearance.SetVisibleSignature(
                           new iTextSharp.text.Rectangle(
                               Webllx,
                               Weblly,
                               Weburx,
                               Webury),
                               WebPageNo, null);
                    }

                    wstamper.Close();
                    wsigned.Close();
                    wread.Close();

                    wread = null; wstamper = null; wappearance = null;
                    // This is reached only after all three closes succeed, so true means the
                    // signed file is complete.
                    wRet = true;
                      
                }
            }
            catch
            {
                // Failures are rethrown unchanged, so wRet stays false only on the page-past-end
                // path.
                throw;
            }
            return wRet;
        }

        public void Sign(String WebSignatureReason, String WebSignatureContact, String WebSignatureLocation, bool Webvisible, String Webpassword, float Webllx, float Weblly, float Weburx, float Webury, int WebPageNo)
        {
            PdfReader wread;
            // These stay empty until the -2 loop assigns them; an empty Webtmppdf1 later means
            // nothing was produced.
            String Webtmpwatermark="";
            String Webtmppdf1 = "";
            String Webtmppdf2 = "";


            // Reads the page count from the input, then calls SignPdfMultple once per page, using
            // temporary files from GetTempFileName; each is deleted once its page is signed.
            if (WebPageNo== -2)
            {

                int wnoofpages = 0;
                wread = new PdfReader(Webinpdffile);
                wnoofpages = wread.NumberOfPages;
                wread.Close();

                //reset memory of  PDFReaders
                System.GC.Collect();
                // When the input has no pages the loop body never runs.
                for (int i = 1; i <= wnoofpages; i++)
                {

                    // For a true result the new signature was appended to Webtmppdf1 itself and
                    // the fresh temp copy is dropped; for false the unsigned copy becomes the
                    // running file.
                    if (i > 1) {
                        Webtmppdf2 =System.IO.Path.GetTempFileName();
                            if(!SignPdfMultple(Webtmppdf1, Webtmppdf2, WebSignatureReason, WebSignatureContact, WebSignatureLocation, Webvisible, Webpassword, Webllx, Weblly, Weburx, Webury, i))
                            {
                 Webtmppdf1 =Webtmppdf2;
                     }
                            else System.IO.File.Delete(Webtmppdf2);
                        
                    }
                    else {

                        // Trace for 2 pages: page 1 encrypts the input into this temp file and
                        // writes the signed result over Webinpdffile, so Webtmppdf1 becomes
                        // Webinpdffile; page 2 copies that to a new temp file and appends its
                        // signature onto Webinpdffile again.
                        Webtmpwatermark =System.IO.Path.GetTempFileName();
                        if (SignPdfMultple(Webinpdffile, Webtmpwatermark, WebSignatureReason, WebSignatureContact, WebSignatureLocation, Webvisible, Webpassword, Webllx, Weblly, Weburx, Webury, i))
                        {
                            Webtmppdf1 = Webinpdffile;
                            System.IO.File.Delete(Webtmpwatermark);
                        }
                        else
                            Webtmppdf1 = Webtmpwatermark;
                    }
                }
                // After a zero-page input this is still empty, so Weboutpdffile is not written.
                if (Webtmppdf1.Trim().Length>0)
                {
                    System.IO.FileInfo finfo = new System.IO.FileInfo(Webtmppdf1);
                    finfo.CopyTo(Weboutpdffile,true);
                    finfo = null;
                }
                return;

            }
            // From here on, a single signature is placed the same way as in the fixed-box Sign,
            // but at the caller's rectangle and page.
            if (Webpassword.Length > 0)
            {
                System.IO.Stream wfout = new FileStream(Weboutpdffile, FileMode.Create, FileAccess.Write);
                wread = new PdfReader(Webinpdffile);
                PdfEncryptor.Encrypt(wread, wfout, true, Webpassword, Webpassword, PdfWriter.ALLOW_PRINTING);
                wread.Close();
                wfout.Close();
                //reset memory of  PDFReaders
                System.GC.Collect();


                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                byte[] wpassword = encoding.GetBytes(Webpassword);
                wread = new PdfReader(Weboutpdffile, wpassword);
            }
            else {
                System.IO.File.Copy(Webinpdffile, Weboutpdffile, true);
                System.GC.Collect();
                wread = new PdfReader(Weboutpdffile);
            }
            
            // As in the other Sign, this truncates the input, and the signed document replaces it.
            System.IO.Stream wsigned = new FileStream(Webinpdffile, FileMode.Create, FileAccess.Write);
            PdfStamper wstamper = PdfStamper.CreateSignature(
                      wread,
                      wsigned,
                      '\0', null,true);

            wstamper.MoreInfo = this.pdfmetadata.getMetaData();
            wstamper.XmpMetadata = this.pdfmetadata.getStreamedMetaData();
            PdfSignatureAppearance wappearance = wstamper.SignatureAppearance;
            wappearance.SetCrypto(pdfcert.Akp, pdfcert.Chain, null,
                                  PdfSignatureAppearance.WincerSigned);
            // Clearing Image leaves the visible box with no background picture.
            wappearance.Image = null;
            wappearance.Acro6Layers = false;
            wappearance.Reason = WebSignatureReason;
            wappearance.Contact = WebSignatureContact;
            wappearance.Location = WebSignatureLocation;
            // -1 means the last page; no other range check is made, so any other value must be an
            // existing page when Webvisible is true.
            if (WebPageNo == -1)
            {
                WebPageNo = wread.NumberOfPages;
            }
            if (Webvisible)
            {
                wappearance.SetVisibleSignature(
                   new iTextSharp.text.Rectangle(Webllx, Weblly, Weburx, Webury), WebPageNo, null);
            }
            
            // The stamper is closed before its stream and reader, so the signature is fully
            // written before they close.
            wstamper.Close();
            wsigned.Close();
            wread.Close();
            
            wread = null; wstamper = null; wappearance = null;
        }
    }
    
}
