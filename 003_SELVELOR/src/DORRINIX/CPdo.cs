/*
 * Builds PDF output in text form. Values are collected character by character into a line buffer
 * on e.pPdf, and FlushPdfLine sends each finished line to one of three places chosen by
 * StreamType: the content buffer (1), the resource buffer (2), or PdfOut. PdfOut writes each
 * character as a byte to the open file, or, when caching, appends it to an in-memory buffer;
 * BufIndex counts the output either way, and BeginPdfObject2 records it as each object's offset.
 * The begin and end methods for dictionaries and objects work in pairs that move indents up and
 * down by two, and WritePdfText2 applies that indent at the start of each line. PdfNewDoc must run
 * first, since it opens the file or buffer and resets BufIndex.
 */
using System;
using System.IO;
using pc = DORRINIX.COp;

namespace DORRINIX
{
    internal class CPdo : COp
    {
        internal CPdo(PDFPdn Pdn) : base(Pdn)
        {


        }
        /// <summary>
        /// Writes "&lt;&lt;" as a line of its own and raises the indent, so every entry written
        /// before the matching EndPdfDict starts two spaces further in.
        /// </summary>
        internal bool BeginPdfDict()
        {

            pc.ClsPdfOut pPdf = e.pPdf;
            WritePdfText(pPdf, "<<", true);
            pPdf.indents += 2;
            return true;
        }
        internal int BeginPdfObject() 
        { 
             // Passing -1 asks BeginPdfObject2 to assign the next new object number.
             return BeginPdfObject2(-1);
        }
        /// <summary>
        /// A negative obj assigns a new number; a positive obj is an existing 1-based number whose
        /// offset is recorded again. The result is 1-based. Example: with TotalObjects 3 and obj
        /// -1, slot 3 gets BufIndex, TotalObjects becomes 4, "4 0 obj" is written and 4 is
        /// returned.
        /// </summary>
        internal int BeginPdfObject2(int obj)
        {
            pc.ClsPdfOut pPdf;

            pPdf = e.pPdf;
            if (obj < 0)
            {
                obj = pPdf.TotalObjects;
                // The array grows before the next slot would reach its capacity. Example:
                // MaxObjects 40 and TotalObjects 39 give 40*5/4 = 50. On the first call MaxObjects
                // 0 stays 0 after scaling, so the fallback sets it to TotalObjects + 50.
                if (pPdf.TotalObjects + 1 >= pPdf.MaxObjects)
                {
                    pPdf.MaxObjects = pPdf.MaxObjects * 5 / 4;
                    if (pPdf.MaxObjects <= pPdf.TotalObjects + 1)
                    {
                        pPdf.MaxObjects = pPdf.TotalObjects + 50;
                    }
                    if (pPdf.pObjectLoc == null)
                    {
                        pPdf.pObjectLoc = new int[pPdf.MaxObjects];
                    }
                    else
                    {
                        pPdf.pObjectLoc = (int[])ReAlloc(pPdf.pObjectLoc, pPdf.MaxObjects);
                    }
                }
                // BufIndex counts only output that has already been flushed, so this offset
                // excludes any line still held in the text buffer.
                pPdf.pObjectLoc[obj] = pPdf.BufIndex;
                pPdf.TotalObjects++;
            }
            else
            {
                // The caller's number is 1-based, so it is turned into an array index here; that
                // slot must already exist in pObjectLoc.
                obj--;
                pPdf.pObjectLoc[obj] = pPdf.BufIndex;
            }
            string buffer = string.Format("{0} 0 obj", obj + 1);
            WritePdfText(pPdf, buffer, true);
            pPdf.indents += 2;
            return obj + 1;
        }

        internal bool EndPdfDict()
        {
            pc.ClsPdfOut pPdf;
            pPdf = e.pPdf;
            // The pending line is flushed first, so ">>" starts a fresh line. The indent is
            // lowered before the write because WritePdfText2 adds the indent only when the line
            // buffer is empty.
            FlushPdfLine(pPdf);
            pPdf.indents -= 2;
            WritePdfText(pPdf, ">>", true);
            return true;
        }
        internal int EndPdfObject()
        {
            pc.ClsPdfOut pPdf;
            pPdf = e.pPdf;
            FlushPdfLine(pPdf);
            pPdf.indents -= 2;
            WritePdfText(pPdf, "endobj", true);
            // Returns the count of assigned objects, which matches the object just closed only if
            // that object was the last one assigned.
            return pPdf.TotalObjects;
        }
        /// <summary>
        /// Emits the collected content once, then drops the buffer and sets its capacity to zero,
        /// so the next content line makes FlushPdfLine allocate a new one.
        /// </summary>
        internal bool FlushPdfContent(pc.ClsPdfOut pdf)
        {
            if (pdf.ContentLen != 0)
            {
                PdfOut(pdf, pdf.pContent, pdf.ContentLen);
            }
            pdf.pContent = null;
            pdf.ContentLen = pdf.ContentMaxLen = 0;
            return true;

        }
        internal bool FlushPdfLine(pc.ClsPdfOut pdf)
        {

            if (pdf.TextLen != 0)
            {
                // When bit 1 of flags is set, the line is passed on without a terminator.
                if (False(pdf.flags & 1))
                {
                    // CR is left out in Mac-compatible mode unless ForceCrLf is set. In PDF/A
                    // modes it is added only to lines of StreamType 0, so lines for the content
                    // and resource buffers end in LF alone.
                    if (e.PropMacCompatible == false || e.ForceCrLf)
                    {
                        if (!(e.PdfA || e.PdfA1b) || pdf.StreamType == 0)
                        {
                            pdf.text[pdf.TextLen] = '\r';
                            pdf.TextLen++;
                        }
                    }
                    pdf.text[pdf.TextLen] = '\n';
                    pdf.TextLen++;
                }
                if (pdf.StreamType == 1)
                {
                    // Growth keeps a margin of 50 characters. Example: ContentMaxLen 80,
                    // ContentLen 60 and TextLen 10 give 70 > 30, so the capacity grows by a
                    // quarter to 100, which already covers 70. When the capacity starts at 0, the
                    // quarter adds nothing and the size becomes exactly the length needed.
                    if (pdf.ContentLen + pdf.TextLen > pdf.ContentMaxLen - 50)
                    {
                        pdf.ContentMaxLen += pdf.ContentMaxLen / 4;
                        if (pdf.ContentMaxLen < pdf.ContentLen + pdf.TextLen)
                        {
                            pdf.ContentMaxLen = pdf.ContentLen + pdf.TextLen;
                        }
                        if (pdf.pContent == null)
                        {
                            pdf.pContent = new char[pdf.ContentMaxLen + 1];
                        }
                        else
                        {
                            pdf.pContent = (char[])ReAlloc(pdf.pContent, pdf.ContentMaxLen + 1);
                        }
                        if (pdf.pContent == null)
                        {
                            // Error 23 is reported if the buffer could not be obtained, and the
                            // line is then left unflushed.
                            return misc.PrintError(23, "FlushPdfLine");
                        }
                    }
                    // The line is appended at ContentLen, and the length is advanced past it.
                    CopyArray(pdf.text, pdf.pContent, pdf.ContentLen, pdf.TextLen);
                    pdf.ContentLen += pdf.TextLen;

                }
                else if (pdf.StreamType == 2)
                {
                    // Follows the same growth rule as the content buffer, applied to the resource
                    // buffer.
                    if (pdf.ResourceLen + pdf.TextLen > pdf.ResourceMaxLen - 50)
                    {
                        pdf.ResourceMaxLen += pdf.ResourceMaxLen / 4;
                        if (pdf.ResourceMaxLen < pdf.ResourceLen + pdf.TextLen)
                        {
                            pdf.ResourceMaxLen = pdf.ResourceLen + pdf.TextLen;
                        }
                        if (pdf.pResource == null)
                        {
                            pdf.pResource = new char[pdf.ResourceMaxLen + 1];
                        }
                        else
                        {
                            pdf.pResource = (char[])ReAlloc(pdf.pResource, pdf.ResourceMaxLen + 1);
                        }
                        if (pdf.pResource == null)
                        {
                            return misc.PrintError(23, "FlushPdfLine");
                        }
                    }
                    CopyArray(pdf.text, pdf.pResource, pdf.ResourceLen, pdf.TextLen);
                    pdf.ResourceLen += pdf.TextLen;

                }
                else
                {
                    // StreamType 0, or any value other than 1 or 2, sends the line straight to the
                    // output.
                    PdfOut(pdf, pdf.text, pdf.TextLen);
                }

                // Resetting TextLen makes the next write start a new line, which then gets the
                // indent.
                pdf.TextLen = 0;
                pdf.SpacePending = false;
            }
            return true;

        }
        /// <summary>
        /// Emits the resource text collected by StreamType 2 lines, then frees the buffer in the
        /// same way as FlushPdfContent.
        /// </summary>
        internal bool FlushPdfResource(pc.ClsPdfOut pdf)
        {
            if (pdf.ResourceLen != 0)
            {
                PdfOut(pdf, pdf.pResource, pdf.ResourceLen);
            }
            pdf.pResource = null;
            pdf.ResourceLen = pdf.ResourceMaxLen = 0;
            return true;

        }
        internal bool PdfNewDoc()
        {
            int i;
            pc.ClsPdfOut pPdf;
            pPdf = e.pPdf;
            string sz1 = string.Concat("%", (char)0x00E2, (char)0x00E3, (char)0x00CF, (char)0x00D3);
            // Without caching, any existing output file is replaced. If the file cannot be
            // created, the code switches to caching, so output still goes to memory.
            if (e.PropDoCaching == false)
            {
                if (File.Exists(e.OutFile))
                {
                    File.Delete(e.OutFile);
                }
                try
                {
                    System.IO.FileStream fs = new System.IO.FileStream(e.OutFile, System.IO.FileMode.CreateNew);
                    pPdf.oFile = new System.IO.BinaryWriter(fs);
                }
                catch (Exception)
                {
                    e.PropDoCaching = true;
                }
            }
            if (e.PropDoCaching)
            {
                // Starts the in-memory buffer at UNICHAR_DEF_WIDTH characters; PdfOut grows it as
                // needed.
                pPdf.BufLen = UNICHAR_DEF_WIDTH;
                pPdf.buf = new char[pPdf.BufLen];
            }
            pPdf.BufIndex = 0;
            // The header version depends on DoAes: 1.6 when it is set, otherwise 1.4.
            if (e.DoAes == true)
            {
                WritePdfText(pPdf, "%PDF-1.6", true);
            }
            else
            {
                WritePdfText(pPdf, "%PDF-1.4", true);
            }
            WritePdfText(pPdf, sz1, true);

            // Writes one line of MAX_EXT_FONTS characters whose codes run from 128 to 255 and then
            // repeat. Example: i = 0 gives 128, i = 127 gives 255 and i = 128 gives 128 again.
            if (True(e.PropBinaryHint))
            {

                string str = "";
                for (i = 0; i < MAX_EXT_FONTS; i++)
                {
                    str = str + (char)(128 + (int)i % 128);
                }
                WritePdfText(pPdf, str, true);
            }
            return true;
        }
        /// <summary>
        /// In file mode each char is written as one byte, keeping its low 8 bits. A write failure
        /// returns false before BufIndex is advanced.
        /// </summary>
        internal bool PdfOut(pc.ClsPdfOut pdf, char[] InBuf, int len)
        {
            if (e.PropDoCaching == false && pdf.oFile != null)
            {
                for (int i = 0; i < len; i++)
                {
                    try
                    {
                        pdf.oFile.Write((byte)InBuf[i]);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // The cache grows by a quarter, or to BufIndex + len + 100 if a quarter is not
                // enough. Example: BufLen 100, BufIndex 90 and len 20 give 125, which covers the
                // 110 needed.
                if (pdf.BufIndex + len >= pdf.BufLen)
                {
                    pdf.BufLen += pdf.BufLen / 4;
                    if (pdf.BufLen <= pdf.BufIndex + len)
                    {
                        pdf.BufLen = pdf.BufIndex + len + 100;
                    }
                    if ((pdf.buf = (char[])ReAlloc(pdf.buf, pdf.BufLen + 1)) == null)
                    {
                        return misc.PrintError(23, "PdfOut");
                    }
                }
                CopyArray(InBuf, pdf.buf, pdf.BufIndex, len);
            }
            // BufIndex advances in both modes, so it is the file offset or the cached length that
            // BeginPdfObject2 records.
            pdf.BufIndex += len;
            return true;
        }
        internal bool PutPdfChar(pc.ClsPdfOut pdf, char CurChar)
        {
            // Keeps 20 free slots so that FlushPdfLine can add CR and LF without checking the
            // size. Example: MaxTextLen 0 grows to 100; the next growth comes when TextLen + 1
            // reaches 80, and the size becomes 100 + 100 + 50 = 250.
            if ((pdf.TextLen + 1) >= (pdf.MaxTextLen - 20))
            {
                pdf.MaxTextLen = pdf.MaxTextLen + 100 + pdf.MaxTextLen / 2;
                if (pdf.text == null)
                {
                    pdf.text = new char[pdf.MaxTextLen];
                }
                else
                {
                    pdf.text = (char[])ReAlloc(pdf.text, pdf.MaxTextLen);
                }
            }
            pdf.text[pdf.TextLen] = CurChar;
            pdf.TextLen++;
            return true;
        }
        /// <summary>
        /// Writes the character's low 8 bits as two lowercase hex digits. low_nib holds the upper
        /// four bits and is written first, so 0xA7 gives 'a' then '7'. WritingControl is set to
        /// true only while the second digit is written, and is then restored.
        /// </summary>
        internal bool PutPdfHexChar(pc.ClsPdfOut pdf, char ChrCurChar)
        {
            byte c; byte CurChar = (byte)ChrCurChar;

            byte low_nib = (byte)((CurChar & 0xF0) >> 4);
            byte hi_nib = (byte)(CurChar & 0x0F);
            if (low_nib <= 9)
            {
                c = (byte)('0' + low_nib);
            }
            else
            {
                c = (byte)('a' + (low_nib - 10));
            }
            if (!(PutPdfChar(pdf, (char)c)))
            {
                return false;
            }
            if (hi_nib <= 9)
            {
                c = (byte)('0' + hi_nib);
            }
            else
            {
                c = (byte)('a' + (hi_nib - 10));
            }
            bool isctl = pdf.WritingControl;
            pdf.WritingControl = true;
            if (!(PutPdfChar(pdf, (char)c)))
            {
                return false;
            }
            pdf.WritingControl = isctl;
            return true;
        }
        /// <summary>
        /// Writes a backslash, an apostrophe and two hex digits; for example 0xE9 gives \'e9. Bit 2
        /// of flags is set while the apostrophe and the digits are written, and is cleared
        /// afterwards.
        /// </summary>
        internal bool PutPdfSpecChar(pc.ClsPdfOut pdf, char CurChar)
        {
            if (!(PutPdfChar(pdf, (char)'\\')))
            {
                return false;
            }
            pdf.flags |= 2;
            if (!(PutPdfChar(pdf, '\'')))
            {
                return false;
            }
            if (!(PutPdfHexChar(pdf, CurChar)))
            {
                return false;
            }
            pdf.flags = pc.ResetUintFlag(ref pdf.flags, 2);
            return true;
        }
        /// <summary>
        /// Uses two passes: the first counts the output length, with one extra slot for each
        /// backslash or parenthesis, and the second fills the array. Example: "a(b)" has length 4,
        /// OutLen 6, and gives "a\(b\)". Empty input gives an empty string.
        /// </summary>
        internal string StrToPdfStr(string pIn)
        {
            string pOut;
            int len, OutLen;
            ushort[] pSpecChar = {
				'\\',
				'(',
				')'
			};
            char[] outp = null; // Newly allocated output buf
            len = pIn.Length;
            OutLen = 0;
            for (int i = 0; i < len; i++)
            {
                if (pIn[i] == pSpecChar[0] || pIn[i] == pSpecChar[1] || pIn[i] == pSpecChar[2])
                {
                    OutLen++;	// Required for adding back slashes
                }
                OutLen++;
            }

            outp = new char[OutLen];
            int j = 0;
            for (int i = 0; i < len; i++)
            {
                if (pIn[i] == pSpecChar[0] || pIn[i] == pSpecChar[1] || pIn[i] == pSpecChar[2])
                {
                    outp[j++]= '\\';
                }
                outp[j++] = pIn[i];
            }
            pOut = new string(outp, 0, OutLen);

            return pOut;
        }

        /// <summary>
        /// The non-Unicode form of WritePdfDict2.
        /// </summary>
        internal bool WritePdfDict(string name, string pVal, int val, bool DoEncrypt, int obj)
        {

            return WritePdfDict2(name, pVal, val, DoEncrypt, obj, false);
        }
        /// <summary>
        /// Writes "/name" followed by the value. A null pValIn writes the integer val instead. Only
        /// the literal form is escaped; the hex and encrypted forms carry the string as it is.
        /// </summary>
        internal bool WritePdfDict2(string name, string pValIn, int val, bool DoEncrypt, int obj, bool IsUnicode)
        {

            pc.ClsPdfOut pPdf = e.pPdf;
            string pVal = pValIn;
            WritePdfText(pPdf, "/", false);
            WritePdfText(pPdf, name, false);

            // Encryption is applied only when the document's encrypt setting is on, whatever the
            // caller asks for.
            if (e.encrypt == false)
            {
                DoEncrypt = false;
            }
            int len = pVal != null ? pVal.Length : 0;
            if (pVal != null)
            {

                if (DoEncrypt == true)
                {
                    len = pVal.Length;
                    byte[] sptr;
                    if (IsUnicode)
                    {
                        // Unicode text is stored two bytes per char with the high byte first. Both
                        // branches allocate 32 extra bytes, because EncryptString can make len
                        // longer.
                        sptr = new byte[len * 2 + 16 + 16];
                        int i = 0;
                        for (; i < len; i++)
                        {
                            sptr[2 * i] = (byte)(pVal[i] >> 8);
                            sptr[2 * i + 1] = (byte)(pVal[i] & 0x00FF);
                        }
                        len *= 2;
                    }
                    else
                    {
                        // Non-Unicode text keeps only the low byte of each char.
                        sptr = new byte[(int)len + 16 + 16];
                        for (int i = 0; i < (int)len; i++)
                        {
                            sptr[i] = (byte)pVal[i];
                        }
                    }

                    // The hex output is read back from sptr up to the len that EncryptString
                    // leaves behind.
                    enc.EncryptString(sptr, ref len, obj, 0);


                    WritePdfHexString(sptr, len);
                }
                else if (IsUnicode)
                {
                    len = len * 2;
                    byte[] Actx = new byte[len];
                    for (int i = 0; i < len / 2; i++)
                    {
                        Actx[2 * i] = (byte)(pVal[i] >> 8);
                        Actx[2 * i + 1] = (byte)(pVal[i] & 0x00FF);
                    }
                    WritePdfHexString(Actx,len);
                }
                else
                {
                    WritePdfText(pPdf, "(", false);
                    WritePdfText(pPdf, StrToPdfStr(pVal), false);
                    WritePdfText(pPdf, ")", false);
                }
            }
            else
            {
                // For an integer value, a space separates the name from the number, as in "/Count
                // 3". Nothing is flushed here, so the caller decides where the line ends.
                WritePdfText(pPdf, " ", false);
                string buffer = string.Format("{0}", val);
                WritePdfText(pPdf, buffer, false);
            }

            return true;
        }
        /// <summary>
        /// If any char is above 255, the value is prefixed with the byte-order mark 0xFEFF and
        /// written through the Unicode path; for example "Ω" (0x03A9) gives &lt;feff03a9&gt;.
        /// Otherwise each char fits in one byte and the literal or encrypted form is used.
        /// </summary>
        internal bool WritePdfDictU(string name, string pValInW, int val, bool DoEncrypt, int obj)
        {
            int len = pValInW.Length;

            bool dowide = false;
            for (int i = 0; i < len; i++)
            {
                if (pValInW[i] > 255)
                {
                    dowide = true;
                }
            }
            if (dowide)
            {
                char[] ctx = new char[len + 1];
                ctx[0] = (char)0xFEFF;
                for (int i = 0; i < len; i++)
                {
                    ctx[i + 1] = pValInW[i];
                }
                WritePdfDict2(name, new string(ctx),val, DoEncrypt, obj, true);
            }
            else
            {
                WritePdfDict(name, pValInW, val, DoEncrypt,obj);
            }

            return true;
        }
        internal bool WritePdfFont(int FontId, int PointSize, uint style, bool set)
        {

            pc.ClsPdfOut pPdf = e.pPdf;

            return true;

        }
        /// <summary>
        /// Writes the bytes as lowercase hex between "&lt;" and "&gt; ". The line is not flushed,
        /// so more entries can follow on the same line.
        /// </summary>
        internal bool WritePdfHexString(byte[] ptr, int len)
        {
             pc.ClsPdfOut pPdf = e.pPdf;

            WritePdfText(pPdf, "<", false);

            for (int i = 0; i < len; i++)
            {
                PutPdfHexChar(pPdf, (char)ptr[i]);
            }
            WritePdfText(pPdf, "> ", false);

            return true;
        }
        /// <summary>
        /// Unlike WritePdfDict2, the unencrypted form writes str between parentheses as it is,
        /// without passing it through StrToPdfStr.
        /// </summary>
        internal bool WritePdfString(string str, bool DoEncrypt, int obj)
        {
            pc.ClsPdfOut pPdf = e.pPdf;


            if (e.encrypt == false)
            {
                DoEncrypt = false;
            }
            int len = str.Length;
            if (DoEncrypt == true)
            {
                len = str.Length;
                byte[] sptr = new byte[(int)len + 16 + 16];
                for (int i = 0; i < (int)len; i++)
                {
                    sptr[i] = (byte)str[i];
                }
                enc.EncryptString(sptr, ref len, obj, 0);
                WritePdfHexString(sptr, len);
            }
            else
            {
                WritePdfText(pPdf, "(", false);
                WritePdfText(pPdf, str, false);
                WritePdfText(pPdf, ")", false);
            }
            return true;
        }
        internal bool WritePdfText(pc.ClsPdfOut pdf, string text, bool flush)
        {
            return WritePdfText2(pdf, text, flush, pdf.StreamType);
        }
        /// <summary>
        /// Each byte becomes the char with the same code, so the text goes through the same path as
        /// string text.
        /// </summary>
        internal bool WritePdfText(pc.ClsPdfOut pdf, byte[] bytes, int len, bool flush)
        {
            char[] bytesout = new char[len];
            for (int i = 0; i < len; i++) { bytesout[i] = (char)bytes[i]; }
            return WritePdfText(pdf, new string(bytesout, 0, len), flush);
        }
        internal bool WritePdfText2(pc.ClsPdfOut pdf, string text, bool flush, int StreamType)
        {
            int i;

            // If the stream type changes, the pending line is first flushed to the old
            // destination, so text meant for one buffer never ends up in another.
            if (StreamType != pdf.StreamType)
            {
                FlushPdfLine(pdf);
            }
            pdf.StreamType = StreamType;
            int len = text.Length;
            // Empty text still switches StreamType, but it writes nothing and leaves PathWritten
            // unchanged.
            if (len != 0)
            {

                if (pdf.TextLen == 0) { for (i = 0; i < pdf.indents; i++) { PutPdfChar(pdf, ' '); } }


                for (i = 0; i < len; i++) { PutPdfChar(pdf, text[i]); }

                if (flush == true)
                {
                    FlushPdfLine(pdf);
                }
                // While PathFlag is 1, any text that is written marks PathWritten.
                if (e.PathFlag == 1)
                {
                    e.PathWritten = true;
                }
            }
            return true;
        }
        /// <summary>
        /// ForceCrLf affects only a line that is flushed during this call. With flush false, the
        /// line's terminator is chosen later, under whatever setting applies when that line is
        /// finally flushed.
        /// </summary>
        internal bool WritePdfTextCrLf(pc.ClsPdfOut pdf, string text, bool flush)
        {
            e.ForceCrLf = true;
            bool status = WritePdfText(pdf, text, flush);
            e.ForceCrLf = false;
            return status;
        }

    }
}
