/*
 * Runs the document lifecycle of a PDF writer. PdcStartDoc creates the output state in pPdf, sets
 * up encryption, writes the info and optional metadata objects, and reserves object numbers for
 * the resource dictionary and the page tree. Each page goes between PdcStartPage, which opens
 * graphics states and sets the page transform, and PdcEndPage, which closes them and writes the
 * content stream and the page object. PdcEndDoc then writes fonts, pictures, resources, the page
 * tree, encryption, the catalog, the xref table and the trailer. The result goes out through
 * PdcSave as a byte array, a string or a file.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using pc = DORRINIX.COp;

// *************************************************************
// PDFpdn routines for API:
//	PdcStartDoc, PdcEndDoc, PdcStartPage,  PdcEndPage, PdcNewTEDoc,
// 	PdcSaveFile, PdcGetData, PdcGetBytes, SetFlags
// *************************************************************

namespace DORRINIX
{
	/// <summary> PDFpdn class </summary>
	public partial class PDFPdn : CFct
	{
		/// <summary>
		/// Writes the deferred objects after the last page, then the xref table and trailer. When
		/// neither output flag is set, the result is saved to OutFile, and false is returned only
		/// if that save fails.
		/// </summary>
		internal bool PdcEndDoc(bool DoOutBytes, out byte[] OutBytes, bool DoOutStr, out string OutStr)
		{
			PDFPdn _this = this;
			string msg;
			int i;
			pc.ClsPdfOut pPdf = _this.pPdf;
				OutBytes = null;
				OutStr = null;

			// Write font objects
			IntPtr hDC =  Win32.GetDC(System.IntPtr.Zero);
			// Fonts need a screen DC for font data, so one DC is taken for the whole loop and
			// released after it. Each font's obj holds the object number used later in the /Font
			// dictionary.
			for(i = 0;i < _this.TotalFonts;i++)
				_this.font[i].obj = _this.WriteFontObjects(i, hDC);
			Win32.ReleaseDC( System.IntPtr.Zero, hDC);

			// Create picture objects
			for(i = 0;i < _this.TotalPicts;i++)
				_this.pict[i].obj = _this.WritePictObject(i);

			// Write Resource object here.
			_this.BeginPdfObject2(_this.ObjResource);
			_this.WritePdfText(pPdf,"<<", true);
			pPdf.indents += 2;

			_this.WritePdfText(pPdf,"/ProcSet [/PDF/Text/ImageC/ImageB]", true);

			// Write font dict
			_this.WritePdfText(pPdf,"/Font << ", false);
			pPdf.indents += 2;
			for(i = 0;i < _this.TotalFonts;i++)
			{
				msg = String.Format("/F{0} {1} 0 R", i, _this.font[i].obj);
				// The third argument is false only for the last entry, which is followed directly
				// by the closing ">>".
				_this.WritePdfText(pPdf, msg, (i < _this.TotalFonts - 1));
			}
			pPdf.indents -= 2;
			_this.WritePdfText(pPdf,">>", true);

			// Write picture dict
			_this.WritePdfText(pPdf,"/XObject << ", false);
			pPdf.indents += 2;
			for(i = 0;i < _this.TotalPicts;i++)
			{
				msg = String.Format("/img{0} {1} 0 R", i, _this.pict[i].obj);
				_this.WritePdfText(pPdf, msg, (i < _this.TotalPicts - 1));
			}
			pPdf.indents -= 2;
			_this.WritePdfText(pPdf,">>", true);

			// Both branches define the same five graphics-state names, so content streams that use
			// them stay valid. Under PDF/A-1b every blend mode is Normal, because PDF/A-1 allows
			// no other blend mode.
			if(_this.PdfA1b)
			{
				_this.WritePdfText(pPdf,"/ExtGState <</SRCAND  <</Type /ExtGState/BM/Normal>> ", false);
				_this.WritePdfText(pPdf,"/SSMULT  <</Type /ExtGState/BM/Normal>> ", false);
				_this.WritePdfText(pPdf,"/SSDIFF  <</Type /ExtGState/BM/Normal>> ", false);
				_this.WritePdfText(pPdf,"/PATINVERT <</Type /ExtGState/BM/Normal>> ", true);
				_this.WritePdfText(pPdf,"/SRCPAINT <</Type /ExtGState/BM/Normal>> >>", true);
			}
			else
			{
				_this.WritePdfText(pPdf,"/ExtGState <</SRCAND  <</Type /ExtGState/BM/Darken>> ", false);
				_this.WritePdfText(pPdf,"/SSMULT  <</Type /ExtGState/BM/Multiply>> ", false);
				_this.WritePdfText(pPdf,"/SSDIFF  <</Type /ExtGState/BM/Difference>> ", false);
				_this.WritePdfText(pPdf,"/PATINVERT <</Type /ExtGState/BM/Exclusion>> ", true);
				_this.WritePdfText(pPdf,"/SRCPAINT <</Type /ExtGState/BM/Lighten>> >>", true);
			}

			// Closes the resource dictionary opened with "<<" above.
			pPdf.indents -= 2;
			_this.WritePdfText(pPdf,">>", true);
			_this.EndPdfObject();

			// Write page table
			_this.BeginPdfObject2(_this.ObjPageTable);
			_this.WritePdfText(pPdf,"<<", true);
			pPdf.indents += 2;
			_this.WritePdfText(pPdf,"/Type/Pages", true);
			// PageWidth and PageHeight are twips. Adding 19 before dividing by 20 rounds up to
			// whole points: 12240 gives 612, and 12250 gives 613.
			msg = String.Format("/MediaBox [0 0 {0} {1}]",(_this.PageWidth + 19)/20, (_this.PageHeight + 19)/20);
			_this.WritePdfText(pPdf,msg, true);
			_this.WritePdfText(pPdf,"/Kids [ ", false);
			// Kids lists the page objects in the order PdcEndPage appended them.
			for(i = 0;i < pPdf.TotalPages;i++)
			{
				msg = String.Format("{0} 0 R ", pPdf.pPageObj[i]);
				_this.WritePdfText(pPdf,msg, false);
			}
			_this.WritePdfText(pPdf,"]", true);
			msg = String.Format("/Count {0}", pPdf.TotalPages);
			_this.WritePdfText(pPdf,msg, true);
			
			pPdf.indents -= 2;
			_this.WritePdfText(pPdf,">>", true);
			_this.EndPdfObject();

			// Write Outlines if needed.
			int OutlinesRef = - 1;
			// OutlinesRef stays -1 unless bookmarks are enabled and some exist, and -1 keeps
			// /Outlines out of the catalog.
			if(_this.PropBookmark && _this.TotalPdfBkms > 0)
				OutlinesRef = _this.WriteOutlineObj();

			// Write links Annotations
			_this.WriteHlinkObj();

			// Write encryption object
			_this.ObjEnc = - 1;
			// The dictionary follows the choices made in PdcStartDoc. DoAes gives R4/V4 with an
			// AESV2 crypt filter, a 16-byte RC4 key gives R3/V2, and the 5-byte key gives R2/V1.
			// /P carries PermFlagsOrg.
			if(_this.encrypt)
			{
				_this.ObjEnc = _this.BeginPdfObject();
				_this.WritePdfText(pPdf,"<<", true);
				pPdf.indents += 2;

				string EncDictStr;	
				if(this.DoAes)
				{
					_this.WritePdfText(pPdf,"/CF<</StdCF<</AuthEvent/DocOpen/CFM/AESV2/Length 16>>>>", false);
					EncDictStr = "/Filter/Standard /R 4 /V 4/StmF/StdCF/StrF/StdCF /Length 128 /P " + this.PermFlagsOrg.ToString();
				}
				else
				if(_this.EncKeyLen >= 16)
					EncDictStr = "/Filter/Standard /R 3 /V 2 /Length 128 /P " + this.PermFlagsOrg.ToString();
				else
					EncDictStr = "/Filter/Standard /R 2 /V 1 /P " + this.PermFlagsOrg.ToString();

				_this.WritePdfText(pPdf,EncDictStr, true);

				_this.WritePdfText(pPdf,"/O", false);
				// /O and /U are each written as 32 bytes in hex form.
				_this.WritePdfHexString( _this.OwnerString, 32);

				_this.WritePdfText(pPdf,"/U", false);
				_this.WritePdfHexString( _this.UserString, 32);

				pPdf.indents -= 2;
				_this.WritePdfText(pPdf,">>", true);
				_this.EndPdfObject();
			}

			// Write Color profile for PDF/A
			int ColorProfileObj = - 1;
			// The output profile is written only in PDF/A modes that also produced a metadata
			// object.
			if(_this.ObjMeta >= 0 && (_this.PdfA || _this.PdfA1b))
				ColorProfileObj = _this.WriteColorProfileObject();

			// Write structure tree object if PDF/A or tagged.
			int StructTreeObj = - 1;
			if(_this.PdfA || _this.tagged)
				StructTreeObj = _this.WriteStructTreeObject();

			// Write Catalog object
			_this.ObjRoot = _this.BeginPdfObject();
			_this.WritePdfText(pPdf,"<<", true);
			pPdf.indents += 2;
			_this.WritePdfText(pPdf,"/Type/Catalog", true);
			// Write page table reference
			msg = String.Format("/Pages {0} 0 R", _this.ObjPageTable);
			_this.WritePdfText(pPdf,msg, true);
			// Output Outlines object reference if needed
			if(OutlinesRef >= 0)
			{
				if(_this.PropOpenBookmarkPane)
					_this.WritePdfText(pPdf,"/PageMode/UseOutlines", true);
				msg = String.Format("/Outlines {0} 0 R", OutlinesRef);
				_this.WritePdfText(pPdf,msg, true);
			}
			if(_this.ObjMeta >= 0)
			{
				msg = String.Format("/Metadata {0} 0 R", _this.ObjMeta);
				_this.WritePdfText(pPdf,msg, true);
			}
			// PdfA always implies PdfA1b (see PdcStartDoc). The PdfA branch adds the marking and
			// structure-tree entries, and both modes get the PDF/A-1 output intent.
			if(_this.PdfA || _this.PdfA1b)
			{
				if(_this.PdfA)
				{
					_this.WritePdfText(pPdf,"/MarkInfo<</Marked true>> ", true);
					if(StructTreeObj >= 0)
					{
						msg = String.Format("/StructTreeRoot {0} 0 R ", StructTreeObj);
						_this.WritePdfText(pPdf,msg, true);
					}
				}
				// ColorProfileObj is -1 here if no metadata object was written.
				msg = String.Format("/OutputIntents[<</Type/OutputIntent/S/GTS_PDFA1/OutputConditionIdentifier(custom) /DestOutputProfile {0} 0 R>>]", ColorProfileObj);
				_this.WritePdfText(pPdf, msg, true);
			}
			else
				if(_this.tagged)
			{
				_this.WritePdfText(pPdf,"/MarkInfo<</Marked true>> ", true);
				if(StructTreeObj >= 0)
				{
					msg = String.Format("/StructTreeRoot {0} 0 R ", StructTreeObj);
					_this.WritePdfText(pPdf,msg, true);
				}
			}
			// Output open action writing first page using XYZ mode.
			msg = String.Format("/OpenAction [ {0} 0 R /XYZ null null null ]", pPdf.pPageObj[0]);
			// The open action points at the first page's object. pPageObj is filled by PdcEndPage,
			// so at least one page must have ended before this runs. XYZ with nulls keeps the
			// viewer's current position and zoom.
			_this.WritePdfText(pPdf,msg, true);
			pPdf.indents -= 2;
			_this.WritePdfText(pPdf,">>", true);
			_this.EndPdfObject();

			// Write cross-reference table
			int RefPosn = pPdf.BufIndex;
			// RefPosn is the buffer position just before "xref", and it is the value written after
			// startxref.
			_this.WritePdfText(pPdf,"xref", true);
			// The subsection runs from object 0 through the catalog's number, which is why the
			// catalog is the last object written.
			msg = String.Format("0 {0}", _this.ObjRoot + 1);
			_this.WritePdfText(pPdf,msg, true);
			// Entry 0 is the fixed head of the free list, so pObjectLoc[i] belongs to object i+1.
			_this.WritePdfText(pPdf,"0000000000 65535 f",  true);
			for(i = 0;i < pPdf.TotalObjects;i++)
			{
				// Each entry is the offset padded to 10 digits with leading zeros. Offset 1234
				// becomes "0000001234 00000 n".
				msg = String.Format("{0}", pPdf.pObjectLoc[i]);
				int MsgLen = msg.Length;
				int NumZeroes = 10 - MsgLen;
				if(NumZeroes > 0)
				{
					string ZeroString = new string('0' ,NumZeroes);
					msg = ZeroString + msg;
				}
				msg += " 00000 n";
				_this.WritePdfText(pPdf,msg, true);
			}

			// Write trailer
			_this.WritePdfText(pPdf,"trailer", true);
			_this.BeginPdfDict();
			// /Size counts the free entry 0 as well as every numbered object.
			msg = String.Format("/Size {0}",pPdf.TotalObjects + 1);
			_this.WritePdfText(pPdf,msg, true);
			msg = String.Format("/Root {0} 0 R", _this.ObjRoot);
			_this.WritePdfText(pPdf,msg, true);
			msg = String.Format("/Info {0} 0 R", _this.ObjInfo);
			_this.WritePdfText(pPdf,msg, true);

			if (encrypt && ObjEnc >= 0)
            {
				msg = String.Format("/Encrypt {0} 0 R", ObjEnc);
				WritePdfText(pPdf, msg, true);
			}

			_this.WritePdfText(pPdf,"/ID[",  false);
			// FileId is written twice, as both elements of the ID array, 16 bytes each in hex.
			_this.WritePdfHexString( _this.FileId, 16);
			_this.WritePdfHexString( _this.FileId, 16);
			_this.WritePdfText(pPdf,"] ", false);
			_this.EndPdfDict();
			_this.WritePdfText(pPdf,"startxref", true);
			msg = String.Format("{0}", RefPosn);
			_this.WritePdfText(pPdf,msg, true);
			_this.WritePdfText(pPdf,"%%EOF", true);

			if(DoOutBytes)
                OutBytes = _this.PdcGetBytes();
			if(DoOutStr)
				OutStr = _this.PdcGetData();

            // The file is written only when neither bytes nor a string were asked for.
            if(!DoOutBytes && !DoOutStr && !_this.PdcSaveFile(_this.OutFile))
			    return false;
			return true;
		}

		/// <summary>
		/// Finishes a page started by PdcStartPage. It releases the reference DC taken there,
		/// closes every open graphics state, and writes the content stream object. It then writes
		/// the page object that refers to that stream, the shared resource dictionary and the page
		/// tree.
		/// </summary>
		public bool PdcEndPage()
		{
			PDFPdn _this = this;
			int i;
			pc.ClsPdfOut pPdf = _this.pPdf;
			bool CompressText = _this.PropCompressText;

			_this.FlushPdfLine(pPdf);

			// Unsave device context
			Win32.ReleaseDC(System.IntPtr.Zero, _this.hRefDC);
			// StateCount counts the open "q" operators; PdcStartPage opens two. Writing one "Q"
			// for each keeps the stream balanced.
			for(i = 0;i < pPdf.StateCount;i++)
				_this.WritePdfText(pPdf,"Q", true);
			pPdf.StateCount = 0;
			_this.FlushPdfLine(pPdf);

			// Write content object
			pPdf.StreamType = 0;
			// Indents are zeroed so the stream header starts at column 0.
			pPdf.indents = 0;
			_this.ObjContent = _this.BeginPdfObject();

			string msg = "";
			if(CompressText)
			{
				int NewLen = 0;
				// If deflating yields no data (NewLen 0), the raw content is kept and the stream
				// is written without /FlateDecode.
				char[] pNewContent = _this.SsDeflate(pPdf.pContent, pPdf.ContentLen, out NewLen, false);
				if(NewLen > 0)
				{
					pPdf.pContent = pNewContent;
					pPdf.ContentLen = NewLen;
					// /Length is computed here, before the encryption below, so it goes through
					// enc.AesLen instead of using ContentLen directly.
					msg = String.Format("<</Filter /FlateDecode /Length {0}>>", enc.AesLen(pPdf.ContentLen));
				}
				else
					CompressText = false;
			}
			if(!CompressText)
				msg = String.Format("<</Length {0}>>", enc.AesLen(pPdf.ContentLen));
			_this.WritePdfText(pPdf, msg, true);
			_this.WritePdfTextCrLf(pPdf, "stream", true);
			pc.ResetUintFlag(ref pPdf.flags, 1);		// reset flag so Buffer CrLf sent.
			pPdf.indents += 2;

			// Encrypt the content.
			if(_this.encrypt && pPdf.ContentLen > 0)
			{
				if(_this.DoAes)
					pPdf.pContent = ReAlloc( pPdf.pContent, pPdf.ContentLen + 32 + 1);
				// The content object's number and generation 0 are passed to the encryption of
				// this stream.
				enc.EncryptString(pPdf.pContent, ref pPdf.ContentLen, this.ObjContent, 0);

			}
			_this.FlushPdfContent(pPdf);

			pPdf.indents -= 2;
			int SavIndents = pPdf.indents;
			pPdf.indents = 0;
			// CR LF comes before endstream. Indents are set to 0 for this line and restored
			// afterwards so no spaces come before the keyword.
			msg = string.Concat(new string(CR ,1), new string(LF, 1), "endstream");
			_this.WritePdfText(pPdf,msg, true);

			pPdf.indents = SavIndents;
			_this.EndPdfObject();

			// Write page object.
			if(pPdf.TotalPages + 1 >= pPdf.MaxPages)
			{
				// The page arrays grow by a quarter, so 40 becomes 50. If that is still too small,
				// as with 0 or 3, the size becomes TotalPages + 50. Both arrays always get the
				// same size.
				pPdf.MaxPages = pPdf.MaxPages * 5 / 4;
				if(pPdf.MaxPages <= pPdf.TotalPages + 1)
					pPdf.MaxPages = pPdf.TotalPages + 50;
				if(pPdf.pPageObj == null)
					pPdf.pPageObj = new int[pPdf.MaxPages];
				else
					pPdf.pPageObj = ReAlloc( pPdf.pPageObj, pPdf.MaxPages);
				if(pPdf.pPageContentObj == null)
					pPdf.pPageContentObj = new int[pPdf.MaxPages];
				else
					pPdf.pPageContentObj = ReAlloc( pPdf.pPageContentObj, pPdf.MaxPages);
			}
			// The page number is stored at index TotalPages before the count goes up. The content
			// object's number is kept at the same index.
			pPdf.pPageObj[pPdf.TotalPages] = _this.BeginPdfObject();
			pPdf.pPageContentObj[pPdf.TotalPages] = _this.ObjContent;
			pPdf.TotalPages++;

			_this.WritePdfText(pPdf,"<<", true);
			pPdf.indents += 2;
			_this.WritePdfText(pPdf,"/Type/Page", true);
			msg = String.Format("/Parent {0} 0 R", _this.ObjPageTable);
			_this.WritePdfText(pPdf,msg, true);
			msg = String.Format("/Resources {0} 0 R", _this.ObjResource);
			_this.WritePdfText(pPdf,msg, true);
			// This MediaBox truncates, so 12250 twips gives 612. It overrides the rounded-up one
			// the page inherits from the page tree.
			msg = String.Format("/MediaBox [0 0 {0} {1}]", _this.PageWidth/20, _this.PageHeight/20);
			_this.WritePdfText(pPdf,msg, true);
			msg = String.Format("/Contents {0} 0 R", _this.ObjContent);
			_this.WritePdfText(pPdf,msg, true);
            msg = String.Format("/Group << /S /Transparency /CS /DeviceRGB /I false /K false >>");
            _this.WritePdfText(pPdf, msg, true);
			// Write links if needed.
			for(i = _this.PageFirstLnk;i < _this.TotalPdfLnks; i++)
			{
				// This first pass only checks whether this page's links (from PageFirstLnk on)
				// include any of type 0 or 1, so /Annots is written only when needed.
				if(_this.PdfLnk[i].type == 0 || _this.PdfLnk[i].type == 1)
					break;
			}
			if(i < _this.TotalPdfLnks)
			{
				_this.WritePdfText(pPdf,"/Annots [ ", true);
				for(i = _this.PageFirstLnk;i < _this.TotalPdfLnks; i++)
				{
					if(_this.PdfLnk[i].type == 0 || _this.PdfLnk[i].type == 1)
					{
						// Each matching link gets the next object number here, before its
						// annotation object is written.
						pPdf.TotalObjects++;
						_this.PdfLnk[i].obj = pPdf.TotalObjects;
						msg = String.Format("{0} 0 R ", _this.PdfLnk[i].obj);
						_this.WritePdfText(pPdf,msg, true);
					}
				}
				_this.WritePdfText(pPdf,"] ", true);
			}
			// Later pages then look only at links added after this one.
			_this.PageFirstLnk = _this.TotalPdfLnks;
			pPdf.indents -= 2;
			_this.WritePdfText(pPdf,">>", true);
			_this.EndPdfObject();

			return true;
		}

		/// <summary>
		/// Writes InBuf either to OutFile, keeping the low byte of each char, or into OutBuf at
		/// BufPos. The buffer path writes nothing and returns false if the text would pass
		/// MaxBufLen. A write exception on the file path also returns false. On success BufPos
		/// moves forward by the string's length.
		/// </summary>
		internal bool PdcFarWrite(bool ToBuffer, BinaryWriter OutFile, char[]  OutBuf, ref int BufPos, int MaxBufLen, string InBuf)
		{
			int j;
			int len = InBuf.Length;

			if(!ToBuffer)
			{
				try
				{
					for(j = 0; j < len;)
 						 OutFile.Write((byte)(InBuf[j++]));
				}
				catch(Exception)
				{
					return false;
				}
			}
			else
			{
				if(BufPos + len > MaxBufLen)
					return false;
				for(j = 0; j < len;j++)
					OutBuf[BufPos + j] = InBuf[j];
			}

			BufPos = BufPos + len;
			return true;
		}

		/// <summary>
		/// Builds the bytes from the buffered string, keeping only the low 8 bits of each char. A
		/// failed save gives an empty array.
		/// </summary>
		internal byte[] PdcGetBytes()
		{
			int j;

			string s = PdcGetData();
			int size  = s.Length;
			byte[]  data = new byte[size];
			for(j = 0;j < size;j++)
				data[j] = (byte)s[j];
			return data;
		}

		/// <summary>
		/// A null file name makes PdcSave collect the output in memory. A failed save gives "".
		/// </summary>
		internal string PdcGetData()
		{
			string data;

			return PdcSave(null, out data) ? data : "";
		}

		/// <summary>
		/// Returns the complete font data for the font selected in hDC, or null with FontDataSize 0
		/// if it can't be used. Glyph-index fonts are accepted as they are. Otherwise the data is
		/// accepted when an existing FontFile entry already covers every distinct char of str, and
		/// ValidateFontData decides in the other cases.
		/// </summary>
		internal byte[] PdcGetFontData(IntPtr hDC, ushort[] str, int StrSize, out int FontDataSize, LOGFONT lFont, byte[] LowGlyphs, bool IsGlyphIndex)
		{
			FontDataSize = 0;
			byte[] data = null;
			int i, j;

			// Get font data
			bool FontOK = false;	// assume no font data either embedded or on disk
			// With a null buffer and size 0, GetFontData returns the size of the whole font. Its
			// error value turns negative when cast to int, so it fails the size check.
			uint temp = Win32.GetFontData(hDC, 0, 0, System.IntPtr.Zero, 0);
			FontDataSize = (int)temp;
			if(FontDataSize > 0)
			{
				// Try to get complete font
				data = GenerateFontData(hDC, out FontDataSize);
				if(data == null)
					return null;	// Failed to allocate required memory

				if(IsGlyphIndex)		// assume font was subsetted already by third party program if IsGlyphIndex TRUE
					FontOK = true;
				else
				{
					FontOK = false;
					if(str != null && StrSize > 0)
					{
						int FontLoc;
						if((FontLoc = FontFileExists(data, FontDataSize, lFont, false)) >= 0)
						{
							// FontFile[FontLoc].chars has list of chars for this font
							ushort[] chars = FontFile[FontLoc].chars;
							int TotalChars = FontFile[FontLoc].TotalChars;
							// Repeated chars are skipped, and the outer loop stops at the first
							// char missing from the known set. For "aab" checked against {a, b}, i
							// ends at 3 == StrSize, so the font is accepted.
							for(i = 0; i < StrSize; i++)
							{
								// add any new chars to font file
								for(j = 0; j < i; j++)
									if(str[j] == str[i])
										break;
								if(j >= i)
								{
									for(j = 0; j < TotalChars; j++)
										if(chars[j] == str[i])
											break;
									if(j == TotalChars)
										break;
								}
							}
							if(i == StrSize)
							{
								FontOK = true;	// entire string fits in glyph existing glyph set
							}
						}
					}
					if(!FontOK && data != null && FontDataSize > 0)
						FontOK = ValidateFontData(hDC, data, FontDataSize, str, StrSize, LowGlyphs);
				}
			}
			if(!FontOK)
			{
				FontDataSize = 0;
				data = null;
			}
			return data;
		}
	/// <summary>
	/// Returns the last error code and message; the debug text is always the same fixed string.
	/// </summary>
	public int PdcGetLastMessage(out string message, out string DebugMsg)
	{
		message = LastMsgText;
		DebugMsg = "PDF Generation Error";
		return LastError;
	}

	/// <summary>
	/// Prepares for a new document while keeping the loaded fonts and pictures. It sets every
	/// non-embedded font mapping to -1 and clears the picture translation fields.
	/// </summary>
	public bool PdcNewTEDoc()
	{
		int i, j;

		// Reset non-embedded font flags
		for(i = 0; i < TotalFontFiles;i++)
			for(j = 0; j < FontFile[i].TotalExtFonts;j++)
				FontFile[i].ExtFont[j] = - 1;

		// Reset picture translation flags
		for(i = 0; i < TotalPicts;i++)
			pict[i].TerPict = pict[i].SubPict = 0;
		return true;
	}

	public bool PdcResetLastMessage()
	{
		LastError = 0;
		LastMsgText = "";
		return true;
	}

	/// <summary>
	/// If caching is off, output was streamed to pPdf.oFile, so it is only flushed and closed and
	/// OutData stays empty. Otherwise the cached buffer is written, then the text, either into a
	/// string (null OutFile) or into a new file. An empty file name writes nothing and returns
	/// true.
	/// </summary>
	internal bool PdcSave(string OutFile, out string OutData)
	{
		int i = 0;
		BinaryWriter OutFile1 = null;
		char[] OutData1 = null;
		bool BufOnly = (OutFile == null);
		int OutDataLen = 0;

		PDFPdn _this = this;
		pc.ClsPdfOut pPdf = _this.pPdf;
		OutData = "";

		if(!_this.PropDoCaching)
		{
			if(pPdf.oFile != null)
			{
				_this.FlushPdfLine(pPdf);
				pPdf.oFile.Close();
				pPdf.oFile = null;
			}
			return true;
		}
		if(BufOnly || (OutFile != null && OutFile.Length != 0))
		{
			if(BufOnly)
			{
				// The in-memory buffer is sized for both parts; i counts the chars actually
				// written.
				OutDataLen = (pPdf.TextLen + pPdf.BufIndex);
				OutData1 = new char[OutDataLen];
			}
			else
			{
				// Any existing file is deleted first so that CreateNew can succeed.
				if(File.Exists(OutFile))
					File.Delete(OutFile);
				try
				{
					FileStream fs = new FileStream( OutFile, FileMode.CreateNew);
					OutFile1 = new BinaryWriter(fs);
				}
				catch(Exception)
				{
					return false;
				}
			}

			if(pPdf.BufIndex > 0)
				if(!PdcFarWrite( BufOnly, OutFile1, OutData1, ref i, OutDataLen, new string(pPdf.buf,0, pPdf.BufIndex)))
					return false;
			if(pPdf.TextLen > 0)
                if(!PdcFarWrite( BufOnly, OutFile1, OutData1, ref i, OutDataLen, new string(pPdf.text, 0, pPdf.TextLen)))
					return false;

			if(BufOnly)
			{
				OutDataLen = i;  // optimize string length to i.
				OutData = new string(OutData1, 0, OutDataLen);
			}
			else
				OutFile1.Close();
		}
		return true;
	}

	public bool PdcSaveFile(string OutFile)
	{
		string data;

		return PdcSave(OutFile, out data);
	}

	/// <summary>
	/// Sets or clears the given bits and returns the resulting flags.
	/// </summary>
	public int PdcSetFlags(bool set, int flags)
	{
		PDFPdn _this = this;

		if(set)
			_this.PdcFlags |= flags;
		else
			pc.ResetUintFlag(ref _this.PdcFlags, flags);
		return _this.PdcFlags;
	}

	public bool PdcSetHlinkBase( string BaseUrl)
	{
		PDFPdn _this = this;

		_this.LinkBase = BaseUrl;

		int j, l;
		int k = 0;
		if(_this.LinkBase.IndexOf("http://") == 0)
			k = 7;
		if(_this.LinkBase.IndexOf( "https://") == 0)
			k = 8;
		if(_this.LinkBase.IndexOf( "www.") == 0)
			k = 4;
		if(k > 0)
		{
			l = _this.LinkBase.Length;
			for(j = k; j < l; j++)
				if(_this.LinkBase[j] == '/')
					break;
			_this.LinkBase = _this.LinkBase.Substring(0, j);
		}

		k = 0;
		if(_this.LinkBase.IndexOf( "file://") == 0)
			k = 7;
		if(k > 0)
		{
			l = _this.LinkBase.Length;
			for(j = k; j < l; j++)
				if(_this.LinkBase[j] == '\\')
					break;
			_this.LinkBase = _this.LinkBase.Substring(0, j);
		}

		return true;
	}

	//********************************************

	public bool PdcStartDoc(string OutputFile)
	{
		// Starts a new document. It must run before any page, because the pages depend on the pPdf
		// it creates and the object numbers it reserves.
		int i;

		PDFPdn _this = this;

		_this.OutFile = OutputFile;

		_this.PdfA1b = _this.PropPdfA1b;
		_this.PdfA = _this.PropPdfA;
		// PDF/A always turns on the PDF/A-1b handling as well.
		if(_this.PdfA)
			_this.PdfA1b = true;
		_this.tagged = _this.PropTagged;
		// PDF/A modes force font embedding and clear both passwords, so the encryption test below
		// stays false.
		if (_this.PdfA || _this.PdfA1b)
		{
			_this.PropEmbedFonts = true;
			_this.PropUserPassword = "";
			_this.PropOwnerPassword = "";
		}

		pc.ClsPdfOut pPdf = _this.pPdf = new pc.ClsPdfOut();

		// Only the bits in mask 60 (4+8+16+32) of PropPermFlags are kept for /P.
		_this.PermFlagsOrg = (uint)(_this.PropPermFlags & 60);

		// Set up encryption data
		_this.enc.SetFileId();
		// Encryption is on if either password is set. The key defaults to 5 bytes, and AES or
		// 128-bit RC4 use 16. PdcEndDoc picks the /R and /V values from DoAes and EncKeyLen.
		if(_this.PropOwnerPassword.Length > 0 || _this.PropUserPassword.Length > 0)
		{
			_this.DoAes = false;
			_this.EncKeyLen = 5; // 40 / 8
			if(_this.PropAES_128)  // Use Code for AES
			{
				_this.DoAes = true;
				_this.EncKeyLen = 16; // 128 / 8
				if(True(_this.PropPermFlags & 4))
					_this.PermFlagsOrg |= ALG_TYPE_STREAM;
			}
			else
				if(_this.PropRC4_128)
			{
				_this.DoAes = false;
				_this.EncKeyLen = 128 / 8;
			}

			_this.enc.SetPasswordStrings( _this.PropOwnerPassword, _this.PropUserPassword);

			_this.encrypt = true;
		}
		else
			_this.encrypt = false;

		// Set screen resolution

		IntPtr hDC = Win32.GetDC(System.IntPtr.Zero);
		_this.ScrResX = GetDeviceCaps(hDC, 88);		// PDF_LOGPIXELSX
		_this.ScrResY = GetDeviceCaps( hDC, 90);	// PDF_LOGPIXELSY
		Win32.ReleaseDC( System.IntPtr.Zero, hDC);
		// Set default flags
		_this.PdcFlags = pc.PdcInitFlags;

		// Reset other flags
		_this.ExtFontId = - 1;
		_this.ExtExpand = 0;
		_this.ExtScaleX = 0;
		_this.ExtBaseHeight = 0;

		// Write document header
		if(!_this.PdfNewDoc())
			return false;

		// Write info object
		_this.ObjInfo = _this.BeginPdfObject();
		// The info object is written first, so ObjInfo is ready for the trailer. Author, title,
		// subject, producer and keywords are written only when they are non-empty, while both
		// dates and Creator are always written.
		_this.BeginPdfDict();

		// Write dates to info dict.
		if(_this.PropAuthor != null && _this.PropAuthor.Length > 0)
			_this.WritePdfDict("Author", _this.PropAuthor, 0, true, _this.ObjInfo);
		if(_this.PropTitle != null && _this.PropTitle.Length > 0)
			_this.WritePdfDict("Title", _this.PropTitle, 0, true, _this.ObjInfo);
		if(_this.PropSubject != null && _this.PropSubject.Length > 0)
			_this.WritePdfDict("Subject", _this.PropSubject, 0, true, _this.ObjInfo);
		if(_this.PropProducer != null && _this.PropProducer.Length > 0)
			_this.WritePdfDict("Producer", _this.PropProducer, 0, true, _this.ObjInfo);
		if(_this.PropKeywords != null && _this.PropKeywords.Length > 0)
			_this.WritePdfDict("Keywords", _this.PropKeywords, 0, true, _this.ObjInfo);

		_this.WritePdfDict("CreationDate", _this.GetDate(_this.PropCreDate, true), 0, true,
							_this.ObjInfo );
		_this.WritePdfDict("ModDate", _this.GetDate(_this.PropModDate, true), 0, true,
							_this.ObjInfo );
		_this.WritePdfDict("Creator", "XYZ", 0, true, _this.ObjInfo);
		_this.EndPdfDict();
		_this.EndPdfObject();

		// ObjMeta stays -1 outside PDF/A, which later skips /Metadata and the color profile.
		if(_this.PdfA || _this.PdfA1b)
			_this.ObjMeta = _this.WriteMetaObject( _this.PropAuthor,
												  _this.PropProducer,
												  _this.PropTitle,
												  _this.PropSubject,
												  _this.PropKeywords,
												  _this.PropCreDate,
												  _this.PropModDate);
		else
			_this.ObjMeta = - 1;

		// Reserve object number for Resource Catalog.
		pPdf.TotalObjects++;
		// These numbers are only reserved now. PdcEndDoc writes their bodies with BeginPdfObject2,
		// so every page object can refer to them earlier.
		_this.ObjResource = pPdf.TotalObjects;

		// Reserve object number for Page Table.
		pPdf.TotalObjects++;
		_this.ObjPageTable = pPdf.TotalObjects;

		for(i = 0;i < 20;i++)
			_this.HistX[i] = _this.HistY[i] = 999999;
		_this.HistIdx = 0;

		return true;

	}

	/// <summary>
	/// Page size is scaled by ZoomFactor / UNICHAR_DEF_WIDTH into twips. The screen DC taken here
	/// is released in PdcEndPage.
	/// </summary>
	public bool PdcStartPage(int width, int height)
	{
		PDFPdn _this = this;
		pc.ClsPdfOut pPdf = _this.pPdf;

		// Calculate global vars from width and height
		_this.PageWidth = MulDiv(width, _this.ZoomFactor, UNICHAR_DEF_WIDTH);
		_this.PageHeight = MulDiv(height, _this.ZoomFactor, UNICHAR_DEF_WIDTH);
		_this.hRefDC = Win32.GetDC(System.IntPtr.Zero);

		// Set content type to page description as opposed to form.
		pPdf.StreamType = 1;

		_this.WriteMatrix = false;

		pPdf.StateCount = 0;
		// Content lines start indented by 8.
		pPdf.indents = 8;
		_this.ObjContent = 0;
		_this.CurSx = _this.CurSy = 1;
		_this.CurTx = _this.CurTy = 0;
		_this.CurBrushIdx = IDX_NULL_BRUSH;
		_this.CurMapMode = MM_TEXT;
		_this.CurXm = new XFORM();
		_this.CurXm.eM11 = _this.CurXm.eM22 = 1;
		_this.PathWritten = false;
		_this.WritingPath = false;
		_this.PathEndWritten = false;

		// Save graphics state
		_this.WritePdfText(pPdf,"q ", false);
		_this.PushState();

		_this.WinOrgX = _this.VpOrgX = _this.WinOrgY = _this.VpOrgY = 0;
		// Window and viewport extents both start at the screen resolution, so the
		// logical-to-device mapping begins as identity.
		_this.WinExtX = _this.VpExtX = _this.ScrResX;
		_this.WinExtY = _this.VpExtY = _this.ScrResY;

		_this.PageTx = 0;
		_this.PageTy = _this.PageHeight / 20f;
		// A scale of 72 / resolution turns screen pixels into points, so 96 dpi gives 0.75. The y
		// offset of PageHeight/20 points moves the origin to the top edge. Because y is not
		// flipped, drawing runs in negative y.
		_this.PageSx = 72f / _this.ScrResX;
		_this.PageSy = 72f / _this.ScrResY;

		string msg  = String.Format("{0} 0 0 {1} {2} {3} cm ",
				FloatToStr(_this.PageSx),
				FloatToStr(_this.PageSy),
				FloatToStr(_this.PageTx),
				FloatToStr(_this.PageTy));
		_this.WritePdfText(pPdf, msg, true);

	// Set up background
		if(_this.PropClearBknd)
		{
			_this.WriteColor(COLORREF_WHITE, false);
			// The white background starts at the top-left origin. It uses a negative height so it
			// fills downward over the page.
			msg = String.Format("{0} {1} {2} {3} re f ", 0, 0,
								_this.TwipsToScrX(_this.PageWidth),
								- _this.TwipsToScrY(_this.PageHeight));
			_this.WritePdfText(pPdf, msg, true);
		}
		_this.WritePdfText(pPdf,"q ", false);
		_this.PushState();

		// Initialize handle table
		_this.HandleTableSize = 1;
		_this.HandleTable = new pc.StrHandleTable[_this.HandleTableSize];

		_this.HandleTable[0] = new pc.StrHandleTable();
		return true;
	}

	internal bool PopState()
	{
		pc.ClsPdfOut pPdf = this.pPdf;

		// StateCount drops before the range check. When it leaves 0..49, nothing is restored, but
		// the lower count is kept.
		pPdf.StateCount--;
		if(pPdf.StateCount < 0 || pPdf.StateCount >= 50)
			return true;
		CurSx = state[pPdf.StateCount].sx;
		CurSy = state[pPdf.StateCount].sy;
		CurTx = state[pPdf.StateCount].tx;
		CurTy = state[pPdf.StateCount].ty;
		PathFlag = state[pPdf.StateCount].PathFlag;
		PathWritten = state[pPdf.StateCount].PathWritten;
		WritingPath = state[pPdf.StateCount].WritingPath;
		PathEndWritten = state[pPdf.StateCount].PathEndWritten;
		CurXm = state[pPdf.StateCount].xm;
		CurMapMode = state[pPdf.StateCount].StMapMode;
		IntersectClipRect = state[pPdf.StateCount].StIntersectClipRect;
		ClipRect = state[pPdf.StateCount].StClipRect;
		CurBrushIdx = state[pPdf.StateCount].StCurBrushIdx;
		return true;
	}

	internal bool PostProcess()
	{
		pc.ClsPdfOut pPdf = this.pPdf;
		// A "Q" and the matching state restore are written only when no path is being built.
		if(!WritingPath)
		{
			WritePdfText(pPdf,"Q", true);
			PopState();
		}
		return true;
	}
	}
}
