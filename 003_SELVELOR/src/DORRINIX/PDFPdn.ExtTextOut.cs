/*
 * Turns one EMF ExtTextOut record into PDF text operators. DoExtTextOut reads the record header
 * and per-character advances, drops records outside the current web band, and moves the start
 * point according to the text alignment. It then chooses between a single-byte literal path and a
 * glyph-id path, based on character codes, font family, charset and option bits. On the glyph path
 * it measures the text with GetCharacterPlacement or UniscribeCharacterPlacement, registers each
 * glyph with AddToGlyphTable and moves the advances into glyph order. Finally it writes an
 * optional background rectangle, a BT…ET block and any underline or strikeout, and clears the
 * one-shot state ExtBaseHeight, ExtFontId, ExtExpand and ExtScaleX that other code sets before the
 * call.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using pc = DORRINIX.COp;

namespace DORRINIX
{
    public partial class PDFPdn : CFct
    {
        /// <summary>
        /// preform text ouput operation in EMF recording DC
        /// </summary>
        unsafe internal bool DoExtTextOut(
            EmfPlusRecordType type,
            int DataSize,
            IntPtr pData
            )
        {
            // arguments
            pc.StrExtTextOut pStrExtTextOut = new pc.StrExtTextOut();
            // Only the fixed part of the record is marshalled here. The character string and the
            // advance (Dx) array follow it in the same buffer and are found through offString and
            // offDx.
            pStrExtTextOut = (pc.StrExtTextOut)
                Marshal.PtrToStructure(pData, typeof(pc.StrExtTextOut));
            // offString is relative to the record. PointSize is subtracted from it before it is
            // added to pData, both here and in the byte-copy branch further down.
            int OffsetString = (int)pStrExtTextOut.offString;
            int Options = (int)pStrExtTextOut.fOptions;
            // number of chars may vary
            int Count = (int)pStrExtTextOut.nChars;

            // Unicode or not
            bool Unicode = false;
            // TextBuffer feeds the literal (Tj) output and GlyphBuffer feeds the hex glyph (TJ)
            // output. The final Unicode flag decides which of the two is read.
            byte[] TextBuffer = null;
            ushort[] GlyphBuffer = null;
            // Stays 0 unless the glyph path is measured for tagged or PDF/A output. A non-zero
            // value makes the output wrap the glyphs in a /Span marked-content sequence.
            int SourceStrLen = 0; // length of source string for tagged output

            // font
            COp.LOGFONT lparm = new COp.LOGFONT();
            // Set only when an outlined substitute font replaces the recording font. In that case
            // the font name for the PDF is taken from lparm instead of from GetTextFace.
            bool IsAllocated = false;

            // pdf output
            int step = 0;
            // All PDF text for this record goes to this output object, through WritePdfText and
            // PutPdfHexChar.
            pc.ClsPdfOut pdfout = pPdf;

            // current metrics
            COp.TEXTMETRIC MetricsRec = new COp.TEXTMETRIC();

            // text ouput for pdfa
            int CurrMcid = -1;
            // Index into FontFile for the glyph-path font, or -1 when none was chosen. The value
            // is passed to AddToFontTable either way.
            int IndexFontId = -1;
            // Stays true while every character code is at most 255. It is cleared only by the
            // wide-character check on EmfExtTextOutW records.
            bool known_char = true;

            // When true, the literal path places every character with its own Td and Tj instead of
            // writing one string. Characters in 128–255, PropExactTextPlacement, or a width
            // mismatch above 5% set it.
            bool Useless = false;
            // The value 8 is used only as the amount subtracted from offDx and offString before
            // they are added to pData.
            int PointSize = 8;

            // for EXACT_FIT_TEXT
            int extra_char_space = 0;
            // Sum of the record's advances. It is compared with the GDI extent of the same text to
            // decide on extra character spacing.
            int curr_width = 0;

            // right-to-left reading
            bool DoRtl = false;
            // Set when bold text contains a character from the listed CJK and Hangul ranges. It
            // makes the glyph output loop run four passes instead of one.
            bool ArabicLanguage = false;

            // font scale factor
            float SxSy = 1.0f;
            // Filled by GetCharWidth, both for the single probe of code 119 and for the full 0–255
            // range. Indexing it with a byte cast keeps every lookup inside its 256 entries.
            int[] CharWidths = new int[256];
            // Holds the double-height font that is temporarily selected into the meta DC, and the
            // font it displaced. The displaced font is selected back near the end of the method.
            IntPtr hCriticalfm = IntPtr.Zero;
            IntPtr hOldCriticalFont = IntPtr.Zero;
            // True only when the double-height measurement succeeded. Tf sizes and advances are
            // then divided by SxSy.
            bool ScaledFont = false;
            // Web band filtering. Returning true here ends the record with no PDF output at all.
            if (InWebHpn && FilterHpnRecords)
            {
                // A one-character record whose right bound lies strictly between WebBandWidth and
                // WebBandWidth + WebExtraWidth is dropped.
                if (Count == 1 && pStrExtTextOut.BoundsRight > WebBandWidth &&
                            pStrExtTextOut.BoundsRight < WebBandWidth + WebExtraWidth)
                {
                    return true;
                }
                // WebRecY supplies a y value for each record index RecNo. A record at or past
                // WebBandLimitHeight is dropped, and so is one with negative y while on band 0.
                if (WebRecY != null && RecNo < WebRecCount)
                {
                    int locY = WebRecY[RecNo];
                    if (locY >= WebBandLimitHeight)
                    {
                        return true;
                    }
                    if (WebPageBandNo == 0 && locY < 0)
                    {
                        return true;
                    }
                }
            }
            // character count and arrays must lie within the record
            if (Count < 0)
            {
                // A negative character count is treated as handled and nothing is written.
                return true;
            }
            if (Count > 0)
            {
                // Both arrays must fit inside DataSize after PointSize is subtracted from their
                // offsets. For example, offDx 76 and Count 5 give DxStart 68, which needs 68 + 20
                // <= DataSize. Using long avoids int overflow for large counts.
                long DxStart = (long)pStrExtTextOut.offDx - PointSize;
                long StrStart = (long)pStrExtTextOut.offString - PointSize;
                // Wide records store two bytes per character and narrow records one, so the string
                // bound depends on the record type.
                int CharBytes = type == EmfPlusRecordType.EmfExtTextOutW ? 2 : 1;
                if (DxStart < 0 || DxStart + (long)Count * 4 > DataSize ||
                    StrStart < 0 || StrStart + (long)Count * CharBytes > DataSize)
                {
                    return true;
                }
            }
            // calculate display length
            IntPtr pDx = pData + ((int)pStrExtTextOut.offDx - PointSize);
            // The extra slot means Count 0 still gives a valid array. In that case Marshal.Copy
            // copies nothing and LogLen stays 0.
            int[] DxBuffer = new int[Count + 1];
            System.Runtime.InteropServices.Marshal.Copy( pDx, DxBuffer, 0, Count );
            // LogLen, the total advance in logical units, drives the alignment shift, the
            // TA_UPDATECP advance, the background width and the underline length.
            int LogLen = 0;
            for( int k = 0; k < Count; k++ )
            {
                LogLen += DxBuffer[k];
            }

            // determine starting point
            int x = pStrExtTextOut.RefPointX;
            int y = pStrExtTextOut.RefPointY;

            // determine direction consdiering alignment bits
            uint tfa = (uint)GetTextAlign();
            // These world-converted bounds are used only when the record has no characters, to
            // size the background rectangle.
            int BoxWidth = pStrExtTextOut.BoundsRight - pStrExtTextOut.BoundsLeft;
            BoxWidth = MetaLogToWorldX(BoxWidth);
            int BoxHeight = pStrExtTextOut.BoundsBottom - pStrExtTextOut.BoundsTop;
            BoxHeight = MetaLogToWorldY(BoxHeight);

            // With TA_UPDATECP the stored current position replaces the record's reference point.
            // MoveToX is then advanced by LogLen further down.
            if (True(tfa & TA_UPDATECP))
            {
                x = MoveToX;
                y = MoveToY;
            }

            // horizontal alignment
            uint HorzAlign = tfa & (TA_RIGHT | TA_CENTER);
            // right bound
            bool RightBoundAligned = HorzAlign == (TA_RIGHT | TA_CENTER);
            // These two flags control the horizontal shift at the alignment step.
            // RightBoundAligned (both bits set) shifts left by half of LogLen, and
            // CenterBoundAligned (TA_RIGHT alone) shifts left by all of LogLen.
            bool CenterBoundAligned = HorzAlign == TA_RIGHT;

            // vertical alignment
            uint VertAlign = tfa & (TA_BOTTOM | TA_BASELINE);
            // top or bottom bound
            bool TopBoundAligned = VertAlign == TA_TOP;
            // y is moved onto the baseline. Bottom alignment subtracts the descent, top alignment
            // adds the ascent, and baseline alignment leaves y unchanged.
            bool BottomBoundAligned = VertAlign == TA_BOTTOM;
            // Captured before the baseline adjustment. It becomes the vertical origin of the
            // flipped text and fill matrices.
            int BottomBoundY = y;

            // current metrics
            MetricsRec = GetTextMetric();
            // ExtBaseHeight is a one-shot ascent override set outside this method. It is cleared
            // right away so it affects this record only.
            if (ExtBaseHeight > 0)
            {
                MetricsRec.tmAscent = ExtBaseHeight;
            }
            ExtBaseHeight = 0;
            if (BottomBoundAligned)
            {
                y -= MetricsRec.tmDescent;
            }
            else if (TopBoundAligned)
            {
                y += MetricsRec.tmAscent;
            }

            // text output for pdfa
            if (PdfA || tagged)
            {
                // Each call takes a new MCID stamped with the current page count. A paragraph is
                // created if none exists, the MCID is linked to the last paragraph, and that
                // paragraph's first MCID and count are updated.
                CurrMcid = AllocMcid();
                mcid[CurrMcid].page = pdfout.TotalPages;
                if (para == null || TotalParas == 0)
                {
                    AllocPara();
                }
                mcid[CurrMcid].ParaId = TotalParas - 1;
                if (para[TotalParas - 1].FirstMcid == -1)
                {
                    para[TotalParas - 1].FirstMcid = CurrMcid;
                }
                para[TotalParas - 1].count++;
            }

            // Wide records, and every record when fonts are embedded, go through character
            // analysis. Other narrow records skip straight to the raw byte copy at the end of this
            // block.
            if (type == EmfPlusRecordType.EmfExtTextOutW || PropEmbedFonts)
            {
                int Offset = OffsetString - PointSize;
                ushort[] Unibuffer = new ushort[Count + 1];
                if (type == EmfPlusRecordType.EmfExtTextOutW)
                {
                    IntPtr pUnibuffer = pData + Offset;

                    // The characters are read as signed 16-bit values and reinterpreted as ushort,
                    // so codes above 0x7FFF keep their bit pattern.
                    short[] conv = new short[Count + 1];
                    Marshal.Copy(pUnibuffer, conv, 0, Count);
                    for (step = 0; step < Count; step++)
                    {
                        Unibuffer[step] = (ushort)conv[step];
                        // With ETO_RTLREADING set and DoRtl false, paired characters are swapped
                        // with their partner. For example, '(' becomes ')' and '{' becomes '}',
                        // and the listed U+2264–U+2275 pairs are exchanged the same way.
                        if (!DoRtl && (Options & ETO_RTLREADING) != 0)
                        {
                            // substitute back
                            if (Unibuffer[step] == '(')
                            {
                                Unibuffer[step] = ')';
                            }
                            else if (Unibuffer[step] == ')')
                            {
                                Unibuffer[step] = '(';
                            }
                            else if (Unibuffer[step] == '[')
                            {
                                Unibuffer[step] = ']';
                            }
                            else if (Unibuffer[step] == ']')
                            {
                                Unibuffer[step] = '[';
                            }
                            else if (Unibuffer[step] == '{')
                            {
                                Unibuffer[step] = '}';
                            }
                            else if (Unibuffer[step] == '}')
                            {
                                Unibuffer[step] = '{';
                            }
                            else if (Unibuffer[step] == 0x2264)
                            {
                                Unibuffer[step] = 0x2265;
                            }
                            else if (Unibuffer[step] == 0x2265)
                            {
                                Unibuffer[step] = 0x2264;
                            }
                            else if (Unibuffer[step] == 0x2266)
                            {
                                Unibuffer[step] = 0x2267;
                            }
                            else if (Unibuffer[step] == 0x2267)
                            {
                                Unibuffer[step] = 0x2266;
                            }
                            else if (Unibuffer[step] == 0x2268)
                            {
                                Unibuffer[step] = 0x2269;
                            }
                            else if (Unibuffer[step] == 0x2269)
                            {
                                Unibuffer[step] = 0x2268;
                            }
                            else if (Unibuffer[step] == 0x2270)
                            {
                                Unibuffer[step] = 0x2271;
                            }
                            else if (Unibuffer[step] == 0x2271)
                            {
                                Unibuffer[step] = 0x2270;
                            }
                            else if (Unibuffer[step] == 0x2272)
                            {
                                Unibuffer[step] = 0x2273;
                            }
                            else if (Unibuffer[step] == 0x2273)
                            {
                                Unibuffer[step] = 0x2272;
                            }
                            else if (Unibuffer[step] == 0x2274)
                            {
                                Unibuffer[step] = 0x2275;
                            }
                            else if (Unibuffer[step] == 0x2275)
                            {
                                Unibuffer[step] = 0x2274;
                            }
                        }
                        // Any code above 255 forces the glyph path and clears known_char. A code
                        // in 128–255 only switches the literal path to per-character placement.
                        if (Unibuffer[step] > 255)
                        {
                            Unicode = true;
                            known_char = false;
                        }
                        else if (Unibuffer[step] > 127)
                        {
                            Useless = true;
                        }
                    }
                }
                else
                {
                    // A narrow record reaches this point only when fonts are embedded. Its bytes
                    // are widened one-to-one, so known_char stays true.
                    IntPtr pBuffer = pData + Offset;
                    TextBuffer = new byte[Count + 1];
                    Marshal.Copy(pBuffer, TextBuffer, 0, Count);
                    for (step = 0; step < Count; step++)
                    {
                        Unibuffer[step] = TextBuffer[step];
                    }
                }
                hMetaDC = GetMetaDC();

                // try to employ "Critical fonts"
                if (known_char && Count > 0 && False(Options & (ETO_GLYPH_INDEX)) &&
                    COp.Win32.GetCharWidth( hMetaDC, 119, 119, CharWidths) &&
                    CharWidths[0] <= 10)
                {
                    int totLogLen = 0;
                    int totLogExt = 0;

                    for (step = 0; step < Count; step++)
                    {
                        totLogExt += DxBuffer[step];
                    }

                    // The target total is twice the recorded advance sum. For example, advances
                    // summing to 30 give a target of 60 in the doubled font.
                    SxSy = 2.0f;
                    totLogExt = (int)(totLogExt * SxSy);
                    COp.LOGFONT lpCriticalfm = GetLogFont();
                    lpCriticalfm.lfHeight = (int)(lpCriticalfm.lfHeight * SxSy);
                    lpCriticalfm.lfWidth = 0;
                    // Setting lfWidth to 0 lets the doubled font take its width from the new
                    // height.
                    hCriticalfm = COp.Win32.CreateFontIndirect(ref lpCriticalfm);

                    if (hCriticalfm != IntPtr.Zero)
                    {
                        hOldCriticalFont = COp.Win32.SelectObject( hMetaDC, hCriticalfm );
                    }

                    // determine text extent for this font
                    if (COp.Win32.GetCharWidth( hMetaDC, 0, 255, CharWidths ))
                    {
                        for (step = 0; step < Count; step++)
                        {
                            // Each advance is replaced by the doubled font's width for that
                            // character code. Their sum is collected in totLogLen.
                            DxBuffer[step] = CharWidths[(byte)Unibuffer[step]];
                            totLogLen += DxBuffer[step];
                        }

                        // adjust display length
                        if (totLogExt != totLogLen)
                        {
                            // The gap between the target and the measured total is closed in two
                            // passes. The first pass moves spaces and wider-than-average
                            // characters by one unit each until the gap is zero, changing each
                            // character at most once.
                            int DiffLen = totLogExt - totLogLen;
                            int DefaultWidth = totLogLen / Count;
                            // Add extra by original string length
                            for (step = 0; step < Count && DiffLen != 0; step++)
                            {
                                if (Unibuffer[step] == 32 || DxBuffer[step] > DefaultWidth)
                                {
                                    if (DiffLen > 0)
                                    {
                                        DxBuffer[step]++;
                                        DiffLen--;
                                    }
                                    else
                                    {
                                        DxBuffer[step]--;
                                        DiffLen++;
                                    }
                                }
                            }
                            // Add extra by chars
                            if (DiffLen != 0)
                            {
                                // The second pass spreads what is left evenly. A remaining 7 over
                                // 5 characters gives 1 each plus 1 more for the first two, and −7
                                // gives −1 each and −1 more for the first two.
                                int ExtendLogLen = DiffLen / Count;
                                int RemainderLogLen = DiffLen - ExtendLogLen * Count;
                                for (step = 0; step < Count; step++)
                                {
                                    DxBuffer[step] += ExtendLogLen;
                                    if (step < Math.Abs(RemainderLogLen))
                                    {
                                        if (RemainderLogLen > 0)
                                        {
                                            DxBuffer[step]++;
                                        }
                                        else
                                        {
                                            DxBuffer[step]--;
                                        }
                                    }
                                }
                            }
                        }
                        // The doubled font is kept and its sizes are used only when the full width
                        // query succeeded. Otherwise the old font is reselected, the new one
                        // deleted and SxSy reset to 1.
                        ScaledFont = true;
                    }
                    else
                    {
                        COp.Win32.SelectObject(hMetaDC, hOldCriticalFont);
                        COp.Win32.DeleteObject(hCriticalfm);
                        SxSy = 1.0f;
                    }
                }

                // Right-to-left reading and embedded fonts both force the glyph path.
                if (DoRtl && True(Options & ETO_RTLREADING))
                {
                    Unicode = true;
                }
                if (PropEmbedFonts)
                {
                    Unicode = true;
                }

                // retrieve font information
                if (!Unicode && !known_char)
                {
                    lparm = GetLogFont();
                    // check to use Arial or Times New Roman or Couris New
                    byte PitchAndFamily = (byte)(lparm.lfPitchAndFamily & 0xF0);
                    switch (PitchAndFamily)
                    {
                        case COp.FF_ROMAN: break;
                        case COp.FF_SWISS: break;
                        case COp.FF_MODERN: break;
                        default:
                            string FaceName = GetTextFace();
                            Unicode = true;
                            // check to available fonts
                            FaceName = FaceName.ToLower();
                            if (FaceName.IndexOf("arial") != 0)
                            {
                                Unicode = false;
                            }
                            else if (FaceName.IndexOf("roman") != 0)
                            {
                                Unicode = false;
                            }
                            else if (FaceName.IndexOf("courier") != 0)
                            {
                                Unicode = false;
                            }
                            break;
                    }
                    if ( lparm.lfCharSet > COp.SYMBOL_CHARSET )
                    {
                        Unicode = true;
                    }
                }
                if (!Unicode)
                {
                    // check to wingding
                    lparm = GetLogFont();
                    // A symbol charset font is also sent down the glyph path.
                    if (lparm.lfCharSet == COp.SYMBOL_CHARSET)
                    {
                        Unicode = true;
                    }
                }
                // Bit 16 of the record options forces the glyph path as well.
                if (!Unicode && True(Options & 16))
                {
                    Unicode = true;
                }

                // check for allowing EXACT_TEXT_PLACEMENT
                if (!Useless)
                {
                    if (PropExactTextPlacement)
                    {
                        Useless = true;
                    }
                    else
                    {
                        // to prevent narrowing the width
                        extra_char_space = 0;
                        Useless = false;
                        curr_width = 0;
                        for (step = 0; step < Count; step++)
                        {
                            curr_width += DxBuffer[step];
                        }
                        COp.SIZE size;
                        GetTextExtentPoint(Unibuffer, Count, out size);
                        if (size.cx != 0 && size.cx != curr_width)
                        {
                            if (ExtExpand != 0)
                            {
                                // With ExtExpand set, the difference is spread as extra
                                // per-character space using integer division. For example, 120
                                // recorded against 100 measured over 5 characters adds 4 to every
                                // advance.
                                extra_char_space = (curr_width - size.cx) / Count;
                            }
                            else if (LogLen != 0)
                            {
                                // Without ExtExpand, a deviation above 5% switches to
                                // per-character placement. A measured 110 against LogLen 100 is
                                // 10%, so Useless becomes true.
                                Useless = Math.Abs(size.cx - LogLen) * 100 / LogLen > 5;
                            }
                        }
                    }
                }

                // glyph measurement
                if (Unicode)
                {
                    IntPtr hScriptFont = IntPtr.Zero;
                    IntPtr hOldObj = IntPtr.Zero;
                    IntPtr hFont = IntPtr.Zero;
                    int ExtraFlag = 18; // GCP_GLYPHSHAPE | GCP_REORDER
                    bool IsKerning = True(Options & 128);
                    // Bit 128 of the options marks kerning. It adds 32 to the placement flags and
                    // later enables the class array.
                    if( IsKerning == true ) ExtraFlag |= 32;

                    // bold CJK text is emulated by overprinting
                    COp.LOGFONT logfont = GetLogFont();
                    if (logfont.lfWeight > COp.FW_REGULAR)
                    {
                        // The scan stops at the first character in the listed ranges. step < Count
                        // afterwards means such a character was found.
                        for (step = 0; step < Count; step++)
                        {
                            // CJK unicode range
                            if (Unibuffer[step] > 0xFF &&
                                ((Unibuffer[step] >= 0x2E00 && Unibuffer[step] <= 0x9FAF) || // CJK & punctual
                                 (Unibuffer[step] >= 0xF900 && Unibuffer[step] < 0xFAFF) || // CJK Comptible
                                 (Unibuffer[step] >= 0xFE30 && Unibuffer[step] < 0xFE4F) || // CJK compatibility forms
                                 (Unibuffer[step] >= 0xFF00 && Unibuffer[step] < 0xFFEF) || // half-width and full-width forms
                                 (Unibuffer[step] >= 0x4E00 && Unibuffer[step] <= 0xA7FF) || // All Other languages
                                 (Unibuffer[step] >= 0xAC00 && Unibuffer[step] <= 0xD7AF)))  // Hangul Block

                            {
                                break;
                            }
                        }
                        ArabicLanguage = step < Count;
                    }

                    bool Outlined = true;
                    // get indexed font
                    IndexFontId = GetUnicodeFontFile(
                        Unibuffer,
                        Count,
                        out Outlined,
                        known_char,
                        (Options & ETO_GLYPH_INDEX) != 0);

                    // Without a font file, text that has any code above 255 is dropped. Other text
                    // falls back to the single-byte path, with each code truncated to a byte.
                    if (IndexFontId < 0)
                    {
                        // fallback mode
                        if (!known_char)
                        {
                            return true;
                        }
                        TextBuffer = new byte[Count + 1];
                        for (step = 0; step < Count; step++)
                        {
                            TextBuffer[step] = (byte)Unibuffer[step];
                        }
                        TextBuffer[step] = 0;
                        Unicode = false;
                    }
                    else
                    {
                        // select original recording font
                        if (!Outlined)
                        {
                            logfont = GetLogFont();
                            // replace with outlined font
                            logfont.lfFaceName = FontFile[IndexFontId].lFont.lfFaceName;
                            logfont.lfCharSet = FontFile[IndexFontId].lFont.lfCharSet;
                            logfont.lfPitchAndFamily = FontFile[IndexFontId].lFont.lfPitchAndFamily;
                            lparm = logfont;
                            IsAllocated = true;
                            hFont = CreateFontIndirect(ref logfont);
                            if (hFont == IntPtr.Zero)
                            {
                                return true;
                            }
                            hScriptFont = COp.Win32.GetDC(IntPtr.Zero);
                            hOldObj = COp.Win32.SelectObject(hScriptFont, hFont);
                        }
                        else
                        {
                            // The meta DC handle is fetched again if it is empty, because it is
                            // used directly as the measuring DC.
                            if (False(hMetaDC))
                            {
                                hMetaDC = GetMetaDC();
                            }
                            hScriptFont = hMetaDC;
                        }

                        // string manipulation
                        int xMaxLen = Count * 2 + 16;
                        // switch index buffer
                        GlyphBuffer = new ushort[xMaxLen + 1 ];
                        // When the record already holds glyph indices, they are copied as they
                        // are. Each is registered with 0xFFFF in every source-character slot.
                        if (True(Options & ETO_GLYPH_INDEX))
                        {
                            for (step = 0; step < Count; step++)
                            {
                                GlyphBuffer[step] = Unibuffer[step];
                                AddToGlyphTable(hScriptFont,
                                   IndexFontId, GlyphBuffer[step], 0xFFFF, 0xFFFF, 0xFFFF);
                            }
                        }
                        else
                        {
                            // using GCP_RESULTS instead of GCPRESULTS
                            int[] lpResults = new int[Count + 1];
                            int[] lpDx = new int[xMaxLen + 1];
                            byte[] lpClass = new byte[Count + 1];
                            if (PdfA || tagged)
                            {
                                ushort[] SrcUnicode = new ushort[Count + 1];
                                for (int k = 0; k < Count; k++)
                                {
                                    SrcUnicode[k] = Unibuffer[k];
                                }
                                // A non-zero SourceStrLen later causes the /Span BDC and EMC
                                // wrapping around the glyph output.
                                SourceStrLen = Count;
                            }

                            // The order and glyph arrays are unmanaged CoTaskMem buffers,
                            // zero-filled before the call. Each is freed right after its results
                            // are copied into managed arrays.
                            COp.GCP_RESULTS MeasureRes = new COp.GCP_RESULTS();
                            MeasureRes.lStructSize = Marshal.SizeOf(MeasureRes);
                            MeasureRes.lpOrder = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                                (Count + 1) * System.Runtime.InteropServices.Marshal.SizeOf(lpResults[0]));
                            for (int k = 0; k < Count; k++)
                            {
                                System.Runtime.InteropServices.Marshal.WriteInt32(
                                    MeasureRes.lpOrder,
                                    k * System.Runtime.InteropServices.Marshal.SizeOf(lpResults[0]), 0);
                            }
                            MeasureRes.lpGlyphs = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                                (xMaxLen + 1) * Marshal.SizeOf(GlyphBuffer[0]));
                            for (int k = 0; k < xMaxLen; k++)
                            {
                                System.Runtime.InteropServices.Marshal.WriteInt16(
                                    MeasureRes.lpGlyphs,
                                    k * System.Runtime.InteropServices.Marshal.SizeOf(GlyphBuffer[0]),
                                    0);
                            }
                            // On input nGlyphs is the buffer capacity, and the measurement call
                            // writes back the number of glyphs produced.
                            MeasureRes.nGlyphs = xMaxLen;

                            // Keeps the source character count, because Count is overwritten with
                            // the glyph count after measurement.
                            int rtnValueWidth = Count;
                            if (IsKerning)
                            {
                                // With kerning, a zeroed class array is supplied, its first entry
                                // is set to 0x50 and flag 0x80000 is added before the placement
                                // call.
                                MeasureRes.lpClass = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                                    (Count + 1) * System.Runtime.InteropServices.Marshal.SizeOf(lpClass[0]));
                                for (int k = 0; k < Count; k++)
                                {
                                    System.Runtime.InteropServices.Marshal.WriteByte(
                                        MeasureRes.lpClass, k, 0);
                                }
                                System.Runtime.InteropServices.Marshal.WriteByte(
                                    MeasureRes.lpClass, 0, 0x50);
                                ExtraFlag |= 0x80000;
                            }

                            // adjusted to indian characters
                            int rtnValue;
                            // Text whose first character passes IsIndianChar goes straight to
                            // UniscribeCharacterPlacement. Other text tries GetCharacterPlacement
                            // first and falls back to Uniscribe when the low 16 bits of the result
                            // are zero.
                            if (IsIndianChar((char)Unibuffer[0]))
                            {
                                rtnValue = UniscribeCharacterPlacement(
                                    (IntPtr)hScriptFont, Unibuffer, Count, null,
                                    MeasureRes.lpOrder, null, MeasureRes.lpGlyphs, ref MeasureRes.nGlyphs, lpDx);
                            }
                            else
                            {
                                rtnValue = COp.Win32.GetCharacterPlacement(
                                    (IntPtr)hScriptFont, Unibuffer, Count, 0, ref MeasureRes, ExtraFlag);
                                if ((rtnValue & 0xFFFF) == 0)
                                {
                                    rtnValue = UniscribeCharacterPlacement(
                                        (IntPtr)hScriptFont, Unibuffer, Count, null,
                                        MeasureRes.lpOrder, null, MeasureRes.lpGlyphs, ref MeasureRes.nGlyphs, lpDx);
                                }
                            }
                            // An empty record is forced to zero glyphs whatever the measurement
                            // reported.
                            if (Count == 0)
                            {
                                MeasureRes.nGlyphs = 0;
                            }

                            // Hebrew/Arabic shaping considerating
                            Count = MeasureRes.nGlyphs;
                            ushort[] GlyphBuff1 = new ushort[Count + 1];
                            ushort[] GlyphBuff2 = new ushort[Count + 1];
                            ushort[] GlyphBuff3 = new ushort[Count + 1];

                            for (step = 0; step < Count; step++)
                            {
                                GlyphBuff1[step] = GlyphBuff2[step] = GlyphBuff3[step] = 0;
                            }

                            int IntSize = Marshal.SizeOf(System.Type.GetType("System.Int32"));
                            // Up to three source characters are attached to each glyph through the
                            // order array, which maps each character to a glyph position. If
                            // characters 0 and 1 both map to glyph 0, that glyph gets them in
                            // GlyphBuff1 and GlyphBuff2. With a zero result the mapping is the
                            // identity.
                            for (step = 0; step < rtnValueWidth; step++)
                            {
                                int Tmp = step;
                                if (rtnValue != 0)
                                {
                                    Tmp = Marshal.ReadInt32(MeasureRes.lpOrder, IntSize * step);
                                }
                                if (GlyphBuff1[Tmp] == 0)
                                {
                                    GlyphBuff1[Tmp] = Unibuffer[step];
                                }
                                else if (GlyphBuff2[Tmp] == 0)
                                {
                                    GlyphBuff2[Tmp] = Unibuffer[step];
                                }
                                else
                                {
                                    GlyphBuff3[Tmp] = Unibuffer[step];
                                }
                            }

                            // supply desinated indexes
                            int ShortSize = Marshal.SizeOf(System.Type.GetType("System.Int16"));
                            for (step = 0; step < Count; step++)
                            {
                                // The measured glyph is kept only when it is non-zero and the low
                                // word of the result is non-zero. Otherwise GetGlyphIndex is asked
                                // for the glyph directly.
                                bool IndicCharDetected = (rtnValue & 0xFFFF) != 0;
                                // glyph index from measurement
                                GlyphBuffer[step] = (ushort)System.Runtime.InteropServices.Marshal.ReadInt16(
                                    MeasureRes.lpGlyphs,
                                    ShortSize * step);
                                // using measurement result instead
                                if (GlyphBuffer[step] == 0 || !IndicCharDetected)
                                {
                                    GlyphBuffer[step] = GetGlyphIndex(hScriptFont, Unibuffer[step]);
                                    // A result of 0xffff means no glyph was found. Codes below
                                    // 0x100 then use the font file's LowGlyphs entry for that
                                    // code, and higher codes use LowGlyphs entry 46 for both the
                                    // glyph and its recorded character.
                                    if (GlyphBuffer[step] == 0xffff)
                                    {
                                        if (Unibuffer[step] < 0x100)
                                        {
                                            GlyphBuffer[step] = FontFile[IndexFontId].LowGlyphs[(int)Unibuffer[step]];
                                            GlyphBuff1[step] = Unibuffer[step];
                                        }
                                        else
                                        {
                                            GlyphBuff1[step] = FontFile[IndexFontId].LowGlyphs[46];
                                            GlyphBuffer[step] = FontFile[IndexFontId].LowGlyphs[46];
                                        }
                                    }
                                }
                            }
                            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(
                                MeasureRes.lpGlyphs);
                            if (IsKerning)
                            {
                                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(
                                    MeasureRes.lpClass);
                            }

                            // arrange display order
                            IntSize = Marshal.SizeOf(System.Type.GetType("System.Int32"));
                            // The order array is copied into lpResults before its unmanaged buffer
                            // is freed, because the advance mapping below still needs it.
                            for (step = 0; step < rtnValueWidth; step++)
                            {
                                lpResults[step] = Marshal.ReadInt32(
                                    MeasureRes.lpOrder,
                                    IntSize * step);
                            }
                            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(
                                MeasureRes.lpOrder);

                            // create encode table
                            for (step = 0; step < Count; step++)
                            {
                                // Each output glyph is registered together with the source
                                // characters gathered for it.
                                AddToGlyphTable(hScriptFont,
                                    IndexFontId, GlyphBuffer[step],
                                    GlyphBuff1[step], GlyphBuff2[step], GlyphBuff3[step]);
                            }

                            // fill zeros
                            int[] DxFilled = new int[Count + 1];
                            for (step = 0; step < Count; step++)
                            {
                                DxFilled[step] = 0;
                            }

                            // For Indic text with a successful placement, the glyph advances
                            // returned in lpDx are scaled so they sum to the recorded total. For
                            // example, 10, 20 and 30 against an original 90 become 15, 30 and 45.
                            if (IsIndianChar((char)Unibuffer[0]) && Count > 1 && (rtnValue & 0xFFFF) != 0)
                            {
                                int TotalOrgWidth = 0;
                                int TotalDxWidth = 0;

                                // calculate length
                                for (step = 0; step < Count; step++)
                                {
                                    TotalDxWidth += lpDx[step];
                                }
                                for (step = 0; step < rtnValueWidth; step++)
                                {
                                    TotalOrgWidth += DxBuffer[step];
                                }
                                for (step = 0; step < Count; step++)
                                {
                                    DxFilled[step] = MulDiv(lpDx[step], TotalOrgWidth, TotalDxWidth);
                                }
                            }
                            else
                            {
                                // Otherwise each character's advance is added into the glyph slot
                                // it maps to. A two-character ligature with advances 7 and 8 gets
                                // 15, so the total width is kept.
                                for (step = 0; step < rtnValueWidth; step++)
                                {
                                    int iStep;
                                    if (rtnValue != 0)
                                    {
                                        iStep = lpResults[step];
                                    }
                                    else
                                    {
                                        iStep = step;
                                    }
                                    int Tmp = iStep;
                                    DxFilled[Tmp] += DxBuffer[step];
                                }
                            }
                            DxBuffer = DxFilled;
                        }

                        // The substitute font is deselected, deleted and its screen DC released.
                        // This happens only in the case that created them.
                        if (!Outlined)
                        {
                            COp.Win32.SelectObject(hScriptFont, hOldObj);
                            COp.Win32.DeleteObject(hFont);
                            COp.Win32.ReleaseDC(IntPtr.Zero, hScriptFont);
                        }
                    }
                }
                else
                {
                    // The single-byte path copies the codes, truncated to bytes, and adds a zero
                    // terminator.
                    TextBuffer = new byte[Count+1];
                    for (step = 0; step < Count; step++)
                    {
                        TextBuffer[step] = (byte)Unibuffer[step];
                    }
                    TextBuffer[step] = 0;
                }
            }
            else
            {
                // A plain narrow record with no embedding copies its bytes straight from the
                // record and adds a zero terminator.
                int Offset = OffsetString - PointSize;
                IntPtr pTextBuffer = pData + Offset;
                TextBuffer = new byte[Count+1];
                Marshal.Copy(pTextBuffer, TextBuffer, 0, Count);
                TextBuffer[Count] = 0;
            }

            // determine font-reference name
            string FontName;
            // With a substitute font the face name comes from the substitute, otherwise from the
            // DC's current face. Either name is stored into lparm so AddToFontTable sees one
            // consistent font.
            if (IsAllocated)
            {
                FontName = lparm.lfFaceName;
            }
            else
            {
                FontName = GetTextFace();
                lparm = GetLogFont();
                lparm.lfFaceName = FontName;
            }

            // text direction
            int RotationTmp1 = lparm.lfEscapement / 10;

            // determine Notation
            COp.OP_POINT[] logPoints = new COp.OP_POINT[2];
            logPoints[0] = new COp.OP_POINT();
            logPoints[1] = new COp.OP_POINT();

            // A vertical vector of ten times the font height is mapped to device space. If device
            // y decreases along it, the coordinate system is flipped; the four metric and English
            // mapping modes always count as flipped.
            logPoints[0].x = logPoints[0].y = logPoints[1].x = 0;
            logPoints[1].y = Math.Abs(lparm.lfHeight) * 10;

            LPtoDP(logPoints, 2);
            bool RelFlip = (CurMapMode != MM_LOMETRIC && CurMapMode != MM_HIMETRIC &&
                CurMapMode != MM_LOENGLISH && CurMapMode != MM_HIENGLISH) ?
                (logPoints[1].y < logPoints[0].y) : true;

            // reflect coordinate system
            if (RelFlip && RotationTmp1 != 0)
            {
                if (RotationTmp1 >= 270 && RotationTmp1 < 360)
                {
                    RotationTmp1 -= 360;
                }
                if (RotationTmp1 < 0 && RotationTmp1 >= -90)
                {
                    RotationTmp1 = Math.Abs(RotationTmp1);
                    RotationTmp1 += 180;
                }
            }

            // calculate raw pointsize
            int PointRaw = Math.Abs(lparm.lfHeight);
            // calculate transformation
            COp.XFORM xform = GetWorldTransform();
            // Scaled point size that is used only for the MCID record in tagged output.
            int PointSize2 = (int)(2 * PointRaw * xform.eM22 * CurSy * MetaSy * PageSy);

            // FontId
            int FontId = AddToFontTable( FontName, lparm, Unicode, IndexFontId);

            // baseline of background fill
            int BaselineY = y + MetricsRec.tmDescent;
            if (CenterBoundAligned || RightBoundAligned)
            {
                // Unrotated text is shifted left. With LogLen 200 and x 500, RightBoundAligned
                // gives 400 and CenterBoundAligned gives 300.
                if (RotationTmp1 == 0)
                {
                    if (RightBoundAligned)
                    {
                        x -= LogLen / 2;
                    }
                    else if (CenterBoundAligned)
                    {
                        x -= LogLen;
                    }
                }
                else
                {
                    // Rotated text is shifted along the direction opposite the text angle, with
                    // half the length for RightBoundAligned. BaselineY and BottomBoundY follow the
                    // same shift.
                    int RotationTmp2 = 180 + RotationTmp1;
                    if (RightBoundAligned)
                    {
                        LogLen /= 2;
                    }
                    int XOffParallel = (int)(LogLen * Math.Cos(RotationTmp2 * PI / 180.0));
                    int YOffParallel = (int)(LogLen * Math.Sin(RotationTmp2 * PI / 180.0));
                    x += XOffParallel;
                    y -= YOffParallel;
                    BaselineY = BaselineY - YOffParallel;
                    BottomBoundY = y;
                    if (BottomBoundAligned)
                    {
                        BottomBoundY += MetricsRec.tmDescent;
                    }
                    else if (TopBoundAligned)
                    {
                        BottomBoundY -= MetricsRec.tmAscent;
                    }
                }
            }

            // The stored current position advances by LogLen as it stands here, which can be the
            // halved value from the rotated case.
            if ((tfa & TA_UPDATECP) != 0)
            {
                MoveToX += LogLen;
            }

            // backgraound color considering
            uint BkColor = GetBkColor();
            // A background is painted when the background mode is not transparent or ETO_OPAQUE is
            // set. It sits inside its own q…Q pair so its matrices do not reach the text block.
            if (GetBkMode() != TRANSPARENT || True(Options & (ETO_OPAQUE)))
            {
                int FillX,FillY;
                FillX = x;
                FillY = BaselineY;
                // if nothing,
                if (Count == 0)
                {
                    // With no characters, the rectangle is placed at the record's bounds instead
                    // of at the text baseline.
                    FillX = pStrExtTextOut.BoundsLeft;
                    FillY = pStrExtTextOut.BoundsTop;
                }
                WritePdfText(pdfout, "q " );
                if (RotationTmp1 != 0)
                {
                    float SinA = (float)Math.Sin(RotationTmp1 * PI / 180.0);
                    float CosA = (float)Math.Cos(RotationTmp1 * PI / 180.0);
                    // In a flipped system the rotated fill first gets an x-mirroring matrix at the
                    // fill origin. The rotation matrix is then applied at (0,0).
                    if (RelFlip)
                    {
                        string txt = string.Format(
                          "-1 0 0 1 {0} {1} cm ", FillX, -FillY);
                        WritePdfText(pdfout, txt );
                        FillX = FillY = 0;
                    }
                    string txt2 = string.Format(
                      "{0} {1} {2} {3} {4} {5} cm ", FloatToStr(CosA), FloatToStr(SinA),
                      FloatToStr(-SinA), FloatToStr(CosA), FillX, -FillY);
                    WritePdfText(pdfout, txt2 );
                    FillX = FillY = 0;
                }
                else if (RelFlip)
                {
                    // The unrotated flipped fill mirrors y around BottomBoundY. FillY then puts
                    // the rectangle's top one ascent above the baseline in that frame.
                    string txt = string.Format(
                      "1 0 0 -1 {0} {1} cm ", FillX, -BottomBoundY);
                    WritePdfText(pdfout, txt );
                    FillX = 0;
                    FillY = y - MetricsRec.tmAscent - BottomBoundY;
                }

                // horizontal scaling
                if (ExtScaleX != 0)
                {
                    // ExtScaleX is a percentage added to 100. For example, 20 becomes a horizontal
                    // scale of 1.2.
                    string txt = string.Format(
                      "{0} 0 0 1 0 0 Tm ", FloatToStr((100 + ExtScaleX) / 100f));
                    WritePdfText(pdfout, txt );
                }

                // output background
                WriteColor(BkColor, false);
                // The rectangle width is LogLen and its height is ascent plus descent, both
                // negated to match the frames set above. An empty record uses the converted bounds
                // box instead.
                if (Count == 0)
                {
                    string txt = string.Format(
                      "{0} {1} {2} {3} re f ", FillX, -FillY, BoxWidth, -BoxHeight);
                    WritePdfText(pdfout, txt );
                }
                else
                {
                    string txt = "{0} {1} {2} {3} re f ";
                    txt = string.Format(
                            txt, FillX, -FillY, LogLen,
                            - (MetricsRec.tmAscent + MetricsRec.tmDescent));
                    WritePdfText(pdfout, txt );
                }
                WritePdfText(pdfout, "Q", true );
                PopState();
            }
            // color adjustment
            string ttxt;

            // set up font
            ttxt = "BT /F{0} {1} Tf ";
            // With the double-height font, the size is |lfHeight| divided by SxSy, so 24 becomes
            // 12. The doubled advances are divided the same way when glyphs are positioned.
            if (!ScaledFont)
            {
                ttxt = string.Format(ttxt, FontId, Math.Abs(lparm.lfHeight));
            }
            else
            {
                ttxt = string.Format(
                    ttxt, FontId, FloatToStr(Math.Abs(lparm.lfHeight) / SxSy));
            }
            WritePdfText(pdfout, ttxt);

            // Character Scale
            if (PropCharScale != 100)
            {
                // A character scale other than 100 adds a horizontal scaling (Tz) operator.
                ttxt = string.Format("{0} Tz ", PropCharScale);
                WritePdfText(pdfout, ttxt);
            }
            // text color adjustment
            BkColor = GetTextColor();
            // A text color of 0 or 0x010101 is written as gray 0; other colors go through
            // WriteColor. BkColor now holds the text color and is reused for the MCID and the
            // lines.
            switch (BkColor)
            {
                case 0:
                case 0x010101:
                    WritePdfText(pdfout, "0 g ");
                    break;
                default:
                    WriteColor(BkColor, false);
                    break;
            }

            // PDF text orientation is based on "text" no escapement axis
            if (RotationTmp1 != 0)
            {
                float SinA = (float)Math.Sin(RotationTmp1 * PI / 180.0);
                float CosA = (float)Math.Cos(RotationTmp1 * PI / 180.0);
                if (RelFlip)
                {
                    ttxt = string.Format(
                      "-1 0 0 1 {0} {1} cm ", x, -BottomBoundY);
                    WritePdfText(pdfout, ttxt);
                    x = 0;
                    y = y - BottomBoundY;
                    BottomBoundY = 0;
                }
                ttxt = string.Format(
                  "{0} {1} {2} {3} {4} {5} Tm ", FloatToStr(CosA), FloatToStr(SinA), FloatToStr(-SinA), FloatToStr(CosA), x, -BottomBoundY);
                WritePdfText(pdfout, ttxt);
                x = 0;
                y = y - BottomBoundY;
            }
            else if (RelFlip)
            // adjust text position
            {
                // Unrotated flipped text gets a y-mirroring Tm at BottomBoundY, and y becomes the
                // offset from BottomBoundY.
                ttxt = string.Format(
                    "1 0 0 -1 {0} {1} Tm ", x, -BottomBoundY);
                WritePdfText(pdfout, ttxt);
                x = 0;
                y = y - BottomBoundY;
            }

            // text distress
            if (ExtScaleX != 0)
            {
                // The scale matrix stretches glyphs, so advances and extra spacing are divided by
                // the factor and rounded. With a factor of 1.2, an advance of 12 becomes 10.
                float ExtScaleX2 = (100 + ExtScaleX) / 100f;
                ttxt = string.Format(
                    "{0} 0 0 1 {1} 0 Tm ", FloatToStr(ExtScaleX2), x);
                WritePdfText(pdfout, ttxt);
                x = 0;
                for (step = 0; step < Count; step++)
                {
                    DxBuffer[step] = (int)(DxBuffer[step] / ExtScaleX2 + 0.5);
                }
                extra_char_space = (int)(extra_char_space / ExtScaleX2 + 0.5);
            }

            // store text info of mcid for tagged-pdf
            if (PdfA || tagged)
            {
                // The tagged-output record for this MCID gets the font, text color and scaled
                // point size chosen above.
                mcid[CurrMcid].FontId = FontId;
                mcid[CurrMcid].TextColor = (int)BkColor;
                mcid[CurrMcid].PointSize2 = PointSize2;
            }

            // Each glyph is written as its own TJ with a two-byte hex id. It is preceded by a
            // relative Td: the first moves to (x, −y), and each later one moves by the previous
            // advance plus extra spacing, divided by SxSy.
            if (Unicode)
            {
                // show unicode string with CID Encoding

                // output mcid
                float Ex = x;
                int Ey = y;
                // Four passes draw the same glyph run four times when ArabicLanguage is set;
                // otherwise there is a single pass.
                int RangeStep = ArabicLanguage ? 4 : 1;
                float LengthExtent = 0;

                if (SourceStrLen > 0)
                {
                    ttxt = string.Format("/Span <</MCID {0} >> BDC ", CurrMcid);
                    WritePdfText(pdfout, ttxt);
                }
                for (int CharRange = 0; CharRange < RangeStep; CharRange++)
                {
                    for (step = 0; step < Count; step++)
                    {
                        ushort CurrGlyphId = GlyphBuffer[step];

                        // move current position
                        ttxt = string.Format("{0} {1} Td", FloatToStr(Ex), -Ey);
                        WritePdfText(pdfout, ttxt);

                        // output text assuming that we embed glyph subsetted TTF font
                        WritePdfText(pdfout, "[<");
                        int Hi = CurrGlyphId >> 8;
                        PutPdfHexChar(pdfout, (char)Hi);
                        int Lo = CurrGlyphId & 0xFF;
                        PutPdfHexChar(pdfout, (char)Lo);
                        WritePdfText(pdfout, ">] TJ ");

                        // move next position
                        Ex = (DxBuffer[step] + extra_char_space) / SxSy;
                        LengthExtent += DxBuffer[step] + extra_char_space;
                        Ey = 0;
                    }
                    if (CharRange + 1 < RangeStep)
                    {
                        // Between passes the position steps back to the run's start and moves
                        // right by LeftMargin. LeftMargin is the average advance divided by 200,
                        // with a minimum of 1, so an average of 400 gives 2.
                        int LeftMargin = MulDiv((int)LengthExtent / Count, 1, 200);
                        if (LeftMargin == 0)
                        {
                            LeftMargin = 1;
                        }
                        // compensation (including said previous word)
                        LengthExtent -= (DxBuffer[Count - 1] + extra_char_space) / SxSy;
                        ttxt = string.Format("{0} {1} Td ",
                              FloatToStr(-x - LengthExtent + LeftMargin), 0);
                        WritePdfText(pdfout, ttxt, true);
                        Ex = x;
                        LengthExtent = 0;
                    }
                }
                if (SourceStrLen > 0)
                {
                    WritePdfText(pdfout, "EMC ");
                }
            }
            else {
                // show ansi string with single-byte encoding
                if (extra_char_space == 0 && !Useless && PropCharScale == 100)
                {
                    int Literals = 0;
                    ttxt = string.Format(
                                "{0} {1} Td", x, -y);
                    WritePdfText(pdfout, ttxt);
                    // output text assuming that we embed glyph subsetted TTF font
                    WritePdfText(pdfout, "(");
                    // binary text substitution
                    int Len = Count;
                    // Backslash and both parentheses must be escaped inside a PDF literal string,
                    // so they are counted first. With none, the buffer is written in one piece.
                    for (step = 0; step < Len; step++)
                    {
                        if (TextBuffer[step] == '\\' || TextBuffer[step] == '(' || TextBuffer[step] == ')')
                        {
                            ++Literals;
                        }
                    }
                    if (Literals == 0)
                    {
                        WritePdfText(
                            pdfout,
                            TextBuffer,
                            Len,
                            false);
                    }
                    else
                    {
                        byte Chr = 0;
                        byte[] Buffer = new byte[Len + 1];

                        step = 0;
                        int j = 0;
                        // The text is split at each special byte. The pending run is flushed, a
                        // backslash written, and the special byte starts the next run; "a(b" is
                        // written as "a", "\" and "(b". The extra iteration at step == Len flushes
                        // the last run.
                        while (step <= Len)
                        {
                            if (step < Len)
                            {
                                Chr = TextBuffer[step];
                            }
                            bool PutToken = (Chr == '\\') || (Chr == '(') || (Chr == ')');
                            if (step == Len || PutToken)
                            {
                                if (j > 0)
                                {
                                    Buffer[j] = 0;
                                    WritePdfText(
                                        pdfout,
                                        Buffer, j,
                                        false);
                                    j = 0;
                                }
                                if (step == Len)
                                {
                                    break;
                                }
                                else
                                {
                                    WritePdfText(pdfout, "\\");
                                }
                            }
                            Buffer[j] = Chr;
                            ++step;
                            ++j;
                        }
                    }
                    WritePdfText(pdfout, ") Tj ");
                }
                else
                {
                    // Each character gets its own Td and Tj. Positions advance by the recorded
                    // advance plus extra spacing, divided by SxSy.
                    float xx1 = x;
                    int yy1 = y;
                    for (step = 0; step < Count; step++)
                    {
                        char CurrChar = (char)TextBuffer[step];
                        // move current position
                        ttxt = string.Format(
                                "{0} {1} Td", FloatToStr(xx1), -yy1);
                        WritePdfText(pdfout, ttxt);

                        // output text assuming that we embed glyph subsetted TTF font
                        WritePdfText(pdfout, "(");
                        if (CurrChar == '\\' || CurrChar == '(' || CurrChar == ')')
                        {
                            WritePdfText(pdfout, "\\");
                        }
                        WritePdfText(pdfout, new string(CurrChar, 1));
                        WritePdfText(pdfout, ") Tj ");

                        // move next position
                        xx1 = (DxBuffer[step] + extra_char_space) / SxSy;
                        yy1 = 0;
                    }
                }
            }
            // Closes the text object opened by the Tf output.
            WritePdfText(pdfout, "ET " );
            
            // underline
            if (lparm.lfUnderline != 0)
            {
                // The underline runs LogLen along y in the text color, with a thickness of one
                // twentieth of the ascent, so an ascent of 40 gives 2.
                DoLineTo2(x, y, x + LogLen, y, MetricsRec.tmAscent / 20, BkColor, 0);
            }

            // strikeout
            if (lparm.lfStrikeOut != 0)
            {
                // The strikeout is drawn a quarter of the ascent above y, with the same length and
                // thickness as the underline.
                int DrawY = y - MetricsRec.tmAscent / 4;
                DoLineTo2(x, DrawY, x + LogLen, DrawY, MetricsRec.tmAscent / 20, BkColor, 0);
            }

            // clear text expandsion factor
            ExtFontId = -1;
            ExtExpand = 0;
            ExtScaleX = 0;

            // restore exchanged font
            if (hOldCriticalFont != IntPtr.Zero)
            {
                COp.Win32.SelectObject(hMetaDC, hOldCriticalFont);
            }

            // clean up
            COp.Win32.DeleteObject(hCriticalfm);
            return true;
        }
    }
}
