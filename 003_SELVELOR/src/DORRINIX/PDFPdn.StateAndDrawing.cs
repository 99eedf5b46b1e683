/*
 * Supports a PDF writer that replays Windows metafiles: it formats dates, looks up TrueType tables
 * and glyph widths, picks font files for a string, and reads drawing state from a GDI device
 * context. PdcDrawWebHpnMetafile can first set up band state and a page matrix, then calls
 * PdcDrawMetafile. PdcDrawMetafile builds a memory DC and bitmap, wraps them in MetaGr and
 * enumerates the metafile records through EnhMetafileProc. During that replay, accessors such as
 * GetLogPen, GetLogBrush and GetTextMetric read the current state from hMetaDC, which GetMetaDC
 * fills lazily. Font bytes found for a string are appended to the FontFile table, where
 * GetFontTablePtr and GetGlyphWidth read them.
 */
using System;
using System.Drawing; 
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using pc = DORRINIX.COp;

namespace DORRINIX
{
  public partial class PDFPdn : CFct
  {
    #region GetDate()

    /// <summary>
    /// Turns InDate into either a PDF date string (GetPdfDate true, "D:YYYYMMDDHHmmSS+HH'mm'") or
    /// an ISO 8601 style string ("YYYY-MM-DDTHH:mm:ss+HH:mm"). InDate may already be a PDF date or
    /// be month-first "M/D/YYYY" text with one- or two-digit month and day. Null, unparsable or
    /// out-of-range input falls back to the current local time.
    /// </summary>
    string GetDate(string InDate, bool GetPdfDate)
      {
      string MyDate;
      int FixYear, FixMonth, FixDay;
      int FixHour, FixMinute, FixSec;
      int DiffHour, DiffMinute;
      // All fields start at zero, so any part the input lacks stays 0, and a missing year, month
      // or day later triggers the fallback to the current time.
      FixYear = FixMonth = FixDay = 0;
      FixHour = FixMinute = FixSec = 0;
      DiffHour = DiffMinute = 0;
      if (InDate == null) InDate = "";
      // At least "D:" plus eight digits are needed; the hour, minute and second parts are read
      // only when the string is long enough to hold them.
      if (InDate.Length >= 10 && InDate[0] == 'D' && InDate[1] == ':')
        {
        MyDate = InDate.Substring(2, 4);
        FixYear = ToInt(MyDate);
        MyDate = InDate.Substring(6, 2);
        FixMonth = ToInt(MyDate);
        MyDate = InDate.Substring(8, 2);
        FixDay = ToInt(MyDate);
        if (InDate.Length >= 12)
          {
          MyDate = InDate.Substring(10, 2);
          FixHour = ToInt(MyDate);
          }
        if (InDate.Length >= 14)
          {
          MyDate = InDate.Substring(12, 2);
          FixMinute = ToInt(MyDate);
          }
        if (InDate.Length >= 16)
          {
          MyDate = InDate.Substring(14, 2);
          FixSec = ToInt(MyDate);
          }
        // Only the full 23-character form carries an offset: index 16 holds the sign, 17-18 the
        // hours, 19 a separator and 20-21 the minutes. Any other length leaves the offset at
        // +00'00'.
        if (InDate.Length == 23)
          {
          MyDate = InDate.Substring(17, 2);
          DiffHour = ToInt(MyDate);
          if (InDate[16] == '-') DiffHour = -DiffHour;
          MyDate = InDate.Substring(20, 2);
          DiffMinute = ToInt(MyDate);
          }
        }
      else
        if (InDate.Length >= 6)
        {
        int Pos = 0;
        if (InDate[1] == '/')
          {
          MyDate = InDate.Substring(0, 1);
          FixMonth = ToInt(MyDate);
          Pos = 2;
          }
        else
          if (InDate[2] == '/')
          {
          MyDate = InDate.Substring(0, 2);
          FixMonth = ToInt(MyDate);
          Pos = 3;
          }
        if (Pos > 0)
          {
          // The day ends at the next slash one or two characters after Pos, and Pos then moves
          // past that slash to the year.
          if (InDate[Pos + 1] == '/')
            {
            MyDate = InDate.Substring(Pos, 1);
            FixDay = ToInt(MyDate);
            Pos += 2;
            }
          else
            if (InDate[Pos + 2] == '/')
            {
            MyDate = InDate.Substring(Pos, 2);
            FixDay = ToInt(MyDate);
            Pos += 3;
            }
          }
        // The year is whatever remains after Pos. If the day slash was not found, this text also
        // holds the day digits, but the day then stays 0 and the range check below rejects the
        // date.
        if (Pos > 0)
          {
          MyDate = InDate.Substring(Pos);
          FixYear = ToInt(MyDate);
          }
        }

      // Day is checked only against 1..31, not against the month. Any failure replaces the whole
      // date and time, including any parsed time and offset, with the current local values.
      if (FixYear < 1900 || FixYear > 2099 ||
        FixMonth < 1 || FixMonth > 12 ||
        FixDay < 1 || FixDay > 31)
        {
        DateTime Now;
        TimeSpan Diff;

        Now = DateTime.Now;
        FixYear = Now.Year;
        FixMonth = Now.Month;
        FixDay = Now.Day;
        FixHour = Now.Hour;
        FixMinute = Now.Minute;
        FixSec = Now.Second;
        // The offset is taken as local time minus UTC. TimeSpan gives Hours and Minutes the same
        // sign.
        Diff = TimeZoneInfo.Local.GetUtcOffset(Now);
        DiffHour = Diff.Hours;
        DiffMinute = Diff.Minutes;
        if (DiffMinute < 0)
          {
          // time diff minutes should be 0 or positive
          DiffMinute += 60;
          DiffHour--;
          }
        }
      // Hours are printed as an absolute value after an explicit sign, and minutes after them. For
      // example, an offset of +5:30 prints as "+05'30'" in the PDF form and "+05:30" in the other
      // form.
      if (GetPdfDate)
        return string.Format("D:{0,0:D4}{1,0:D2}{2,0:D2}{3,0:D2}{4,0:D2}{5,0:D2}{6}{7,0:D2}'{8,0:D2}'",
        FixYear, FixMonth, FixDay, FixHour, FixMinute, FixSec,
        (DiffHour >= 0)? '+' : '-', Math.Abs(DiffHour), DiffMinute);
      else
        return string.Format("{0,0:D4}-{1,0:D2}-{2,0:D2}T{3,0:D2}:{4,0:D2}:{5,0:D2}{6}{7,0:D2}:{8,0:D2}",
        FixYear, FixMonth, FixDay, FixHour, FixMinute, FixSec,
        (DiffHour >= 0)? '+' : '-', Math.Abs(DiffHour), DiffMinute);
      }

    #endregion

    #region GetFontTablePtr()

    /// <summary>
    /// Walks the table directory of the font bytes, whose first record is read by ClsOffset, and
    /// returns the byte offset of the table whose tag matches name, ignoring case. Its length goes
    /// to size. When no tag matches, it returns 0 and size stays 0.
    /// </summary>
    int GetFontTablePtr(byte[] FontData, string name, out int size)
      {
      int pos, i;
      pc.ClsOffset offset;
      pc.ClsTableDir TableDir;
      int NumTables;
      size = 0;
      pos = 0;
      // ClsOffset and each ClsTableDir advance pos past what they read, so the loop steps through
      // consecutive directory entries. The raw counts and offsets go through FixShort and FixLong
      // before they are used.
      offset = new pc.ClsOffset(FontData, ref pos);
      NumTables = FixShort(offset.NumTables);
      for (i = 0; i < NumTables; i++)
        {
        TableDir = new pc.ClsTableDir(FontData, ref pos);
        int TblOffset;
        int TblSize;
        TblOffset = FixLong(TableDir.offset);
        TblSize = FixLong(TableDir.length);
        if (string.Compare(TableDir.type, name, true) == 0) // CaseInsensitive
          {
          size = TblSize;
          return TblOffset;
          }
        }
      return 0;
      }

    #endregion

    #region GetGlyphIndex(), GetGlyphWidth()

    /// <summary>
    /// Looks up the glyph index of one UTF-16 code unit in the font selected into hDC. 0xFFFF is
    /// preset so that the same value comes back if the native call throws.
    /// </summary>
    ushort GetGlyphIndex(IntPtr hDC, ushort chr)
      {
      ushort[] ptr = new ushort [1];

      ushort[] unicode_str;
      int count;

      unicode_str = new ushort [1];
      unicode_str[0] = chr;
      count = 1;

      ptr[0] = 0xFFFF;
      try
        {
        Win32.GetGlyphIndices(hDC, unicode_str, count, ptr, 1);
        }
      catch (Exception)
        {
        return ptr[0];
        }
      return ptr[0];
      }

    /// <summary>
    /// Fills pGlyphWidth with the advance widths of count glyph indices, read straight from the
    /// font bytes stored in FontFile[idx]. It uses the glyph count from the maxp table, the metric
    /// count from hhea and the entries in hmtx. Indices at or past the glyph count get -1.
    /// </summary>
    bool GetGlyphWidth(int idx, ushort[] glf, int count, int[] pGlyphWidth, bool ReverseOrder)
      {
      int FontDataSize;
      int TablePos;
      int pos;
      byte[] FontData;
      int NumGlyphs;
      int NumHMtx;
      uint val;
      int i;

      FontData = FontFile[idx].FontData;
      FontDataSize = FontFile[idx].FontDataSize;
      TablePos = GetFontTablePtr(FontData, "maxp", out FontDataSize);
      // The glyph count sits 4 bytes into maxp, and the number of horizontal metrics sits 34 bytes
      // into hhea. Both are standard TrueType field positions.
      pos = TablePos + 4;
      NumGlyphs = (int)pc.MakeUshort(FontData, ref pos);
      NumGlyphs = FixShort((ushort)NumGlyphs);
      TablePos = GetFontTablePtr(FontData, "hhea", out FontDataSize);
      pos = TablePos + 34;
      NumHMtx = pc.MakeUshort(FontData, ref pos);
      NumHMtx = FixShort((ushort)NumHMtx);
      TablePos = GetFontTablePtr(FontData, "hmtx", out FontDataSize);
      for (i = 0; i < count; i++)
        {
        ushort Gidx;
        Gidx = glf[i];
        if (Gidx >= NumGlyphs)
          {
          pGlyphWidth[i] = -1;
          continue;
          }
        int k;
        k = Gidx;
        // Following the TrueType rule, glyphs past the last full metric entry reuse the advance of
        // that last entry. For example, with NumHMtx 3 and glyph 7, k becomes 2 and the entry is
        // read at TablePos + 8.
        if (k >= NumHMtx) k = NumHMtx - 1;
        pos = TablePos + 4 * k;
        val = pc.MakeUint(FontData, ref pos);
        // Each hmtx entry is 4 bytes: a 16-bit advance width followed by a 16-bit side bearing.
        // Shifting the fixed-up 32-bit value right by 16 keeps only the advance.
        val = FixLong(val) >> 16;
        // With ReverseOrder, widths are stored from the end of the array, for callers that pass
        // glyphs in the opposite order to the one in which they want the widths.
        if (ReverseOrder) pGlyphWidth[count - 1 - i] = (int)val;
        else pGlyphWidth[i] = (int)val;
        }
      return true;
      }

    #endregion

    #region GetLogBrush()

    /// <summary>
    /// Describes the brush that is current for output. Stock and null indices map to fixed colours
    /// or styles, indices into HandleTable use the recorded style and colour, and anything else is
    /// read back from the metafile DC. IsNullBrush is true for a null brush and for any style other
    /// than solid.
    /// </summary>
    internal pc.LOGBRUSH GetLogBrush(
      out bool IsNullBrush)
    {
      pc.LOGBRUSH LogBrush;
      pc.LOGBRUSH64 LogBrush64;
      IsNullBrush = false;
      LogBrush = new pc.LOGBRUSH();
      LogBrush64 = new pc.LOGBRUSH64();
      LogBrush.lbStyle = 0; // BS_SOLID
      // 0x80000000 is the stock-object flag with no further bits set, and it is treated as the
      // white brush, in the same way IsBrushHandleIdx counts the stock range.
      if (CurBrushIdx == 0x80000000) // white brush
        LogBrush.lbColor = 0x00FFFFFF;
      else
        if (CurBrushIdx == IDX_LTGRAY_BRUSH) // light-Gray brush
        LogBrush.lbColor = 0x00C0C0C0;
      else
            if (CurBrushIdx == IDX_GRAY_BRUSH) // gray brush
        LogBrush.lbColor = 0x00808080;
      else
                if (CurBrushIdx == IDX_DKGRAY_BRUSH) // dark-Gray brush
        LogBrush.lbColor = 0x00A9A9A9;
      else
                    if (CurBrushIdx == IDX_BLACK_BRUSH) // black brush
        LogBrush.lbColor = 0x00000000;
      else
                        if (CurBrushIdx == IDX_NULL_BRUSH) // null brush
        LogBrush.lbStyle = 1; // BS_HOLLOW
      else
                            if (CurBrushIdx < HandleTableSize &&
        HandleTable[CurBrushIdx].InUse)
        //  Is It proper brush handle?
        {
        LogBrush.lbStyle = HandleTable[CurBrushIdx].style;
        LogBrush.lbColor = (uint)HandleTable[CurBrushIdx].color;
        }
      else
        {
        IntPtr OldBrush; // old Brush (selected)
        hMetaDC = GetMetaDC();
        // Selecting a stock brush is the only way to learn which brush is currently selected,
        // because SelectObject hands back the previous one. That brush is selected again at the
        // end, so the DC state is unchanged.
        OldBrush = SelectObject(hMetaDC, Win32.GetStockObject(4/*BLACK_BRUSH*/));
        if (OldBrush == Win32.GetStockObject(5/*NULL_BRUSH*/))
          IsNullBrush = true;
        // select it (it will select the new brush and return
        // the handle of the old one)

        // Attempt To Get a LOGBRUSH !!!
        if (Win32.GetObject(OldBrush, Marshal.SizeOf(LogBrush64), out LogBrush64) ==
          Marshal.SizeOf(LogBrush64))
          //  Sizes Match, So Copy...
          {
          LogBrush.lbStyle = LogBrush64.lbStyle;
          LogBrush.lbColor = LogBrush64.lbColor;
          LogBrush.lbHatch = (int)LogBrush64.lbHatch;
          }
        else
          Win32.GetObject(OldBrush, Marshal.SizeOf(LogBrush), out LogBrush);
        SelectObject(hMetaDC, OldBrush);        
        }
      if (LogBrush.lbStyle == 1) // BS_HOLLOW
        IsNullBrush = true;
      if (LogBrush.lbStyle == 1)
        IsNullBrush = true;
      // Any non-solid style, hatched included, sets IsNullBrush, so callers fill only with solid
      // brushes.
      if (LogBrush.lbStyle != 0) // BS_SOLID
        IsNullBrush = true;
      return LogBrush;
      }
    #endregion

    #region GetLogFont()

    /// <summary>
    /// Reads the LOGFONT of the font currently selected into the metafile DC, using the same
    /// swap-in-a-stock-object-and-restore method as the brush and pen readers.
    /// </summary>
    internal LOGFONT GetLogFont()
      {
      LOGFONT LogFont = new LOGFONT();
      IntPtr OldFont;	// old font (selected)
      hMetaDC = GetMetaDC();
      OldFont = SelectObject(hMetaDC, Win32.GetStockObject(13/*SYSTEM_FONT*/));
      // select it (it will select the new font (if any) and return
      // the handle of the old one)
      Win32.GetObject(OldFont, Marshal.SizeOf(LogFont), out LogFont);
      SelectObject(hMetaDC, OldFont);
      return LogFont;
      }

    #endregion

    #region GetLogPen()/GetLogPen2()

    /// <summary>
    /// Same as GetLogPen2 for callers that do not need the end-cap and join bits.
    /// </summary>
    internal pc.LOGPEN GetLogPen(out bool IsNullPen)
    {
      int EndCapStyle, JoinStyle;
      return GetLogPen2(out IsNullPen, out EndCapStyle, out JoinStyle);
    }

    /// <summary>
    /// Reads the current pen from the metafile DC. A plain pen comes back as LOGPEN. Otherwise the
    /// pen is read as an EXTLOGPEN and turned into LOGPEN fields, with its end-cap and join bits
    /// returned separately (these are 0 for plain pens).
    /// </summary>
    internal pc.LOGPEN GetLogPen2(out bool IsNullPen,
      out int EndCapStyle, out int JoinStyle)
      {
      pc.LOGPEN LogPen;
      pc.EXTLOGPEN ExtLogPen;
      LogPen = new pc.LOGPEN();
      ExtLogPen = new pc.EXTLOGPEN();

      IntPtr OldPen;
      int ret;
      IsNullPen = false;
      hMetaDC = GetMetaDC();
      OldPen = SelectObject(hMetaDC, Win32.GetStockObject(7/*BLACK_PEN*/));
      if (OldPen == Win32.GetStockObject(8/*NULL_PEN*/))
        IsNullPen = true;
      // A first call with no buffer returns the size of the object. A size equal to LOGPEN's means
      // a plain pen, and any other size means an extended pen.
      ret = Win32.GetObject(OldPen, Marshal.SizeOf(LogPen), IntPtr.Zero);
      EndCapStyle = 0;
      JoinStyle = 0;
      if (ret == Marshal.SizeOf(LogPen))
        Win32.GetObject(OldPen, Marshal.SizeOf(LogPen), out LogPen);
      else
        {
        ret = Win32.GetObject(OldPen, Marshal.SizeOf(ExtLogPen), out ExtLogPen);
        uint width = ExtLogPen.elpWidth;
        int val = (int)width;
        LogPen.lopnWidthY = (int)width; // must overwrite
        LogPen.lopnWidthX = val; // must overwrite
        LogPen.lopnColor = ExtLogPen.elpColor;
        // Only the low four bits of the extended style carry the basic line style, which is what
        // lopnStyle expects. End-cap and join are taken out with their masks.
        LogPen.lopnStyle = ExtLogPen.elpPenStyle & 0x0F;
        EndCapStyle = (int)ExtLogPen.elpPenStyle & PS_ENDCAP_MASK;
        JoinStyle = (int)ExtLogPen.elpPenStyle & PS_JOIN_MASK;
        }

      // Zero-width (cosmetic) and one-unit pens both leave with lopnWidthX set to 1.
      if (LogPen.lopnWidthX == 0 || LogPen.lopnWidthX == 1)
        {
        OP_POINT[] pt = new OP_POINT[2];
        int diff;
        pt[0].x = pt[0].y = 0;
        pt[1].x = pt[1].y = 100;
        DPtoLP(pt, 2);
        diff = Math.Abs(pt[1].x - pt[0].x);
        LogPen.lopnWidthX = MulDiv(diff, 1, 100);
        // need 1 pixel only
        LogPen.lopnWidthX = 1;
        }
      // Puts the caller's pen back. Without this, the metafile replay would keep drawing with the
      // stock black pen.
      SelectObject(hMetaDC, OldPen);

      return LogPen;
      }

    #endregion

    #region GetMetaDC()

    /// <summary>
    /// Returns the cached metafile DC and asks MetaGr for its HDC only while none is cached. While
    /// PdcDrawMetafile runs, hMetaDC already holds its memory DC, so that DC is returned.
    /// </summary>
    internal IntPtr GetMetaDC()
      {
      if (False(hMetaDC))
        hMetaDC = MetaGr.GetHdc();
      return hMetaDC;
      }

    #endregion

    #region GetTextAlign()

    internal int GetTextAlign()
      {
      hMetaDC = GetMetaDC();
      return (int)Win32.GetTextAlign(hMetaDC);
      }

    #endregion

    #region GetTextColor()

    internal uint GetTextColor()
      {
      hMetaDC = GetMetaDC();
      return (uint)Win32.GetTextColor(hMetaDC);
      }

    #endregion

    #region GetTextExtentPoint()

    internal void GetTextExtentPoint(ushort[] ptr, int len, out SIZE size)
      {
      hMetaDC = GetMetaDC();
      Win32.GetTextExtentPoint(hMetaDC, ptr, len, out size);
      }

    #endregion

    #region GetTextFace()

    /// <summary>
    /// GetTextFace writes at most 33 characters into the buffer. The string keeps only as many
    /// characters as the call reports, and a return of 0 gives an empty string.
    /// </summary>
    internal string GetTextFace()
      {
      char[] ptr;
      hMetaDC = GetMetaDC();
      ptr = new char[33];
      return (new string(ptr, 0, Win32.GetTextFace(hMetaDC, 33, ptr)));
      }

    #endregion

    #region GetTextMetric()

    internal TEXTMETRIC GetTextMetric()
      {
      TEXTMETRIC GdiTextMetrics;
      GdiTextMetrics = new TEXTMETRIC();
      hMetaDC = GetMetaDC();
      Win32.GetTextMetrics(hMetaDC, out GdiTextMetrics);
      return GdiTextMetrics;
      }

    #endregion

    #region GetUnicodeFontFile()

    /// <summary>
    /// Returns the FontFile index of a font whose data can render str, or -1. It tries, in order: a
    /// loaded file already tied to ExtFontId, the font selected into the current DC, any loaded
    /// file that validates, and then every installed font over up to two passes. IsCurFont is set
    /// only when the current DC font supplied the data.
    /// </summary>
    internal int GetUnicodeFontFile(
      ushort[] str, int StrSize,
      out bool IsCurFont,
      bool IsAllLower,
      bool IsGlyphIndex)
      {
      int i, j;
      pc.ClsEnumFonts EnumFont;
      int FontDataSize;
      IntPtr myDC;
      byte[] FontData;
      int idx;

      IsCurFont = false;

      EnumFont = new pc.ClsEnumFonts();
      FontDataSize = 0;
      // get current device context
      myDC = hMetaDC;

      byte[] NameBuff;
      NameBuff = new byte[256];

      // Reuse is skipped in multi-document mode or when no external font id is set. A match also
      // has to pass ValidateFontData for this exact string.
      if (!PropMultiDoc && ExtFontId >= 0)
        {
        for (i = 0; i < TotalFontFiles; i++)
          {
          for (j = 0; j < FontFile[i].TotalExtFonts; j++)
            {
            if (FontFile[i].ExtFont[j] == ExtFontId &&
                ValidateFontData(myDC,
                FontFile[i].FontData,
                FontFile[i].FontDataSize, str, StrSize,
                FontFile[i].LowGlyphs))
              return i;
            }
          }
        }
      LOGFONT LogFont;
      LogFont = GetLogFont();

      bool IsOpenType = IsOTF(myDC);

      // The font selected into the current DC is tried first. On success it becomes a new FontFile
      // entry flagged with whether it lacks a glyf table.
      FontData = PdcGetFontData(myDC, str, StrSize,
        out FontDataSize, LogFont, NameBuff, IsGlyphIndex);
      if (FontData != null)
        {
        idx = AddToFontFileTable(FontData, FontDataSize, LogFont, NameBuff);
        FontFile[idx].IsOpenType = IsOpenType;
        IsCurFont = true;
        return (idx);
        }

      // Is it OpenType Font?
      if (IsOpenType && IsAllLower == false)
        return -1;

      // search matched font if any...
      if (IsAllLower == false)
        for (i = 0; i < TotalFontFiles; i++)
        {
          if (ValidateFontData(myDC,
            FontFile[i].FontData,
            FontFile[i].FontDataSize, str, StrSize,
            FontFile[i].LowGlyphs) == true)
            return (i);
        }
      FontDataSize = 0;
      // Attempt to Get Unicode Font...
      // First, get a new device context & select unicode font

      IntPtr memDC;
      // Installed fonts are tested on a separate screen DC, so the metafile DC keeps its selected
      // font. The DC is released once at the end, whether or not a font was found.
      memDC = Win32.GetDC(IntPtr.Zero);
      idx = -1;
      //  Initialize Font Enumeration Structure
      OurEnumFonts(EnumFont);
      int Pass = 0;
      byte Charset = (byte)LogFont.lfCharSet; 
      while (true)
        {
        for (i = 0; i < EnumFont.TotalLogFonts; i++)
          {
          byte fCharset =EnumFont.pLogFont[i].lfCharSet;
          bool OkForIndian = false;
          // On the second pass a font reported with charset 1 is treated as charset 0, and Charset
          // is also 0 then, so more fonts qualify.
          if (Pass > 0 && fCharset == 1) // DEFAULT_CHARSET
            fCharset = 0; // ANSI_CHARSET
          if (IsIndianChar((char)str[0]) && strcmpi(EnumFont.pLogFont[i].lfFaceName, "Vrinda") == 0)
          	OkForIndian = false;          	
          // if effective LogFont was TrueType and Charset changed, undergo
          // or it was substituted by another font's name we undergo
          if (OkForIndian && fCharset != Charset &&
            LogFont.lfFaceName != EnumFont.pLogFont[i].lfFaceName)
            continue;
          // Don't get it for unicode chars as this font can be broken (common in Windows 2K)
          if (IsIndianChar((char)str[0]) && strcmpi(EnumFont.pLogFont[i].lfFaceName, "Arial Unicode MS") == 0)
           continue;
          IntPtr CurFont; // current font
          IntPtr OldFont; // old font                            
          // Each candidate font is created, selected only long enough to pull its data, and then
          // deselected and deleted, so no GDI font objects are left behind.
          CurFont = Win32.CreateFontIndirect(ref EnumFont.pLogFont[i]);
          if (CurFont == IntPtr.Zero) continue;
          OldFont = Win32.SelectObject(memDC, CurFont);
          FontData = PdcGetFontData(memDC, str, StrSize,
            out FontDataSize, EnumFont.pLogFont[i], NameBuff, false);
          Win32.SelectObject(memDC, OldFont);
          Win32.DeleteObject(CurFont);
          if (FontData != null)
            {
            idx = AddToFontFileTable(FontData, FontDataSize,
            EnumFont.pLogFont[i], NameBuff);
            break; // Found
            }
          }
        // The search stops after the second pass. After the first pass it also stops when
        // IsAllLower is set and Charset is 2 or less.
        if (idx >= 0) break; // we have Found it
        if (Pass != 0) break; // Let's don't do 3rd pass
        if (Charset <= 2 && IsAllLower != false) break;
          // We have Done All !!! in a good manner! (but font was not found)
        Charset = (byte)0; // as LatinChar & SymbolChar is lower case
        Pass++;
        }
      // Only a font found by enumeration reaches this point, because the earlier branches return
      // directly. Every code unit of str is then recorded against it in the character table.
      if (idx >= 0)
        {
        for (int x = 0; x < StrSize; x++)
          AddToCharTable(idx, str[x]);
        }
      Win32.ReleaseDC(IntPtr.Zero, memDC);
      return (idx);
      }

    #endregion

    #region GetWorldTransform()

    /// <summary>
    /// Reads the metafile DC's world transform. A fresh XFORM is passed as the out target.
    /// </summary>
    internal XFORM GetWorldTransform()
      {
      XFORM lpXform;
      lpXform = new XFORM();
      hMetaDC = GetMetaDC();
      Win32.GetWorldTransform(hMetaDC, out lpXform);
      return lpXform;
      }

    #endregion

    #region IsArabicChar()

    /// <summary>
    /// True for U+0600 to U+06FF and U+0750 to U+076D.
    /// </summary>
    internal bool IsArabicChar(char InChr)
      {
      ushort UChar = (ushort)InChr;
      // Arabic and Arabic Supplement
      if ((UChar >= 0x600 && UChar <= 0x6FF) ||
        (UChar >= 0x750 && UChar <= 0x76D))
        return true;
      return false;
      }

    #endregion

    #region IsBrushHandleIdx()

    /// <summary>
    /// Indices from 0x80000000 up to IDX_NULL_BRUSH are the stock brushes. Other indices with the
    /// stock flag are not brushes. Plain indices must point at an in-use HandleTable entry that is
    /// marked as a brush.
    /// </summary>
    internal bool IsBrushHandleIdx(uint idx)
      {
      if (idx >= 0x80000000 && idx <= IDX_NULL_BRUSH) return true;
      if (True(idx & (0x80000000/*StockObj Flag*/))) return false;
      return ((idx < HandleTableSize && HandleTable[idx].InUse) &&
        HandleTable[idx].IsBrush);
      }

    #endregion

    #region IsImplementedRop()/IsIndianChar()

    /// <summary>
    /// Only these three raster operations are reported as supported. Callers treat any other
    /// operation as not implemented.
    /// </summary>
    internal bool IsImplementedRop(int rop)
      {
      if (rop == SRCCOPY || rop == SRCAND || rop == SRCPAINT)
        return true;
      return false;
      }

    /// <summary>
    /// Despite its name, this also returns true for the Sinhala and Thai blocks. Each clause is one
    /// inclusive UTF-16 range.
    /// </summary>
    internal bool IsIndianChar(char UChar)
      {
      return ((UChar >= 0x900 && UChar <= 0x97F) || // Devanagari
        (UChar >= 0xB80 && UChar <= 0xBFF) || // Tamil
        (UChar >= 0xC82 && UChar <= 0xCEF) || // kannada 
        (UChar >= 0xC01 && UChar <= 0xC6F) || // Telugu 
        (UChar >= 0xD02 && UChar <= 0xD83) || // Malayalam
        (UChar >= 0xD82 && UChar <= 0xDF4) || // Sinhala
        (UChar >= 0x981 && UChar <= 0x9FB) || // Bangla 
        (UChar >= 0xA81 && UChar <= 0xAF1) || // Gujarati
        (UChar >= 0xA01 && UChar <= 0xA75) || // Gurmukhi
        (UChar >= 0xB01 && UChar <= 0xB77) || // Oriya
        (UChar >= 0xE01 && UChar <= 0xE3A) || // Thai
        (UChar >= 0xE3F && UChar <= 0xE5B)); // Thai
      }

    #endregion

    #region IsOTF()

    /// <summary>
    /// GetFontData returns 0xFFFFFFFF (GDI_ERROR) when the selected font has no table with the
    /// given tag. A font without a glyf table therefore counts as OpenType, meaning it has CFF
    /// outlines.
    /// </summary>
    internal bool IsOTF(IntPtr hDC)
      {
      return (Win32.GetFontData(hDC, MakeTableName("glyf"), 0, IntPtr.Zero, 0) == 0xFFFFFFFF);
      }

    #endregion

    #region IsRtlChar()

    internal bool IsRtlChar(char InChr)
      {
      ushort UChar = InChr;
      return ((UChar >= 0x600 && UChar <= 0x6FF) || // first ps arabic
        (UChar >= 0x750 && UChar <= 0x76D) || // second ps arabic 
        (UChar >= 0x591 && UChar <= 0x5C7) || // hebrew
        (UChar >= 0x5d0 && UChar <= 0x5EA) || // hebrew
        (UChar >= 0x5F0 && UChar <= 0x5F4)); // hebrew   
      }

    #endregion

    #region LogPrintf()/LPtoDP()

    public bool LogPrintf(params object[] msg)
    {
      return misc.LogPrintf(msg);
    }

    internal bool LPtoDP(OP_POINT[] pt, int count)
      {
      hMetaDC = GetMetaDC();
      return Win32.LPtoDP(hMetaDC, pt, count);
      }

    #endregion

    #region MakeAlphaPictId()/MakeTableName()

    /// <summary>
    /// Returns a picture id for an 8-bit alpha mask. An existing alpha-channel picture with
    /// identical bytes is reused. Otherwise the bytes are compressed, kept and appended as a new
    /// ClsPdfPict, with the pict array grown as needed. Returns -1 when growing fails.
    /// </summary>
    internal int MakeAlphaPictId(byte[] pMem,
      int count, int width, int height)
      {
      int k;
      int PictId = -1;
      int len;
      // If The Memory Block Is The Same As One Of The Alpha Channel Pictures, 
      // We Need Not Add Another One
      for (k = 0; k < TotalPicts; k++)
        {
        int i;
        // Only entries marked as alpha channels, with raw memory and no palette, are compared.
        // Comparing the sizes first avoids scanning blocks that cannot match.
        if (pict[k].pMemSize == count && pict[k].pMem != null &&
          pict[k].pColor == null && pict[k].IsAlphaChannel == true)
          {
          for (i = 0; i < count; i++)
            {
            // check for each Byte Of The Memory - Quite slow but Works
            if (pict[k].pMem[i] != pMem[i])
              break;
            } // for (i = 0; i < count; i++)
          if (i == count)
            return (k); // Same Block Of Memory => same Picture Id
          } // if (pict[k].pMemSize == count...
        } // for (k = 0; k < TotalPicts; k++)

      byte[] buff = SsDeflate(pMem, count, out len, true);
      if (TotalPicts >= MaxPicts)
        {
        // The pict array grows by about a quarter. When that adds nothing, as with MaxPicts 0, it
        // grows to TotalPicts + 10. One extra slot is always allocated.
        int newsize = MulDiv(MaxPicts, 5, 4); // increase 25% each time
        if (newsize <= TotalPicts) newsize = TotalPicts + 10;
        if (pict == null)
          // rarely TotalPicts = 0
          pict = new pc.ClsPdfPict[newsize + 1];
        else
          pict = ReAlloc(pict, newsize + 1);

        if (pict == null)
          {
          // Not EnoughMemory
          PrintError(23, "MakeAlphaPictId");
          return (-1);
          }
        MaxPicts = newsize;
        }

      pict[TotalPicts] = new pc.ClsPdfPict();
      pict[TotalPicts].pStream = buff;
      pict[TotalPicts].len = len;
      // The uncompressed bytes are kept alongside the compressed stream, so that later calls can
      // do the byte-by-byte duplicate check above.
      pict[TotalPicts].pMem = pMem;
      pict[TotalPicts].pMemSize = count;
      pict[TotalPicts].width = width;
      pict[TotalPicts].height = height;
      pict[TotalPicts].BitCount = 8;
      pict[TotalPicts].TerPict = -1; // use -1 as false
      pict[TotalPicts].SubPict = -1; // use -1 as false
      pict[TotalPicts].IsXparent = false;
      pict[TotalPicts].XparentColor = 0;
      pict[TotalPicts].HasAlphaChannel = false;
      pict[TotalPicts].AlphaPictId = -1; // no AlphaChannel 
      pict[TotalPicts].IsAlphaChannel = true; // alphachannel
      pict[TotalPicts].IsJpeg = false;
      pict[TotalPicts].pColor = null;
      pict[TotalPicts].obj = -1; // use -1 as false
      PictId = TotalPicts;
      TotalPicts++;
      return (PictId);
      }

    /// <summary>
    /// Packs a four-character table tag in the DWORD byte order GetFontData expects, with the first
    /// character in the lowest byte. For example, "glyf" gives 0x66796C67. The string must have at
    /// least four characters.
    /// </summary>
    internal uint /*DWORD */ MakeTableName(string x)
      {
      uint ret;
      ret = (uint)x[3] << 24 | (uint)x[2] << 16 | (uint)x[1] << 8 | x[0];
      return ret;
      }

    #endregion

    #region MetaLogToWorldX(), MetaLogToWorldY()

    // convert Logical To World Xo-ordinate
    internal int MetaLogToWorldX(int val)
      {
      // Divides by the horizontal scale of the world transform only, ignoring rotation and shear.
      // For example, with eM11 = 2, 100 becomes 50.
      XFORM lpXform;
      lpXform = GetWorldTransform();
      val = (int)(val / lpXform.eM11);
      return val;
      }

    // convert Logical To World Yo-rdinate
    internal int MetaLogToWorldY(int val)
      {
      // Same as MetaLogToWorldX, but uses the vertical scale eM22.
      XFORM lpXform;
      lpXform = GetWorldTransform();
      val = (int)(val / lpXform.eM22);
      return val;
      }

    #endregion

    #region OurEnumFonts()/OurPrintf()

    /// <summary>
    /// Appends a LOGFONT for every installed font family to pFont, using a 12-point instance of
    /// each family. Families that cannot be built with the default style are skipped. Existing
    /// entries are kept, so callers pass a fresh ClsEnumFonts.
    /// </summary>
    internal bool OurEnumFonts(pc.ClsEnumFonts pFont)
      {
      foreach (FontFamily fontFamily in FontFamily.Families)
        {
        System.Drawing.Font font;
        string Name = fontFamily.Name;
        try
          {
          font = new System.Drawing.Font(new FontFamily(Name), 12);
          }
        catch (Exception)
          {
          continue;
          }
        IntPtr hFnt = font.ToHfont();
        if (hFnt != IntPtr.Zero)
          {
          LOGFONT LogFont;
          int ret;
          // The first GetObject call with no buffer returns the size of the LOGFONT. The second
          // call copies the LOGFONT only when that size is not zero.
          ret = Win32.GetObject(hFnt, 0, IntPtr.Zero);
          if (ret != 0 && Win32.GetObject(hFnt, ret, out LogFont) != 0)
            {
            if (pFont.TotalLogFonts >= pFont.MaxLogFonts)
              {
              // The array grows by 50 entries at a time, with one spare slot, and is allocated new
              // when it is empty.
              int newsize = pFont.TotalLogFonts + 50;
              if (pFont.pLogFont == null || pFont.MaxLogFonts == 0)
                pFont.pLogFont = new LOGFONT[newsize + 1];
              else
                pFont.pLogFont = ReAlloc(pFont.pLogFont, newsize + 1);
              pFont.MaxLogFonts = newsize;
              }
            pFont.pLogFont[pFont.TotalLogFonts] = new LOGFONT();
            pFont.pLogFont[pFont.TotalLogFonts] = LogFont;
            pFont.TotalLogFonts++;
            } // if(pFont.TotalLogFonts<MAX_FONTS)
          } // if(hfnt)
        // The HFONT from ToHfont and the managed Font are both released for every family, whether
        // or not its LOGFONT was stored.
        DeleteObject(hFnt);
        font.Dispose();
        }
      return true;
      }

    public bool OurPrintf(params object[] msg)
    {
      return misc.OurPrintf(msg);
    }

    #endregion

    #region PdcDrawMetafile()/PdcDrawWebHpnMetafile()

    /// <summary>
    /// Replays mfile into PDF output. It saves and resets the current scale, opens a graphics state
    /// with "q", and sizes a memory bitmap from the page size and the metafile's DPI. It then
    /// enumerates every record through EnhMetafileProc against that bitmap's DC, tears down the GDI
    /// objects, and closes the state.
    /// </summary>
    public bool PdcDrawMetafile(Metafile mfile, int ResX, int ResY)
      {
      pc.ClsPdfOut pP;
      pP = pPdf;
      metafile = mfile;
      MetafileHeader meta_hdr = metafile.GetMetafileHeader();
      MetaDevResX = meta_hdr.DpiX;
      MetaDevResY = meta_hdr.DpiY;

      WinExtX = ResX;
      WinExtY = ResY;
      // The matrix is written out before the scale is saved into MetaSx/MetaSy and reset to 1, so
      // records replayed afterwards start from unit scale.
      WriteMatrix = true;	// force writing
      DoWriteMatrix();
      MetaSx = CurSx;
      MetaSy = CurSy;
      CurSx = 1;
      CurSy = 1;
      WritePdfText(pP, "q ", true);
      PushState();
      RecNo = 0;
      // remember these settings
      MetaLogResX = ResX;
      MetaLogResY = ResY;
      // PageWidth and PageHeight are in twips (1440 per inch). For example, 12240 twips at 96 DPI
      // gives a 816-pixel bitmap.
      int w = (int)((PageWidth * meta_hdr.DpiX) / 1440);
      int h = (int)((PageHeight * meta_hdr.DpiY) / 1440);
      if (InWebHpn)
        {
        // In web mode the bitmap matches the destination area, converted from screen DPI to the
        // metafile's DPI.
        h = (int)(WebDestHeight * meta_hdr.DpiY / ScrResY);
        w = (int)(WebDestWidth * meta_hdr.DpiX / ScrResX);
        }
      // hMetaDC is set before enumeration, so GetMetaDC returns this memory DC while records are
      // replayed.
      hMetaDC = Win32.CreateCompatibleDC(hRefDC);
      IntPtr oBmp;
      IntPtr nBmp;
      nBmp = Win32.CreateCompatibleBitmap(hRefDC, w, h);
      oBmp = Win32.SelectObject(hMetaDC, nBmp);
      MetaGr = System.Drawing.Graphics.FromHdc(hMetaDC);
      {
      var callback = new System.Drawing.Graphics.EnumerateMetafileProc(EnhMetafileProc);
      MetaGr.EnumerateMetafile(metafile, new Rectangle(0, 0, w, h), callback);
      }
      // The Graphics wrapper is disposed before the original bitmap is selected back and the DC is
      // deleted, and the DC is not deleted while MetaGr still uses it.
      MetaGr.Dispose();
      Win32.SelectObject(hMetaDC, oBmp);
      Win32.DeleteObject(nBmp);
      Win32.DeleteDC(hMetaDC);
      // "Q" is written only when a saved state remains, so it pairs with the "q" above only if the
      // replay left the stack non-empty.
      if (pP.StateCount > 0)
        {
        WritePdfText(pP, "Q ", true);
        PopState();
        }
      return true;
      }

    /// <summary>
    /// Sets up band-wise output when InWeb is true. It stores the band limits used to filter
    /// records, resets the writer's drawing state, emits a "cm" matrix that maps screen pixels to
    /// PDF points at the destination position, and starts with a one-entry handle table. It then
    /// replays through PdcDrawMetafile and closes every state still open.
    /// </summary>
    public bool PdcDrawWebHpnMetafile(Metafile mfile,
      int ResX, int ResY, bool InWeb,
      bool FilterRecords, // whether filter out Statements depends of RecY
      int BandNo, int PageBandNo, Int16[] RecY,
      int RecCount, // # of records in RecY
      int DestX, int DestY, int DestWidth, int DestHeight,
      int BandWidth, // width of this band
      int BandHeight, // height of this band 
      int StripHeight, // dx + dy : because pages can overlap
      int HExtra) // this amount will also be exported
      {
      pc.ClsPdfOut pP;
      pP = pPdf;
      InWebHpn = InWeb;
      FilterHpnRecords = FilterRecords;
      if (InWebHpn)
        {
        WebRecY = RecY;
        WebRecCount = RecCount;
        WebBandWidth = BandWidth;
        WebBandHeight = BandHeight;
        // Records below BandHeight minus StripHeight lie in the overlap shared with the next band.
        WebBandLimitHeight = BandHeight - StripHeight;
        WebExtraWidth = HExtra;
        WebDestWidth = DestWidth;
        WebDestHeight = DestHeight;
        WebPageBandNo = PageBandNo;
        WebBandNo = BandNo;
        pP.StreamType = 1;
        WriteMatrix = false;
        pP.StateCount = 0;
        pP.indents = 8;
        ObjContent = 0;
        CurSx = 1;
        CurSy = 1;
        CurTx = 0;
        CurTy = 0;
        CurBrushIdx = IDX_NULL_BRUSH;
        CurMapMode = 1; // default TEXT map MODE 
        CurXm = new XFORM();
        CurXm.eM11 = CurXm.eM22 = 1;
        PathWritten = false;
        WritingPath = false;
        PathEndWritten = false;
        WritePdfText(pP, "q ", false);
        PushState();
        // identity vport & win mapping to get correct coordinates
        WinOrgX = VpOrgX = 0;
        WinOrgY = VpOrgY = 0;
        WinExtX = VpExtX = ScrResX; // default is 1:1 scaling
        WinExtY = VpExtY = ScrResY; // default is 1:1 scaling
        // Moving Window Coordinates to Appropiate One
        PageTx = DestX * 72.0f / ScrResX;
        PageTy = PageHeight / 20.0f - DestY * 72.0f / ScrResY;
        PageSx = +72.0f / ScrResX;
        PageSy = +72.0f / ScrResY;

        string str;
        str = FloatToStr(PageSx); // horz scale factor
        str += " 0 0 ";
        str += FloatToStr(PageSy);
        str += " " + FloatToStr(PageTx) + " " + FloatToStr(PageTy);
        str += " cm ";
        WritePdfText(pP, str, true);
        WritePdfText(pP, "q ", false);
        PushState();
        HandleTableSize = 1;
        HandleTable = new pc.StrHandleTable[HandleTableSize];
        HandleTable[0] = new pc.StrHandleTable();
        } // if(InWeb)
      bool ret;
      ret = PdcDrawMetafile(mfile, ResX, ResY);
      // write Q for each Q left unwritten (due to selected Statement being ignored)
      for (int i = 0; i < pP.StateCount; i++)
        WritePdfText(pP, "Q", true);
      pP.StateCount = 0;
      InWebHpn = false;
      return ret;
      }

    #endregion

    #region PdcEndDoc()

    /// <summary>
    /// Ends the document without returning the output in a buffer.
    /// </summary>
    public bool PdcEndDoc()
      {
      byte[] dummyBuff;
      string dummyStrBuff;
      return PdcEndDoc(false, out dummyBuff, false, out dummyStrBuff);
      }

    /// <summary>
    /// Ends the document and returns the output as a string.
    /// </summary>
    public bool PdcEndDoc(out string buffer)
      {
      byte[] buff;
      return PdcEndDoc(false, out buff, true, out buffer);
      }

    /// <summary>
    /// Ends the document and returns the output as bytes.
    /// </summary>
    public bool PdcEndDoc(out byte[] buffer)
      {
      string str;
      return PdcEndDoc(true, out buffer, false, out str);
      }

    #endregion
  }
}
