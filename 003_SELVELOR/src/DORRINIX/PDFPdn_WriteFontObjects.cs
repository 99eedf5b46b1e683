/*
 * Writes every PDF object for one entry of the font table and returns the number of its top-level
 * font dictionary, or -1 when the GDI font cannot be created. A copy of the entry's LOGFONT is
 * made 1000 units high and selected into hDC, so GDI metrics come out in PDF text-space units.
 * Simple fonts get a Widths array object. Unicode fonts with a font file get one FontFile2 stream
 * plus a CMap, with the stream's number cached in FontFile. Then the descriptor, the CIDFont
 * (Unicode only) and the font dictionary are written in that order, each referring back to earlier
 * numbers.
 */
using System;
using System.Text;
using pc = DORRINIX.COp;

namespace DORRINIX
{
  public partial class PDFPdn : CFct
  {
    //=====================================================
    // WriteFontObjects
    //=====================================================
    private int WriteFontObjects(int idx,IntPtr hDC)
    {
      ClsPdfOut p=this.pPdf;
      int NewObj=0;
      int i,j;
      string line;
      string line0;

      // Widths start at code 30, so the array covers codes 30 to 255 (226 entries), matching
      // /FirstChar and /LastChar below.
      int BASE_CHAR=30;      
      int FirstChar=BASE_CHAR;

      int WidthObj=0;
      int FontObj=0;
      int FontFileObj=0;
      int CMapObj=0;
      int CIDSetObj=0;

      int[] CharWidths = new int[256];
      int MaxWidth=0;

      bool compress=true;
      bool FontFileEx=false;
      byte[] lpFontData=null;
      int FontDataSize=0;
      
      TEXTMETRIC tm;      

      LOGFONT font_to_print= font[idx].lFont;
      bool IsUnicodeFont= font[idx].IsUnicode;

      // A negative lfHeight asks GDI for a character height of 1000, giving widths and metrics per
      // 1000 em units.
      font_to_print.lfHeight=-1000;
      font_to_print.lfWidth=0;

      IntPtr LastFont=IntPtr.Zero;
      IntPtr NewFont = CreateFontIndirect(ref font_to_print);
      if (NewFont==IntPtr.Zero)
        return -1;

      LastFont=SelectObject(hDC,NewFont);

      Win32.GetTextMetrics(hDC,out tm);
      // All 256 widths are fetched, but only codes from FirstChar upward are written.
      Win32.GetCharWidth(hDC,0,255,CharWidths);
      if(!IsUnicodeFont)
      { // Width Array      
        WidthObj=this.BeginPdfObject();
        WritePdfText(p,"[ ",false);
        i=FirstChar;
        j=0;
        while (i<=255)
        {
          line=String.Format("{0} ",CharWidths[i]);
          // j counts entries on the current line. The first line ends after 31 widths (j 0 to 30);
          // each later line holds 30 widths (j 1 to 30).
          WritePdfText(p,line,j==BASE_CHAR);
          if (j==BASE_CHAR)
            j=0;
          // MaxWidth becomes the right edge of /FontBBox for simple fonts.
          if (CharWidths[i]>MaxWidth)
            MaxWidth=CharWidths[i];

          i++;
          j++;
        }             
        WritePdfText(p,"] ",true);
        EndPdfObject();
      }

      // The loop drops spaces and the PDF delimiters ( ) [ ] < >. For each dropped char, j--
      // cancels the j++ so the next kept char reuses that slot, and j ends as the kept-char count.
      char[] fname=new char[50];
      //remove space in font name
      for(i=0,j=0;i<font_to_print.lfFaceName.Length;i++,j++) 
      {
        char c=font_to_print.lfFaceName[i];
        switch(c) 
        {
          case ' ':                  
          case '(':                  
          case ')':
          case '[':  
          case ']':
          case '<':  
          case '>':  
            j--;
            break;
          default:
            fname[j]=c;
            break;
        }
      }
      string cookie_name=new string(fname,0,j);

      //add cookie to start of font name for unigram font. 
      if (IsUnicodeFont && font[idx].FontFileIdx>=0) 
      {              
        // Index letters: idx 28 gives i3 0 ('A'), i2 1 ('B') and remainder 2 ('C'). The name
        // becomes "AAAABC+" + name + "Unicode", a six-letter tag in the form PDF uses for subset
        // font names.
        string cookie="";
        int id=idx;
        cookie="AAA";
        int i3=id/(26*26);
        cookie+=new string((char)(0x41+i3),1);
        id-= i3*26*26;
        int i2=id/26;
        cookie+=new string((char)(0x41+i2),1);
        id -= i2*26;
        cookie_name=cookie + new string((char)(0x41+id),1)+ '+'+cookie_name+"Unicode";
      }

      //bold and italic
      if(font_to_print.lfWeight>FW_REGULAR)
        cookie_name+=",Bold";
      // Style suffixes go after the whole name, e.g. "AAAABC+FaceUnicode,Bold,Italic".
      if(True(font_to_print.lfItalic))
        cookie_name+=",Italic";

      if(IsUnicodeFont && font[idx].FontFileIdx>=0) 
      {
        int Fidx=font[idx].FontFileIdx;
        FontFileObj=FontFile[Fidx].ObjNbr;
        CMapObj=FontFile[Fidx].CMapObjNbr;
        // An ObjNbr below 0 means this font file has no stream yet; otherwise the stored stream
        // and CMap numbers are reused and nothing is re-embedded.
        if(FontFileObj<0) {
          //compress font file
          if (!FontFile[Fidx].IsOpenType)
            CompressFontFile(Fidx);
          // Size and data are read after CompressFontFile, so non-OpenType files are embedded in
          // their processed form.
          FontDataSize = FontFile[Fidx].FontDataSize;
          lpFontData = FontFile[Fidx].FontData;
          FontFileEx = true;
        }
      }      

      if(FontFileEx) {
        // Each byte becomes two hex chars, so a line break every 5000 bytes means lines of 10000
        // chars.
        int LineChars=5000;
        int TotalChars=0;
        string strFilter="";        

        int Fidx=font[idx].FontFileIdx;

        p.StreamType=2;
        p.ResourceLen=0;
        p.indents=8;        

        if(compress) {
          int nLen=0;
          byte[] lpBitmapBits=SsDeflate(lpFontData,FontDataSize,out nLen,false);
          if(nLen>0)
          {
            p.pResource = new char[nLen];
            for(i=0;i<nLen;i++)
              p.pResource[i]=(char)lpBitmapBits[i];
            p.ResourceLen = nLen;
            strFilter = "FlateDecode";
          }
          else
            compress=false;
        }
        
        if(!compress) 
        {          
          // hex per font file
          for(i=0;i<FontDataSize;i++) 
          {
            if (TotalChars>=LineChars) 
            {
              FlushPdfLine(p);
              TotalChars=0;
            }
            byte by=lpFontData[i];
            PutPdfHexChar(p,(char)by); // 1 byte by 2 chars
            TotalChars++;
          }
          WritePdfText(p,">",true);
          strFilter="ASCIIHexDecode";
        }

        p.StreamType=0;
        p.indents=0;

        // The number is stored in FontFile so that later fonts sharing this file take the cached
        // branch.
        FontFileObj = BeginPdfObject();
        FontFile[Fidx].ObjNbr=FontFileObj;

        WritePdfText(p,"<<",false);
        // /Length1 is the raw font size, while /Length is the staged (possibly compressed) stream
        // length.
        line=String.Format("/Filter /{0} /Length {1} /Length1 {2}",strFilter,enc.AesLen(p.ResourceLen),FontDataSize);        
        WritePdfText(p,line,false);
        WritePdfText(p,">>",true);

        WritePdfTextCrLf(p,"stream",true);
        p.indents=0;

        if(encrypt && p.ResourceLen>0) 
        {
          if(DoAes)
          {            
            p.pResource=ReAlloc(p.pResource,p.ResourceLen+32+1);
          }
          enc.EncryptString(p.pResource,ref p.ResourceLen,FontFileObj,0);
        }
        
        FlushPdfResource(p);        
        WritePdfText(p,"\r\nendstream",true);
        EndPdfObject();

        // The CMap is written only together with a fresh font stream; its number feeds /ToUnicode.
        CMapObj=WriteCMapObject(Fidx,cookie_name);
      }

      if(PdfA || PdfA1b) 
      {                
        // A CIDSet object is written only in the PDF/A modes; a positive number adds /CIDSet to
        // the descriptor.
        CIDSetObj=WriteCIDSetObject(font[idx].FontFileIdx);
      }

      int FontDescObj=BeginPdfObject();
      
      WritePdfText(p,"<<",true);
      p.indents+=2;            
      WritePdfText(p,"/Type/FontDescriptor",true);
      WritePdfText(p,"/FontName/",false);
      WritePdfText(p,cookie_name,true);
      if(CIDSetObj>0)
      {
        line=String.Format("/CIDSet {0} 0 R ",CIDSetObj);        
        WritePdfText(p,line,true);
      }

      // /CapHeight reuses tmAscent. GDI reports descent as a positive distance, so it is negated
      // for PDF.
      line=String.Format("/Ascent {0}/CapHeight {1}/Descent {2}",tm.tmAscent,tm.tmAscent,-tm.tmDescent);      
      WritePdfText(p,line,true);

      // Flag bits: 1 FixedPitch, 4 Symbolic, 8 Serif, 32 NonSymbolic, 64 Italic. A non-symbol
      // italic face with no other bits gives 32|64 = 96.
      int Flags=0;
      if(font_to_print.lfCharSet==0x02) // SYMBOL_CHARSET
        Flags |= 4;// Symbolic
      else
        Flags |= 32; // NonSymbolic
      if(True(tm.tmItalic))
        Flags |= 64; // Italic
      if((tm.tmPitchAndFamily & 0x0F)==TMPF_FIXED_PITCH)
        Flags |= 1; //FixedPitch
      if((tm.tmPitchAndFamily & 0xF0)==0x40)
        Flags |= 8; // Serif

      line=String.Format("/Flags {0}",Flags);
      WritePdfText(p,line,true);
      // Unicode fonts use UNICHAR_DEF_WIDTH for the box width, since MaxWidth is measured only for
      // the simple-font Widths array.
      if(IsUnicodeFont) 
        line=String.Format("/FontBBox [{0} {1} {2} {3}]",0,-tm.tmDescent,UNICHAR_DEF_WIDTH,tm.tmAscent);
      else
        line=String.Format("/FontBBox [{0} {1} {2} {3}]",0,-tm.tmDescent,MaxWidth,tm.tmAscent);      
      WritePdfText(p,line,true);
      // Italic fonts get an angle of -10; /StemV is always 0.
      line=String.Format("/ItalicAngle {0}/StemV {1}",True(tm.tmItalic)?-10:0,0);      
      WritePdfText(p,line,true);
      // /FontFile2 appears only when a stream was just written or was cached earlier.
      if(FontFileObj>0)
      {
        line=String.Format("/FontFile2 {0} 0 R",FontFileObj);        
        WritePdfText(p,line,true);
      }
      p.indents-=2;
      WritePdfText(p,">>", true);
      EndPdfObject();

      //=============================================================
      //----- 8.4.3.3 CIDFont Dictionaries
      //=============================================================

      if (IsUnicodeFont) 
      {
        // CIDSetObj is reused here to hold the CIDFont's number; the descriptor has already
        // consumed the CIDSet reference.
        CIDSetObj=BeginPdfObject();

        WritePdfText(p,"<<",true);
        p.indents+=2;

        // With an Identity CIDToGIDMap, each CID is used directly as the glyph index in the
        // embedded file.
        string line2="/Type/Font/Subtype/CIDFontType2";
        line2+="/BaseFont/"+cookie_name+"/CIDToGIDMap/Identity";
        WritePdfText(p,line2,true);

        WritePdfText(p,"/CIDSystemInfo <</Registry ",false);
        // These strings are written with the CIDFont's own object number.
        WritePdfString("Adobe",true,CIDSetObj);
        WritePdfText(p,"/Ordering ",false);
        WritePdfString("Identity",true,CIDSetObj);
        WritePdfText(p," /Supplement 0>> ",true);

        line0=String.Format("/FontDescriptor {0} 0 R",FontDescObj);        
        WritePdfText(p,line0,true);

        if(PdfA || PdfA1b)
        {
          // list of number of glyph in font file, wo can use W array.
          int Fidx=font[idx].FontFileIdx;
          int glNbr=FontFile[Fidx].TotalGlyphs;
          UInt16[] glyph=FontFile[Fidx].glyph;
          int[] glWidth=null;
          
          // Glyphs not listed default to width 1100. Each listed glyph gets "gid [width]", with
          // its 2048-unit width scaled by MulDiv to UNICHAR_DEF_WIDTH units, so 1024 maps to half
          // of UNICHAR_DEF_WIDTH.
          WritePdfText(p,"/DW 1100",false);
          WritePdfText(p,"/W[",false);
          glWidth=new int[glNbr+1];
          GetGlyphWidth(Fidx, glyph, glNbr, glWidth, false);
          for(i=0;i<glNbr;i++)
          {
            line=String.Format("{0} [{1}] ",glyph[i],MulDiv(glWidth[i],UNICHAR_DEF_WIDTH,2048));
            WritePdfText(p,line,false);
          }
          WritePdfText(p,"]",true);
        }

        p.indents-=2;
        WritePdfText(p,">>",true);
        EndPdfObject();
      }

      // The top-level dictionary is the number the caller gets back.
      NewObj=BeginPdfObject();

      WritePdfText(p,"<<",true);
      p.indents+=2;
      line0="/Type/Font/Subtype/";
      if(IsUnicodeFont)
        line0+="Type0";
      else
        if(True(tm.tmPitchAndFamily & 0x0F & TMPF_TRUETYPE))
        line0+= "TrueType";
      else
        line0+= "Type1";

      // Unicode fonts use Identity-H two-byte codes; all others use WinAnsiEncoding.
      line0+="/BaseFont/"+cookie_name+"/Encoding"+(IsUnicodeFont?"/Identity-H":"/WinAnsiEncoding");

      WritePdfText(p,line0,true);
      if(IsUnicodeFont) 
      {
        line=String.Format("/DescendantFonts [{0} 0 R]",CIDSetObj);        
        WritePdfText(p,line,true);
        // /ToUnicode is written only when a CMap number is known.
        if(CMapObj>0) 
        {
          line=String.Format("/ToUnicode {0} 0 R",CMapObj);          
          WritePdfText(p,line,true);
        }
      }
      else
      {
        line=String.Format("/FirstChar {0}/LastChar {1}",FirstChar,255);
        WritePdfText(p,line,true);
        line=String.Format("/Widths {0} 0 R",WidthObj);
        WritePdfText(p,line,true);
        line=String.Format("/FontDescriptor {0} 0 R",FontDescObj);
        WritePdfText(p,line,true);
      }
      p.indents-=2;
      WritePdfText(p,">>",true);

      EndPdfObject();

      // The old font must be reselected before DeleteObject, because GDI does not delete an object
      // still selected into a DC.
      SelectObject(hDC,LastFont);
      DeleteObject(NewFont);

      return NewObj;
    }
  }
}
