/*
 * Turns HTML, given as a file, web address or string, into a PDF file or string by one of two
 * routes chosen by UseWebBrowser. The default route reads the HTML into a text control and copies
 * its page metafiles into the PDF writer (DoPdf). The browser route loads the page into a
 * WebBrowser on an STA thread, splits it into sections, pages and bands (SetBandInfo), captures
 * and measures each band (RenderBand, ExamineBand) and places the bands on PDF pages (DoWebPdf).
 * These steps share instance fields, so they must run in that order.
 */
namespace htmlpdf
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Threading;
	using Microsoft.Win32;
	using System.Windows.Forms;
	using RECT = DORRINIX.COp.RECT;
	using StrPdfHlink = DORRINIX.COp.StrPdfHlink;
	using StrPdfBkm = DORRINIX.COp.StrPdfBkm;
	using StrBitBlt = DORRINIX.COp.StrBitBlt;
	using StrStretchBlt = DORRINIX.COp.StrStretchBlt;
	using StrAlphaBlend = DORRINIX.COp.StrAlphaBlend;
	using StrStretchDIBits = DORRINIX.COp.StrStretchDiBits;
	using StrMaskBlt = DORRINIX.COp.StrMaskBlt;
	using StrExtTextOut = DORRINIX.COp.StrExtTextOut;
	using StrPolygon16 = DORRINIX.COp.StrPolygon16;

	/// <summary>
	/// Holds the configuration and all the working state of one conversion. Settings given through
	/// properties and the Set methods are read when ConvertToPDF runs. Arguments and results travel
	/// through ParamStr1, ParamStr2, ResultStr and ResultBool, so one instance serves one
	/// conversion at a time. IE9Set and InIE are static and so shared by every instance in the
	/// process.
	/// </summary>
	public class HtmlPDFMain
	{
		/// <summary>
		/// Slot indexes into HdrFtr for the first-page footer and header and the regular footer and
		/// header; SetHdrFtrText accepts only 0 to 3.
		/// </summary>
		public const int	HF_FIRST_FTR				= 1;
		public const int	HF_FIRST_HDR				= 0;
		public const int	HF_FTR						= 3;
		public const int	HF_HDR						= 2;
		/// <summary>
		/// Kind of text in a header or footer slot. InitConversion turns HTML slots into RTF; DoPdf
		/// and GetPageRect insert HFTYPE_TEXT slots as plain text and any other type as RTF. The
		/// values 0 and 1 are also passed as the first HtsRead argument, 0 when reading a file and
		/// 1 when reading a string.
		/// </summary>
		public const int	HFTYPE_HTML					= 2;
		public const int	HFTYPE_RTF					= 1;
		public const int	HFTYPE_TEXT					= 0;
		/// <summary>
		/// Bits for SetFlags; with HPFLAG_RETURN_MSG_ID set, PrintError keeps messages for
		/// GetLastMessage instead of showing a message box.
		/// </summary>
		public const int	HPFLAG_FIRST_MSG_ONLY		= 2;
		public const int	HPFLAG_RETURN_MSG_ID		= 1;
		/// <summary>
		/// Message ids stored in HpsLastMsg by PrintError. MSG_CONVERSION (10) and MSG_OTHER (99)
		/// are also used as plain numbers: 10 is the upper bound of ResFactor and the extra pixels
		/// added to some band heights, 99 is the longest bookmark text kept.
		/// </summary>
		public const int	MSG_BAD_HTML_FILE			= 8;
		public const int	MSG_BAD_RTF_FILE			= 7;
		public const int	MSG_CONVERSION				= 10;
		public const int	MSG_FILE_NOT_FOUND			= 1;
		public const int	MSG_MEMORY_LOCK				= 5;
		public const int	MSG_NO_EDITOR_INSTANCE		= 2;
		public const int	MSG_NO_FILE_SIGNATURE		= 6;
		public const int	MSG_OTHER					= 99;
		public const int	MSG_READ_ERROR				= 3;
		public const int	MSG_WEB						= 11;
		public const int	MSG_WRITE_ERROR				= 4;
		/// <summary>
		/// Type of a link record: PDFLINK_EXT is the default, PDFLINK_INT is set when a '#' refers
		/// to this document, PDFLINK_DEST marks a named target. Elsewhere PDFLINK_EXT also serves
		/// as the value 0 and PDFLINK_INT as the index 1.
		/// </summary>
		internal const int	PDFLINK_DEST				= 2;
		internal const int	PDFLINK_EXT					= 0;
		internal const int	PDFLINK_INT					= 1;
		/// <summary>
		/// Permission bits for PermFlags, which is copied unchanged to the writer.
		/// </summary>
		public const int	PERM_COPY					= 16;
		public const int	PERM_MOD					= 40;
		public const int	PERM_PRINT					= 4;
		// cached in each instance
		internal int		HpsFlags;
		// global static variables
		internal static bool BadLicNbr;
		/// <summary>
		/// Number of bands in pBand for the browser route. SetBandInfo sets it,
		/// PropogateBotStripHeight raises it when it splits a band, and RenderBand lowers it when
		/// the browser cannot scroll further.
		/// </summary>
		internal int		BandCount;
		/// <summary>
		/// Nominal band height in browser pixels; every band except the last of a section starts
		/// this many pixels after the previous one.
		/// </summary>
		internal int		BandHeight;
		/// <summary>
		/// How many bands make up one full page; the last page of a section may hold fewer.
		/// </summary>
		internal int		BandsPerPage;
		/// <summary>
		/// Printable body height and width of a page in screen pixels, from GetPageRect. The ratio
		/// BodyWidth / BrWidth scales browser pixels to page pixels for heights as well as widths,
		/// so a page keeps the browser's proportions.
		/// </summary>
		internal int		BodyHeight;
		internal int		BodyWidth;
		/// <summary>
		/// Browser content height and width in pixels. BrWidth includes HExtra and is capped at the
		/// screen width; BrHeight is changed per band by RenderBand and restored afterwards.
		/// </summary>
		internal int		BrHeight;
		internal int		BrWidth;
		internal int		cookie;
		/// <summary>
		/// Index of the band being rendered, examined or drawn; CheckMetaRec and DoExtTextOut read
		/// it.
		/// </summary>
		internal int		CurBand;
		/// <summary>
		/// Height in pixels of the band being captured; for a band other than the first on a page
		/// it includes the previous band's bottom strip.
		/// </summary>
		internal int		CurBandHeight;
		internal HtmlDocument doc;
		internal int		DocHeight;
		internal int		Docidth;
		/// <summary>
		/// Passed as debug through the browser route; when true, band metafile files are kept and
		/// PrintBandLines draws the band limits.
		/// </summary>
		public	 bool		IsDebug;
		/// <summary>
		/// Header and footer distances kept by SetPageMargin2 for SetPaper.
		/// </summary>
		internal int		FtrDist;
		internal int		HdrDist;
		/// <summary>
		/// Four header and footer slots indexed by the HF_ constants.
		/// </summary>
		private StrHdrFtr[]	HdrFtr;
		/// <summary>
		/// Last message texts and id recorded by PrintError and returned by GetLastMessage.
		/// </summary>
		internal string		HpsLastDebugMsg				= "";
		internal int		HpsLastMsg;
		internal string		HpsLastMsgText				= "";
		/// <summary>
		/// One and a half times the vertical scrollbar width in pixels, added to BrWidth in
		/// SetBandInfo. Drawings that fall just right of BrWidth within this margin are treated as
		/// marks and dropped while printing.
		/// </summary>
		internal int		HExtra;
		/// <summary>
		/// Memory device context that ExamineBand creates and deletes around one metafile
		/// enumeration; the record handlers read coordinates and text metrics from it, so it is
		/// only valid during ExamineBand.
		/// </summary>
		internal IntPtr		hPlayDC;
		/// <summary>
		/// Set once the browser feature value checked by SetIE9 is 1; static, so it holds for every
		/// instance for the rest of the process.
		/// </summary>
		internal static bool IE9Set;
		/// <summary>
		/// Browser version number from GetIEVersion; below 9 RenderBand draws through
		/// IHTMLElementRender, from 9 on through IViewObject when IE9Set is true.
		/// </summary>
		internal int		IEVersion;
		internal static bool InIE;
		/// <summary>
		/// True while DoWebPdf runs; it turns the metafile record handlers from measuring records
		/// into dropping them.
		/// </summary>
		internal bool		InPrinting;
		/// <summary>
		/// Server mode: PrintError keeps messages instead of showing a message box, and the value
		/// is passed to the writer's InWebServer.
		/// </summary>
		internal bool		InServer;
		/// <summary>
		/// Tells DoPdf whether MoreFiles holds file names (true) or HTML strings (false).
		/// </summary>
		internal bool		IsMoreFile;
		/// <summary>
		/// Margins kept by SetPageMargin2; MarginSet tells SetPaper to use them instead of its
		/// default.
		/// </summary>
		internal int		MargBot;
		internal bool		MarginSet;
		internal int		MargLeft;
		internal int		MargRight;
		internal int		MargTop;
		/// <summary>
		/// Capacities of pBookmark, pLink, pRecY and pSect; the arrays are one entry longer than
		/// these counts.
		/// </summary>
		internal int		MaxBookmarks;
		internal int		MaxLinks;
		internal int		MaxRecs;
		internal int		MaxSects;
		/// <summary>
		/// Metafile shared by ExamineBand and EnhMetafileProc, which plays each kept record through
		/// it; DoWebPdfPrint and PrintBandLines also reuse the field for their own metafiles.
		/// </summary>
		internal Metafile	metafile;
		/// <summary>
		/// Further inputs that DoPdf converts into the same PDF after the first one.
		/// </summary>
		internal string[]	MoreFiles;
		internal bool		OrientSet;
		/// <summary>
		/// Number of entries in pPage for the browser route; DoPdf uses a local count of its own.
		/// </summary>
		internal int		PageCount;
		/// <summary>
		/// Paper settings kept by SetPaperSize and SetPaperOrient; the Set flags tell SetPaper
		/// which ones to apply.
		/// </summary>
		internal int		PaperHeight;
		internal bool		PaperIsPortrait;
		internal bool		PaperSet;
		internal int		PaperWidth;
		/// <summary>
		/// Carry the input and output names into ConvertFile2 and ConvertBuffer2, which take no
		/// arguments so they can run as thread start methods.
		/// </summary>
		internal string		ParamStr1;
		internal string		ParamStr2;
		/// <summary>
		/// Bands of the browser route in document order; each band records its page, its index on
		/// the page, its y and height in browser pixels, its bottom strip height and its record y
		/// table.
		/// </summary>
		internal ClsBand[]	pBand;
		/// <summary>
		/// Heading bookmarks collected by GetElementData; TotalBookmarks entries are used.
		/// </summary>
		internal  ClsBookmark[] pBookmark;
		/// <summary>
		/// PDF writer created in InitConversion; DoPdf and DoWebPdf need it to exist.
		/// </summary>
		internal DORRINIX.PDFPdn localpdn;
		/// <summary>
		/// DOM interfaces of the loaded page, set by WebLoadFile and read by the band and element
		/// code.
		/// </summary>
		internal mshtml.IHTMLDocument2 pDoc;
		internal mshtml.IHTMLElement pDocBody;
		internal mshtml.IHTMLBodyElement pHtmlBody;
		/// <summary>
		/// Physical pixels per inch computed by InitVars from the screen's size in millimetres.
		/// </summary>
		internal float		PhyScrResX;
		internal float		PhyScrResY;
		/// <summary>
		/// Hyperlink and destination records collected by SetPdfHlink; TotalLinks entries are used.
		/// </summary>
		internal StrPdfHlink[] pLink;
		/// <summary>
		/// Pages of the browser route; each page records its first band, band count, section and
		/// starting y in browser pixels.
		/// </summary>
		internal ClsPage[]	pPage;
		internal System.Drawing.Printing.PaperKind PprKind;
		/// <summary>
		/// For the band being examined, the starting y of each measured record indexed by record
		/// number, zero for records that were not measured. RenderBand stores it into the band as
		/// pBandRecY for use while printing.
		/// </summary>
		internal short[]	pRecY;
		/// <summary>
		/// Element that RenderBand scrolls and draws, from GetRenderElement.
		/// </summary>
		internal mshtml.IHTMLElement2 pRenderEle2;
		internal bool		PropAes128;
		internal string		PropAuthor;
		internal bool		PropBookmark				= true;
		internal bool		PropClearBknd				= true;
		internal bool		PropCompressText;
		/// <summary>
		/// Creation date as text, taken when the instance is built.
		/// </summary>
		internal string		PropCreDate					= System.DateTime.Now.ToString();
		internal bool		PropEmbedFonts;
		internal bool		PropExactTextPlacement;
		internal bool		PropExpandTextBox;
		internal int		PropFirstPage;
		internal bool		PropKeepRowTogether;
		internal bool		PropHideEmptyCells			= true;
		internal string		PropHttpHeader				= "";
		internal bool		PropHyperlink				= true;
		internal string		PropKeywords;
		/// <summary>
		/// Last page to print counting from 0; -1 prints through the last page.
		/// </summary>
		internal int		PropLastPage				= -1;
		internal bool		PropLog;
		internal bool		PropMacCompatible;
		internal string		PropModDate;
		internal bool		PropOmitLastEmptyPage;
		internal bool		PropOpenBookmarkPane;
		internal string		PropOwnerPassword			= "";
		internal int		PropPermFlags;
		/// <summary>
		/// Pictures whose drawn height in pixels exceeds this are not measured by ExamineBand, so
		/// they never widen a bottom strip and may be cut between bands.
		/// </summary>
		internal int		PropPictHeightCutoff		= 100;
		internal bool		PropRC4128;
		internal string		PropProducer				= "XYZ";
		internal string		PropProjectFolder			= "";
		/// <summary>
		/// Divisor applied to picture record coordinates; ResFactor clamps it to 1 through 10 and
		/// RenderBand resets it to 1 before capturing.
		/// </summary>
		internal int		PropResFactor				= 1;
		internal string		PropSubject;
		internal string		PropTitle;
		internal string		PropUserPassword			= "";
		/// <summary>
		/// Passed unchanged to the writer's ZoomFactor.
		/// </summary>
		internal int		PropZoomFactor				= 1000;
		internal bool		PropUseWebBrowser;
		/// <summary>
		/// Printer units per inch used by the ScrToPrt and TwipsToPrtRes conversions; DoWebPdf sets
		/// both to 1440 so printer units equal twips.
		/// </summary>
		internal int		PrtResX;
		internal int		PrtResY;
		internal ClsSect[]	pSect;
		/// <summary>
		/// Index of the current metafile record during enumeration. ExamineBand starts it at -1 and
		/// EnhMetafileProc raises it before handling each record, so the first record is 0 and it
		/// matches the index into pRecY and pBandRecY.
		/// </summary>
		internal int		RecNo;
		/// <summary>
		/// Results of the conversion thread, read by ConvertToPDF after the thread ends.
		/// </summary>
		internal bool		ResultBool;
		internal string		ResultStr;
		/// <summary>
		/// Logical screen pixels per inch from InitVars, used by the twips conversions.
		/// </summary>
		internal int		ScrResX;
		internal int		ScrResY;
		/// <summary>
		/// Largest distance found so far in the current band from the top of a measured record that
		/// crosses the band bottom down to that bottom; RenderBand resets it and stores it as the
		/// band's BotStripHeight.
		/// </summary>
		internal int		StripHeight;
		/// <summary>
		/// Text control made by InitConversion and used by both routes.
		/// </summary>
		internal SELVELOR.PDFTextControl tern;
		internal int		TotalBookmarks;
		internal int		TotalLinks;
		internal int		TotalSects;
		/// <summary>
		/// Horizontal scrollbar height, added to the browser height so a full band stays above the
		/// scrollbar.
		/// </summary>
		internal int		VExtra;
		/// <summary>
		/// Browser control of the browser route, created and disposed by WebConvertFile.
		/// </summary>
		internal WebBrowser wb;

		/// <summary>
		/// Sets defaults and fills the four header and footer slots; the properties keep their
		/// default values until changed.
		/// </summary>
		public HtmlPDFMain()
		{
            PropHttpHeader = "";
            PropLog = false;
            PropPictHeightCutoff = 100;
            PaperSet = OrientSet = MarginSet = false;
            IEVersion = 0;
            HdrFtr = new StrHdrFtr[4];
            int i;
            for (i = 0; i < 4; i++)
            {
                HdrFtr[i] = new StrHdrFtr();
            }
            // Each slot gets its own marker character, which DoPdf and GetPageRect pass to
            // TerPosHdrFtrEx to move to that header or footer before inserting its text.
            HdrFtr[HF_FIRST_FTR].HdrFtrChar = '\u001A';
            HdrFtr[HF_FIRST_HDR].HdrFtrChar = '\u0019';
            HdrFtr[HF_FTR].HdrFtrChar = '\u0010';
            HdrFtr[HF_HDR].HdrFtrChar = '\u0011';
            InServer = false;
		}

		/// <summary>
		/// Finds the page whose y range in browser pixels holds y by a linear scan of pPage, and
		/// returns the page index with the offset inside that page in PageY. A y that matches no
		/// range ends on the last page. With pages starting at 0, 900 and 1800, y 1000 gives page 1
		/// and PageY 100.
		/// </summary>
		private int BrYToPage( int y, out int PageY )
		{
			PageY = 0;
			int i;
            for (i = 0; i < (PageCount - 1); i++)
            {
                if (y >= pPage[i].y && y < pPage[(i + 1)].y)
                {
                    break;
                }
            }
            PageY = y - pPage[i].y;
            return i;
		}
		
		/// <summary>
		/// Records the start y of the current metafile record in pRecY and, for a record that
		/// reaches the band's bottom, widens the band's bottom strip so the record is drawn whole
		/// by the next band instead of being cut. Returns true in every case.
		/// </summary>
		internal bool CheckMetaRec( IntPtr hDC, int BegY, int EndY )
		{
			int i;
            Win32.OP_POINT[] pts = new Win32.OP_POINT[] { new Win32.OP_POINT(), new Win32.OP_POINT() };
            pts[0].x = (pts[1].x = 0);
            pts[0].y = BegY;
            pts[1].y = EndY;
            Win32.LPtoDP(hDC, pts, 2);
			int CurRecs;
            // The first call sizes pRecY for the current record; each later call reallocates it to
            // RecNo + 20 entries and clears the new ones, so index RecNo is always in range.
            if (pRecY == null)
            {
                MaxRecs = (RecNo + 1);
                pRecY = new short[(MaxRecs + 1)];
                for (i = 0; i < MaxRecs; i++)
                {
                    pRecY[i] = 0;
                }
            }
            else
            {
                CurRecs = MaxRecs;
                MaxRecs = (RecNo + 20);
                pRecY = ReAlloc(pRecY, (MaxRecs + 1));
                for (i = CurRecs; i < MaxRecs; i++)
                {
                    pRecY[i] = 0;
                }
            }
            // The start y is kept even for records that do not touch the bottom, because
            // DoExtTextOut compares it with the strip while printing.
            pRecY[RecNo] = (short)BegY;
            // Only records ending at or below the band height count. One that starts in the top
            // half of the band is left alone, so a strip never grows beyond about half the band.
            if (EndY >= CurBandHeight)
            {
                if (BegY < (CurBandHeight / 2))
                {
                    return true;
                }
                int page;
                int sect;
                int lastband;
                int BottomHeight;
                page = pBand[CurBand].page;
                sect = pPage[page].sect;
                // The document's last band has no next band to take a strip, and the last band of
                // a page followed by a new section ends at a forced page break, so neither gets
                // one.
                if ((CurBand + 1) == BandCount)
                {
                    return true;
                }
                lastband = pPage[page].FirstBand + pPage[page].bands - 1;
                if (CurBand == lastband && sect != pPage[(page + 1)].sect)
                {
                    return true;
                }
                // Example: band height 600 and a text line from 585 to 605 give a strip of 15; the
                // band's visible part then ends at 585 and the next band starts there.
                BottomHeight = (CurBandHeight - BegY);
                if (BottomHeight > StripHeight)
                {
                    StripHeight = BottomHeight;
                }
            }
            return true;
		}
		
		/// <summary>
		/// Shows the record type's name through OurPrintf.
		/// </summary>
		internal void DispMetaRecType(EmfPlusRecordType id)
		{
            string sid = null;
            sid = id.ToString();
            OurPrintf(new object[] { sid });
		}

		/// <summary>
		/// Reads an AlphaBlend record, scales its target by PropResFactor and, while not printing,
		/// measures pictures no taller than PropPictHeightCutoff. It returns true, so the record is
		/// always played.
		/// </summary>
		internal bool DoAlphaBlend( EmfPlusRecordType type, int flags, int DataSize, IntPtr pData )
		{
            StrAlphaBlend blt;
            blt = new StrAlphaBlend();
            blt = (StrAlphaBlend)Marshal.PtrToStructure(pData, typeof(StrAlphaBlend));
            blt.xDest = blt.xDest / PropResFactor;
            blt.yDest = blt.yDest / PropResFactor;
            blt.cxDest = blt.cxDest / PropResFactor;
            blt.cyDest = blt.cyDest / PropResFactor;

            if (!InPrinting && blt.cyDest <= PropPictHeightCutoff)
            {
                CheckMetaRec(hPlayDC, blt.yDest, (blt.yDest + blt.cyDest));
            }
			return true;
		}

		/// <summary>
		/// Works like DoAlphaBlend for BitBlt records, except that a plain copy with the SRCCOPY
		/// value, starting at or right of BrWidth and narrower than HExtra, returns false without
		/// being measured; while printing EnhMetafileProc then drops it.
		/// </summary>
		internal bool DoBitBlt( EmfPlusRecordType type, int flags, int DataSize, IntPtr pData )
		{
            StrBitBlt blt;
            blt = new StrBitBlt();
            blt = (StrBitBlt)Marshal.PtrToStructure(pData, typeof(StrBitBlt));
            blt.xDest = blt.xDest / PropResFactor;
            blt.yDest = blt.yDest / PropResFactor;
            blt.cxDest = blt.cxDest / PropResFactor;
            blt.cyDest = blt.cyDest / PropResFactor;
            // skip the long line under our marks from TER
            if (blt.dwRop == 13369376 && blt.xDest >= BrWidth && blt.cxDest < HExtra)
            {
                return false;
            }
            if (!InPrinting && blt.cyDest <= PropPictHeightCutoff)
            {
                CheckMetaRec(hPlayDC, blt.yDest, (blt.yDest + blt.cyDest));
            }
            return true;
		}

		/// <summary>
		/// While printing, decides whether a text record is drawn: it is dropped when the start y
		/// stored for it during examination is negative or lies in the band's bottom strip, which
		/// the next band draws instead. While measuring, it turns the record's reference point into
		/// the top of its text cell and registers that cell with CheckMetaRec.
		/// </summary>
		internal bool DoExtTextOut( EmfPlusRecordType type, int DataSize, IntPtr pData )
		{
            int Y;
            StrExtTextOut ExtTextOut;
            ExtTextOut = new StrExtTextOut();
            ExtTextOut = (StrExtTextOut)Marshal.PtrToStructure(pData, typeof(StrExtTextOut));
            if (InPrinting)
            {
                // A band with no record table draws all its text.
                if (pBand[CurBand].pBandRecY != null)
                {
                    int i;
                    i = (int)pBand[CurBand].pBandRecY[RecNo];
                    if (i < 0 || i >= (pBand[CurBand].height - pBand[CurBand].BotStripHeight))
                    {
                        return false;
                    }
                }
                return true;
            }
            Y = ExtTextOut.RefPointY;
            int Pxyz = ExtTextOut.BoundsBottom - ExtTextOut.BoundsTop;
            Win32.TEXTMETRIC metric;
            // The mask keeps bits 8 and 16: 0 means top, 8 bottom and 24 baseline. For a baseline
            // at y 500 with ascent 12 and descent 3 the cell runs from 488 to 503.
            uint align = Win32.GetTextAlign(hPlayDC);
            int tf = (((int)align & Win32.TA_BASELINE) & 24);
            bool bottom = (tf == Win32.TA_BOTTOM);
            bool baseline = (tf == Win32.TA_BASELINE);
            Win32.GetTextMetrics(hPlayDC, out metric);
            if (bottom)
            {
                Y = (Y - (metric.tmAscent + metric.tmDescent));
            }
            else
            {
                if (baseline)
                {
                    Y = (Y - metric.tmAscent);
                }
            }
            // The cell height is ascent plus descent of the font in effect on hPlayDC at this
            // point of the playback, not the record's bounds.
            Pxyz = metric.tmDescent + metric.tmAscent;
            CheckMetaRec(hPlayDC, Y, (Y + Pxyz));
            return true;

		}

		/// <summary>
		/// Works like DoAlphaBlend for MaskBlt records.
		/// </summary>
		internal bool DoMaskBlt( EmfPlusRecordType type, int flags, int DataSize, IntPtr pData )
		{
            StrMaskBlt blt;
            blt = new StrMaskBlt();
            blt = (StrMaskBlt)Marshal.PtrToStructure(pData, typeof(StrMaskBlt));
            blt.xDest = blt.xDest / PropResFactor;
            blt.yDest = blt.yDest / PropResFactor;
            blt.cxDest = blt.cxDest / PropResFactor;
            blt.cyDest = blt.cyDest / PropResFactor;
            if (!InPrinting && blt.cyDest <= PropPictHeightCutoff)
            {
                CheckMetaRec(hPlayDC, blt.yDest, (blt.yDest + blt.cyDest));
            }
            return true;
		}

		/// <summary>
		/// Converts the document already read into the text control, then each entry of MoreFiles
		/// in turn, into one PDF: properties are copied to the writer, the document is started once
		/// and every selected page of every input becomes a PDF page. With an output file name the
		/// PDF is written there; with an empty name it comes back in OutPdf. The result is that of
		/// PdcEndDoc.
		/// </summary>
		internal bool DoPdf( SELVELOR.PDFTextControl tern, PDFSubMain htn, string OutFile, out string OutPdf, string InFile )
		{
            int i;
            int MoreId;

            MoreId = -1;
            OutPdf = "";
            localpdn.Author = PropAuthor;
            localpdn.Title = PropTitle;
            localpdn.Producer = PropProducer;
            localpdn.Subject = PropSubject;
            localpdn.Keywords = PropKeywords;
            localpdn.CreDate = PropCreDate;
            localpdn.ModDate = PropModDate;
            localpdn.CompressText = PropCompressText;
            localpdn.EmbedFonts = PropEmbedFonts;
            localpdn.RC4_128 = PropRC4128;
            localpdn.AES_128 = PropAes128;
            localpdn.ExactTextPlacement = PropExactTextPlacement;
            localpdn.Bookmark = PropBookmark;
            localpdn.OpenBookmarkPane = PropOpenBookmarkPane;
            localpdn.Hyperlink = PropHyperlink;
            localpdn.MacCompatible = PropMacCompatible;
            localpdn.PermFlags = PropPermFlags;
            localpdn.ZoomFactor = PropZoomFactor;
            localpdn.ClearBknd = PropClearBknd;
            localpdn.UserPassword = PropUserPassword;
            localpdn.OwnerPassword = PropOwnerPassword;
            localpdn.InWebServer = InServer;
            localpdn.PdcStartDoc(OutFile);
            while (true)
            {
                // Headers and footers are inserted again for every input, since the control is set
                // up anew between inputs.
                for (i = 0; i < 4; i++)
                {
                    if (HdrFtr[i].ptr != null && HdrFtr[i].ptr.Length != 0)
                    {
                        tern.TerPosHdrFtrEx(0, HdrFtr[i].HdrFtrChar, 0, false);
                        if (HdrFtr[i].type == HtmlPDFMain.HFTYPE_TEXT)
                        {
                            tern.InsertTerText(HdrFtr[i].ptr, false);
                        }
                        else
                        {
                            tern.InsertRtfBuf(HdrFtr[i].ptr, -1, -1, false);
                        }
                    }
                }
                // This local count hides the PageCount field.
                int PageCount = tern.TerGetParam(5);
                // A page read from an http or https address gets it as the base for its links.
                if (InFile.IndexOf("http://") == 0 || InFile.IndexOf("https://") == 0)
                {
                    localpdn.PdcSetHlinkBase(InFile);
                }
                tern.TerSetPrintPreview(true);
                for (int k = 0; k < PageCount; k++)
                {
                    // Pages are counted from 0; PropLastPage -1 takes every page from
                    // PropFirstPage on, and with PropOmitLastEmptyPage a blank final page is
                    // skipped.
                    if (k >= PropFirstPage && (PropLastPage == -1 || k <= PropLastPage))
                    {
                        if (!PropOmitLastEmptyPage || k + 1 != PageCount || !tern.TerIsBlankPage(k))
                        {
                            // The page's width and height in twips, as PdcStartPage takes them.
                            int MetaPageWidth;
                            int MetaPageHeight;
                            tern.TerGetPageOrientEx(k, out MetaPageWidth, out MetaPageHeight);
                            localpdn.PdcStartPage(MetaPageWidth, MetaPageHeight);
                            Metafile page = tern.TerPageMetafilePdf(k);
                            localpdn.PdcDrawMetafile(page, 300, 300);
                            page.Dispose();
                            localpdn.PdcEndPage();
                            // The page count is read again after each page, so the loop bound
                            // follows any change made while pages are produced.
                            PageCount = tern.TerGetParam(5);
                        }
                    }
                }
                tern.TerSetPrintPreview(false);
                tern.TerSetModify(false);
                // MoreId counts the extra inputs done; with MoreFiles null the loop ends after the
                // first input.
                MoreId++;
                if (MoreFiles == null || MoreId >= MoreFiles.Length)
                {
                    break;
                }
                // The same two commands run in InitConversion after a header or footer is read;
                // here they run before the next input is read.
                tern.Command = 625;
                tern.Command = 606;
                // File names are read as files; strings are read as HTML text and leave InFile
                // empty, so no link base is set for them.
                if (IsMoreFile)
                {
                    InFile = MoreFiles[MoreId];
                    htn.HtsRead(0, InFile, "", "");
                }
                else
                {
                    InFile = "";
                    htn.HtsRead(1, "", MoreFiles[MoreId], "");
                }
            }
            if (OutFile.Length > 0)
            {
                return localpdn.PdcEndDoc();
            }
            return localpdn.PdcEndDoc(out OutPdf);

		}

		/// <summary>
		/// Checks a Polygon16 record while printing: it reads the x of each point after the fixed
		/// record part and returns false as soon as one x lies right of BrWidth and no more than
		/// one and a half HExtra past it, so EnhMetafileProc drops the shape. With BrWidth 800 and
		/// HExtra 25 the range is 801 to 837. EnhMetafileProc calls it only while printing.
		/// </summary>
		internal bool DoPolygon16( EmfPlusRecordType type, int DataSize, IntPtr pData )
		{
            StrPolygon16 polygon16;
            polygon16 = new StrPolygon16();
            polygon16 = (StrPolygon16)Marshal.PtrToStructure(pData, typeof(StrPolygon16));
            int CurCount = polygon16.count;
            int offy = Marshal.SizeOf(polygon16);

            int i;
            for (i = 0; i < CurCount; i++)
            {
                // Each point is two 16-bit words, x first; the y word is stepped over.
                int x = (Int16)Marshal.ReadInt16(pData, offy);
                x /= PropResFactor;

                offy += Marshal.SizeOf(typeof(Int16));
                offy += Marshal.SizeOf(typeof(Int16));
                // 2/12/09 extend this to handle our marks split by TER too
                if (x > BrWidth && x <= (BrWidth + (HExtra * 3 / 2)))
                {
                    return false;
                }
            }
            return true;
		}

		/// <summary>
		/// Works like DoAlphaBlend for StretchBlt records.
		/// </summary>
		internal bool DoStretchBlt( EmfPlusRecordType type, int flags, int DataSize, IntPtr pData )
		{
            StrStretchBlt blt;
            blt = new StrStretchBlt();
            blt = (StrStretchBlt)Marshal.PtrToStructure(pData, typeof(StrStretchBlt));
            blt.xDest = blt.xDest / PropResFactor;
            blt.yDest = blt.yDest / PropResFactor;
            blt.cxDest = blt.cxDest / PropResFactor;
            blt.cyDest = blt.cyDest / PropResFactor;
            if (!InPrinting && blt.cyDest <= PropPictHeightCutoff)
            {
                CheckMetaRec(hPlayDC, blt.yDest, (blt.yDest + blt.cyDest));
            }

			return true;
		}

		/// <summary>
		/// Works like DoAlphaBlend for StretchDIBits records.
		/// </summary>
		internal bool DoStretchDIBits( EmfPlusRecordType type, int flags, int DataSize, IntPtr pData )
		{

            StrStretchDIBits blt;
            blt = new StrStretchDIBits();
            blt = (StrStretchDIBits)Marshal.PtrToStructure(pData, typeof(StrStretchDIBits));
            blt.xDest = blt.xDest / PropResFactor;
            blt.yDest = blt.yDest / PropResFactor;
            blt.cxDest = blt.cxDest / PropResFactor;
            blt.cyDest = blt.cyDest / PropResFactor;
            if (!InPrinting && blt.cyDest <= PropPictHeightCutoff)
            {
                CheckMetaRec(hPlayDC, blt.yDest, (blt.yDest + blt.cyDest));
            }
            return true;
		}

		/// <summary>
		/// Writes the browser route's pages into one PDF. The text control first gets one page per
		/// browser page through page breaks, so each PDF page starts with the control's page
		/// metafile for that page; DoWebPdfPrint then draws the captured bands and DoWebPdfExtra
		/// adds link and bookmark comments. Returns true in every case.
		/// </summary>
		internal bool DoWebPdf( string OutFile, out string OutPdf, bool debug )
		{
            int i;

            OutPdf = "";
            // Printer resolution equals twips here, so the printer conversions return twips.
            PrtResX = PrtResY = 1440;
            for (i = 0; i < (PageCount - 1); i++)
            {
                tern.TerPageBreak(true);
            }
            // InPrinting stays true until the end, so metafile records played meanwhile are
            // filtered, not measured.
            InPrinting = true;
            localpdn.Author = PropAuthor;
            localpdn.Title = PropTitle;
            localpdn.Producer = PropProducer;
            localpdn.Subject = PropSubject;
            localpdn.Keywords = PropKeywords;
            localpdn.CreDate = PropCreDate;
            localpdn.ModDate = PropModDate;
            localpdn.CompressText = PropCompressText;
            localpdn.EmbedFonts = PropEmbedFonts;
            localpdn.RC4_128 = PropRC4128;
            localpdn.AES_128 = PropAes128;
            // Text placement is forced exact on this route whatever ExactTextPlacement says.
            localpdn.ExactTextPlacement = true;
            localpdn.Bookmark = PropBookmark;
            localpdn.OpenBookmarkPane = PropOpenBookmarkPane;
            localpdn.Hyperlink = PropHyperlink;
            localpdn.MacCompatible = PropMacCompatible;
            localpdn.PermFlags = PropPermFlags;
            localpdn.ZoomFactor = PropZoomFactor;
            localpdn.ClearBknd = PropClearBknd;
            localpdn.UserPassword = PropUserPassword;
            localpdn.OwnerPassword = PropOwnerPassword;
            localpdn.InWebServer = InServer;
            localpdn.PdcStartDoc(OutFile);
            tern.TerSetPrintPreview(true);
            int k;
            int MetaPageWidth;
            int MetaPageHeight;
            for (k = 0; k < PageCount; k++)
            {
                // Same page range rule as DoPdf, without the blank-page check.
                if (k >= PropFirstPage && (PropLastPage == -1 || k <= PropLastPage))
                {
                    tern.TerGetPageOrientEx(k, out MetaPageWidth, out MetaPageHeight);
                    localpdn.PdcStartPage(MetaPageWidth, MetaPageHeight);
                    Metafile page = tern.TerPageMetafilePdf(k);
                    localpdn.PdcDrawWebHpnMetafile(page, 300, 300, false, false, 0, 0, null, 0, 0, 0, 0, 0, 0, 0, 0, 0);
                    page.Dispose();
                    DoWebPdfPrint(k, debug);
                    if (PropBookmark || PropHyperlink)
                    {
                        DoWebPdfExtra(k);
                    }
                    localpdn.PdcEndPage();
                }
            }
            tern.TerSetPrintPreview(false);
            if (OutFile.Length > 0)
            {
                localpdn.PdcEndDoc();
            }
            else
            {
                localpdn.PdcEndDoc(out OutPdf);
            }
            tern.TerSetModify(false);
            InPrinting = false;
            return true;
		}
		
		/// <summary>
		/// Builds a metafile holding only the link and bookmark comments of one page and hands it
		/// to the writer when the page has any. Its frame is the page size in browser pixels: twips
		/// to screen pixels, then scaled by BrWidth / BodyWidth. A 12240-twip width at 96 pixels
		/// per inch is 816 pixels, and with BrWidth 900 and BodyWidth 624 becomes 1177. Every page
		/// uses the size of page 0.
		/// </summary>
		internal bool DoWebPdfExtra( int page )
		{
            int MetaPageWidth, MetaPageHeight;
            tern.TerGetPageOrientEx(0, out MetaPageWidth, out MetaPageHeight);
            Rectangle rect;
            rect = new Rectangle();
            rect.X = (rect.Y = 0);
            rect.Width = TwipsToScrY(MetaPageWidth);
            rect.Width = MulDiv(rect.Width, BrWidth, BodyWidth);
            rect.Height = TwipsToScrY(MetaPageHeight);
            rect.Height = MulDiv(rect.Height, BrWidth, BodyWidth);
            IntPtr dc = Win32.GetDC(IntPtr.Zero);
            Metafile metafile = new Metafile(dc, rect, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
            System.Drawing.Graphics metadc = System.Drawing.Graphics.FromImage(metafile);
            SendPdfHlink(metadc, page);
            SendPdfBookmark(metadc, page);
            metadc.Dispose();

            Win32.ReleaseDC(IntPtr.Zero, dc);
            int noX;
            int noY;
            noX = (noY = 0);
            int OutWidth = TwipsToScrX(MetaPageWidth);
            int OutHeight = TwipsToScrX(MetaPageHeight);
            // HasExtraInfo is set by SendPdfHlink or SendPdfBookmark when they wrote a comment for
            // this page.
            if (pPage[page].HasExtraInfo)
            {
                localpdn.PdcDrawWebHpnMetafile(metafile, (int)PhyScrResX, (int)PhyScrResY, true, false,
                      0, 0, new short[1], 1, noX, noY, OutWidth, OutHeight, BrWidth, 0, 0, 0);
            }
            metafile.Dispose();
            return true;

		}



		/// <summary>
		/// Draws the captured bands of one page into the current PDF page, starting at the top
		/// margin. A page marked BitmapMethod is drawn once as a single stitched image; otherwise
		/// each band's metafile file is loaded and drawn below the previous one. Each band is
		/// passed with its record table, height and strip height, and the next band starts where
		/// the visible part of this one ends.
		/// </summary>
		internal bool DoWebPdfPrint( int page, bool debug )
		{
			int l;
			int r;
			int t;
			int b;
			float fac;
			string fname = "";
			fac = 0;
            if (page < PageCount)
            {
                int LtInset;
                int TopInset;
                int MetaPageWidth;
                int MetaPageHeight;
                // Margins and size of page 0 apply to every page.
                tern.TerGetMarginEx(0, out l, out r, out t, out b, out LtInset, out TopInset);
                tern.TerGetPageOrientEx(0, out MetaPageWidth, out MetaPageHeight);
                int toppos = TwipsToScrY(t);
                // height and fac are the band height scaled from browser pixels to page pixels;
                // fac keeps the fraction so OutHeight can be rounded after division by
                // PropResFactor.
                int height = MulDiv(BandHeight, BodyWidth, BrWidth);
                fac = BandHeight * BodyWidth / (float)BrWidth;
                int k;
                for (k = 0; k < pPage[page].bands; k++)
                {
                    if ((pPage[page].FirstBand + k) > BandCount)
                    {
                        break;
                    }
                    if (pPage[page].BitmapMethod)
                    {
                        metafile = StitchPageBands(page, out height, debug);
                        // A failed stitch leaves the page with no band image.
                        if (metafile == null)
                        {
                            break;
                        }
                        fac = (float)height;
                        CurBand = (pPage[page].FirstBand + k);
                    }
                    else
                    {
                        MakeBandFileName(page, k, out fname);
                        try
                        {
                            metafile = new Metafile(fname);
                        }
                        catch (Exception ex)
                        {
                            if (PropLog)
                            {
                                LogPrintf(new object[] { "**Could not create metafile from the disk emf (DoWebPdfPrint)**", ex.ToString() });
                            }
                            // metafile from disk failed
                            break;
                        }
                        CurBand = (pPage[page].FirstBand + k);
                        height = MulDiv(pBand[CurBand].height, BodyWidth, BrWidth);
                        fac = pBand[CurBand].height * BodyWidth / (float)BrWidth;
                    }
                    int noX = TwipsToScrX(l);
                    int SaveWidth;
                    int SaveHeight;
                    int OutWidth = SaveWidth = TwipsToScrX(MetaPageWidth - l - r);
                    int noY = toppos;
                    int OutHeight = SaveHeight = height;
                    OutWidth = OutWidth / PropResFactor;
                    // Example: fac 332.8 with PropResFactor 1 gives OutHeight 333.
                    OutHeight = (int)((fac / PropResFactor) + 0.5);
                    short[] bndydata = pBand[CurBand].pBandRecY;

                    int bndycount;
                    bndycount = ((pBand[CurBand].pBandRecY != null) ? pBand[CurBand].pBandRecY.Length : 0);
                    localpdn.PdcDrawWebHpnMetafile(metafile, (int)PhyScrResX, (int)PhyScrResY, true, true,
                        CurBand, k, bndydata, bndycount, noX, noY, OutWidth, OutHeight, BrWidth * PropResFactor,
                        pBand[CurBand].height, pBand[CurBand].BotStripHeight, HExtra * PropResFactor);
                    OutWidth = SaveWidth;
                    OutHeight = SaveHeight;
                    if (debug || PropLog)
                    {
                        PrintBandLines(CurBand, toppos, noX, noY, OutWidth, OutHeight);
                    }
                    metafile.Dispose();
                    // The stitched image covers the whole page, so one pass is enough.
                    if (pPage[page].BitmapMethod)
                    {
                        break;
                    }
                    // Band files are kept for inspection when debugging or logging.
                    if (!debug && !PropLog)
                    {
                        File.Delete(fname);
                    }
                    // Advances by the band's visible height only, so the next band, which starts
                    // at the top of this band's strip, lands just under the visible part. With a
                    // 500-pixel band, a 20-pixel strip, BodyWidth 624 and BrWidth 900 the step is
                    // MulDiv(480, 624, 900) = 333.
                    toppos += MulDiv(pBand[CurBand].height - pBand[CurBand].BotStripHeight, BodyWidth, BrWidth);
                }
            }
            return true;
		}

		/// <summary>
		/// Enumeration callback for every record of a band metafile. The record counter is raised
		/// first so it indexes pRecY. Text, polygon and picture records go to their handlers; while
		/// printing, a false answer skips the record. Every other record, and every kept one, is
		/// copied into a managed array and played through the shared metafile. Returning true keeps
		/// the enumeration going.
		/// </summary>
		internal bool EnhMetafileProc( EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback )
		{
			byte[] managedArray = null;
            RecNo++;
            if (type == EmfPlusRecordType.EmfExtTextOutA || type == EmfPlusRecordType.EmfExtTextOutW)
            {
                if (!DoExtTextOut(type, DataSize, pData) && InPrinting)
                {
                    return true;
                }
            }
            else
            {
                if (type == EmfPlusRecordType.EmfPolygon16)
                {
                    if (InPrinting && !DoPolygon16(type, DataSize, pData))
                    {
                        return true;
                    }
                }
                else
                {
                    if (type == EmfPlusRecordType.EmfBitBlt)
                    {
                        if (!DoBitBlt(type, flags, DataSize, pData) && InPrinting)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (type == EmfPlusRecordType.EmfStretchBlt)
                        {
                            if (!DoStretchBlt(type, flags, DataSize, pData) && InPrinting)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (type == EmfPlusRecordType.EmfAlphaBlend)
                            {
                                if (!DoAlphaBlend(type, flags, DataSize, pData) && InPrinting)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if (type == EmfPlusRecordType.EmfMaskBlt)
                                {
                                    if (!DoMaskBlt(type, flags, DataSize, pData) && InPrinting)
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    if (type == EmfPlusRecordType.EmfStretchDIBits && (!DoStretchDIBits(type, flags, DataSize, pData) && InPrinting))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A record without data is played with a null array.
            if (pData != IntPtr.Zero)
            {
                managedArray = new byte[DataSize];
                Marshal.Copy(pData, managedArray, 0, DataSize);
            }
            metafile.PlayRecord(type, flags, DataSize, managedArray);
            return true;
		}

		/// <summary>
		/// Plays a band's metafile handle into a memory bitmap of the band's size so the record
		/// handlers can measure it, then frees what it made. The Metafile wraps the handle without
		/// owning it, so disposing it leaves the handle for RenderBand to delete.
		/// </summary>
		internal bool ExamineBand( IntPtr hMeta, bool debug )
		{
			System.Drawing.Graphics control = null;
			IntPtr hBmpOld;
			IntPtr dc = Win32.GetDC(IntPtr.Zero);
            hPlayDC = Win32.CreateCompatibleDC(dc);
            IntPtr hBmp = Win32.CreateCompatibleBitmap(dc, BrWidth, CurBandHeight);
            hBmpOld = Win32.SelectObject(hPlayDC, hBmp);
            Win32.ReleaseDC(IntPtr.Zero, dc);
            control = Graphics.FromHdc(hPlayDC);
            // RecNo starts one below the first record index because EnhMetafileProc raises it
            // before each record.
            RecNo = -1;
            metafile = new Metafile(hMeta, false);
            Graphics.EnumerateMetafileProc  callback = new Graphics.EnumerateMetafileProc(this.EnhMetafileProc);
            control.EnumerateMetafile(metafile, new Rectangle(0, 0, BrWidth, CurBandHeight), callback);
            control.Dispose();
            metafile.Dispose();
            // The previous bitmap goes back into the DC before the band bitmap and the DC are
            // deleted.
            Win32.SelectObject(hPlayDC, hBmpOld);
            Win32.DeleteObject(hBmp);
            Win32.DeleteDC(hPlayDC);
			return true;
		}

		/// <summary>
		/// Returns true when val is 0, the PDFLINK_EXT value.
		/// </summary>
		internal bool False( int val )
		{
			return val == HtmlPDFMain.PDFLINK_EXT;
		}

		/// <summary>
		/// Walks every element of the loaded page once to collect section starts from CSS page
		/// breaks, heading bookmarks and link records, and returns the lowest element bottom in
		/// LastY. Positions are absolute browser pixels, built by adding each offsetParent's
		/// offsets to the element's own. Section 0 starts at y 0; other sections are added unsorted
		/// and SetBandInfo sorts them. Returns false at the first collection, element or tag it
		/// cannot read, keeping what it collected so far.
		/// </summary>
		internal bool GetElementData( string InFile, out int LastY )
		{
			int childs;
            int k;
            LastY = 0;
            MaxSects = 1;
            pSect = new ClsSect[(MaxSects + 1)];
            pSect[HtmlPDFMain.PDFLINK_EXT] = new ClsSect();
            pSect[HtmlPDFMain.PDFLINK_EXT].y = HtmlPDFMain.PDFLINK_EXT;
            TotalSects = 1;
            pBookmark = null;
            pLink = null;
            TotalBookmarks = TotalLinks = 0;
            mshtml.IHTMLElementCollection pColAll = (mshtml.IHTMLElementCollection)pDocBody.all;
            if (pColAll == null)
            {
                PrintError(MSG_WEB, "get_all element failed", "GetElementData");
                return false;
            }
            // how many child elements do we have
            childs = pColAll.length;
            for (k = 0; k < childs; k++)
            {
                mshtml.IHTMLElement pEleChild = null;
                mshtml.IHTMLElement pTEmpEle;
                mshtml.IHTMLElement pParentEle;
                string pTag = null;
                int height = 0;
                int width = 0;
                int top = 0;
                int left = 0;
                pEleChild = (mshtml.IHTMLElement)pColAll.item(k, 0);
                if (pEleChild == null)
                {
                    PrintError(MSG_WEB, "get child element failed", "GetElementData");
                    return false;
                }
                pTag = pEleChild.tagName;
                if (pTag == null)
                {
                    PrintError(MSG_WEB, "get child tag name failed", "GetElementData");
                    return false;
                }
                left = pEleChild.offsetLeft;
                top = pEleChild.offsetTop;
                for (pTEmpEle = pEleChild; pTEmpEle != null; pTEmpEle = pParentEle)
                {
                    pParentEle = pTEmpEle.offsetParent;
                    if (pParentEle == null)
                    {
                        break;
                    }
                    left += pParentEle.offsetLeft;
                    top += pParentEle.offsetTop;
                }
                width = pEleChild.offsetWidth;
                height = pEleChild.offsetHeight;
                if (top + height > LastY)
                {
                    LastY = top + height;
                }
                mshtml.IHTMLStyle style = pEleChild.style;
                if (style != null)
                {
                    string v3 = null;
                    v3 = style.pageBreakBefore;
                    if (v3 != null)
                    {
                        // Breaks of always, left and right start a section, at the element's top
                        // for page-break-before and at its bottom for page-break-after. The array
                        // grows to TotalSects + 50 + half the old capacity, so from 1 it grows to
                        // 51.
                        if (strcmpi(v3, "always") == 0 || strcmpi(v3, "left") == 0 || strcmpi(v3, "right") == 0)
                        {
                            if (TotalSects >= MaxSects)
                            {
                                MaxSects = TotalSects + 50 + MaxSects / 2;
                                pSect = ReAlloc(pSect, (MaxSects + 1));
                            }
                            pSect[TotalSects] = new ClsSect();
                            pSect[TotalSects].y = top;
                            TotalSects++;
                        }
                    }
                    v3 = style.pageBreakAfter;
                    if (v3 != null)
                    {
                        if (strcmpi(v3, "always") == 0 || strcmpi(v3, "left") == 0 || strcmpi(v3, "right") == 0)
                        {
                            if (TotalSects >= MaxSects)
                            {
                                MaxSects = TotalSects + 50 + MaxSects / 2;
                                pSect = ReAlloc(pSect, (MaxSects + 1));
                            }
                            pSect[TotalSects] = new ClsSect();
                            pSect[TotalSects].y = top + height;
                            TotalSects++;
                        }
                    }
                    style = null;
                }
                if (PropBookmark)
                {
                    if (strcmpi(pTag, "h1") == 0 || strcmpi(pTag, "h2") == 0 || strcmpi(pTag, "h3") == 0 
                        || strcmpi(pTag, "h4") == 0 || strcmpi(pTag, "h5") == 0 || strcmpi(pTag, "h6") == 0 
                        || strcmpi(pTag, "h7") == 0 || strcmpi(pTag, "h8") == 0 || strcmpi(pTag, "h9") == 0)
                    {
                        // Heading level is the digit minus one, so h1 gives 0 and h3 gives 2.
                        // Failures reading the heading text are ignored.
                        int level = (int)pTag[1] - 49;
                        string v2 = null;
                        try
                        {
                            v2 = pEleChild.innerText;
                            if (v2 != null)
                            {
                                SetPdfBookmark(v2, level, top);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // An anchor counts when its name or its href is non-empty; a failure reading
                // either one leaves that one unset.
                if (PropHyperlink && strcmpi(pTag, "a") == 0)
                {
                    bool ahef = false;
                    bool aname = false;
                    string pName = null;
                    try
                    {
                        pName = (string)pEleChild.getAttribute("name", 0);
                        if (pName != null && pName.Length > 0)
                        {
                            aname = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    string pHref = null;
                    try
                    {
                        pHref = (string)pEleChild.getAttribute("href", 0);
                        if (pHref != null && pHref.Length > 0)
                        {
                            ahef = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (ahef || aname)
                    {
                        SetPdfHlink(pEleChild, pHref, pName, left, top, width, height, InFile);
                    }
                }
            }
            return true;

		}
		
		/// <summary>
		/// Reads the browser version from the Version Vector registry value, first for the current
		/// user and then for the machine, keeping the part before the first dot: "9.0000" gives 9.
		/// A missing key or value or a text that is not a number leaves 0 and the next source is
		/// tried. Without a registry value, an operating system whose major version is at least 6
		/// and minor version at least 1 gives 9, any other gives 8.
		/// </summary>
		private int GetIEVersion()
		{
			RegistryKey keyRes;
            string value;
            int dot;
            int VersionNum = 0;
            try
            {
                keyRes = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Version Vector", true);
                value = (string)keyRes.GetValue("IE");
                dot = value.IndexOf(".");
                if (dot > 0)
                {
                    value = value.Substring(0, dot);
                }
                VersionNum = Convert.ToInt32(value);
                keyRes.Close();
            }
            catch (Exception)
            {
            }
            if (VersionNum == 0)
            {
                try
                {
                    keyRes = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Version Vector", true);
                    value = (string)keyRes.GetValue("IE");
                    dot = value.IndexOf(".");
                    if (dot > 0)
                    {
                        value = value.Substring(0, dot);
                    }
                    VersionNum = Convert.ToInt32(value);
                    keyRes.Close();
                }
                catch (Exception)
                {
                }
            }
            if (VersionNum != 0)
            {
                return VersionNum;
            }
            Version winver = Environment.OSVersion.Version;
            if (winver.Major >= 6 && winver.Minor >= 1)
            {
                return 9;
            }
            return 8;
		}
		
		/// <summary>
		/// Computes the printable body of page 0 in screen pixels. Headers and footers are inserted
		/// and the document repaginated first, so the page values are read after they are in place.
		/// Width and height below one inch (1440 twips) are raised to one inch. Example: a
		/// 12240-twip page with 1080-twip side margins leaves 10080 twips, 672 pixels at 96 pixels
		/// per inch.
		/// </summary>
		private bool GetPageRect( out Win32.RECT rect )
		{
			int pagewidth;
            int pageheight;
            int tlinset;
            int tlinsetright;
            int ttopinset;
            int ttopinsetbot;
            for (int j = 0; j < 4; j++)
            {
                if (HdrFtr[j].ptr != null && HdrFtr[j].ptr.Length != 0)
                {
                    tern.TerPosHdrFtrEx(0, HdrFtr[j].HdrFtrChar, 0, false);
                    if (HdrFtr[j].type == HtmlPDFMain.HFTYPE_TEXT)
                    {
                        tern.InsertTerText(HdrFtr[j].ptr, false);
                    }
                    else
                    {
                        tern.InsertRtfBuf(HdrFtr[j].ptr, -1, -1, false);
                    }
                }
            }
            tern.TerPosBodyText(0, 0, true);
            tern.TerRepaginate(true);
            tern.TerGetPageOrientEx(0, out pagewidth, out pageheight);
            tern.TerGetMarginEx(0, out tlinset, out tlinsetright, out ttopinset, out ttopinsetbot, out ttopinsetbot, out ttopinsetbot);
            // The top and bottom values used for the height come from TerGetPageParam with 1 and
            // 3, replacing the margins just read.
            ttopinset = tern.TerGetPageParam(0, 1);
            ttopinsetbot = tern.TerGetPageParam(0, 3);
            pagewidth = pagewidth - (tlinset + tlinsetright);
            pageheight = pageheight - (ttopinset + ttopinsetbot);
            if (pagewidth < 1440)
            {
                pagewidth = 1440;
            }
            if (pageheight < 1440)
            {
                pageheight = 1440;
            }
            pagewidth = TwipsToScrX(pagewidth);
            pageheight = TwipsToScrY(pageheight);
            rect.left = (rect.top = 0);
            rect.right = pagewidth;
            rect.bottom = pageheight;
            return true;
		}
		
		/// <summary>
		/// Returns the element to scroll and draw: the body's parent when it reports a positive
		/// client width and height, otherwise the body itself; null only when the parent cannot be
		/// read, after reporting the error. It clears pRenderEle2, and callers store the result
		/// there.
		/// </summary>
		private mshtml.IHTMLElement2 GetRenderElement()
		{
			mshtml.IHTMLElement2 pRender = null;
			mshtml.IHTMLElement pEleParent = null;
            mshtml.IHTMLElement2 pBodyPEle2;
            pRenderEle2 = null;
            pEleParent = pDocBody.parentElement;
            if (pEleParent == null)
            {
                PrintError(MSG_WEB, "GetRenderElement, get pEleParent failed", "GetRenderElement");
                return pRender;
            }
            pBodyPEle2 = (mshtml.IHTMLElement2)pEleParent;
            int nWidth = pBodyPEle2.clientWidth;
            int nHeight = pBodyPEle2.clientHeight;
            if (nWidth > 0 && nHeight > 0)
            {
                pRender = pBodyPEle2;
                pBodyPEle2 = null;
            }
            if (pRender == null)
            {
                pRender = (mshtml.IHTMLElement2)pDocBody;
            }
            return pRender;
		}
		
		/// <summary>
		/// Converts an HTML string and returns the PDF as a string with one character per byte (see
		/// PDFStrToBytes), or null on failure. The browser route needs a single-threaded apartment,
		/// so then the work runs on a new STA thread and this call waits for it.
		/// </summary>
		public string ConvertToPDF( string InHTMLStr )
		{
            ParamStr1 = InHTMLStr;
            ResultStr = null;
            if (PropUseWebBrowser)
            {
                Thread UIThread = new Thread(ConvertBuffer2);
                UIThread.SetApartmentState(ApartmentState.STA);
                UIThread.Start();
                UIThread.Join();
            }
            else
            {
                ConvertBuffer2();
            }
            
            return ResultStr;
		}
		
		/// <summary>
		/// Thread body for the string overload: reads ParamStr1 and leaves the PDF in ResultStr.
		/// </summary>
		internal void ConvertBuffer2()
		{
            string Html = ParamStr1;

            ResultStr = null;
            PDFSubMain htn;
            //  intitialize TE and Html Tern object
            if (InitConversion(out tern, out htn))
            {
                if (PropUseWebBrowser)
                {
                    ResultStr = WebConvertBuffer(Html);
                }
                else
                {
                    // HFTYPE_RTF is 1 here, the value DoPdf passes when reading an HTML string
                    // from MoreFiles.
                    if (!htn.HtsRead(HtmlPDFMain.HFTYPE_RTF, "", Html, ""))
                    {
                        // that will set the program error
                        PrintError(MSG_READ_ERROR, null, null);
                        return;
                    }
                    if (!DoPdf(tern, htn, "", out ResultStr, ""))
                    {
                        PrintError(MSG_CONVERSION, "File conversion error", null);
                        return;
                    }
                }
                tern.Dispose();
            }

		}
		
		/// <summary>
		/// Converts an HTML file or web address into a PDF file and returns whether it worked,
		/// using an STA thread for the browser route as the string overload does.
		/// </summary>
		public bool ConvertToPDF( string InputHTMLFile, string OutPDFFile )
		{
            ParamStr1 = InputHTMLFile;
            ParamStr2 = OutPDFFile;
            ResultBool = false;
            if (PropUseWebBrowser)
            {
                Thread UIThread = new Thread(ConvertFile2);
                UIThread.SetApartmentState(ApartmentState.STA);
                UIThread.Start();
                UIThread.Join();
            }
            else
            {
                ConvertFile2();
            }
            return ResultBool;
		}

		/// <summary>
		/// Thread body for the file overload: ParamStr1 is the input and ParamStr2 the output, and
		/// the result goes to ResultBool.
		/// </summary>
		public void ConvertFile2()
		{
            ResultBool = false;
            string InFile = ParamStr1;
            string OutFile = ParamStr2;
            string MoreInFile = "";
            if (InFile.IndexOf("www.") == 0)
            {
                MoreInFile += "http://";
            }
            MoreInFile += InFile;
            if (MoreInFile.IndexOf("http://") != 0 && MoreInFile.IndexOf("https://") != 0 && System.IO.File.Exists(MoreInFile) == false)
            {
                PrintError(1, "Input File Not Found!", "HpsConvertFile");
                return;
            }
            // initialize TE and Html Tern object
            PDFSubMain htn;
            if (InitConversion(out tern, out htn))
            {
                // make the file name absolute from Curdir
                tern.TerDocName(false, ref MoreInFile);
                if (PropUseWebBrowser)
                {
                    ResultBool = WebConvertFile(MoreInFile, OutFile);
                }
                else
                {
                    // HFTYPE_TEXT is 0 here, the value DoPdf passes when reading a file from
                    // MoreFiles.
                    if (!htn.HtsRead(HtmlPDFMain.HFTYPE_TEXT, MoreInFile, "", ""))
                    {
                        // that will set the program error
                        PrintError(MSG_READ_ERROR, null, null);
                        return;
                    }
                    ResultBool = true;
                    string OutPdf;
                    if (!DoPdf(tern, htn, OutFile, out OutPdf, MoreInFile))
                    {
                        ResultBool = false;
                        PrintError(MSG_CONVERSION, "File conversion error", null);
                    }
                }
                tern.Dispose();
            }

		}
		
		/// <summary>
		/// Returns the whole content of a file, or "" when the name is empty or the file does not
		/// exist; StreamReader detects a byte order mark and otherwise reads UTF-8.
		/// </summary>
		public string HTMLFileToStr( string htmlfile )
		{
			StreamReader sr = null;
			if(htmlfile.Length==0) return("");
			if(! File.Exists(htmlfile)) return("");
			sr=new StreamReader(htmlfile);
			if(sr==null) return("");
			string html=sr.ReadToEnd();
			sr.Close();
			return(html);
		}

		/// <summary>
		/// Returns the last message id from PrintError with its text and debug text; the texts are
		/// kept only in server mode or with HPFLAG_RETURN_MSG_ID.
		/// </summary>
		public int GetLastMessage( out string message, out string DebugMsg )
		{
			message = HpsLastMsgText;
            DebugMsg = HpsLastDebugMsg;
            return HpsLastMsg;

		}

		/// <summary>
		/// Clears the last message so a later GetLastMessage shows only newer errors.
		/// </summary>
		public bool ResetLastMessage()
		{
            HpsLastMsg = 0;
            HpsLastDebugMsg = "";
            HpsLastMsgText = "";
            return true;
		}

		/// <summary>
		/// Sets or clears the given bits of HpsFlags and returns the new value: with flags 3,
		/// clearing 1 gives 2.
		/// </summary>
		public int SetFlags( bool set, int flags )
		{
			if(set)	HpsFlags|=flags; else ResetUintFlag(ref HpsFlags, flags);
			return HpsFlags;
		}

		/// <summary>
		/// Stores text for one header or footer slot (HF_ constants) with its HFTYPE_ type; returns
		/// false for a slot outside 0 to 3. HTML text is turned into RTF by InitConversion, so it
		/// must be set before ConvertToPDF.
		/// </summary>
		public bool SetHdrFtrText( int HfId, int type, string text )
		{
			if(HfId<0||HfId>=4) return(false);
			HdrFtr[HfId].type=type;
			HdrFtr[HfId].ptr=text;
			return(true);
		}
		/// <summary>
		/// Sets an array of html or RTF files for corversion to an existing PDF file or to accumulate in the same PDF file
		/// </summary>
		/// <param name="MoreHtml">Array of html or RTF file(s</param>
		/// <param name="AreFiles">True if the array is files, false if the array is HTML or RTF buffers</param>
		/// <returns>nothing</returns>
		/// 
		public void SetMoreFiles(string[] MoreHtml, bool AreFiles)
		{
			// Only DoPdf reads these; the browser route converts just the first input.
			MoreFiles=MoreHtml;
			IsMoreFile=AreFiles;
			return;
		}

		public bool SetPageMargin( int left, int right, int top, int bot )
		{
			// Uses 720 for both the header and the footer distance.
			return SetPageMargin2(left, right, top, bot, 720, 720);
		}

		/// <summary>
		/// Stores margins and header and footer distances for SetPaper, which applies them during
		/// InitConversion, so they take effect at the next conversion.
		/// </summary>
		public bool SetPageMargin2(int left, int right, int top, int bot, int HdrY, int FtrY)
		{
            MarginSet = true;
            MargLeft = left;
            MargRight = right;
            MargTop = top;
            MargBot = bot;
            HdrDist = HdrY;
            FtrDist = FtrY;
            return true;
		}

		/// <summary>
		/// Stores the orientation for SetPaper, which passes it to TerSetSectOrient.
		/// </summary>
		public bool SetPaperOrient(bool IsPortrait)
		{
            OrientSet = true;
            PaperIsPortrait = IsPortrait;
            return true;
		}

		/// <summary>
		/// Stores paper kind and size for SetPaper, which passes them to TerSetSectPageSize.
		/// </summary>
		public bool SetPaperSize(System.Drawing.Printing.PaperKind kind, int width, int height)
		{
            PaperSet = true;
            PprKind = kind;
            PaperWidth = width;
            PaperHeight = height;
            return true;
		}
		/// <summary>
		/// returns a byte[] buffer that contains the requested PDF file
		/// </summary>
		/// <param name="pdfstr">The PDF file as a string returned by convert to PDF.</param>
		/// <returns>byte[] buffer that contains the requested PDF file.
		/// Returns null if an error condition.</returns>
		public byte[] PDFStrToBytes(string pdfstr)
		{
			if (pdfstr == null) return(null);
			int len = pdfstr.Length;
			byte[] PdfData = new byte[len];
			for ( int h = 0; h < len; h++ )
			{
				PdfData[h] = (byte)pdfstr[h];
			}
			return(PdfData);
		}

		/// <summary>
		/// Writes a string buffer that contains a PDF string to a PDF file.
		/// </summary>
		/// <param name="savefilepath">Full pathname of the PDF file to receive the data.</param>
		/// <param name="PdfString">String buffer that contains a PDF string</param>
		/// <returns>True if successful</returns>
		public bool WriteToPDFFile(string savefilepath, string PdfString)
		{
			// Turns the string into bytes the same way as PDFStrToBytes and replaces any existing
			// file; an exception while creating or writing leaves the result false.
			bool bRet = false;
			int len = PdfString.Length;
			byte[] PdfData = new byte[len];
			for ( int h = 0; h < len; h++ )
			{
				PdfData[h] = (byte)PdfString[h];
			}
			BinaryWriter objBinaryWriter = null;
			try
			{
				FileStream fileStream = new FileStream(savefilepath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
				objBinaryWriter = new System.IO.BinaryWriter(fileStream);
				if (objBinaryWriter != null)
				{
					objBinaryWriter.Write (PdfData);
					objBinaryWriter.Close ();
					bRet = true;
				}
			}
			catch (Exception)
			{
			}
			return(bRet);
		}

		// local methods
		internal float InchesToMm(int x)
		{
			// Inches to millimetres at 25.4 per inch.
			return x * 25.4f;
		}
		
		/// <summary>
		/// Creates and configures the text control and the HTML reader bound to it, turns HTML
		/// headers and footers into RTF, applies paper settings, reads the browser version and
		/// creates the PDF writer. Both routes call it first. Returns true in every case.
		/// </summary>
		internal bool InitConversion( out SELVELOR.PDFTextControl pdfreturn, out PDFSubMain pdfhturn )
		{
			pdfreturn = PDFSubMain.HtnTern();
			pdfreturn.Width = 576;
			pdfreturn.UseWindow = false;
			pdfreturn.TerSetFlags(true, 1048580);
			pdfreturn.TerSetFlags2(true, 2048);
			pdfreturn.TerSetFlags3(true, 545259520);
			pdfreturn.TerSetFlags5(true, 1207959552);
			pdfreturn.TerSetFlags6(true, 256);
			pdfreturn.TerSetFlags8(PropHideEmptyCells, 2);
			pdfreturn.InServer = true;
			pdfreturn.TerSetDefTabWidth(720,false);
			pdfreturn.SetTerDefaultFont("Times New Roman",10,0,System.Drawing.Color.Black,false);
			pdfhturn = new PDFSubMain(pdfreturn);
			pdfhturn.HtsSetFlags(true, 33);
			// KeepRowTogether and ExpandTextBox each add one reader flag.
			if(PropKeepRowTogether) pdfhturn.HtsSetFlags2(true, 512);
			if(PropExpandTextBox) pdfhturn.HtsSetFlags2(true, 1024);
			pdfhturn.ProjectFolder = PropProjectFolder;
			Assembly assem = Assembly.GetAssembly(pdfhturn.GetType());
			pdfreturn.TerSetHtnAssembly(assem);
			pdfreturn.TerSetHtnObject(pdfhturn);

            // now retrieve any header and footers
            for (int k = 0; k < 4; k++)
            {
                // Each HTML slot is read into the control and the control's Data is stored back in
                // the slot; the type becomes RTF only when Data is not null, otherwise the slot
                // stays empty and is skipped later. The same two commands as in DoPdf then run
                // before the next slot.
                if (HdrFtr[k].ptr != null && HdrFtr[k].ptr.Length > 0 && HdrFtr[k].type == HFTYPE_HTML)
                {
                    pdfhturn.HtsRead(HtmlPDFMain.HFTYPE_RTF, "", HdrFtr[k].ptr, "");
                    HdrFtr[k].ptr = null;
                    pdfreturn.TerSetOutputFormat(2);
                    HdrFtr[k].ptr = pdfreturn.Data;
                    if (HdrFtr[k].ptr != null)
                    {
                        HdrFtr[k].type = HFTYPE_RTF;
                    }
                    pdfreturn.Command = 625;
                    pdfreturn.Command = 606;
                    pdfreturn.TerSetModify(false);
                }
            }

            SetPaper(pdfreturn);

            IEVersion = GetIEVersion();
            localpdn = new DORRINIX.PDFPdn();
            return true;

		}
		
		/// <summary>
		/// Reads the screen's logical pixels per inch and computes the physical ones from its pixel
		/// count and size in millimetres: 1920 pixels over 508 mm gives 96.
		/// </summary>
		internal bool InitVars()
		{
			// get physical screen data (this may be a virtual RDP screen)
            IntPtr hdc = Win32.GetDC(IntPtr.Zero);
            ScrResX = Win32.GetDeviceCaps(hdc, Win32.LOGPIXELSX);
            ScrResY = Win32.GetDeviceCaps(hdc, Win32.LOGPIXELSY);
            int physizexmm = Win32.GetDeviceCaps(hdc, Win32.HORZSIZE);
            int physizeymm = Win32.GetDeviceCaps(hdc, Win32.VERTSIZE);
            int physizex = Win32.GetDeviceCaps(hdc, Win32.HORZRES);
            int physizey = Win32.GetDeviceCaps(hdc, Win32.VERTRES);
            PhyScrResX = physizex * 25.40f / physizexmm;
            PhyScrResY = physizey * 25.40f / physizeymm;
            Win32.ReleaseDC(IntPtr.Zero, hdc);
            return true;
		}
		
		/// <summary>
		/// Joins the arguments with spaces, writing "null object" for nulls, and appends the line
		/// with a time stamp to the fixed log file; false when the file cannot be opened.
		/// </summary>
		public bool LogPrintf(params object[] msg)
		{
			string arg = "";
			for (int k = 0; k < msg.Length; k++)
			{
				object v = msg[k];
				if (arg.Length > 0)
				{
					arg += " ";
				}
				if (v != null)
				{
					arg += v.ToString();
				}
				else
				{
					arg += "null object";
				}
			}
			return OurPrintf(arg, true);

		}

		/// <summary>
		/// Builds the file name for one band's metafile from the project folder, the current
		/// thread's hash code, the page and the band index within the page, so conversions on
		/// different threads do not share files. With no project folder, thread hash 12, page 3 and
		/// band 1 the name is band12_3_1.emf in the current directory.
		/// </summary>
		internal bool MakeBandFileName( int page, int band, out string pPictFile )
		{
			string ProjectFolder = "";
			int ThreadId = System.Threading.Thread.CurrentThread.GetHashCode();
			ProjectFolder = this.ProjectFolder;
			if(ProjectFolder.Length>0)
			{
				int strlen = ProjectFolder.Length;
				if (ProjectFolder[strlen - 1] != '\\') ProjectFolder+="\\";
			}
			pPictFile = ProjectFolder + "band" + ThreadId.ToString() + "_"
					+ page.ToString() + "_"
					+ band.ToString() + ".emf";
			return(true);
		}

		internal float MmToInches(int x)
		{
			return x / 25.4f;
		}

		/// <summary>
		/// Computes x * y / z rounded half up: MulDiv(7, 1, 2) gives 3 with remainder 1, which is
		/// at least half of 2, so 4. For a negative product the remainder is negative and the
		/// result is cut toward zero.
		/// </summary>
		internal int MulDiv( int x, int y, int z )
		{
			// returns ( x * y ) / z
			int val3;
			long num3 = x * y;
			long num = num3 / z;
			long temp = num3 % z;
			if (temp >= (z >> 1))
			{
				num++;
			}
			val3 = (int)num;
			return val3;
		}
		/// <summary>
		/// Joins the arguments like LogPrintf but shows them on screen instead of logging.
		/// </summary>
		public bool OurPrintf(params object[] msg)
		{
			string arg = "";
			for (int k = 0; k < msg.Length; k++)
			{
				object v = msg[k];
				if (arg.Length > 0)
				{
					arg += " ";
				}
				if (v != null)
				{
					arg += v.ToString();
				}
				else
				{
					arg += "null object";
				}
			}
			return OurPrintf(arg, false);
		}

		/// <summary>
		/// Appends to the log file when LogIt is true. Otherwise it appends the text to the edit
		/// child of a running debug-output window found by its class name, or shows a message box
		/// when there is no such window.
		/// </summary>
		private static bool OurPrintf(object msg, bool LogIt)
		{
            const string LogFile = "c:\\temp\\htmlpdf.log";
			IntPtr hwnd;
			string cbBuff = msg.ToString();
            if (LogIt)
            {
                StreamWriter fos = null;
                try
                {
                    fos = new StreamWriter(LogFile, true, Encoding.ASCII);
                }
                catch (System.Exception)
                {
                    return false;
                }
                string text = DateTime.Now.ToString();
                fos.Write(text);
                fos.Write(" --> ");
                fos.WriteLine(cbBuff);
                fos.Close();
                return true;
            }
            bool DisplayOnly;

            if (IntPtr.Zero != (hwnd = Win32.FindWindow("DBWin", null)))
            {
                if (IntPtr.Zero != (hwnd = Win32.GetWindow(hwnd, Win32.GW_CHILD)))
                {
                    DisplayOnly = false;
                    int j = cbBuff.Length;
                    int k;
                    // k stops at the first control character or at the end. When that is before
                    // position 32 the text is sent and then a separate line break; otherwise the
                    // line break is appended and sent with the text.
                    for (k = 0; k < j; k++)
                    {
                        if (cbBuff[k] < ' ')
                        {
                            break;
                        }
                    }
                    if (k < 32)
                    {
                        DisplayOnly = true;
                    }
                    if (!DisplayOnly)
                    {
                        cbBuff += "\r\n";
                    }
                    // Selecting at position 32767 puts the caret at the end of the edit text
                    // before the new text replaces the empty selection.
                    Win32.SendMessage(hwnd, Win32.EM_SETSEL, (IntPtr)32767, (IntPtr)32767);
                    Win32.SendMessage(hwnd, Win32.EM_REPLACESEL, IntPtr.Zero, cbBuff);
                    Win32.SendMessage(hwnd, Win32.EM_SCROLLCARET, IntPtr.Zero, IntPtr.Zero);
                    if (DisplayOnly)
                    {
                        cbBuff = "\r\n";
                        Win32.SendMessage(hwnd, Win32.EM_SETSEL, (IntPtr)32767, (IntPtr)32767);
                        Win32.SendMessage(hwnd, Win32.EM_REPLACESEL, IntPtr.Zero, cbBuff);
                        Win32.SendMessage(hwnd, Win32.EM_SCROLLCARET, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
            else
            {
                MessageBox.Show(cbBuff, "", MessageBoxButtons.OK);
            }
            return true;

		}

		private int PageToTwipsX( int x )
		{
			// Browser pixels to page pixels by BodyWidth / BrWidth, then to twips.
			x = MulDiv(x, BodyWidth, BrWidth);
			return ScrToTwipsX(x);
		}

		private int PageToTwipsY( int y )
		{
			// Vertical positions use the same width ratio, so the page keeps the browser's
			// proportions.
			y = MulDiv(y, BodyWidth, BrWidth);
			return ScrToTwipsY(y);
		}

		internal int PhyScrToPrtX( float x )
		{
			// Physical screen pixels to printer units, rounded to the nearest unit.
			return ((int)((x * PrtResX / PhyScrResX) + 0.5));
		}

		internal int PhyScrToPrtY( float x )
		{
			return ((int)((x * PrtResY / PhyScrResY) + 0.5));
		}

		internal int PhyScrToTwipsX( float x )
		{
			// Physical screen pixels to twips, rounded: 96 pixels at 96 per inch is 1440.
			return ((int)(((x * 1440) / PhyScrResX) + 0.5));
		}

		internal int PhyScrToTwipsY( float x )
		{
			return ((int)(((x * 1440) / PhyScrResY) + 0.5));
		}

		/// <summary>
		/// Draws the band's limits into the PDF over the band: red at its top, green at the top of
		/// its bottom strip and blue at its bottom, each line reaching HExtra past both sides.
		/// DoWebPdfPrint calls it with the band's own placement when debugging or logging.
		/// </summary>
		internal bool PrintBandLines( int band, int y, int left, int top, int width, int height )
		{
            // this is for debug only
            // draw a red line a the bandheight to see if we miss anything
            Rectangle rect;
            rect = new Rectangle();
            rect.X = 0;
            rect.Y = 0;
            rect.Width = BrWidth;
            rect.Height = pBand[band].height;
            IntPtr dc = Win32.GetDC(IntPtr.Zero);
            metafile = new Metafile(dc, rect, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
            System.Drawing.Graphics metadc = Graphics.FromImage(metafile);
            metadc.ScaleTransform(1, 1);
            Pen pen = new Pen(Color.Red);
            metadc.DrawLine(pen, -HExtra, 0, BrWidth + HExtra, 0);
            pen.Dispose();
            // draw the bottom strip boundary in green
            pen = new Pen(Color.Green);
            metadc.DrawLine(pen, -HExtra, pBand[band].height - pBand[band].BotStripHeight,
                BrWidth + HExtra, pBand[band].height - pBand[band].BotStripHeight);
            pen.Dispose();
            // draw the end in blue
            pen = new Pen(Color.Blue);
            metadc.DrawLine(pen, -HExtra, pBand[band].height, BrWidth + HExtra, pBand[band].height);
            pen.Dispose();
            metadc.Dispose();
            Win32.ReleaseDC(IntPtr.Zero, dc);
            localpdn.PdcDrawWebHpnMetafile(metafile, (int)PhyScrResX, (int)PhyScrResY,
                true, false, 0, 0, new short[1], 1, left, top, width, height, BrWidth, pBand[band].height, pBand[band].BotStripHeight, HExtra);
            metafile.Dispose();
            return true;
		}

		/// <summary>
		/// Records MsgId always; in server mode or with HPFLAG_RETURN_MSG_ID it also keeps both
		/// texts for GetLastMessage, otherwise it shows msg in a message box captioned with
		/// DebugMsg. Returns false so callers can return its result.
		/// </summary>
		internal bool PrintError( int MsgId, string msg, string DebugMsg )
		{
			bool OnlyFirstMsg = false;
            if ((HpsFlags & HtmlPDFMain.HPFLAG_RETURN_MSG_ID) != 0 || InServer)
            {
                OnlyFirstMsg = true;
            }
            HpsLastMsg = MsgId;
            if (OnlyFirstMsg)
            {
                // cache DebugMsg and msg
                HpsLastDebugMsg = DebugMsg;
                HpsLastMsgText = msg;
            }
            else
            {
                MessageBox.Show(msg, DebugMsg, MessageBoxButtons.OK);
            }
            return false;

		}
		
		/// <summary>
		/// Moves the bottom strip of a page's last band to the next page: every later page and band
		/// of the same section starts that many pixels higher, and the section's last band grows by
		/// the strip. When that band outgrows BandHeight it is split, and when its page then holds
		/// more than BandsPerPage bands the new band gets a page of its own; after a split, page,
		/// band and section counts and indexes are rebuilt. Returns true in every case.
		/// </summary>
		internal bool PropogateBotStripHeight( int sect, int page, int band )
		{
            int botHeight = pBand[band].BotStripHeight;
            bool NewBand = false;
            if (botHeight != 0)
            {
                int i;
                int LastPage = 0;
                i = 0;
                // The section's last page is found by adding the page counts of sections 0 through
                // sect.
                while (i <= sect)
                {
                    LastPage += pSect[i].pages;
                    i++;
                }
                LastPage--;
                int LastBand = pPage[LastPage].FirstBand + pPage[LastPage].bands - 1;
                i = page + 1;
                while (i <= LastPage)
                {
                    ClsPage temp = pPage[i];
                    temp.y -= botHeight;
                    i++;
                }
                i = band + 1;
                while (i <= LastBand)
                {
                    ClsBand temp = pBand[i];
                    temp.y -= botHeight;
                    i++;
                }
                ClsBand temp2 = pBand[LastBand];
                temp2.height += botHeight;
                // Example: BandHeight 500, a last band of 480 and a strip of 30 give 510, so it
                // becomes 500 and a new band of 10 starts 500 pixels below it.
                if (pBand[LastBand].height > BandHeight)
                {
                    int NewBandY = LastBand + 1;
                    BandCount++;
                    pBand = ReAlloc(pBand, BandCount + 1);
                    i = BandCount - 1;
                    while (i > NewBandY)
                    {
                        pBand[i] = pBand[i - 1];
                        i--;
                    }
                    pBand[NewBandY] = new ClsBand();
                    pBand[NewBandY].y = pBand[LastBand].y + BandHeight;
                    pBand[NewBandY].height = pBand[LastBand].height - BandHeight;
                    pBand[LastBand].height = BandHeight;
                    pBand[NewBandY].page = pBand[LastBand].page;
                    pBand[NewBandY].band = pBand[LastBand].band + 1;
                    ClsPage temp3 = pPage[LastPage];
                    temp3.bands++;
                    ClsSect temp4 = pSect[sect];
                    temp4.bands++;
                    NewBand = true;
                    if (pPage[LastPage].bands > BandsPerPage)
                    {
                        // The new page holds only the new band; later bands' page indexes move up
                        // by one.
                        int NewPageY = LastPage + 1;
                        PageCount++;
                        pPage = ReAlloc(pPage, PageCount + 1);
                        i = PageCount - 1;
                        while (i > NewPageY)
                        {
                            pPage[i] = pPage[i - 1];
                            i--;
                        }
                        pPage[NewPageY] = new ClsPage();
                        pPage[NewPageY].y = pBand[NewBandY].y;
                        pPage[NewPageY].bands = 1;
                        pPage[NewPageY].FirstBand = NewBandY;
                        pPage[NewPageY].sect = pPage[LastPage].sect;
                        ClsPage temp5 = pPage[LastPage];
                        temp5.bands--;
                        pBand[NewBandY].page = NewPageY;
                        pBand[NewBandY].band = 0;
                        ClsSect temp6 = pSect[sect];
                        temp6.pages++;
                        i = NewBandY + 1;
                        while (i < BandCount)
                        {
                            ClsBand temp7 = pBand[i];
                            temp7.page++;
                            i++;
                        }
                    }
                }
                // The rebuild walks pPage in order, giving each page consecutive bands and
                // recounting each section's pages and bands.
                if (NewBand)
                {
                    i = 0;
                    while (i < TotalSects)
                    {
                        pSect[i].pages = pSect[i].bands = 0;
                        i++;
                    }
                    int BeginBand = 0;
                    i = 0;
                    while (i < PageCount)
                    {
                        pPage[i].FirstBand = BeginBand;
                        for (int j = BeginBand; j < (BeginBand + pPage[i].bands); j++)
                        {
                            pBand[j].page = i;
                            pBand[j].band = j - BeginBand;
                        }
                        sect = pPage[i].sect;
                        ClsSect temp8 = pSect[sect];
                        temp8.pages++;
                        ClsSect temp9 = pSect[sect];
                        temp9.bands += pPage[i].bands;
                        BeginBand += pPage[i].bands;
                        i++;
                    }
                }
            }
            return true;
		}
		
		/// <summary>
		/// Reads the first five characters of a file as text into pSign; false when the file is
		/// missing or shorter.
		/// </summary>
		internal bool ReadFileSignature( string InpFile, out string pSign )
		{
			int NbrBytesRead = 5;
            char[] fSign = new char[NbrBytesRead];
            pSign = "";
            if (File.Exists(InpFile))
            {
                StreamReader fr = null;
                fr = new StreamReader(InpFile);
                if (fr != null)
                {
                    if (NbrBytesRead != fr.Read(fSign, 0, NbrBytesRead))
                    {
                        return false;
                    }
                    pSign = new string(fSign, 0, NbrBytesRead);
                    fr.Close();
                    return true;
                }
            }
            return false;

		}
		
		/// <summary>
		/// Each ReAlloc returns a new array of count entries holding the old entries that fit; the
		/// other entries are null or default, and a null OldObj gives an array of nulls.
		/// </summary>
		internal ClsBand[] ReAlloc( ClsBand[] OldObj, int count )
		{
			ClsBand[] obBuff1 = new ClsBand[count];
            int j;
            if (OldObj != null)
            {
                for (j = 0; j < count; j++)
                {
                    if (j >= OldObj.Length)
                    {
                        break;
                    }
                    obBuff1[j] = OldObj[j];
                }
            }
            return obBuff1;
        }
		
		internal  ClsBookmark[] ReAlloc( ClsBookmark[] OldObj, int count )
		{
			ClsBookmark[] obBuff1 = new ClsBookmark[count];
            int j;
            if (OldObj != null)
            {
                for (j = 0; j < count; j++)
                {
                    if (j >= OldObj.Length)
                    {
                        break;
                    }
                    obBuff1[j] = OldObj[j];
                }
            }
            return obBuff1;
        }
		
		internal ClsPage[] ReAlloc( ClsPage[] OldObj, int count )
		{
			ClsPage[] obBuff1 = new ClsPage[count];
            int j;
            if (OldObj != null)
            {
                for (j = 0; j < count; j++)
                {
                    if (j >= OldObj.Length)
                    {
                        break;
                    }
                    obBuff1[j] = OldObj[j];
                }
            }
            return obBuff1;
        }
		
		internal ClsSect[] ReAlloc( ClsSect[] OldObj, int count )
		{
			ClsSect[] obBuff1 = new ClsSect[count];
            int j;
            if (OldObj != null)
            {
                for (j = 0; j < count; j++)
                {
                    if (j >= OldObj.Length)
                    {
                        break;
                    }
                    obBuff1[j] = OldObj[j];
                }
            }
            return obBuff1;
        }
		
		internal StrPdfHlink[] ReAlloc( StrPdfHlink[] OldObj, int count )
		{
			StrPdfHlink[] obBuff1 = new StrPdfHlink[count];
            int j;
            if (OldObj != null)
            {
                for (j = 0; j < count; j++)
                {
                    if (j >= OldObj.Length)
                    {
                        break;
                    }
                    obBuff1[j] = OldObj[j];
                }
            }
            return obBuff1;
        }
		
		/// <summary>
		/// This overload copies with Array.Copy and needs OldObj to exist; CheckMetaRec calls it
		/// only once pRecY is allocated.
		/// </summary>
		internal short[] ReAlloc( short[] OldObj, int count )
		{
			short[] newbuff = new short[count];
            int copycount = OldObj.Length;
            if (count < copycount)
            {
                copycount = count;
            }
            Array.Copy(OldObj, newbuff, copycount);
            return newbuff;
        }
		
		/// <summary>
		/// Captures one band of the loaded page: scrolls the browser to the band's start, draws it
		/// into a metafile file on disk, examines the records to find its bottom strip and stores
		/// the band's final y, height, strip height and record table. Returns false when the page
		/// cannot scroll to the band, which also cuts BandCount to this band, or when drawing
		/// cannot start.
		/// </summary>
		internal bool RenderBand( int band, int page, int PageBand, bool debug )
		{
            Win32.RECT rect;
			string fname;
			int hr3;
            // 2/26/09 replace static BodyHeight
			int Saved = BrHeight;
			int BackScroll = 0;
			
            CurBandHeight = pBand[band].height;
            // A page's first band scrolls to its own y. Any other band starts where the previous
            // band's visible part ends and is made taller by that band's strip, so content cut off
            // there is captured whole. The document's last band gets 10 extra pixels, and any band
            // is at least 5 pixels high.
            if (band > 0)
            {
                if (PageBand == 0)
                {
                    BackScroll = pBand[band].y;
                }
                else
                {
                    BackScroll = pBand[band - 1].y + pBand[band - 1].height - pBand[band - 1].BotStripHeight;
                    CurBandHeight += pBand[band - 1].BotStripHeight;
                }
                if ((band + 1) == BandCount)
                {
                    CurBandHeight += MSG_CONVERSION;
                }
            }
            if (CurBandHeight < 5)
            {
                CurBandHeight = 5;
            }
            // The browser is made one band plus the horizontal scrollbar tall.
            if (CurBandHeight != BrHeight)
            {
                BrHeight = CurBandHeight + VExtra;
                SetBrowserSize(BrWidth, BrHeight);
            }
            pRenderEle2 = GetRenderElement();
            if (pRenderEle2 == null)
            {
                return false;
            }
            int prevscroll = pRenderEle2.scrollTop;
            pRenderEle2.scrollTop = BackScroll;
            int real = pRenderEle2.scrollTop;
            // When scrolling does not move past the previous position, the document has ended:
            // BandCount becomes this band's index and the caller stops.
            if (BackScroll > 0 && real <= prevscroll)
            {
                // 2009-03-22 move back and finish
                BandCount = band;
                return false;
            }
            // For the last band, a scroll that falls short cuts the browser height by the
            // shortfall and the scroll is repeated: a wanted position of 2000 reached only at 1950
            // shortens it by 50.
            if (BackScroll > 0 && real < BackScroll && (band + 1) == BandCount)
            {
                // reduce browser height by amount not scrolled
                int newht = BackScroll - real;
                BrHeight -= newht;
                SetBrowserSize(BrWidth, BrHeight);
                pRenderEle2.scrollTop = BackScroll;
                real = pRenderEle2.scrollTop;
            }
            IHTMLElementRender pRender = (IHTMLElementRender)pRenderEle2;
            if (pRender == null)
            {
                return PrintError(MSG_WEB, "pRender failed", "RenderBand");
            }
            IntPtr dc = Win32.GetDC(IntPtr.Zero);
            rect.left = (rect.top = 0);
            // The metafile frame is in hundredths of a millimetre: 900 pixels at 96 per inch is
            // 23812.
            rect.right = (int)(BrWidth * 2540 / PhyScrResX);
            rect.bottom = (int)(CurBandHeight * 2540 / PhyScrResY);
            MakeBandFileName(page, PageBand, out fname);
            // Any file left from an earlier run is removed first; a failed delete is ignored.
            try
            {
                File.Delete(fname);
            }
            catch (Exception)
            {
                // its ok
            }
            if (PropLog)
            {
                LogPrintf(new object[] { "Creating a new band metafile (RenderBand), FileName: ", fname });
            }
            IntPtr wmf = Win32.CreateEnhMetaFile(dc, fname, ref rect, "");
            if (wmf == IntPtr.Zero && PropLog)
            {
                LogPrintf(new object[] { " ** Band metafile creation Failed! **" });
                LogPrintf(new object[] { " ** Error code: ", Win32.GetLastError(), " **" });
            }
            if (wmf == IntPtr.Zero)
            {
                Win32.ReleaseDC(IntPtr.Zero, dc);
                return PrintError(MSG_WRITE_ERROR, "Band metafile creation failed", "RenderBand");
            }
            bool done = false;
            // Versions below 9 draw through IHTMLElementRender; from 9 on, IViewObject is used
            // only when SetIE9 succeeded. In both cases 0 (S_OK) counts as success and an
            // exception as failure.
            if (IEVersion < 9)
            {
                PropResFactor = 1;
                try
                {
                    hr3 = 0;
                    if (hr3 == pRender.DrawToDC(wmf))
                    {
                        done = true;
                    }
                }
                catch (Exception ex2)
                {
                    if (PropLog)
                    {
                        LogPrintf(new object[] { " IRender DrawToDC filaed: ", ex2.ToString() });
                    }
                }
            }
            else
            {
                if (IE9Set)
                {
                    IViewObject pViewObject = null;
                    try
                    {
                        pViewObject = (IViewObject)pDoc;
                    }
                    catch (Exception ex1)
                    {
                        if (PropLog)
                        {
                            LogPrintf(new object[] { " pViewObject cast filaed: ", ex1.ToString() });
                        }
                        pViewObject = null;
                    }
                    if (pViewObject != null)
                    {
                        RECT lprcBounds;
                        RECT lprcWBounds;
                        lprcBounds = new RECT();
                        lprcWBounds = new RECT();
                        lprcBounds.left = 0;
                        // The view is drawn HExtra wider than the content, over the browser's full
                        // height.
                        lprcBounds.right = BrWidth + HExtra;
                        lprcBounds.top = 0;
                        lprcBounds.bottom = BrHeight;
                        lprcWBounds = lprcBounds;
                        PropResFactor = 1;
                        lprcBounds.left = lprcBounds.left * PropResFactor;
                        lprcBounds.right = lprcBounds.right * PropResFactor;
                        lprcBounds.top = lprcBounds.top * PropResFactor;
                        lprcBounds.bottom = lprcBounds.bottom * PropResFactor;
                        try
                        {
                            hr3 = 0;
                            if (hr3 == pViewObject.Draw(Win32.DVASPECT_CONTENT, -1, IntPtr.Zero, IntPtr.Zero, dc, wmf, ref lprcBounds, ref lprcWBounds, IntPtr.Zero, 0))
                            {
                                done = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (PropLog)
                            {
                                LogPrintf(new object[] { " pViewObject.Draw filaed: ", ex.ToString() });
                            }
                        }
                    }
                }
            }
            // Fallback: the browser window prints itself into a white memory bitmap (36 is
            // PRF_CLIENT plus PRF_OWNED), which is then copied into the metafile. The page is
            // marked BitmapMethod so DoWebPdfPrint stitches its bands into one image.
            if (!done)
            {
                IntPtr dcNew = Win32.CreateCompatibleDC(dc);
                IntPtr hrDC = Win32.CreateCompatibleBitmap(dc, BrWidth, CurBandHeight);
                IntPtr hrBmpOld = Win32.SelectObject(dcNew, hrDC);
                Win32.RECT bndrect;
                bndrect = new Win32.RECT();
                bndrect.left = (bndrect.top = 0);
                bndrect.right = BrWidth;
                bndrect.bottom = CurBandHeight;
                Win32.FillRect(dcNew, ref bndrect, Win32.GetStockObject(Win32.WHITE_BRUSH));

                Win32.SendMessage(Win32.GetWindow(wb.Handle, Win32.GW_CHILD), Win32.WM_PRINT, dcNew, (IntPtr)36);
                Win32.BitBlt(wmf, 0, 0, BrWidth, CurBandHeight, dcNew, 0, 0, Win32.SRCCOPY);
                Win32.SelectObject(dcNew, hrBmpOld);
                Win32.DeleteObject(hrDC);
                Win32.DeleteDC(dcNew);
                pPage[page].BitmapMethod = true;
            }
            Win32.ReleaseDC(IntPtr.Zero, dc);
            // Closing yields the handle ExamineBand needs; the file on disk stays for
            // DoWebPdfPrint.
            IntPtr wmfex = Win32.CloseEnhMetaFile(wmf);
            pBand[band].y = BackScroll;
            pBand[band].height = CurBandHeight;
            CurBand = band;
            // StripHeight and pRecY start empty for each band, and ExamineBand's results are
            // stored with the band.
            StripHeight = 0;
            pRecY = null;
            MaxRecs = 0;
            ExamineBand(wmfex, debug);
            pBand[band].BotStripHeight = StripHeight;
            pBand[band].pBandRecY = pRecY;
            Win32.DeleteEnhMetaFile(wmfex);
            // The browser goes back to the height it had on entry.
            if (Saved != BrHeight)
            {
                BrHeight = Saved;
                SetBrowserSize(BrWidth, BrHeight);
            }
            return true;
		}
		
		/// <summary>
		/// Clears the bits of flag in flags and returns the result; this overload changes the
		/// caller's variable.
		/// </summary>
		internal int ResetUintFlag( ref int flags, int flag )
		{
			return (flags &= ~flag);
		}

		/// <summary>
		/// This overload changes only its own copy, so only the return value carries the result.
		/// </summary>
		internal int ResetUintFlag( int flags, int flag )
		{
			return (flags &= ~flag);
		}

		/// <summary>
		/// Returns http, https, ftp and file addresses unchanged and turns anything else into a
		/// file address: a name with a drive letter gets the file scheme in front as it is, any
		/// other name is first made a full path from the current directory.
		/// </summary>
		internal string ResolveFileName( string InFile )
		{
            string Fprefix = "";
            if (InFile.StartsWith("http://") || InFile.StartsWith("https://") || InFile.StartsWith("ftp://") || InFile.StartsWith("file://"))
            {
                return InFile;
            }
            Fprefix = "file://";
            if (InFile.Length > 1 && InFile[1] == ':')
            {
                return Fprefix + InFile;
            }
            FileInfo info = new FileInfo(InFile);
            return Fprefix + info.FullName;

		}

		internal int ScrToPrtX( float x )
		{
			// Screen pixels to printer units, rounded to the nearest unit.
			return ((int)((x * PrtResX / ScrResX) + 0.5));
		}

		internal int ScrToPrtY( float x )
		{
			return ((int)((x * PrtResY / ScrResY) + 0.5));
		}

		internal int ScrToTwipsX( int x )
		{
			// Screen pixels to twips, rounded by MulDiv: 96 pixels at 96 per inch is 1440.
			return MulDiv(x, 1440, ScrResX);
		}

		internal int ScrToTwipsY( int x )
		{
			return MulDiv(x, 1440, ScrResY);
		}

		/// <summary>
		/// Adds one metafile comment per bookmark that falls on the given page and marks the page
		/// HasExtraInfo. The y is the bookmark's offset in its page converted to twips, plus the
		/// top margin, divided by 20 to give points: 150 browser pixels with BodyWidth 624, BrWidth
		/// 900, 96 pixels per inch and a 1080 top margin give (1560 + 1080) / 20 = 132. Bookmarks
		/// with empty text are skipped.
		/// </summary>
		internal bool SendPdfBookmark( Graphics gr, int page )
		{
			int l;
			int r;
			int t;
			int b;
			int lt;
			int tp;
			tern.TerGetMarginEx(0,out l,out r,out t, out b, out lt, out tp);
			int k;
			for(k=0;k<TotalBookmarks;k++)
			{
				int LocalY = 0;
				int LocalPage=BrYToPage(pBookmark[k].y,out LocalY);
				if(LocalPage==page)
				{
					if(pBookmark[k].text==null||pBookmark[k].text.Length<=0) continue;
					pPage[LocalPage].HasExtraInfo=true;
					StrPdfBkm strpdfbkm;
					strpdfbkm=new StrPdfBkm();
					StrPdfBkm pdfbkm=strpdfbkm.init();
					pdfbkm.sign[HtmlPDFMain.PDFLINK_EXT]=(byte)'T';
					pdfbkm.sign[HtmlPDFMain.PDFLINK_INT]=(byte)'E';
					pdfbkm.level=pBookmark[k].level;
					pdfbkm.page=LocalPage;
					pdfbkm.y=(PageToTwipsY(LocalY)+t)/20;
					// cut it off after 99 characters
					pdfbkm.name=pBookmark[k].text;
					// Text over MSG_OTHER (99) characters is cut to 99.
					if(pdfbkm.name.Length>HtmlPDFMain.MSG_OTHER) pdfbkm.name=pdfbkm.name.Substring(0,HtmlPDFMain.MSG_OTHER);
					gr.AddMetafileComment(pdfbkm.ToByteArray());
				}
			}
			return(true);
		}

		/// <summary>
		/// Adds one metafile comment per link with text that falls on the given page and marks the
		/// page HasExtraInfo. The link's position and size are converted in place from browser
		/// pixels to points the same way as bookmark positions, with the left margin added to x.
		/// </summary>
		internal bool SendPdfHlink( Graphics gr, int page )
		{
			int l;
			int r;
			int t;
			int b;
			int lt;
			int tp;
			tern.TerGetMarginEx(0,out l,out r,out t, out b, out lt, out tp);
			int k;
			for(k=0;k<TotalLinks;k++)
			{
				int LocalY;
				int LocalPage=BrYToPage(pLink[k].y,out LocalY);
				if(LocalPage==page&&pLink[k].url!=null&&pLink[k].url.Length!=0)
				{
					pLink[k].page=LocalPage;
					pPage[page].HasExtraInfo=true;
					pLink[k].x=(PageToTwipsX(pLink[k].x)+l)/20;
					pLink[k].y=(PageToTwipsY(LocalY)+t)/20;
					pLink[k].width=PageToTwipsX(pLink[k].width)/20;
					pLink[k].height=PageToTwipsY(pLink[k].height)/20;
					gr.AddMetafileComment(pLink[k].ToByteArray());
				}
			}
			return(true);
		}
		
		/// <summary>
		/// Prepares the loaded page for banding. It fixes the browser width from the content width
		/// plus HExtra, capped at the screen width, collects elements with GetElementData at that
		/// width, takes the content height, chooses the band height and bands per page, and lays
		/// out sections, pages and bands in pSect, pPage and pBand. Finally the browser is sized to
		/// one band.
		/// </summary>
		internal bool SetBandInfo( string InFile, bool debug )
		{
			int l;
			int p;
			int j;
			int IntBand = 0;
			mshtml.IHTMLStyle style = null;
			int BottomY=0;
			style = pDocBody.style;
			if (style != null)
			{
				style.borderStyle = "none";
				style = null;
			}
			pHtmlBody.scroll = "yes";
			pRenderEle2 = GetRenderElement();
			if (pRenderEle2 == null)
			{
				return false;
			}
			BrWidth = pRenderEle2.scrollWidth;
			BrHeight = pRenderEle2.scrollHeight;
			HExtra = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
			HExtra *= 3;
			HExtra /= 2;
			BrWidth += HExtra;
			int ScreenWidth = Win32.GetSystemMetrics(Win32.SM_CXSCREEN);
			if (BrWidth > ScreenWidth)
			{
				BrWidth = ScreenWidth;
			}
			// The width is set before GetElementData so element positions are read at the width
			// the bands use.
			SetBrowserSize(BrWidth, 0);
			GetElementData(InFile, out BottomY);
			pRenderEle2 = GetRenderElement();
			if (pRenderEle2 == null)
			{
				return false;
			}
			BrHeight = pRenderEle2.scrollHeight;
			// The height stops at the lowest element bottom when that is smaller than the scroll
			// height.
			if (BottomY < BrHeight)
			{
				BrHeight = BottomY;
			}
			// SameHeight is one page body height in browser pixels. A document shorter than that
			// by more than 100 pixels becomes one band of its own height plus 10; otherwise a page
			// starts with 2 bands. Bands per page then rise until two bands fit on the screen:
			// with SameHeight 1221 and a screen of 1080, 2 bands of 610 need 1220, so 3 bands of
			// 407 are used.
			int SameHeight = MulDiv(BodyHeight, BrWidth, BodyWidth);
			if ((SameHeight - BrHeight) > 100)
			{
				BandsPerPage = 1;
				BandHeight = BrHeight + MSG_CONVERSION;
			}
			else
			{
				BandsPerPage = 2;
				BandHeight = SameHeight / BandsPerPage;
			}
			int ScreenHeight = Win32.GetSystemMetrics(Win32.SM_CYSCREEN);
			if (BandsPerPage > 1 || BandHeight > ScreenHeight)
			{
				while ((2 * BandHeight) > ScreenHeight)
				{
					BandsPerPage++;
					BandHeight = SameHeight / BandsPerPage;
				}
			}
			// With the IViewObject path, each page is one band of the full page height.
			if (IEVersion >= 9 && IE9Set)
			{
				BandsPerPage = 1;
				BandHeight = SameHeight / BandsPerPage;
			}
			// sort sections on the Y location
			// bubble sort
			for ( p = 0; p < TotalSects; p++)
			{
                for (j = p + 1; j < TotalSects; j++)
                {
                    if (pSect[j].y < pSect[p].y)
                    {
                        ClsSect temp = pSect[p];
                        pSect[p] = pSect[j];
                        pSect[j] = temp;
                    }
                }
			}
			PageCount = BandCount = 0;
            // Each section ends where the next starts, the last at BrHeight. Bands and pages are
            // rounded up: a 2500-pixel section with BandHeight 407 needs 7 bands, which make 3
            // pages of 3, 3 and 1 bands.
            for (p = 0; p < TotalSects; p++)
            {
                if ((p + 1) == TotalSects)
                {
                    l = BrHeight - pSect[p].y;
                }
                else
                {
                    l = pSect[(p + 1)].y - pSect[p].y;
                }
                int NumBands = (int)(l / BandHeight);
                if ((l % BandHeight) > 0)
                {
                    NumBands++;
                }
                int NumPages = NumBands / BandsPerPage;
                if ((NumBands % BandsPerPage) > 0)
                {
                    NumPages++;
                }
                BandCount += NumBands;
                PageCount += NumPages;
                pSect[p].pages = NumPages;
                pSect[p].bands = NumBands;
                pSect[p].height = l;
            }

            pPage = new ClsPage[PageCount + 1];
            // pBand is allocated when it is still null or too small for this document's bands.
            // Otherwise the existing array is reused.
            if (pBand == null || pBand.Length < BandCount + 1)
            {
                pBand = new ClsBand[BandCount + 1];
            }
			int PageNum3 = (IntBand = 0);
            for (p = 0; p < TotalSects; p++)
            {
                int pos = pSect[p].y;
                int bands = pSect[p].bands;
                int h;
                for (h = 0; h < pSect[p].pages; h++)
                {
                    int Thisbands;
                    if ((h + 1) == pSect[p].pages)
                    {
                        Thisbands = bands;
                    }
                    else
                    {
                        Thisbands = BandsPerPage;
                    }
                    pPage[PageNum3] = new ClsPage();
                    pPage[PageNum3].y = pos;
                    pPage[PageNum3].bands = Thisbands;
                    pPage[PageNum3].FirstBand = IntBand;
                    pPage[PageNum3].sect = p;
                    pPage[PageNum3].BitmapMethod = false;
                    for (j = 0; j < Thisbands; j++)
                    {
                        pBand[IntBand] = new ClsBand();
                        pBand[IntBand].y = pos + j * BandHeight;
                        // Only a section's last band takes the rest of the section; in the example
                        // above it is 2500 - 6 × 407 = 58 pixels.
                        if ((h + 1) == pSect[p].pages && (j + 1) == Thisbands)
                        {
                            // 2/26/09 last band does not have a fixed height
                            pBand[IntBand].height = pSect[p].y + pSect[p].height - pBand[IntBand].y;
                        }
                        else
                        {
                            pBand[IntBand].height = BandHeight;
                        }
                        pBand[IntBand].page = PageNum3;
                        pBand[IntBand].band = j;
                        // IsLastSectBand lets WebLoadFile find section ends when it trims heights
                        // after rendering.
                        pBand[IntBand].IsLastSectBand = (h + 1) == pSect[p].pages && (j + 1) == Thisbands;
                        IntBand++;
                    }
                    bands -= Thisbands;
                    pos += Thisbands * BandHeight;
                    PageNum3++;
                }
            }

			// The browser is one band tall plus the horizontal scrollbar, as RenderBand also sizes
			// it.
			VExtra  = Win32.GetSystemMetrics(Win32.SM_CYHSCROLL);
			BrHeight = BandHeight  + VExtra;
			// 2/26/09 prepare the control for banded scrolling
			SetBrowserSize(BrWidth, BrHeight);
			return(true);
		}
		
		/// <summary>
		/// Sets the browser width to the given width plus a vertical scrollbar, and its height only
		/// when height is positive.
		/// </summary>
		internal bool SetBrowserSize( int width, int height )
		{
			width += Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
			wb.Width = width;
			if(height>0) wb.Height = height;
			return(true);		
		}

		/// <summary>
		/// Makes the browser feature value whose state RenderBand checks through IE9Set equal 1. It
		/// first reads it under the given root, or the machine root when null; a missing key or
		/// value counts as 0. When it is not 1 it writes 1 under the current user. IE9Set tells
		/// whether either step succeeded; a failed write is shown through OurPrintf.
		/// </summary>
		internal bool SetIE9( RegistryKey UserKey )
		{
			if(IE9Set)
			{
				return(true);
			}
			string pRoot = "Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_IVIEWOBJECTDRAW_DMLT9_WITH_GDI";
			if(UserKey==null)
			{
				UserKey = Registry.LocalMachine;
			}
			RegistryKey keyRes = null;
			int val = 0;
			try
			{
				keyRes = UserKey.OpenSubKey(pRoot);
				val=(int)keyRes.GetValue("*");
			}
			catch(Exception)
			{
			}
			if(keyRes!=null)
			{
				keyRes.Close();
			}
			if(val==1)
			{
				IE9Set=true;
				return(true);
			}
			keyRes=null;
			val=1;
			UserKey = Registry.CurrentUser;
			try
			{
				keyRes = UserKey.CreateSubKey(pRoot);
				keyRes.SetValue("*", (object) val);
				IE9Set=true;
			}
			catch(Exception ex)
			{
				OurPrintf(new object[]{ex.ToString()});
			}
			if(keyRes!=null)
			{
				keyRes.Close();
			}
			return(IE9Set);

		}
		
		/// <summary>
		/// Applies the stored paper kind and size, orientation and margins to the control; without
		/// stored margins every margin becomes 1080. When any setting was stored,
		/// TerAdjustHtmlTable runs afterwards.
		/// </summary>
		internal bool SetPaper( SELVELOR.PDFTextControl tern )
		{
            if (PaperSet)
            {
                tern.TerSetSectPageSize(-1, PprKind, PaperWidth, PaperHeight, false);
            }
            if (OrientSet)
            {
                tern.TerSetSectOrient(PaperIsPortrait, false);
            }
            if (MarginSet)
            {
                tern.TerSetMarginEx(0, MargLeft, MargRight, MargTop, MargBot, HdrDist, FtrDist, false);
            }
            else
            {
                tern.TerSetMargin(1080, 1080, 1080, 1080, false);
            }
            if (PaperSet || OrientSet || MarginSet)
            {
                tern.TerAdjustHtmlTable();
            }
            return true;
		}

		/// <summary>
		/// Adds a bookmark at a y in browser pixels; its page stays 0 here, and BrYToPage places it
		/// when writing. Capacity starts at 5 and grows to the count plus 25.
		/// </summary>
		internal bool SetPdfBookmark( string bookmark, int level, int top )
		{
			if(pBookmark==null)
			{
				MaxBookmarks=5;
				TotalBookmarks=0;
				pBookmark=new ClsBookmark[MaxBookmarks+1];
			}
			else if(TotalBookmarks>=MaxBookmarks)
			{
				MaxBookmarks=TotalBookmarks+25;
				pBookmark=ReAlloc(pBookmark,MaxBookmarks+1);
			}
			pBookmark[TotalBookmarks] = new ClsBookmark();
			pBookmark[TotalBookmarks].level=level;
			pBookmark[TotalBookmarks].page=HtmlPDFMain.PDFLINK_EXT;
			pBookmark[TotalBookmarks].y=top;
			// max text is 99 characters
			int cc=bookmark.Length;
			// Text is cut to MSG_OTHER (99) characters.
			if(cc>HtmlPDFMain.MSG_OTHER) cc=HtmlPDFMain.MSG_OTHER; 
			pBookmark[TotalBookmarks].text=bookmark.Substring(0,cc);
			TotalBookmarks++;
			return(true);
		}

		/// <summary>
		/// Adds a link record for href and a destination record for name, with box and text
		/// prepared for SendPdfHlink. An href containing javascript:void adds nothing, not even the
		/// destination. A link is aligned with its nearest body, p, th, td or blockquote ancestor:
		/// one starting at the ancestor's left edge, below its top and inside it vertically, moves
		/// down by its own height plus 3 pixels; one reaching past the ancestor's right edge is
		/// widened to the ancestor. Width is then clipped to BrWidth.
		/// </summary>
		internal bool SetPdfHlink( mshtml.IHTMLElement pEle, string url, string name, int left, int top, int width, int height, string DocName )
		{
			int tlen;
			int p;
			StrPdfHlink pdflink = new StrPdfHlink();
			StrPdfHlink localpdflink;
			int RightSave = HtmlPDFMain.PDFLINK_EXT;
			int pixadj = 3;
			int L = HtmlPDFMain.PDFLINK_EXT;
			int T = HtmlPDFMain.PDFLINK_EXT;
			int W = HtmlPDFMain.PDFLINK_EXT;
			int H = HtmlPDFMain.PDFLINK_EXT;
			bool bdoc = false;
			if(url!=null)
			{
				if (url.IndexOf("javascript:void") >= 0)
				{
					return true;
				}
                mshtml.IHTMLElement pEleClient;
                mshtml.IHTMLElement pEle2;
                for (pEle2 = pEle; pEle2 != null; pEle2 = pEleClient)
                {
                    pEleClient = null;
                    pEleClient = pEle2.parentElement;
                    if (pEleClient == null)
                    {
                        break;
                    }
                    string pTag = null;
                    if ((pTag = pEleClient.tagName) != null)
                    {
                        if (strcmpi(pTag, "body") == 0 || strcmpi(pTag, "p") == 0
                            || strcmpi(pTag, "th") == 0 || strcmpi(pTag, "td") == 0
                            || strcmpi(pTag, "blockquote") == 0)
                        {
                            L = pEleClient.offsetLeft;
                            T = pEleClient.offsetTop;
                            W = pEleClient.offsetWidth;
                            H = pEleClient.offsetHeight;
                            mshtml.IHTMLElement pTEmpEle;
                            pTEmpEle = pEleClient;
                            // The ancestor's offsets are made absolute the same way as in
                            // GetElementData.
                            for (mshtml.IHTMLElement v7 = null; (v7 = pTEmpEle.offsetParent) != null; pTEmpEle = v7, v7 = null)
                            {
                                int wx = 0;
                                int wy = 0;
                                wx = v7.offsetLeft;
                                wy = v7.offsetTop;
                                L += wx;
                                T += wy;
                            }
                            break;
                        }
                    }
                }
                if (left == L && top > T && top + height <= T + H)
                {
                    top += height + pixadj;
                }
                if (left >= L && top >= T && (top + height <= T + H) && left + width > L + W)
                {
                    left = L;
                    width = W;
                }
                StrPdfHlink temppdflink;
                temppdflink = new StrPdfHlink();
                temppdflink = pdflink;
                localpdflink = temppdflink.init();
                localpdflink.sign[HtmlPDFMain.PDFLINK_EXT] = (byte)'L';
                localpdflink.sign[HtmlPDFMain.PDFLINK_INT] = (byte)'N';
                localpdflink.page = HtmlPDFMain.PDFLINK_EXT;
                localpdflink.x = left;
                localpdflink.y = top;
                localpdflink.width = width;
                localpdflink.height = height;
                if (localpdflink.x + localpdflink.width > BrWidth + pixadj)
                {
                    localpdflink.width = BrWidth - localpdflink.x;
                    RightSave = width - localpdflink.width;
                }
                localpdflink.type = HtmlPDFMain.PDFLINK_EXT;
                tlen = 0;
                int ul = url.Length;
                char[] cbBuff = new char[url.Length + 1];
                // Walks the href once. A '#' makes the link internal when it is first, when there
                // is no document name, or when the href contains the document's file name (after
                // its last backslash or colon) followed by '#', compared without case. An internal
                // link drops what came before the '#' and the '#' itself, so "#top" keeps "top".
                // Leading spaces and control characters are dropped; a '#' that does not make the
                // link internal is kept as text.
                for (p = 0; p < ul; p++)
                {
                    if (url[p] == '#')
                    {
                        bdoc = (0 == p);
                        if (!bdoc && 0 == DocName.Length)
                        {
                            bdoc = true;
                        }
                        if (!bdoc)
                        {
                            int k = DocName.Length - 1;
                            while (k >= 0)
                            {
                                if (DocName[k] == '\\' || DocName[k] == ':')
                                {
                                    break;
                                }
                                else
                                {
                                    k--;
                                    continue;
                                }
                            }
                            string pFileName = (DocName.Substring(k + 1) + "#").ToLower();
                            string pUrl = url;
                            pUrl = pUrl.ToLower();
                            if (pUrl.IndexOf(pFileName) >= 0)
                            {
                                bdoc = true;
                            }
                        }
                        if (bdoc)
                        {
                            tlen = 0;
                            localpdflink.type = HtmlPDFMain.PDFLINK_INT;
                            continue;
                        }
                    }
                    if (tlen != 0 || url[p] >= ' ' && url[p] != ' ')
                    {
                        cbBuff[tlen] = url[p];
                        tlen++;
                    }
                }
                localpdflink.url = new string(cbBuff, HtmlPDFMain.PDFLINK_EXT, tlen);
                // Capacity starts at 5 and grows to the count plus 25, as for bookmarks.
                if (pLink == null)
                {
                    MaxLinks = 5;
                    TotalLinks = 0;
                    pLink = new StrPdfHlink[MaxLinks + 1];
                }
                else
                {
                    if (TotalLinks >= MaxLinks)
                    {
                        MaxLinks = TotalLinks + 25;
                        pLink = ReAlloc(pLink, MaxLinks + 1);
                    }
                }
                pLink[TotalLinks] = localpdflink;
                TotalLinks++;
                if (RightSave > 0)
                {
                    localpdflink.x = HtmlPDFMain.PDFLINK_EXT;
                    localpdflink.width = RightSave;
                }
            }
            // The destination record drops a '#' in first position and leading spaces and control
            // characters; an empty name gives empty text, which SendPdfHlink skips.
            if (name != null)
            {
                StrPdfHlink temppdflink2;
                temppdflink2 = new StrPdfHlink();
                temppdflink2 = pdflink;
                localpdflink = temppdflink2.init();
                localpdflink.sign[HtmlPDFMain.PDFLINK_EXT] = (byte)'L';
                localpdflink.sign[HtmlPDFMain.PDFLINK_INT] = (byte)'N';
                localpdflink.page = HtmlPDFMain.PDFLINK_EXT;
                localpdflink.x = left;
                localpdflink.y = top;
                localpdflink.width = width;
                localpdflink.height = height;
                localpdflink.type = HtmlPDFMain.PDFLINK_DEST;
                tlen = 0;
                int pxyz = name.Length;
                char[] cbBuff2 = new char[name.Length + 1];
                for (p = 0; p < pxyz; p++)
                {
                    if (p != 0 || name[p] != '#')
                    {
                        if (tlen != 0 || name[p] >= ' ' && name[p] != ' ')
                        {
                            cbBuff2[tlen] = name[p];
                            tlen++;
                        }
                    }
                }
                localpdflink.url = new string(cbBuff2, HtmlPDFMain.PDFLINK_EXT, tlen);
                if (pLink == null)
                {
                    MaxLinks = 5;
                    TotalLinks = 0;
                    pLink = new StrPdfHlink[MaxLinks + 1];
                }
                else
                {
                    if (TotalLinks >= MaxLinks)
                    {
                        MaxLinks = TotalLinks + 25;
                        pLink = ReAlloc(pLink, MaxLinks + 1);
                    }
                }
                pLink[TotalLinks] = localpdflink;
                TotalLinks++;
            }
            return true;

		}

		/// <summary>
		/// Static form of OurPrintf; the arguments are joined as in LogPrintf and shown on screen.
		/// </summary>
		public static bool StcPrintf(params object[] msg)
		{
			string arg = "";
			for (int k = 0; k < msg.Length; k++)
			{
				object v = msg[k];
				if (arg.Length > 0)
				{
					arg += " ";
				}
				if (v != null)
				{
					arg += v.ToString();
				}
				else
				{
					arg += "null object";
				}
			}
			return OurPrintf(arg, false);
		}
		
		/// <summary>
		/// Draws every band file of a page into one page-high bitmap, each band below the visible
		/// part of the previous one, then copies the bitmap onto a white metafile of the same size
		/// and returns it, with its height in pOutHeight. Band files are deleted unless debugging
		/// or logging, and a file that cannot be loaded ends the stitching with the bands drawn so
		/// far. The caller disposes the result.
		/// </summary>
		private Metafile StitchPageBands( int page, out int pOutHeight, bool debug )
		{
			// The page height in browser pixels: the body height scaled by BrWidth / BodyWidth.
			int height = (pOutHeight = MulDiv(BodyHeight, BrWidth, BodyWidth));
            Metafile metafile = null;
            string fname = "";
            int toppos = 0;
            IntPtr dc = Win32.GetDC(IntPtr.Zero);
            Bitmap bmp = new Bitmap(BrWidth, height);
            System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp);
            int k;
            for (k = 0; k < pPage[page].bands; k++)
            {
                if ((pPage[page].FirstBand + k) > BandCount)
                {
                    break;
                }
                MakeBandFileName(page, k, out fname);
                try
                {
                    metafile = new Metafile(fname);
                }
                catch (System.Exception ex)
                {
                    if (PropLog)
                    {
                        LogPrintf(new object[] { "**Could not create metafile from the disk emf (StitchPageBands)**", ex.ToString() });
                    }
                    break;
                }
                CurBand = (pPage[page].FirstBand + k);
                int bndheight = MulDiv(pBand[CurBand].height, BodyWidth, BrWidth);
                gr.DrawImage(metafile, new System.Drawing.Rectangle(0, toppos, BrWidth, bndheight));
                metafile.Dispose();
                if (!debug && !PropLog)
                {
                    File.Delete(fname);
                }
                toppos += MulDiv(pBand[CurBand].height - pBand[CurBand].BotStripHeight, BodyWidth, BrWidth);
            }
            gr.Dispose();
            Rectangle contain;
            contain = new Rectangle();
            contain.X = 0;
            contain.Y = 0;
            contain.Width = BrWidth;
            contain.Height = height;
            metafile = new Metafile(dc, contain, MetafileFrameUnit.Pixel, EmfType.EmfOnly);
            gr = Graphics.FromImage(metafile);
            SolidBrush brush = new SolidBrush(Color.White);
            gr.FillRectangle(brush, contain);
            brush.Dispose();
            gr.DrawImage(bmp, new System.Drawing.Point(0, 0));
            gr.Dispose();
            Win32.ReleaseDC(IntPtr.Zero, dc);
            return metafile;
		}
		
		/// <summary>
		/// Compares two strings ignoring case under the current culture; 0 means equal.
		/// </summary>
		internal int strcmpi( string str1, string str2 )
		{
			int num;
			int num3 = string.Compare(str1, str2, true);
			num = num3;
			return num;
		}
		
		/// <summary>
		/// Returns true when val is not 0.
		/// </summary>
		internal bool True( int val )
		{
            return val != PDFLINK_EXT;
        }

		internal int TwipsToPhyScrX( int x )
		{
			// Twips to physical screen pixels, rounded to the nearest pixel.
			return ((int)((x * PhyScrResX / 1440) + 0.5));
		}

		internal int TwipsToPhyScrY( int x )
		{
			return ((int)((x * PhyScrResY / 1440) + 0.5));
		}

		internal int TwipsToPrtResX( int x )
		{
			// Twips to printer units, cut toward zero.
			return (x * PrtResX / 1440);
		}

		internal int TwipsToPrtResY( int x )
		{
			return (x * PrtResY / 1440);
		}

		internal int TwipsToScrX( int x )
		{
			// Twips to screen pixels rounded by MulDiv: 1440 twips at 96 per inch is 96.
			return MulDiv(x, ScrResX, 1440);
		}

		internal int TwipsToScrY( int x )
		{
			return MulDiv(x, ScrResY, 1440);
		}

		// Waits until the browser state is complete or times out.
		private bool WaitForCompletion()
		{
			// Up to 500 polls 100 ms apart, about 50 seconds; DoEvents lets the control keep
			// loading while this thread waits. It returns true even when the time runs out, so
			// callers go on with whatever has loaded.
			const int value = 500;
			const int value2 = 100;
			for (int k = 0; k < value; k++)
			{
				if (wb.ReadyState == WebBrowserReadyState.Complete)
				{
					break;
				}
				Application.DoEvents();
				Thread.Sleep(value2);
			}
			return true;
		}

		/// <summary>
		/// Writes the HTML string to a temporary .htm file named from the project folder and the
		/// thread's hash code, converts that file to a PDF string and deletes it. Returns "" when
		/// the file cannot be written.
		/// </summary>
		private string WebConvertBuffer( string InData )
		{
			string OutPdf = "";
			string fname = "";
			int ThreadId = System.Threading.Thread.CurrentThread.GetHashCode();
			fname = ProjectFolder;
			if(fname.Length>0)
			{
				int strlen = fname.Length;
				if (fname[strlen - 1] != '\\') fname+="\\";
			}
			fname = fname + "webpd19" + ThreadId.ToString() + ".htm";
			try
			{
				File.Delete(fname);
			}
			catch(Exception )
			{
			}
			try
			{
				File.WriteAllText(fname, InData, Encoding.UTF8);
			}
			catch(Exception)
			{
				return("");
			}
			WebConvertFile(fname,"",out OutPdf);
			File.Delete(fname);
			return(OutPdf);
		}
		
		private bool WebConvertFile( string InFile, string OutFile )
		{
			string OutPdf;
			return this.WebConvertFile(InFile, OutFile, out OutPdf);
		}

		/// <summary>
		/// Sets up the browser route: screen resolutions, the IViewObject feature value for version
		/// 9 and above, and the page body size from GetPageRect, which needs the control from
		/// InitConversion. The browser starts one body wide and a third of a body tall; SetBandInfo
		/// resizes it later. The browser is disposed after WebLoadFile returns.
		/// </summary>
		private bool WebConvertFile( string InFile, string OutFile, out string OutPdf )
		{
			Win32.RECT rect = new Win32.RECT();
			bool ret = false;
			bool debug = this.IsDebug;
			OutPdf = "";
			// initialize the environment for lowres captures
			InitVars();
			if (IEVersion >= 9)
			{
				// from Win7
				SetIE9(null);
			}
			// get height and width of body in twips for later scaling
			GetPageRect(out rect);
			BodyWidth = rect.right - rect.left;
			BodyHeight = rect.bottom - rect.top;
			// get a browser control
            wb = new WebBrowser();
            // make the size constrained by screen size.
            // will determine size later
            wb.ScriptErrorsSuppressed = true;
            wb.SetBounds(0, 0, rect.right, rect.bottom / 3);
            
            ret = WebLoadFile(InFile, OutFile, out OutPdf, debug);
            
            // 2/26/09 make sure control lasts til the end
            if (wb != null)
            {
                wb.Dispose();
            }
            return ret;
		}

		/// <summary>
		/// Loads the input into the browser, gets its DOM, lays out bands with SetBandInfo, renders
		/// every band page by page and writes the PDF with DoWebPdf. Returns false when the
		/// document, its DOM, its body or the render element cannot be reached.
		/// </summary>
		private bool WebLoadFile( string InFile, string OutFile, out string OutPdf, bool debug )
		{
            bool ret = false;
            OutPdf = "";
            InFile = ResolveFileName(InFile);
            wb.Navigate(InFile, "", null, PropHttpHeader);
            WaitForCompletion();
			// after the navigate
			doc = wb.Document;
			if(doc==null)
			{
				// failed to document object
				PrintError(MSG_WEB,"Document property failed","WebLoadFile");
				return ret;
			}
			pDoc = (mshtml.IHTMLDocument2) (doc.DomDocument);
			if(pDoc==null)
			{
				PrintError(MSG_WEB,"DomDocument property failed","WebLoadFile");
				return ret;
			}
			pDocBody = (mshtml.IHTMLElement) pDoc.body;
			if(pDocBody==null)
			{
				PrintError(MSG_WEB,"pDocBody failed","WebLoadFile");
				return ret;
			}

			// cast to the other interface
			pHtmlBody = (mshtml.IHTMLBodyElement) pDocBody;
            // cast to the other interfaces
            pRenderEle2 = GetRenderElement();
            if (pRenderEle2 == null)
            {
                return ret;
            }

            SetBandInfo(InFile, debug);

            int AbsBand=0;
            int band;
            int page=0;
            int sec;
            int k;
            // Pages of each section are taken in order; page and band counts are read anew on
            // every pass, so pages and bands that PropogateBotStripHeight inserts are rendered
            // too. A band that fails to render ends its page.
            for (sec = 0; sec < TotalSects; sec++)
            {
                for (band = 0; band < pSect[sec].pages; band++)
                {
                    for (k = 0; k < pPage[page].bands; k++)
                    {
                        if (!RenderBand(AbsBand, page, k, debug))
                        {
                            // stop to page boundary if out of picture data
                            AbsBand++;
                            break;
                        }
                        if ((k + 1) == pPage[page].bands)
                        {
                            // 2/26/09 make heights perfect with cells on a page boundary
                            PropogateBotStripHeight(sec, page, AbsBand);
                        }
                        AbsBand++;
                    }
                    page++;
                }
            }
            //2/26/09 repropogate band top and heights that may have shrunk
            int height = 0;
            // After rendering, the visible heights of each section's bands are added up; when they
            // pass the section's height, the section's last band loses the excess, down to no less
            // than 0. Example: a 2500-pixel section whose bands show 2530 pixels has its last band
            // cut by 30.
            sec = 0;
            //2/26/09 refix bands and sections
            for (band = 0; band < BandCount; band++)
            {
                height += pBand[band].height - pBand[band].BotStripHeight;
                if ((band + 1) == BandCount || pBand[band].IsLastSectBand)
                {
                    // adjust band height
                    if (height > pSect[sec].height)
                    {
                        ClsBand temp9 = pBand[band];
                        temp9.height -= height - pSect[sec].height;
                        // 3/17/09 was even changed to negative
                        if (pBand[band].height < 0)
                        {
                            pBand[band].height = 0;
                        }
                    }
                    if (band + 1 >= BandCount)
                    {
                        break;
                    }
                    page = pBand[band + 1].page;
                    sec = pPage[page].sect;
                    height = 0;
                }
            }

            ret = DoWebPdf(OutFile, out OutPdf, debug);
            return ret; 
		}

		/// <summary>
		/// Copied to the writer's AES_128 by both routes.
		/// </summary>
		[System.ComponentModel.Description("Use AES 128 bit security when a password is specified.")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool AES_128
		{
			get
			{
				return(PropAes128);
			}

			set
			{
				PropAes128=value;
			}
		}

		/// <summary>
		/// Document information copied to the writer by both routes, like Title, Subject, Keywords,
		/// Producer and the two dates.
		/// </summary>
		[System.ComponentModel.Description("Author")]
		[System.ComponentModel.Category("Document Header")]
		public string Author
		{
			get
			{
				return(PropAuthor);
			}

			set
			{
				PropAuthor=value;
			}
		}

		/// <summary>
		/// When false GetElementData collects no headings, and DoWebPdf calls DoWebPdfExtra only if
		/// Hyperlink is true; the value is also copied to the writer.
		/// </summary>
		[System.ComponentModel.Description("Create bookmarks")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool Bookmark
		{
			get
			{
				return(PropBookmark);
			}

			set
			{
				PropBookmark=value;
			}
		}

		/// <summary>
		/// Copied to the writer's ClearBknd by both routes.
		/// </summary>
		[System.ComponentModel.Description("clear page background")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool ClearBknd
		{
			get
			{
				return this.PropClearBknd;
			}
			set
			{
				this.PropClearBknd = value;
			}
		}

		/// <summary>
		/// Copied to the writer's CompressText by both routes.
		/// </summary>
		[System.ComponentModel.Description("Compress text in PDF file")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool CompressText
		{
			get
			{
				return(PropCompressText);
			}

			set
			{
				PropCompressText=value;

			}
		}

		/// <summary>
		/// Defaults to the time the instance was built, as text.
		/// </summary>
		[System.ComponentModel.Description("Creation Date")]
		[System.ComponentModel.Category("Document Header")]
		public string CreDate
		{
			get
			{
				return(PropCreDate);
			}

			set
			{
				PropCreDate=value;
			}
		}

		/// <summary>
		/// Copied to the writer's EmbedFonts by both routes.
		/// </summary>
		[System.ComponentModel.Description("Embed Fonts")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool EmbedFonts
		{
			get
			{
				return(PropEmbedFonts);
			}

			set
			{
				PropEmbedFonts=value;
			}
		}

		/// <summary>
		/// Copied to the writer by DoPdf; DoWebPdf sets exact placement regardless.
		/// </summary>
		[System.ComponentModel.Description("Exact text placement")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool ExactTextPlacement
		{
			get
			{
				return PropExactTextPlacement;
			}
			set
			{
				PropExactTextPlacement = value;
			}
		}

		/// <summary>
		/// Read by InitConversion, where it adds a reader flag.
		/// </summary>
		[System.ComponentModel.Description("Expand textboxes to show the entire text")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool ExpandTextBox
		{
			get
			{
				return(PropExpandTextBox);
			}

			set
			{
				PropExpandTextBox=value;
			}
		}

		/// <summary>
		/// Pages before it are skipped by both routes.
		/// </summary>
		[System.ComponentModel.Description("First page (zero based) to print. Default =0.")]
		[System.ComponentModel.Category("Page selection")]
		public int FirstPage
		{
			get
			{
				return(PropFirstPage);
			}

			set
			{
				PropFirstPage=value;
			}
		}

		/// <summary>
		/// Passed to TerSetFlags8 in InitConversion.
		/// </summary>
		[System.ComponentModel.Description("Set to true to omit the last page if it is blank.")]
		[System.ComponentModel.Category("Page selection")]
		public bool HideEmptyCells
		{
			get
			{
				return PropHideEmptyCells;
			}
			set
			{
				PropHideEmptyCells = value;
			}
		}

		/// <summary>
		/// Sent with the browser navigation in WebLoadFile.
		/// </summary>
		[System.ComponentModel.Description("Http header string")]
		[System.ComponentModel.Category("Operating Mode")]
		public string HttpHeader
		{
			get
			{
				return(PropHttpHeader);
			}

			set
			{
				PropHttpHeader=value;

			}
		}

		/// <summary>
		/// When false GetElementData collects no links; the value is also copied to the writer.
		/// </summary>
		[System.ComponentModel.Description("Create hyperlinks")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool Hyperlink
		{
			get
			{
				return(PropHyperlink);
			}

			set
			{
				PropHyperlink=value;
			}
		}

		/// <summary>
		/// Backed by a static field, so it is shared by every instance.
		/// </summary>
		[System.ComponentModel.Description("Control to be hosted inside IE")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool InWebPage
		{
			get
			{
				return(InIE);
			}

			set
			{
				InIE=value;
			}
		}

		/// <summary>
		/// Backed by InServer; see that field for its effect on messages.
		/// </summary>
		[System.ComponentModel.Description("Control to be hosted in a server app")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool InWebServer
		{
			get
			{
				return(InServer);
			}

			set
			{
				InServer=value;
			}
		}

		/// <summary>
		/// Read by InitConversion, where it adds a reader flag.
		/// </summary>
		[System.ComponentModel.Description("Keep html row on one page")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool KeepRowTogether
		{
			get
			{
				return PropKeepRowTogether;
			}
			set
			{
				PropKeepRowTogether = value;
			}
		}

		[System.ComponentModel.Description("Keywords")]
		[System.ComponentModel.Category("Document Header")]
		public string Keywords
		{
			get
			{
				return(PropKeywords);
			}

			set
			{
				PropKeywords=value;
			}
		}

		/// <summary>
		/// -1 prints through the last page; pages after it are skipped by both routes.
		/// </summary>
		[System.ComponentModel.Description("Last page (zero based) to print. Default = -1 to print up to the last page.")]
		[System.ComponentModel.Category("Page selection")]
		public int LastPage
		{
			get
			{
				return(PropLastPage);
			}

			set
			{
				PropLastPage=value;
			}
		}

		/// <summary>
		/// When true, band files are kept, band lines are drawn and failures are written to the log
		/// file.
		/// </summary>
		[System.ComponentModel.Description("Set to true to log the program messages to the c:\\temp\\htmlpdf.log file.")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool logging
		{
			get
			{
				return(PropLog);
			}

			set
			{
				PropLog=value;
			}
		}

		[System.ComponentModel.Description("Produce Mac compatible PDF File.")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool MacCompatible
		{
			get
			{
				return(PropMacCompatible);
			}

			set
			{
				PropMacCompatible=value;
			}
		}

		[System.ComponentModel.Description("Modification Date")]
		[System.ComponentModel.Category("Document Header")]
		public string ModDate
		{
			get
			{
				return(PropModDate);
			}

			set
			{
				PropModDate=value;
			}
		}

		/// <summary>
		/// Checked only by DoPdf.
		/// </summary>
		[System.ComponentModel.Description("Set to true to omit the last page if it is blank.")]
		[System.ComponentModel.Category("Page selection")]
		public bool OmitLastEmptyPage
		{
			get
			{
				return(PropOmitLastEmptyPage);
			}

			set
			{
				PropOmitLastEmptyPage=value;
			}
		}

		[System.ComponentModel.Description("Open the bookmark pane when PDF is first displayed")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool OpenBookmarkPane
		{
			get
			{
				return PropOpenBookmarkPane;
			}
			set
			{
				PropOpenBookmarkPane = value;
			}
		}

		/// <summary>
		/// Copied to the writer's OwnerPassword by both routes.
		/// </summary>
		[System.ComponentModel.Description("Permission flags")]
		[System.ComponentModel.Category("Security")]
		public string OwnerPassword
		{
			get
			{
				return(PropOwnerPassword);
			}

			set
			{
				PropOwnerPassword=value;
			}
		}

		/// <summary>
		/// Copied to the writer's PermFlags by both routes; see the PERM_ constants.
		/// </summary>
		[System.ComponentModel.Description("Permission flags")]
		[System.ComponentModel.Category("Security")]
		public int PermFlags
		{
			get
			{
				return(PropPermFlags);
			}

			set
			{
				PropPermFlags=value;
			}
		}

		/// <summary>
		/// Backed by PropPictHeightCutoff; see that field for its effect on bands.
		/// </summary>
		[System.ComponentModel.Description("Allow splitting of picture over the this size (in pixels)")]
		[System.ComponentModel.Category("Picture Control")]
		public int PictHeightCutoff
		{
			get
			{
				return PropPictHeightCutoff;
			}
			set
			{
				PropPictHeightCutoff = value;
			}
		}

		[System.ComponentModel.Description("Producer")]
		[System.ComponentModel.Category("Document Header")]
		public string Producer
		{
			get
			{
				return(PropProducer);
			}

			set
			{
				PropProducer=value;
			}
		}

		/// <summary>
		/// Folder for band files and the temporary HTML file, also passed to the reader; a missing
		/// trailing backslash is added where file names are built.
		/// </summary>
		[System.ComponentModel.Description("Project folder, example: c:\\inetpub\\wwwroot\\MyProject")]
		[System.ComponentModel.Category("Operating Environment")]

		public string ProjectFolder
		{
			get
			{
				return(PropProjectFolder);
			}

			set
			{
				PropProjectFolder=value;
			}
		}

		[System.ComponentModel.Description("Use RC4 128 bit security when a password is specified.")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool RC4_128
		{
			get
			{
				return(PropRC4128);
			}

			set
			{
				PropRC4128=value;

			}
		}

		/// <summary>
		/// Values below 1 become 1 and values above 10 become 10: 0 gives 1, 15 gives 10.
		/// RenderBand sets it back to 1 when capturing bands.
		/// </summary>
		[System.ComponentModel.Description("Resolution factor, 1 to 10 (default = 1).")]
		[System.ComponentModel.Category("Page selection")]
		public int ResFactor
		{
			get
			{
				return(PropResFactor);
			}

			set
			{
				PropResFactor=value;
				if ( PropResFactor < 1 ) PropResFactor=1;
				if ( PropResFactor > MSG_CONVERSION ) PropResFactor=MSG_CONVERSION;
			
			}
		}

		[System.ComponentModel.Description("Subject")]
		[System.ComponentModel.Category("Document Header")]
		public string Subject
		{
			get
			{
				return(PropSubject);
			}

			set
			{
				PropSubject=value;
			}
		}

		[System.ComponentModel.Description("Title")]
		[System.ComponentModel.Category("Document Header")]
		public string Title
		{
			get
			{
				return(PropTitle);
			}

			set
			{
				PropTitle=value;
			}
		}

		/// <summary>
		/// Copied to the writer's UserPassword by both routes.
		/// </summary>
		[System.ComponentModel.Description("Permission flags")]
		[System.ComponentModel.Category("Security")]
		public string UserPassword
		{
			get
			{
				return(PropUserPassword);
			}

			set
			{
				PropUserPassword=value;
			}
		}

		/// <summary>
		/// Chooses the route when ConvertToPDF runs.
		/// </summary>
		[System.ComponentModel.Description("Set to true to use the WebBrowser control, false to use the built-in rendering engine.")]
		[System.ComponentModel.Category("Operating Mode")]
		public bool UseWebBrowser
		{
			get
			{
				return PropUseWebBrowser;
			}
			set
			{
				PropUseWebBrowser = value;
			}
		}

		/// <summary>
		/// Copied to the writer's ZoomFactor by both routes.
		/// </summary>
		[System.ComponentModel.Description("Zoom factor (1000 equals no zoom)")]
		[System.ComponentModel.Category("Security")]
		public int ZoomFactor
		{
			get
			{
				return(PropZoomFactor);
			}

			set
			{
				PropZoomFactor=value;
			}
		}


		/// <summary>
		/// Win32 class (API)
		/// </summary>
		internal class Win32
		{
			/// <summary>
			/// Values of the GDI and user32 constants used with the imported functions below.
			/// </summary>
			internal const int ASPECTX = 40;
			internal const int ASPECTXY = 44;
			internal const int ASPECTY = 42;
			internal const int BITSPIXEL = 12;
			internal const int BLACK_BRUSH = 4;
			internal const int BLACK_PEN = 7;
			internal const int DVASPECT_CONTENT = 1;
			internal const int DVASPECT_DOCPRINT = 8;
			internal const int DVASPECT_ICON = 4;
			internal const int DVASPECT_THUMBNAIL = 2;
			internal const int EM_REPLACESEL = 194;
			internal const int EM_SCROLLCARET = 183;
			internal const int EM_SETSEL = 177;
			internal const int GW_CHILD = 5;
			internal const int GW_HWNDFIRST = 0;
			internal const int GW_HWNDLAST = 1;
			internal const int GW_HWNDNEXT = 2;
			internal const int GW_HWNDPREV = 3;
			internal const int GW_OWNER = 4;
			internal const int HORZRES = 8;
			internal const int HORZSIZE = 4;
			internal const int LOGPIXELSX = 88;
			internal const int LOGPIXELSY = 90;
			internal const int NULL_BRUSH = 5;
			internal const int NULL_PEN = 8;
			internal const int PRF_CHILDREN = 16;
			internal const int PRF_CLIENT = 4;
			internal const int PRF_ERASEBKGND = 8;
			internal const int PRF_OWNED = 32;
			internal const int SM_CXSCREEN = 0;
			internal const int SM_CXVSCROLL = 2;
			internal const int SM_CYHSCROLL = 3;
			internal const int SM_CYSCREEN = 1;
			/// <summary>
			/// Same value as the raster operation DoBitBlt compares against.
			/// </summary>
			internal const int SRCCOPY = 13369376;
			/// <summary>
			/// TA_BASELINE includes the TA_BOTTOM bit, so DoExtTextOut compares the masked value
			/// with each one exactly.
			/// </summary>
			internal const int TA_BASELINE = 24;
			internal const int TA_BOTTOM = 8;
			internal const int TA_CENTER = 6;
			internal const int TA_LEFT = 0;
			internal const int TA_RIGHT = 2;
			internal const int TA_TOP = 0;
			internal const int TA_UPDATECP = 1;
			internal const int VERTRES = 10;
			internal const int VERTSIZE = 6;
			internal const int WHITE_BRUSH = 0;
			internal const int WM_PRINT = 791;
            
			public Win32()
			{
			}
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "BitBlt")]
			internal static extern bool BitBlt( IntPtr hDestDC, int DestX, int DestY, int DestWidth, int DestHeight, IntPtr hSrcDC, int SrcX, int SrcY, int rop);
			/// <summary>
			/// Two imports of the same function, one taking a plain handle.
			/// </summary>
			[DllImport("gdi32.dll", CharSet = CharSet.Auto, EntryPoint = "CloseEnhMetaFile")]
			internal static extern IntPtr CloseEnhMetaFile( mshtml._RemotableHandle hDC );
			[DllImport("gdi32.dll", CharSet = CharSet.Auto, EntryPoint = "CloseEnhMetaFile")]
			internal static extern IntPtr CloseEnhMetaFile( IntPtr hDC );
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "CreateCompatibleBitmap")]
			internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "CreateCompatibleDC")]
			internal static extern IntPtr CreateCompatibleDC(IntPtr hDC);
			[DllImport("gdi32.dll", CharSet = CharSet.Auto, EntryPoint = "CreateEnhMetaFile")]
			internal static extern IntPtr CreateEnhMetaFile( IntPtr hDC, string FileName, ref Win32.RECT rect, string desc );
			[DllImport("gdi32.dll", CharSet = CharSet.Auto, EntryPoint = "DeleteEnhMetaFile")]
			internal static extern bool DeleteEnhMetaFile( IntPtr hMeta );
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "DeleteDC")]
			internal static extern bool DeleteDC( IntPtr hDC );
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "DeleteObject")]
			internal static extern bool DeleteObject( IntPtr hgdiObj );
			[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "FillRect")]
			internal static extern int FillRect( IntPtr hDC, ref Win32.RECT rect, IntPtr hBr );
			[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "FindWindow")]
			internal static extern IntPtr FindWindow( string ClsName, string WinName);
			[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetDC")]
			internal static extern IntPtr GetDC( IntPtr hWnd );
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetDeviceCaps")]
			internal static extern int GetDeviceCaps( IntPtr hDC, int id );
			[DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetLastError")]
			internal static extern int GetLastError();
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetStockObject")]
			internal static extern IntPtr GetStockObject( int obj );
			[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetSystemMetrics")]
			internal static extern int GetSystemMetrics( int index );
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetTextAlign")]
			internal static extern uint GetTextAlign( IntPtr hDC );
			[DllImport("gdi32.dll", CharSet = CharSet.Auto, EntryPoint = "GetTextMetrics")]
			internal static extern bool GetTextMetrics( IntPtr hDC, [MarshalAs(UnmanagedType.Struct)] out Win32.TEXTMETRIC tm );
			[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetWindow")]
			internal static extern IntPtr GetWindow( IntPtr hWnd, int cmd );
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "LPtoDP")]
			internal static extern bool LPtoDP( IntPtr hDC, [In, Out] Win32.OP_POINT[] pt, int count );
			[DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "ReleaseDC")]
			internal static extern int ReleaseDC( IntPtr hWnd, IntPtr hDC );
			[DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "SelectObject")]
			internal static extern IntPtr SelectObject( IntPtr hdc, IntPtr hgdiObj );
			/// <summary>
			/// The string overload passes text for EM_REPLACESEL.
			/// </summary>
			[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
			internal static extern bool SendMessage( IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int Msg, IntPtr wParam, IntPtr lParam );
			[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
			internal static extern bool SendMessage( IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int Msg, IntPtr wParam, string lParam );
            /// <summary>
            /// Matches the Win32 POINT layout of two 32-bit integers, as LPtoDP fills it.
            /// </summary>
            internal struct OP_POINT
            {
                internal int x;
                internal int y;
                
            }
            /// <summary>
            /// Matches the Win32 RECT layout used by CreateEnhMetaFile and FillRect.
            /// </summary>
            internal struct RECT
            {
                internal int left;
                internal int top;
                internal int right;
                internal int bottom;
                
            }
            /// <summary>
            /// With CharSet.Auto on current Windows the char fields marshal as two bytes, matching
            /// the wide structure the Auto import of GetTextMetrics fills.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal struct TEXTMETRIC
            {
                internal int tmHeight;
                internal int tmAscent;
                internal int tmDescent;
                internal int tmInternalLeading;
                internal int tmExternalLeading;
                internal int tmAveCharWidth;
                internal int tmMaxCharWidth;
                internal int tmWeight;
                internal int tmOverhang;
                internal int tmDigitizedAspectX;
                internal int tmDigitizedAspectY;
                internal char tmFirstChar;
                internal char tmLastChar;
                internal char tmDefaultChar;
                internal char tmBreakChar;
                internal byte tmItalic;
                internal byte tmUnderlined;
                internal byte tmStruckOut;
                internal byte tmPitchAndFamily;
                internal byte tmCharSet;
            }
        }

        /// <summary>
        /// One header or footer slot: its marker character, its HFTYPE_ type and its text, which
        /// InitConversion replaces with RTF for HTML slots.
        /// </summary>
        private struct StrHdrFtr
        {
            internal char HdrFtrChar;
            internal int type;
            internal string ptr;
        }

    }
}
