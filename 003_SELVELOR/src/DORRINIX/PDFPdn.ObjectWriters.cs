/*
 * Emits PDF objects through the shared pPdf writer: image placement operators and image XObjects,
 * an XMP metadata stream, the outline (bookmark) tree, a tagged-content structure tree and
 * transform (cm) operators, and exposes settings as designer properties. Each object is bracketed
 * by BeginPdfObject and EndPdfObject, with its content pushed by WritePdfText. Several methods
 * compute the object numbers of objects not yet written by adding offsets to a first number or to
 * pPdf.TotalObjects, so they rely on BeginPdfObject handing out consecutive numbers and on no
 * other object starting in between. WriteJpegImage fills the pict table that WritePictObject later
 * turns into XObjects, encrypting image data in place when encryption is on.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using pc = DORRINIX.COp;

namespace DORRINIX
{
    public partial class PDFPdn : CFct
    {
        /// <summary>
        /// Registers a JPEG in the pict table, or reuses a matching entry, and writes the operators
        /// that draw it on the current page. Returns false for a zero or negative source size, or
        /// when the table cannot grow.
        /// </summary>
        internal bool WriteJpegImage(pc.StrPdfJpeg jpg, byte[] PictData)
        {
            int i = -1;

            pc.ClsPdfOut pPdf = this.pPdf;

            if ((jpg.SrcWidth <= 0) || (jpg.SrcHeight <= 0))
                return false;

            // SubPictId advances on every accepted call; the pair (TerPictId, SubPictId) is the
            // key used to find an earlier entry to reuse.
            SubPictId++;

            // Reuse is tried only when TerPictId is positive; with 0 every call appends a new
            // entry, even for identical data.
            if (TerPictId > 0)
            {
                for (int k = 0; k < TotalPicts; k++)
                {
                    if (pict[k].IsJpeg && (pict[k].TerPict == TerPictId) && (pict[k].SubPict == SubPictId))
                    {
                        i = k;
                        break;
                    }
                }
            }

            if (i < 0)
            {
                int len = jpg.length;

                // Growth: capacity becomes MaxPicts scaled by 5/4 through MulDiv, e.g. 40 -> 50.
                // When that does not exceed TotalPicts (small or zero capacities) it falls back to
                // TotalPicts + 10. The array gets one slot beyond MaxPicts.
                if (TotalPicts >= MaxPicts)
                {
                    int newMaxPicts = MulDiv(MaxPicts, 5, 4);

                    if (newMaxPicts <= TotalPicts)
                        newMaxPicts = TotalPicts + 10;

                    if (pict == null)
                        pict = new pc.ClsPdfPict[newMaxPicts + 1];
                    else
                        pict = ReAlloc(pict, newMaxPicts + 1);

                    // A null array after allocation is reported through PrintError and the JPEG is
                    // not registered.
                    if (pict == null)
                    {
                        PrintError(23, "DoStretchDiBits");
                        return false;
                    }

                    MaxPicts = newMaxPicts;
                }

                // The new entry holds a reference to the caller's byte array as its stream, with
                // length from jpg.length. It is marked as a 24-bit JPEG with no palette,
                // transparency or alpha, and obj stays -1 until an object is written for it.
                pict[TotalPicts] = new pc.ClsPdfPict();
                pict[TotalPicts].pStream = PictData;
                pict[TotalPicts].len = len;
                pict[TotalPicts].pMem = null;
                pict[TotalPicts].pMemSize = 0;
                pict[TotalPicts].width = jpg.SrcWidth;
                pict[TotalPicts].height = jpg.SrcHeight;
                pict[TotalPicts].TerPict = TerPictId;
                pict[TotalPicts].SubPict = SubPictId;
                pict[TotalPicts].IsXparent = false;
                pict[TotalPicts].HasAlphaChannel = false;
                pict[TotalPicts].IsAlphaChannel = false;
                pict[TotalPicts].IsJpeg = true;
                pict[TotalPicts].BitCount = 24;
                pict[TotalPicts].pColor = null;
                pict[TotalPicts].obj = -1;
                i = TotalPicts;
                TotalPicts++;
            }

            // cm maps the image's unit square to the destination box: x is scaled by DestWidth, y
            // by DestHeight, then translated. The y offset is negated and includes the height
            // because page y runs the other way here; e.g. DestY 100 with DestHeight 50 gives a
            // translation of -150, placing the bottom edge.
            string line = string.Format("{0} 0 0 {1} {2} {3} cm ", new object[] { jpg.DestWidth, jpg.DestHeight, jpg.DestX, -(jpg.DestY + jpg.DestHeight) });

            WritePdfText(pPdf, line, false);

            // The image is named by its table index i, matching the /Name/img{idx} that
            // WritePictObject gives the XObject; reused entries produce the same name.
            line = string.Format("/img{0} Do ", (object)i);

            WritePdfText(pPdf, line, false);

            return true;
        }

        /// <summary>
        /// Writes the metadata elements for one XMP namespace, chosen by comparing NameSpace with
        /// strcmpi. For pdf, xmp, dc and pdfaid a fixed set of elements is written and null
        /// arguments become empty text. Any other namespace writes only the non-null fields plus a
        /// Creator element. Always returns true.
        /// </summary>
        private bool WriteMetaData(string NameSpace, string author, string producer, string title,
                                  string subject, string keywords, string date, string ModDate)
        {

            if (strcmpi(NameSpace, "pdf") == 0)
            {
                WriteOneMetaData(NameSpace, "Keywords", keywords != null ? keywords : "");
                WriteOneMetaData(NameSpace, "Producer", producer != null ? producer : "");
            }
            else if (strcmpi(NameSpace, "xmp") == 0)
            {
                // Modification and creation dates are passed through GetDate rather than written
                // as given.
                WriteOneMetaData(NameSpace, "CreatorTool", "XYZ");
                WriteOneMetaData(NameSpace, "ModifyDate", GetDate(ModDate, false));
                WriteOneMetaData(NameSpace, "CreateDate", GetDate(date, false));
            }
            else if (strcmpi(NameSpace, "dc") == 0)
            {
                WriteOneMetaData(NameSpace, "format", "application/pdf");
                // dc creator, title and description are XMP arrays, so they use the three-level
                // form: creator as an rdf:Seq, title and description as language alternatives
                // tagged x-default.
                WriteOneMetaDataLevel3("rdf", "dc:creator", "rdf:Seq", "li", author != null ? author : "", "");
                WriteOneMetaDataLevel3("rdf", "dc:title", "rdf:Alt", "li", title != null ? title : "", " xml:lang='x-default'");
                WriteOneMetaDataLevel3("rdf", "dc:description", "rdf:Alt", "li", subject != null ? subject : "", " xml:lang='x-default'");
            }
            else if (strcmpi(NameSpace, "pdfaid") == 0)
            {
                WriteOneMetaData(NameSpace, "part", "1");
                // PDF/A identification: part 1, with conformance level A when PdfA is set and B
                // otherwise.
                WriteOneMetaData(NameSpace, "conformance", PdfA ? "A" : "B");
            }
            else
            {
                if (author != null)
                    WriteOneMetaData(NameSpace, "Author", author);

                if (title != null)
                    WriteOneMetaData(NameSpace, "Title", title);

                if (subject != null)
                    WriteOneMetaData(NameSpace, "Subject", subject);

                if (producer != null)
                    WriteOneMetaData(NameSpace, "Producer", producer);

                if (keywords != null)
                    WriteOneMetaData(NameSpace, "Keywords", keywords);

                if (date != null)
                    WriteOneMetaData(NameSpace, "CreationDate", date);

                if (ModDate != null)
                    WriteOneMetaData(NameSpace, "ModDate", ModDate);

                WriteOneMetaData(NameSpace, "Creator", "XYZ");
            }

            return true;
        }
        /// <summary>
        /// Builds the XMP metadata stream object and returns its object number. The packet text is
        /// first collected in pPdf.pResource (StreamType 2, ResourceLen reset to 0). The object
        /// dictionary is then written directly (StreamType 0), and the collected bytes are flushed
        /// as the stream body.
        /// </summary>
        private int WriteMetaObject(string author, string producer, string title, string subject, string keywords, string date, string ModDate)
        {
            pc.ClsPdfOut pPdf = this.pPdf;
            int obj = 0;
            // Local copy of the encryption flag. It decides whether to deflate and is cleared if
            // deflating yields nothing, while the field this.encrypt still governs the encryption
            // step below.
            bool encrypt = false;

            if (this.encrypt)
                encrypt = true;

            pPdf.StreamType = 2;
            pPdf.ResourceLen = 0;

            string line;

            pPdf.indents = 0;

            line = string.Format("<?xpacket begin='{0}{1}{2}' id='W5M0MpCehiHzreSzNTczkc9d'?>", '\xEF', '\xBB', '\xBF');
            WritePdfText(pPdf, line, true);

            WritePdfText(pPdf, "  <x:xmpmeta x:xmptk='3.1-701' xmlns:x='adobe:ns:meta/'>", true);
            WritePdfText(pPdf, "    <rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#'>", true);
            WritePdfText(pPdf, "      <rdf:Description rdf:about='' xmlns:xmp='http://ns.adobe.com/xap/1.0/'>", true);
            // Four rdf:Description blocks, one per namespace, each filled by WriteMetaData between
            // the opening and closing tags written here.
            WriteMetaData("xmp", author, producer, title, subject, keywords, date, ModDate);
            WritePdfText(pPdf, "      </rdf:Description>", true);
            WritePdfText(pPdf, "      <rdf:Description rdf:about='' xmlns:dc='http://purl.org/dc/elements/1.1/'>", true);
            WriteMetaData("dc", author, producer, title, subject, keywords, date, ModDate);
            WritePdfText(pPdf, "      </rdf:Description>", true);
            WritePdfText(pPdf, "      <rdf:Description rdf:about='' xmlns:pdf='http://ns.adobe.com/pdf/1.3/'>", true);
            WriteMetaData("pdf", author, producer, title, subject, keywords, date, ModDate);
            WritePdfText(pPdf, "      </rdf:Description>", true);
            WritePdfText(pPdf, "     <rdf:Description rdf:about='' xmlns:pdfaid='http://www.aiim.org/pdfa/ns/id/'>", true);
            WriteMetaData("pdfaid", author, producer, title, subject, keywords, date, ModDate);
            WritePdfText(pPdf, "      </rdf:Description>", true);
            WritePdfText(pPdf, "    </rdf:RDF>", true);
            WritePdfText(pPdf, "  </x:xmpmeta>", true);

            // XMP packet padding: ten lines of 100 spaces let the packet be edited in place, as
            // the writable end='w' marker declares.
            line = new string(' ', 100);
            for (int i = 0; i < 10; i++)
            {
                WritePdfText(pPdf, line, true);
            }

            WritePdfText(pPdf, "<?xpacket end='w'?>", true);

            // Switching StreamType back to 0 before BeginPdfObject sends the object header and
            // dictionary to the file instead of to the resource buffer holding the packet.
            pPdf.StreamType = 0;
            pPdf.indents = 0;
            obj = BeginPdfObject();
            pPdf.indents = 0;

            line = "";

            // Only encrypted output is deflated. If SsDeflate returns a zero length, the buffer is
            // left uncompressed and the dictionary omits the filter.
            if (encrypt)
            {
                int oLen = 0;
                char[] p = SsDeflate(pPdf.pResource, pPdf.ResourceLen, out oLen, false);

                if (oLen > 0)
                {
                    pPdf.pResource = p;
                    pPdf.ResourceLen = oLen;
                    // Length comes from enc.AesLen of the byte count, so it states the size after
                    // the encryption applied below rather than the plain size.
                    line = string.Format("<</Filter /FlateDecode /Length {0}", enc.AesLen(pPdf.ResourceLen));
                }
                else
                    encrypt = false;
            }

            if (!encrypt)
            {
                line = string.Format("<</Length {0}", enc.AesLen(pPdf.ResourceLen));
            }

            WritePdfText(pPdf, line, false);
            WritePdfText(pPdf, "/Subtype/XML/Type/Metadata>>", true);
            WritePdfTextCrLf(pPdf, "stream", true);
            pPdf.indents = 0;

            // Encryption works in place on the resource buffer and is keyed with this object's
            // number, so it can only run after BeginPdfObject. With AES the buffer is first
            // enlarged by 33 bytes; EncryptString updates ResourceLen through ref.
            if (this.encrypt)
            {
                if (pPdf.ResourceLen > 0)
                {
                    if (DoAes)
                    {
                        pPdf.pResource = ReAlloc(pPdf.pResource, pPdf.ResourceLen + 32 + 1);
                    }

                    enc.EncryptString(pPdf.pResource, ref pPdf.ResourceLen, obj, 0);
                }
            }

            // FlushPdfResource emits the buffered packet as the stream body, and endstream follows
            // on its own line.
            FlushPdfResource(pPdf);
            WritePdfText(pPdf, "\r\nendstream", true);
            EndPdfObject();

            return obj;
        }
        /// <summary>
        /// Writes one indented element of the form &lt;ns:name&gt;value&lt;/ns:name&gt;. The value
        /// is escaped for XML.
        /// </summary>
        private bool WriteOneMetaData(string NameSpace, string name, string val)
        {
            pc.ClsPdfOut pPdf = this.pPdf;

            string line = string.Format("        <{0}:{1}>{2}</{3}:{4}>", new object[] { NameSpace, name, System.Security.SecurityElement.Escape(val), NameSpace, name });

            WritePdfText(pPdf, line, true);
            return true;
        }

        /// <summary>
        /// Writes a three-level nested element, e.g. dc:creator &gt; rdf:Seq &gt; rdf:li. The value
        /// is escaped for XML in the innermost element, and lang is appended inside its opening tag
        /// (pass an empty string for no attribute).
        /// </summary>
        private bool WriteOneMetaDataLevel3(string NameSpace, string NameLevel1, string NameLevel2, string name, string val, string lang)
        {
            pc.ClsPdfOut pPdf = this.pPdf;

            string line = string.Format("{0}<{1}>", (object)"        ", NameLevel1);

            WritePdfText(pPdf, line, true);

            line = string.Format("{0}<{1}>", (object)"          ", NameLevel2);
            WritePdfText(pPdf, line, true);

            line = string.Format("            <{0}:{1}{2}>{3}</{4}:{5}>", new object[] { NameSpace, name, lang, System.Security.SecurityElement.Escape(val), NameSpace, name });
            WritePdfText(pPdf, line, true);

            line = string.Format("{0}</{1}>", (object)"          ", NameLevel2);
            WritePdfText(pPdf, line, true);

            line = string.Format("{0}</{1}>", (object)"        ", NameLevel1);
            WritePdfText(pPdf, line, true);

            return true;
        }

        /// <summary>
        /// Writes the outline dictionary, then one object per PdfBkm entry, and returns the
        /// outline's object number. Bookmark k is referenced as obj + k + 1, so the entries must
        /// take consecutive numbers directly after the outline. Entries are taken in order, with
        /// level as depth, and levels are normalised in place along the way.
        /// </summary>
        private int WriteOutlineObj()
        {
            int i;
            pc.ClsPdfOut pPdf = this.pPdf;

            int onumb, npage, obj = -1, ocount = 0, lastid, firstid,
                                   count;

            // Entries before the first level-0 one are shifted up one level, and the first is
            // forced to 0. After this loop entry 0 is at level 0 whenever bookmarks exist; e.g.
            // levels [2,3,0] become [0,2,0].
            for (i = 0; i < TotalPdfBkms; i++)
            {
                if (PdfBkm[i].level == 0)
                    break;
                PdfBkm[i].level--;
                if (i == 0)
                    PdfBkm[i].level = 0;
            }

            obj = BeginPdfObject();
            WritePdfText(pPdf, "<<", true);
            pPdf.indents += 2;

            // Top-level first child: the first level-0 entry, which after the loop above is entry
            // 0, giving obj + 1.
            for (i = 0; i < TotalPdfBkms; i++)
            {
                if (PdfBkm[i].level == 0)
                    break;
            }

            string line = string.Format("/First {0} 0 R", obj + i + 1);
            WritePdfText(pPdf, line, true);

            // Last top-level entry, found by scanning backwards.
            for (i = TotalPdfBkms - 1; i >= 0; i--)
            {
                if (PdfBkm[i].level == 0)
                    break;
            }

            line = string.Format("/Last {0} 0 R", obj + i + 1);
            WritePdfText(pPdf, line, true);
            ocount = 0;

            // The outline's /Count is the number of level-0 entries.
            for (i = 0; i < TotalPdfBkms; i++)
            {
                if (PdfBkm[i].level == 0)
                    ocount++;
            }

            line = string.Format("/Count {0}", ocount);
            WritePdfText(pPdf, line, true);
            pPdf.indents -= 2;
            WritePdfText(pPdf, ">>", true);
            EndPdfObject();

            // now write each bookmark

            for (int k = 0; k < TotalPdfBkms; k++)
            {
                int Prev = 0;

                onumb = BeginPdfObject();
                WritePdfText(pPdf, "<<", true);
                pPdf.indents += 2;

                // count holds this entry's depth, not a number of children.
                count = PdfBkm[k].level;

                // Title goes through WritePdfDictU together with onumb, the bookmark's own object
                // number.
                WritePdfDictU("Title", PdfBkm[k].name, 0, true, onumb);
                FlushPdfLine(pPdf);

                //write page destination

                npage = PdfBkm[k].page;

                // /XYZ destination on the bookmark's page object, with left 0 and top PdfBkm[k].y;
                // null keeps the viewer's zoom.
                line = string.Format("/Dest [ {0} 0 R /XYZ 0 {1} null ]", (object)pPdf.pPageObj[npage], (object)PdfBkm[k].y);

                WritePdfText(pPdf, line, true);

                // write parent
                if (count == 0)
                    Prev = -1;
                else
                {
                    // Parent is the nearest earlier entry one level shallower. Top-level entries
                    // (Prev -1), or entries with no such ancestor, resolve through obj + Prev + 1
                    // to obj itself, the outline dictionary.
                    i = k - 1;
                    for (; i >= 0; i--)
                    {
                        if (PdfBkm[i].level == count - 1)
                            break;
                    }

                    Prev = i;
                }

                line = string.Format("/Parent {0} 0 R", obj + Prev + 1);
                WritePdfText(pPdf, line, true);
                // check next level

                if ((k + 1 < TotalPdfBkms) && (PdfBkm[k + 1].level > count))
                {
                    // When the next entry is deeper, entries up to the first one exactly one level
                    // deeper are raised one level, and entry k + 1 is forced to count + 1, closing
                    // gaps in depth. E.g. with count 0 and following levels [3,4,1], entry k+1
                    // becomes 1, k+2 becomes 3, and the scan stops at the existing 1.
                    i = k + 1;
                    for (; i < TotalPdfBkms; i++)
                    {
                        if (PdfBkm[i].level == count + 1)
                            break;

                        PdfBkm[i].level--;

                        if (i == k + 1)
                            PdfBkm[i].level = count + 1;
                    }
                }

                // With children present, /First is entry k + 1. /Last is found by scanning to the
                // end of the subtree (the first entry at level count or shallower) and stepping
                // back to the last entry at count + 1.
                if ((k + 1 < TotalPdfBkms) && (PdfBkm[k + 1].level > count))
                {
                    firstid = k + 1;

                    line = string.Format("/First {0} 0 R", obj + firstid + 1);
                    WritePdfText(pPdf, line, true);

                    i = k + 1;
                    for (; i < TotalPdfBkms; i++)
                    {
                        if (PdfBkm[i].level <= count)
                            break;
                    }
                    i--;
                    for (; i > k; i--)
                    {
                        if (PdfBkm[i].level == count + 1)

                            break;
                    }

                    lastid = i;
                    line = string.Format("/Last {0} 0 R", obj + lastid + 1);
                    WritePdfText(pPdf, line, true);
                    // The child count covers only the unbroken run of count + 1 entries right
                    // after k, stopping at the first deeper or shallower one. It is written
                    // negative, which marks the item as closed in the viewer.
                    ocount = 0;

                    for (i = k + 1; i < TotalPdfBkms; i++)
                    {
                        if (PdfBkm[i].level != count + 1)
                            break;
                        ocount++;
                    }

                    line = string.Format("/Count {0}", -ocount);
                    WritePdfText(pPdf, line, true);
                }

                // check previous
                Prev = -1;

                // Prev and Next siblings: the nearest entry at the same level in each direction.
                // Each search stops once a shallower entry shows that the parent's range has
                // ended.
                if (k > 0)
                {
                    i = k - 1;
                    for (; i >= 0; i--)
                    {
                        if (PdfBkm[i].level == count)
                        {
                            Prev = i;
                            break;
                        }

                        if (PdfBkm[i].level < count)
                            break;
                    }
                }

                if (Prev >= 0)
                {
                    line = string.Format("/Prev {0} 0 R", obj + Prev + 1);
                    WritePdfText(pPdf, line, true);
                }

                int Next = -1;

                // calc next
                if (k + 1 < TotalPdfBkms)
                {
                    i = k + 1;
                    for (; i < TotalPdfBkms; i++)
                    {
                        if (PdfBkm[i].level == count)
                        {
                            Next = i;
                            break;
                        }
                        if (PdfBkm[i].level < count)
                            break;
                    }
                }

                if (Next >= 0)
                {
                    line = string.Format("/Next {0} 0 R", obj + Next + 1);
                    WritePdfText(pPdf, line, true);
                }

                pPdf.indents -= 2;
                WritePdfText(pPdf, ">>", true);
                EndPdfObject();
            }

            return obj;
        }
        /// <summary>
        /// Writes image XObject idx from the pict table, with its data as the stream, and returns
        /// the new object number. The stream length and bytes come from pict[idx].len and pStream
        /// after any encryption.
        /// </summary>
        internal int WritePictObject(int idx)
        {

            int i;

            string line;

            pc.ClsPdfOut pPdf = this.pPdf;

            int obj = 0;

            obj = BeginPdfObject();
            WritePdfText(pPdf, "<<", true);
            pPdf.indents += 2;

            // The encrypted flag limits encryption to once per entry, because the data is
            // encrypted in place in the table; the key uses this object's number. With AES the
            // array is first grown by 32 bytes. EncryptString updates len through ref, so /Length
            // below gives the encrypted size.
            if (!pict[idx].encrypted && encrypt)
            {
                if (DoAes)
                    pict[idx].pStream = ReAlloc(pict[idx].pStream, pict[idx].len + 32);

                enc.EncryptString(pict[idx].pStream, ref pict[idx].len, obj, 0);
                pict[idx].encrypted = true;
            }

            // Paletted image: 1 to 8 bits per pixel with a colour table becomes an Indexed
            // DeviceRGB space with 2^BitCount entries and hival one less; e.g. 4 bits gives 16
            // colours and hival 15.
            if ((pict[idx].BitCount >= 1) && (pict[idx].BitCount <= 8) && (pict[idx].pColor != null))
            {
                int ncolor = 1 << pict[idx].BitCount;
                line = string.Format("/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent {1} /ColorSpace [/Indexed /DeviceRGB {2} ",
                              new object[] { idx, pict[idx].BitCount, (object)(ncolor - 1) });
                WritePdfText(pPdf, line, false);

                // When encrypting, the palette is packed as red, green, blue bytes (3 per colour,
                // 48 for 16 colours) into a buffer with 32 spare bytes. It is encrypted with the
                // same object number and written as a hex string. Otherwise each component is
                // written as hex directly between angle brackets.
                if (encrypt)
                {
                    int len1 = ncolor * 3;

                    byte[] ch = new byte[len1 + 32];
                    int count = 0;

                    for (i = 0; i < ncolor; i++)
                    {
                        ch[count] = pict[idx].pColor[i].rgbRed;
                        count++;
                        ch[count] = pict[idx].pColor[i].rgbGreen;
                        count++;
                        ch[count] = pict[idx].pColor[i].rgbBlue;
                        count++;
                    }

                    enc.EncryptString(ch, ref len1, obj, 0);
                    WritePdfHexString(ch, len1);
                }
                else
                {
                    WritePdfText(pPdf, "<", false);
                    for (i = 0; i < ncolor; i++)
                    {
                        PutPdfHexChar(pPdf, (char)pict[idx].pColor[i].rgbRed);
                        PutPdfHexChar(pPdf, (char)pict[idx].pColor[i].rgbGreen);
                        PutPdfHexChar(pPdf, (char)pict[idx].pColor[i].rgbBlue);
                    }
                    WritePdfText(pPdf, ">", false);
                }

                WritePdfText(pPdf, "]", false);
                line = string.Format("/Width {0}/Height {1}/Length {2}/Filter [/FlateDecode]", new object[] { pict[idx].width, pict[idx].height, pict[idx].len });
                WritePdfText(pPdf, line, true);
            }
            else
            {
                // Without a palette, up to 8 bits is written as 8-bit DeviceGray. JPEG entries
                // keep their compressed data under DCTDecode. Other images are 8-bit DeviceRGB
                // with FlateDecode, so their stream must already be deflated.
                if (pict[idx].BitCount <= 8)
                    line = string.Format("/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent 8/ColorSpace/DeviceGray/Width {1}/Height {2}/Length {3}/Filter [/FlateDecode]", new object[] { idx, pict[idx].width, pict[idx].height, pict[idx].len });
                else
                {
                    if (pict[idx].IsJpeg)
                        line = string.Format("/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent 8/ColorSpace/DeviceRGB/Width {1}/Height {2}/Length {3}/Filter [/DCTDecode]", new object[] { idx, pict[idx].width, pict[idx].height, pict[idx].len });
                    else
                        line = string.Format("/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent 8/ColorSpace/DeviceRGB/Width {1}/Height {2}/Length {3}/Filter [/FlateDecode]", new object[] { idx, pict[idx].width, pict[idx].height, pict[idx].len });
                }
                WritePdfText(pPdf, line, true);
            }

            // Colour-key transparency: XparentColor is split low byte first into rgb[0..2]. Each
            // component is given as both minimum and maximum of the /Mask range, so exactly that
            // colour is masked.
            if (pict[idx].IsXparent)
            {
                int t = pict[idx].XparentColor;
                int[] rgb = new int[3];
                rgb[0] = t & 0xff;
                rgb[1] = (t >> 8) & 0xff;
                rgb[2] = (t >> 16) & 0xff;
                int floor = 8;
                int round = 4;

                // When PropRoundImageData is set, the key colour is rounded to a multiple of 8,
                // and components at 251 or above become 255. E.g. 13 -> (13+4)/8*8 = 16, and 250
                // -> 248.
                if (PropRoundImageData)
                {
                    for (i = 0; i < 3; i++)
                    {
                        if (rgb[i] >= 0xff - round)
                            rgb[i] = 0xff;
                        else
                            rgb[i] = ((rgb[i] + round) / floor) * floor;
                    }
                }

                line = string.Format(" /Mask [{0} {1} {2} {3} {4} {5}] ",
                new object[] { rgb[0], rgb[1], rgb[2], rgb[0], rgb[1], rgb[2] });

                WritePdfText(pPdf, line, true);
            }
            else if (pict[idx].HasAlphaChannel && !pict[idx].IsAlphaChannel)
            {
                // Soft mask: the reference uses the obj number stored in the alpha entry, so that
                // entry's obj field must already hold its object number. An out-of-range
                // AlphaPictId writes no mask, and alpha entries themselves get no /SMask.
                int maskidx = pict[idx].AlphaPictId;

                if (maskidx >= 0 && maskidx < TotalPicts)
                {
                    line = string.Format("/SMask {0} 0 R ", (object)pict[maskidx].obj);
                    WritePdfText(pPdf, line, true);
                }
            }

            pPdf.indents -= 2;
            WritePdfText(pPdf, ">>", true);
            WritePdfTextCrLf(pPdf, "stream", true);
            // Indent is reset so that no indentation is inserted into the stream bytes. Each byte
            // is passed to PutPdfChar as a char.
            pPdf.indents = 0;


            int l = pict[idx].len;

            for (i = 0; i < l;)
            {
                PutPdfChar(pPdf, (char)pict[idx].pStream[i++]);
            }

            FlushPdfResource(pPdf);
            WritePdfText(pPdf, "\r\nendstream", true);
            EndPdfObject();

            return obj;
        }
        /// <summary>
        /// Writes the tagged-PDF structure tree and returns the root's object number. Object order
        /// is fixed: one Span per mcid entry, one P per paragraph, then Art, Part, Document, a page
        /// number-tree object, one array per page and the root. Parent (/P) links point forward to
        /// objects not yet written, so their numbers are predicted from pPdf.TotalObjects, relying
        /// on each BeginPdfObject taking the next number.
        /// </summary>
        private int WriteStructTreeObject()
        {
            int i, j, k;

            string line;

            pc.ClsPdfOut pPdf = this.pPdf;

            int root = 0;

            string fill = null, layOut = null;

            // Number of paragraph 0: the span objects take the next TotalMcids numbers. E.g.
            // TotalObjects 40 and 3 spans gives spans 41-43 and paragraph 0 at 44; a span's /P
            // adds its ParaId.
            int mcidStart = pPdf.TotalObjects + 1 + TotalMcids;

            for (i = 0; i < TotalMcids; i++)
            {
                mcid[i].obj = BeginPdfObject();
                WritePdfText(pPdf, "<</Type/StructElem/S/Span ", false);

                int nfont = mcid[i].FontId;

                WritePdfText(pPdf, "/A<<", false);
                char[] ch = new char[50];
                // The face name is copied without spaces, parentheses, brackets or angle brackets
                // so it can follow /FontFamily/ as a PDF name. k lags j by the number of
                // characters dropped.
                for (j = 0, k = 0; j < font[nfont].lFont.lfFaceName.Length; j++, k++)
                {
                    char chr = font[nfont].lFont.lfFaceName[j];
                    if (chr == ' ' || chr == '(' || chr == ')' || chr == '[' || chr == ']' || chr == '<' || chr == '>')
                    {
                        k--;
                        continue;
                    }
                    ch[k] = chr;
                }


                string fontfamily = new string(ch, 0, k);

                // PointSize2 is halved for /FontSize, e.g. 24 -> 12.
                line = string.Format("/FontFamily/{0} /FontSize {1} ",
                        (object)fontfamily, FloatToStr(mcid[i].PointSize2 / 2.0f)
                );

                WritePdfText(pPdf, line, false);

                WritePdfText(pPdf, "/FontStyle/Normal ", false);

                line = string.Format("/FontWeight {0}/O/Layout/StrikeOut/{1}",
                        (object)font[nfont].lFont.lfWeight, True(font[nfont].lFont.lfStrikeOut) ? 'Y' : 'N');
                WritePdfText(pPdf, line, false);

                WritePdfText(pPdf, "/TextColor[", false);
                WriteColor2((uint)mcid[i].TextColor, false, true);
                WritePdfText(pPdf, "] ", false);

                line = string.Format("/Italic/{0}", True(font[nfont].lFont.lfItalic) ? 'Y' : 'N');
                WritePdfText(pPdf, line, false);

                line = string.Format("/Underline/{0}", True(font[nfont].lFont.lfUnderline) ? 'Y' : 'N');
                WritePdfText(pPdf, line, false);

                WritePdfText(pPdf, ">>", true);

                int p = mcid[i].page;

                // The MCID value is the span's index i in the mcid table, tied to the page object
                // and the content stream object of its page.
                line = string.Format("/K<</MCID {0} /Pg {1} 0 R /Stm {2} 0 R /Type/MCR>>", (object)i, (object)pPdf.pPageObj[p], (object)pPdf.pPageContentObj[p]);

                WritePdfText(pPdf, line, true);

                line = string.Format("/P {0} 0 R ", mcidStart + mcid[i].ParaId);
                WritePdfText(pPdf, line, false);

                WritePdfText(pPdf, ">>", false);
                EndPdfObject();
            }

            // Number of the Art element, which follows the last paragraph; every paragraph names
            // it as parent.
            int paraStart = pPdf.TotalObjects + 1 + TotalParas;

            for (i = 0; i < TotalParas; i++)
            {
                para[i].obj = BeginPdfObject();
                WritePdfText(pPdf, "<</Type/StructElem/S/P ", false);

                // Alignment from flags: bit 1 gives Center, else bit 2 gives Right, else Start.
                // flow 2 selects LrTb, and any other value RlTb.
                if (True(para[i].flags & 1))
                    fill = "Center";
                else if (True(para[i].flags & 2))
                    fill = "Right";
                else
                    fill = "Start";

                layOut = (True(para[i].flow == 2)) ? "LrTb" : "RlTb";
                // Indents and spacing are divided by 20, e.g. 360 -> 18. StartIndent adds the
                // first-line indent to the left indent, and TextIndent repeats the first-line
                // indent.
                line = string.Format("/A<</EndIndent {0}/O/Layout/SpaceAfter {1}/SpaceBefore {2}/StartIndent {3}/TextAlign/{4}/TextIndent {5}/WritingMode /{6}>>",
                            new object[] {
                  FloatToStr(para[i].RightIndent / 20.0f), FloatToStr(para[i].SpaceAfter / 20.0f),
                  FloatToStr(para[i].SpaceBefore / 20.0f), FloatToStr(para[i].LeftIndent / 20.0f+ para[i].FirstIndent / 20.0f),
                  fill, FloatToStr(para[i].FirstIndent / 20.0f), layOut
              });

                WritePdfText(pPdf, line, true);

                // A single span is referenced directly, and several as an array of consecutive
                // mcid objects starting at FirstMcid. A paragraph with count 0 gets no /K.
                if (para[i].count == 1)
                {
                    int n = para[i].FirstMcid;
                    line = string.Format("/K {0} 0 R ", (object)mcid[n].obj);

                    WritePdfText(pPdf, line, true);
                }
                else if (para[i].count != 0)
                {
                    int n = para[i].FirstMcid;

                    WritePdfText(pPdf, "/K[ ", false);

                    for (j = 0; j < para[i].count; j++)
                    {
                        line = string.Format("{0} 0 R ", (object)mcid[n + j].obj);
                        WritePdfText(pPdf, line, false);
                    }
                    WritePdfText(pPdf, "]", true);
                }

                line = string.Format("/P {0} 0 R ", (object)paraStart);
                WritePdfText(pPdf, line, false);

                WritePdfText(pPdf, ">>", false);
                EndPdfObject();
            }

            // Each following number is predicted one object ahead: artStart is the object after
            // Art, i.e. the Part element that becomes Art's parent. partStart likewise is the
            // Document element.
            int artStart = pPdf.TotalObjects + 1 + 1;

            BeginPdfObject();

            WritePdfText(pPdf, "<</Type/StructElem/S/Art ", false);

            WritePdfText(pPdf, "/K[ ", false);

            for (i = 0; i < TotalParas; i++)
            {
                line = string.Format("{0} 0 R ", (object)para[i].obj);
                WritePdfText(pPdf, line, false);
            }

            WritePdfText(pPdf, "]", true);

            line = string.Format("/P {0} 0 R ", (object)artStart);
            WritePdfText(pPdf, line, false);

            WritePdfText(pPdf, ">>", false);
            EndPdfObject();

            int partStart = pPdf.TotalObjects + 1 + 1;

            BeginPdfObject();

            // Part's child is the Art object (paraStart), and its parent is the Document
            // (partStart).
            line = string.Format("<</Type/StructElem/S/Part /K {0} 0 R /P {1} 0 R>>", (object)paraStart, (object)partStart);
            WritePdfText(pPdf, line, true);
            EndPdfObject();

            // docStart is the page number-tree object after Document. root skips it and the
            // TotalPages per-page arrays, so it matches the number BeginPdfObject returns for the
            // root below.
            int docStart = pPdf.TotalObjects + 1 + 1;
            root = docStart + pPdf.TotalPages + 1;

            BeginPdfObject();

            line = string.Format("<</Type/StructElem/S/Document /K {0} 0 R /P {1} 0 R>>", (object)artStart, (object)root);

            WritePdfText(pPdf, line, true);
            EndPdfObject();

            BeginPdfObject();

            WritePdfText(pPdf, "<</Nums[", false);
            for (i = 0; i < pPdf.TotalPages; i++)
            {
                // Page i maps to object docStart + 1 + i, the per-page array written next.
                line = string.Format("{0} {1} 0 R ", (object)i, (object)(docStart + 1 + i));
                WritePdfText(pPdf, line, false);
            }

            WritePdfText(pPdf, "]>>", true);
            EndPdfObject();

            // Each per-page array lists the span objects whose page is i, in mcid order; a page
            // with none gets an empty array.
            for (i = 0; i < pPdf.TotalPages; i++)
            {
                BeginPdfObject();

                WritePdfText(pPdf, "[", false);

                for (j = 0; j < TotalMcids; j++)
                {
                    if (mcid[j].page == i)
                    {
                        line = string.Format("{0} 0 R ", (object)mcid[j].obj);
                        WritePdfText(pPdf, line, false);
                    }
                }

                WritePdfText(pPdf, "]", true);
                EndPdfObject();
            }


            root = BeginPdfObject();

            line = string.Format("<</K {0} 0 R/Type/StructTreeRoot>>", (object)partStart);
            WritePdfText(pPdf, line, true);
            EndPdfObject();

            return root;
        }
        internal bool WriteWorldTransform()
        {
            string line;
            pc.ClsPdfOut pPdf = this.pPdf;

            // Writes a cm operator that brings the PDF transform in line with the current world
            // transform. Nothing is written while a path is open and its end has not been written.
            // Always returns true.
            if ((!WritingPath) || PathEndWritten)
            {
                XFORM xForm;
                xForm = new XFORM();
                xForm.eM11 = xForm.eM22 = 1.0F;

                xForm = GetWorldTransform();

                // With PathFlag set and a non-identity CurXm, the inverse of the last written
                // transform is emitted first. Since cm multiplies onto the existing matrix, this
                // makes the new cm replace the old one rather than stack on it. A CurXm that
                // cannot be inverted is skipped.
                if (PathFlag != 0)
                {
                    if ((CurXm.eM11 != 1.0F) || (CurXm.eM22 != 1.0F) || (CurXm.eM12 != 0.0F) ||
                        (CurXm.eM21 != 0.0F) || (CurXm.eDx != 0.0F) || (CurXm.eDy != 0.0F))
                    {

                        System.Drawing.Drawing2D.Matrix destXFormMatrix = new System.Drawing.Drawing2D.Matrix(CurXm.eM11, CurXm.eM12, CurXm.eM21, CurXm.eM22, CurXm.eDx, CurXm.eDy);
                        if (destXFormMatrix.IsInvertible)
                        {
                            destXFormMatrix.Invert();
                            var matrixElements = destXFormMatrix.Elements;

                            line = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                                           new object[] { FloatToStr(matrixElements[0]),
                          FloatToStr(matrixElements[1]),FloatToStr(matrixElements[2]),
                          FloatToStr(matrixElements[3]),FloatToStr(matrixElements[4]),
                          FloatToStr(-matrixElements[5]) });
                            WritePdfText(pPdf, line, true);
                        }
                    }
                }
                else
                {
                    // Without PathFlag, an identity world transform needs no operator and returns
                    // early.
                    if ((xForm.eM11 == 1.0F) && (xForm.eM12 == 0.0F) && (xForm.eM21 == 0.0F) &&
                        (xForm.eM22 == 1.0F) && (xForm.eDx == 0.0F) && (xForm.eDy == 0.0F))
                    {
                        return true;
                    }
                }

                // The shear terms, and dy in the output below, are negated for the opposite y
                // direction of the output.
                xForm.eM12 = -xForm.eM12;
                xForm.eM21 = -xForm.eM21;

                OP_POINT[] p;

                // For records other than text output and StretchDIBits, (0,0) and (1,1) are mapped
                // through LPtoDP. If logical y grows in device y, a negative vertical scale is
                // made positive.
                if (RecType != EmfPlusRecordType.EmfExtTextOutA &&
                     RecType != EmfPlusRecordType.EmfExtTextOutW && RecType != EmfPlusRecordType.EmfStretchDIBits)
                {
                    // check yScaleInverted
                    OP_POINT[] Points = { new OP_POINT(), new OP_POINT() };
                    p = Points;
                    p[0].x = p[0].y = 0;
                    p[1].x = p[1].y = 1;
                    LPtoDP(p, 2);

                    if (p[1].y > 0 && xForm.eM22 < 0)
                        xForm.eM22 = -xForm.eM22;
                }

                line = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                        new object[] { FloatToStr(xForm.eM11),
                    FloatToStr(xForm.eM12),FloatToStr(xForm.eM21),
                    FloatToStr(xForm.eM22),FloatToStr(xForm.eDx),
                    FloatToStr(-xForm.eDy)});

                WritePdfText(pPdf, line, true);

                // CurXm keeps the matrix as written, after the sign changes, and is what the
                // inverse step above undoes on a later call.
                CurXm = xForm;
            }

            return true;
        }

        [Description("Enable RC4 128 bit encryption when password is specified.")]
        [Category("Operating Mode")]
        public bool AES_128
        {
            get { return PropAES_128; }
            set { PropAES_128 = value; }
        }

        [Description("Author")]
        [Category("Document Header")]
        public string Author
        {
            get { return PropAuthor; }
            set { PropAuthor = value; }
        }

        [Category("Operating Mode")]
        [Description("Write binary hint to the pdf file.")]
        public bool BinaryHint
        {
            get { return PropBinaryHint; }
            set { PropBinaryHint = value; }
        }

        [Category("Operating Mode")]
        [Description("Create bookmarks")]
        public bool Bookmark
        {
            get { return PropBookmark; }
            set { PropBookmark = value; }
        }

        [Category("Security")]
        [Description("Character scaling percentage")]
        public int CharScale
        {
            get { return PropCharScale; }
            set { PropCharScale = value; }
        }

        [Description("Clear page background.")]
        [Category("Operating Mode")]
        public bool ClearBknd
        {
            get { return PropClearBknd; }
            set { PropClearBknd = value; }
        }

        [Category("Operating Mode")]
        [Description("Compress text in PDF file")]
        public bool CompressText
        {
            get { return PropCompressText; }
            set { PropCompressText = value; }
        }

        [Category("Document Header")]
        [Description("Creation Date")]
        public string CreDate
        {
            get { return PropCreDate; }
            set { PropCreDate = value; }
        }

        [Category("Operating Mode")]
        [Description("Cache the pdf data before final output.")]
        public bool DoCaching
        {
            get { return PropDoCaching; }
            set { PropDoCaching = value; }
        }

        [Category("Operating Mode")]
        [Description("Embed Fonts")]
        public bool EmbedFonts
        {
            get { return PropEmbedFonts; }
            set { PropEmbedFonts = value; }
        }

        [Description("Exact text placment")]
        [Category("Operating Mode")]
        public bool ExactTextPlacement
        {
            get { return PropExactTextPlacement; }
            set { PropExactTextPlacement = value; }
        }

        [Category("Operating Mode")]
        [Description("Create hyperlinks")]
        public bool Hyperlink
        {
            get { return PropHyperlink; }
            set { PropHyperlink = value; }
        }

        [Description("Control to be hosted inside IE")]
        [Category("Operating Mode")]
        public bool InWebPage
        {
            // InWebPage is backed by the InIE field rather than a Prop-prefixed one.
            get { return InIE; }
            set { InIE = value; }
        }

        [Category("Operating Mode")]
        [Description("Control to be hosted in a server app")]
        public bool InWebServer
        {
            // InWebServer likewise reads and writes InServer.
            get { return InServer; }
            set { InServer = value; }
        }

        [Category("Document Header")]
        [Description("Keywords")]
        public string Keywords
        {
            get { return PropKeywords; }
            set { PropKeywords = value; }
        }

        [Category("Operating Mode")]
        [Description("Produce Mac compatible PDF File.")]
        public bool MacCompatible
        {
            get { return PropMacCompatible; }
            set { PropMacCompatible = value; }
        }
    }
}
